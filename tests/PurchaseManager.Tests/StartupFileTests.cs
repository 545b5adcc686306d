using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;
using Xunit;

namespace PurchaseManager.Tests
{
    // App.OnStartup writes the start-up file that the launcher reads to open KCD files.
    public class StartupFileTests
    {
        static string RunStartup(params string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "pm-startup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            var e = (StartupEventArgs)Activator.CreateInstance(typeof(StartupEventArgs), true);
            typeof(StartupEventArgs).GetField("_args", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(e, args);
            // WPF's Application cannot be made here (its native parts are Windows only), and OnStartup uses no
            // state of it: the call goes to the program's own method with no instance.
            var onStartup = typeof(App).GetMethod("OnStartup", BindingFlags.Instance | BindingFlags.NonPublic);
            var call = new DynamicMethod("OnStartup", null, new[] { typeof(StartupEventArgs) }, typeof(App), true);
            var il = call.GetILGenerator();
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, onStartup);
            il.Emit(OpCodes.Ret);
            call.Invoke(null, new object[] { e });

            return File.ReadAllText($@"{local}\PurchaseManager\PurchaseManager.startup");
        }

        [Fact]
        public void OneArgumentIsATabOpeningRequest()
        {
            Assert.Equal("**[ADD_DESIGNTABS] C:\\a.kcd", RunStartup("C:\\a.kcd"));
        }

        [Fact]
        public void SeveralArgumentsAreJoinedWithBarsAndOthersDropped()
        {
            Assert.Equal("**[ADD_DESIGNTABS]|a.KCD|b.kcd", RunStartup("**[ADD_DESIGNTABS]", "a.KCD", "notes.txt", "b.kcd"));
        }
    }
}

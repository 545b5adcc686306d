using System;
using System.IO;
using System.Linq;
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
            Startup(data, args);
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            return File.ReadAllText($@"{local}\PurchaseManager\PurchaseManager.startup");
        }

        // Runs App.OnStartup with the local application data folder at data.
        static void Startup(string data, string[] args)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);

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
        }

        // The value a field initializer gives: the string its class's constructor stores in the field
        // (ldstr then stfld).
        static string InitialValue(Type type, string fieldName)
        {
            var field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            var ctor = type.GetConstructors().First();
            byte[] il = ctor.GetMethodBody().GetILAsByteArray();
            for (int i = 0; i + 10 <= il.Length; i++)
            {
                // ldstr <string token 0x70......>, stfld <field token 0x04......>
                if (il[i] == 0x72 && il[i + 4] == 0x70 && il[i + 5] == 0x7D && il[i + 9] == 0x04 && type.Module.ResolveField(BitConverter.ToInt32(il, i + 6)) == field)
                    return type.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
            }
            return null;
        }

        // The PM options lock window read on a day-first machine: 25 July is not read as month 25.
        [Fact]
        public void LockWindowIsReadOnADayFirstMachine()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
            try
            {
                Assert.True((bool)WindowCode.Run("PurchaseManager.MainWindow", "IsWithinDateTimeRange",
                    new DateTime(2024, 7, 26, 12, 0, 0), new DateTime(2024, 7, 25, 8, 0, 0), new DateTime(2024, 7, 27, 17, 0, 0)));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SeveralArgumentsAreJoinedWithBarsAndOthersDropped()
        {
            Assert.Equal("**[ADD_DESIGNTABS]|a.KCD|b.kcd", RunStartup("**[ADD_DESIGNTABS]", "a.KCD", "notes.txt", "b.kcd"));
        }

        [Fact]
        public void LauncherReadsTheFileAppWrites()
        {
            // The launcher builds the path from the program's folder settings and its program name,
            // as OpenKCDFilesWithPurchaseManager does.
            string programData = PurchaseManager.DataStructures.PDU.Instance.LocalApplicationDataPath;
            // typeof(MainWindow) in a test's code would load WPF's native parts: the type is looked up by name.
            Type mainWindow = typeof(App).Assembly.GetType("PurchaseManager.MainWindow");
            string startupFile = string.Format("{0}\\{0}.startup", InitialValue(mainWindow, "_ProgramName"));
            string strFile = string.Format("{0}\\{1}", programData, startupFile);

            Startup(programData, new[] { "C:\\a.kcd" });
            try
            {
                Assert.Equal("**[ADD_DESIGNTABS] C:\\a.kcd", File.ReadAllText(strFile));
            }
            finally
            {
                File.Delete(strFile);
            }
        }
    }
}

/*
 * Enables Windows fonts for PdfSharp, then, only when launched with arguments, records them in a
 * startup file under the user's local application data folder, replacing any earlier one. A single
 * argument is written with an ADD_DESIGNTABS marker; several are filtered and joined with '|'.
 */
using System.IO;
using System.Windows;
using System.Linq;

namespace PurchaseManager {
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            PdfSharp.Fonts.GlobalFontSettings.UseWindowsFontsUnderWindows = true;
            // With no arguments, no startup file is written or deleted, so an earlier one stays.
            if (e.Args.Length != 0) {
                var local_app_data_dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                var app_name = "PurchaseManager";
                var delim = @"\";
                var path = $"{delim}{app_name}{delim}{app_name}.startup";
                var fullName = $"{local_app_data_dir}{path}";
                var startupDir = $"{local_app_data_dir}{delim}{app_name}{delim}";

                if (!Directory.Exists(startupDir)) {
                    Directory.CreateDirectory(startupDir);
                }

                // Deleting first makes the append-mode writer below start empty.
                if (File.Exists(fullName)) {
                    File.Delete(fullName);
                }

                using (StreamWriter sr = new StreamWriter(fullName, true)) {
                    if (e.Args.Count() == 1)
                        sr.Write($"**[ADD_DESIGNTABS] {e.Args[0]}");
                    else {
                        string file_list = string.Empty;
                        foreach (string str in e.Args) {
                            // Marker tokens are kept, each followed by '|'.
                            if (str.Contains("**[")) {
                                file_list += str.Trim() + "|";
                            } else if (str.ToUpper().Contains(".KCD")) {
                                file_list += str.Trim();
                                // The separator is skipped when the value equals the last
                                // argument, e.g. "a.kcd b.KCD" gives "a.kcd|b.KCD".
                                file_list += (str != e.Args.Last()) ? "|" : string.Empty;
                            }
                        }

                        sr.Write(file_list);
                    }
                }
            }


        }
    }
}

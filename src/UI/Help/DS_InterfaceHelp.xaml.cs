/*
 * A help window whose button downloads a PDF over SFTP into the working folder, asks the user
 * where to save it, copies it there and then deletes the downloaded copy. Another help window also
 * takes this window's InterfaceHelpStack out of MainGrid and shows it as its own content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.IO;
using Microsoft.Win32;
using PlayDesignerData.UTILITIES;

namespace PurchaseManager.UI.Help
{
	/// <summary>
	/// Interaction logic for DS_InterfaceHelp.xaml
	/// </summary>
	public partial class DS_InterfaceHelp : Window
	{
		private MainWindow _MainWindow;
		public DS_InterfaceHelp(MainWindow mw)
		{
			InitializeComponent();

			_MainWindow = mw;
		}
		/// <summary>
		/// Runs in a fixed order: check that the file exists on the server, download it, confirm
		/// the local copy, ask for a destination, then copy. If any step fails its check, the
		/// method returns without telling the user.
		/// </summary>
		private void InterfaceHelpPDFBtn_Click(object sender, RoutedEventArgs e)
		{
			string encryptedHost = "MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
			// The host, user name and password are decrypted with the shared salt each time the
			// button is clicked. Port 22 is the standard SFTP port.
			DataStructures.SFTPCredentials sftpCredentials = new DataStructures.SFTPCredentials
			{
				Host = Security.Decrypt(encryptedHost, Utilities.GALMELIN_Quavivan.Salt),
				Port = 22,
				UserName = Security.Decrypt("l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", Utilities.GALMELIN_Quavivan.Salt),
				Password = Security.Decrypt("SVu6iEHVgWWL6sq+l2qqbI==", Utilities.GALMELIN_Quavivan.Salt)
			};
			string fn = "DS_Interface.pdf";
			// String.Format has no arguments here, so it returns the folder text unchanged.
			string sourcePath = String.Format("\\IMAGES\\");
			string srcfilePath = String.Empty;

			if (Utilities.GTPWEBSRV1.ExistsSFTPFile(sftpCredentials, fn, sourcePath))
			{
				// Transfers the file to the Working Folder
				Utilities.GTPWEBSRV1.SFTPDownloadFile(sftpCredentials, fn, sourcePath, DataStructures.PDU.Instance.KCD_WORK_Path);

				// The file name is appended directly to KCD_WORK_Path, so that path must already
				// end with a separator.
				srcfilePath = DataStructures.PDU.Instance.KCD_WORK_Path + fn;

				if (File.Exists(srcfilePath))
				{
					Nullable<bool> result = false;

					if (fn != String.Empty)
					{
						SaveFileDialog SaveFile = new SaveFileDialog { RestoreDirectory = true, FileName = fn };

						try
						{
							result = SaveFile.ShowDialog();
						}
						catch
						{
							// If showing the dialog with the proposed file name throws, the dialog
							// is shown again with a blank name. An exception from this second
							// attempt is not caught here.
							SaveFile.FileName = String.Empty;
							result = SaveFile.ShowDialog();
						}

						if (result == true)
						{
							string destFile = SaveFile.FileName;
							FileInfo f = new FileInfo(srcfilePath);

							try
							{
								// Skips the copy when the chosen name is empty or the downloaded
								// file has zero length.
								if ((destFile != String.Empty) && f.Length > 0 && File.Exists(srcfilePath))
								{
									if (!File.Exists(destFile))
									{
										File.Copy(srcfilePath, destFile);
										File.Delete(srcfilePath);
									}
									else
									{
										// File.Copy without overwrite throws if the destination
										// exists, so an existing file is deleted first. In both
										// branches the working-folder copy is deleted after the
										// copy.
										File.Delete(destFile);
										File.Copy(srcfilePath, destFile);
										File.Delete(srcfilePath);
									}
								}
							}
							catch { }
						}
					}
				}
			}
		}
	}
}

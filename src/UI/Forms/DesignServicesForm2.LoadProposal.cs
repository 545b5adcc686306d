/*
 * Loads a proposal's KCD file into the design services window, either straight from the local
 * PROPOSALS work folder or after trying to download it over SFTP from that proposal's ORIGINAL
 * folder on the server. A non-empty file is handed to ReadKCDFile. A successful read then resizes
 * the window, enables the design tab save button and deletes the paths queued in _FilesToDelete. A
 * failed read clears the form and shows an error. A helper also returns a random whole-valued
 * number within a range.
 */
using MimeKit;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using PurchaseManager.Utilities;
using Renci.SshNet.Sftp;
using SQLTables;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Returns true only when a non-empty KCD file for the proposal was found and read
        /// successfully. The `local` flag chooses between reading the existing work-folder copy and
        /// downloading it from the server first.
        /// </summary>
        private bool LoadProposalData(DesignServicesData proposal, bool local)
        {
            bool test = false;

            // Work folder for proposals; the local branch reads from here and the download branch
            // saves into it.
            string BasePath = PDU.Instance.KCD_WORK_Path + "PROPOSALS\\";
            DateTime time = GALMELIN_Operations.GetSQLServerTime();
            string tStr = time.ToString();
            string useKCDRev = "Original";
            bool useAltRev = false;

            if (useAltRev)
            {
                PurchaseVault checkVault = ProposalVault.ContainsKey(proposal.ProposalNum) ? ProposalVault[proposal.ProposalNum] : new PurchaseVault();

                if (checkVault.Status.ToUpper() == "CHECKED-IN")
                {
                    proposal.RevisionsList = GALMELIN_Operations.GetRevisionsByProposalNum(PDU.Instance.RevTableName, proposal.ProposalNum);
                    while (proposal.RevisionsList == null)
                    {
                        Utilities.Utilities.ThreadDelay();
                        proposal.RevisionsList = GALMELIN_Operations.GetRevisionsByProposalNum(PDU.Instance.RevTableName, proposal.ProposalNum);
                    };

                    int latestRev = 0;
                    var revList = new List<int>();
                    string rvS = "0";

                    if (proposal.RevisionsList.Count > 0)
                    {
                        foreach (Revisions rv in proposal.RevisionsList)
                        {
                            revList.Add(rv.Revision);
                            if (rvS == "0") rvS += ", ";
                            rvS += rv.Revision.ToString();
                            if (rv != proposal.RevisionsList.Last()) rvS += ", ";
                            if (rv.Revision > latestRev) latestRev = rv.Revision;
                        }
                    }

                    if (_MainWindow.UserInformation.User_Name == PDU.Instance.DevUser && test)
                    {
                        var edRev = new UserPromptWindow("Select Revision", new List<FieldType>()
                        {
                            new FieldType()
                            {
                                Name = "AvailableRevs",
                                Description = "Available Revisions",
                                FieldWidth = 300,
                                Value = rvS,
                                ReadOnly = true
                            },
                            new FieldType()
                            {
                                Name = "RevSelection",
                                Description = "Rev. Selection",
                                FieldWidth = 60,
                                Value = latestRev.ToString()
                            }
                        }, true, true);
                        edRev.Topmost = true;
                        edRev.ShowDialog();

                        if (!edRev.Cancel)
                        {
                            useKCDRev = edRev.Fields["RevSelection"].Value;
                        }
                    }
                    else useKCDRev = latestRev.ToString();
                }
            }

            // In local mode no download is attempted, so a missing file falls through to the final
            // return false.
            if (local)
            {
                string localPath = $"{BasePath}\\P{proposal.ProposalNum.Trim()}.kcd";
                // A zero-length file counts as missing, so it is neither read nor reported as a
                // read failure.
                if (File.Exists(localPath) && (new FileInfo(localPath).Length) > 0)
                {
                    // This call passes false for the second argument, while the download branch
                    // passes true.
                    bool read = ReadKCDFile(localPath, false);

                    if (read)
                    {
                        AdjustMinHeightForKCD();
                        ToggleSaveDesignTabsBtn(true);
                        var toRemove = new List<string>();

                        // Each queued path that still exists is deleted and collected. The
                        // collected paths are removed in a second loop because changing the
                        // collection inside its own foreach would break the enumeration. Paths
                        // that no longer exist stay in the queue.
                        if (_FilesToDelete.Count > 0)
                        {
                            foreach (string f in _FilesToDelete)
                            {
                                if (File.Exists(f))
                                {
                                    // A failed delete is ignored, but the path is still dropped
                                    // from the queue, so it is not tried again.
                                    try { File.Delete(f); }
                                    catch { }
                                    toRemove.Add(f);
                                }
                            }

                            foreach (string f in toRemove)
                            {
                                _FilesToDelete.Remove(f);
                            }
                        }
                    }
                    else
                    {
                        // A read failure resets the design services state and tells the user
                        // before returning false. A missing file returns false with no message.
                        ClearDesignServices();
                        MessageBox.Show("Unable to read the KCD file, open cancelled.", "KCD File Read Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    return true;
                }
            }
            else
            {
                // The download lands under this same name, so the check below reads the freshly
                // fetched file. If nothing was downloaded, it reads any copy already in the
                // folder.
                string localPath = $"{BasePath}P{proposal.ProposalNum.Trim()}.kcd";

                // Ensures the work folder and its PROPOSALS subfolder exist so the download has a
                // target.
                if (!Directory.Exists(PDU.Instance.KCD_WORK_Path)) Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);
                if (!Directory.Exists(BasePath)) Directory.CreateDirectory(BasePath);

                PlayDesignerConfig pdConfig = new PlayDesignerConfig();

                // Port 22 is fixed. Host, user name and password are decrypted at run time with
                // the config's salt.
                var creds = new SFTPCredentials
                {
                    Host = Security.Decrypt(pdConfig.SFTP_Host, pdConfig.Salt),
                    Port = 22,
                    UserName = Security.Decrypt(@"l9m78wFy3SKAQGn1f/dDWqLVBGAgbdFpI82wmbsIHa4=", pdConfig.Salt),
                    Password = Security.Decrypt(@"SVu6iEHVgWWL6sq+l2qqbI==", pdConfig.Salt)
                };

                string fileOnServer = $@"P{proposal.ProposalNum.Trim()}.kcd";

                // On the server, each proposal has its own folder, with ORIGINAL and REVISIONS
                // subfolders beneath it.
                string folderOnServer = $@"/PROPOSALS/KCD/{proposal.ProposalNum}/";

                string kcdOriginalFolder = $@"{folderOnServer}ORIGINAL/";
                string kcdRevisionFolder = $@"{folderOnServer}REVISIONS/";

                if (useAltRev && useKCDRev != "Original")
                {
                    kcdRevisionFolder = $@"{folderOnServer}REVISIONS/{useKCDRev}/";
                }

                // Only the ORIGINAL folder is checked. If the file is not there, nothing is
                // downloaded and the existing local copy, if any, is used.
                bool existsOriginal = GTPWEBSRV1.ExistsSFTPFile(creds, fileOnServer, kcdOriginalFolder); ;
                if (existsOriginal)
                {
                    GTPWEBSRV1.SFTPDownloadFile(creds, fileOnServer, kcdOriginalFolder, BasePath);
                }

                // The same non-empty rule applies here as in the local branch.
                if (File.Exists(localPath) && (new FileInfo(localPath).Length) > 0)
                {
                    bool read = ReadKCDFile(localPath, true);

                    if (read)
                    {
                        AdjustMinHeightForKCD();
                        ToggleSaveDesignTabsBtn(true);
                        var toRemove = new List<string>();

                        if (_FilesToDelete.Count > 0)
                        {
                            foreach (string f in _FilesToDelete)
                            {
                                if (File.Exists(f))
                                {
                                    try { File.Delete(f); }
                                    catch { }
                                    toRemove.Add(f);
                                }
                            }

                            foreach (string f in toRemove)
                            {
                                _FilesToDelete.Remove(f);
                            }
                        }
                    }
                    else
                    {
                        ClearDesignServices();
                        MessageBox.Show("Unable to read the KCD file, open cancelled.", "KCD File Read Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }

                    return true;
                }
            }
            // Reached in either mode when no non-empty KCD file exists at the local path; no
            // message is shown.
            return false;
        }

        /// <summary>
        /// Scales NextDouble, which lies in [0, 1), into [minimum, maximum) and rounds to a whole
        /// value with Math.Round's default to-even rule, so the result can equal maximum. For
        /// example, with 1 and 10, 0.97 gives 9.73, which rounds to 10. A draw of 0.5 gives 5.5,
        /// which rounds to 6.
        /// </summary>
        public static double GetRandomNumber(double minimum, double maximum)
        {
            Random random = new Random();
            return Math.Round(random.NextDouble() * (maximum - minimum) + minimum, 0);
        }
    }
}

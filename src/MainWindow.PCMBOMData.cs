using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using PurchaseManager.DataStructures;
using PurchaseManager.UI;
using PurchaseManager.Utilities;

namespace PurchaseManager
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Downloads the PCM BOM data file (the options' BOMFilename) from the support folder of
        /// the SFTP server into the local BINARIES folder, with the credentials the support XML
        /// files are downloaded with. The local copy is replaced only when the download succeeds.
        /// </summary>
        public void DownloadPCMBOMDataXML(string filename)
        {
            string hostEnc = @"MB/cdhtu4ZmdUf7TDBcRV2LEu7l9IzoPGyJLylkBDy4=";
            string userEnc = @"3I+9D2QBH5KZgRCCH/IICw==";
            string passwordEnc = @"eEgSVr/NoIHpX0DCU11clTb9/ddLn1ZXO423NC9sDfj=";

            SFTPCredentials credentials = new SFTPCredentials
            {
                Host = Security.Decrypt(hostEnc, GALMELIN_Quavivan.Salt),
                Port = 22,
                UserName = Security.Decrypt(userEnc, GALMELIN_Quavivan.Salt),
                Password = Security.Decrypt(passwordEnc, GALMELIN_Quavivan.Salt)
            };

            GTPWEBSRV1.SFTPDownloadFile(credentials, filename, "/", PDU.Instance.BinariesPath);
        }

        /// <summary>
        /// Reads the PCM BOM data text file into a dictionary keyed by top-level component. The
        /// first line is a header; each further line holds, split on separator, the component,
        /// the PCM item id, the item id, the colour attribute and the BOM quantity. Lines are
        /// listed under their component in file order. If the file cannot be read, the current
        /// BOMDataDictionary is returned unchanged.
        /// </summary>
        public Dictionary<string, List<BOMDataType>> ReadPCMBOMDataTextFile(string path, char separator)
        {
            Dictionary<string, List<BOMDataType>> bomDictionary = new Dictionary<string, List<BOMDataType>>();

            try
            {
                using (TextReader tr = File.OpenText(path))
                {
                    // Header
                    string line = tr.ReadLine();
                    while ((line = tr.ReadLine()) != null)
                    {
                        List<string> items = line.Replace("\"", "").Split(separator).Select(i => i.Trim()).ToList();
                        // Blank or short lines carry no BOM line.
                        if (items.Count < 5 || items[0] == string.Empty) continue;

                        BOMDataType bomData = new BOMDataType()
                        {
                            Component = items[0],
                            PCM_ITEMID = items[1],
                            ItemId = items[2],
                            ColorAttribute = items[3],
                            BOMQty = items[4]
                        };

                        if (!bomDictionary.ContainsKey(bomData.Component)) bomDictionary.Add(bomData.Component, new List<BOMDataType>());
                        bomDictionary[bomData.Component].Add(bomData);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Message:\n{0}\n\nInner Exception:\n{1}", e.Message, e.InnerException), "BOM Read Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return BOMDataDictionary;
            }

            return bomDictionary;
        }
    }
}

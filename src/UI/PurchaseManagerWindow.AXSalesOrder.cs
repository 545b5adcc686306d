/*
 * Builds the files a purchase produces: a KCD XML document saved under a working folder or a path
 * the user picks, and an AX sales-order XML export built from the open design tabs.
 * GenerateAXSalesOrderOutput asks for a target file and reads header and attachment values from
 * AXSalesOrderData. It then walks every design tab, giving each structure tab or component a
 * running line number. It sorts components into post, product and variant dictionaries that
 * converter methods turn into XML blocks. The two GetAXPartNumber overloads build a post part
 * number from the post's file name, system type, dependent items and the tab's post material.
 * SaveKCDFile reports a refused manual overwrite by returning "Save", and an empty string
 * otherwise.
 */
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Writes the KCD document in one of four ways chosen by manualSave and whether the target
        /// exists. An automatic save builds the path as KCD_WORK_Path + name + ".kcd" by plain
        /// concatenation, so the work path must already end with a separator. A manual save treats
        /// KCD_Filename as the full path the user chose. Only the automatic paths set _CanClose and
        /// record the name on the purchase. Returns "Save" when a manual save would overwrite an
        /// existing file, and an empty string in every other case, including the automatic-save
        /// error.
        /// </summary>
        private string SaveKCDFile(bool manualSave, string KCD_Filename, XDocument xDocument, PurchasesExt purchase)
        {
            // Chooses between writing an encrypted file through a temporary copy and saving the
            // XML straight to the target; it is set to false here, so each branch below saves
            // plain XML.
            bool ENCRYPT_KCD_FILE = false;
            // The working folder is created on demand so the automatic saves below can write into
            // it; manual saves use their own path and do not depend on this folder.
            if (!System.IO.Directory.Exists(PDU.Instance.KCD_WORK_Path))
                System.IO.Directory.CreateDirectory(PDU.Instance.KCD_WORK_Path);

            // Automatic save with a free name: the document is written under the name exactly as
            // given.
            if (!manualSave && !System.IO.File.Exists(PDU.Instance.KCD_WORK_Path + KCD_Filename + ".kcd"))
            {
                string KCDFilePath = PDU.Instance.KCD_WORK_Path + KCD_Filename + ".kcd";

                if (ENCRYPT_KCD_FILE)  // encrypted
                {
                    // Encryption works file-to-file, so the XML is first saved to a fixed
                    // temporary file and then encrypted into the real target.
                    string tempFilePath = PDU.Instance.LocalApplicationDataPath + @"\Temp\tempKCD.kcd";
                    // A leftover temporary file from an earlier save is removed first; a failed
                    // delete is ignored and the Save below then overwrites or fails on its own.
                    if (System.IO.File.Exists(tempFilePath))
                    {
                        try
                        {
                            System.IO.File.Delete(tempFilePath);
                        }
                        catch { }
                    }

                    xDocument.Save(tempFilePath);

                    System.IO.FileInfo tempFileInfo = new System.IO.FileInfo(tempFilePath);
                    // The key is produced at run time from an encrypted string and a salt and is
                    // passed straight to the file encryption.
                    string secretKey = Utilities.Security.Decrypt("<ENCRYPTED_KCD_KEY>", Utilities.GALMELIN_Quavivan.Salt);
                    Utilities.AES.EncryptFile(tempFilePath, KCDFilePath, secretKey);
                    System.IO.FileInfo KCDFileInfo = new System.IO.FileInfo(KCDFilePath);
                    // The temporary plain copy is deleted only when the encrypted target has
                    // content, so a failed or empty encryption leaves the plain XML behind. Delete
                    // errors are swallowed.
                    if (KCDFileInfo.Length > 0)
                    {
                        try
                        {
                            System.IO.File.Delete(tempFilePath);
                        }
                        catch { }
                    }
                }
                else               // not encrypted
                {
                    xDocument.Save(KCDFilePath);
                }

                // Common finish for a successful automatic save: refresh the layout, log to the
                // console and restore the normal cursor.
                this.UpdateLayout();
                System.Console.WriteLine(string.Format("{0} saved successfully.", KCD_Filename));
                this.Cursor = Cursors.Arrow;
                // Marks the window as allowed to close now that the KCD file is on disk.
                _CanClose = true;
                // The purchase keeps the bare name without folder or extension. In the collision
                // branch below this includes the added "_" suffix.
                purchase.KCDFilename = KCD_Filename;
            }
            else if (!manualSave && System.IO.File.Exists(PDU.Instance.KCD_WORK_Path + KCD_Filename + ".kcd"))
            {
                // The automatic target already exists, so a 14-character string made from the
                // listed characters is appended to the name to get a second candidate.
                string idStr = StringUtilities.CreateString("ABCDEFGHIJKLMNOPQRTSTUVWXYZ0123456789", 14);
                // Only one extra candidate is tried; if that name is also taken, the error message
                // below is shown and neither the purchase nor _CanClose changes.
                if (!System.IO.File.Exists(PDU.Instance.KCD_WORK_Path + KCD_Filename + "_" + idStr + ".kcd"))
                {
                    // The suffixed name replaces KCD_Filename, so the log line and
                    // purchase.KCDFilename below both use it. For example, "ORDER" becomes
                    // "ORDER_" followed by the 14 characters.
                    KCD_Filename = KCD_Filename + "_" + idStr;     // to make filename unique

                    string KCDFilePath = PDU.Instance.KCD_WORK_Path + KCD_Filename + ".kcd";
                    if (ENCRYPT_KCD_FILE)  // encrypted
                    {
                        string tempFilePath = PDU.Instance.LocalApplicationDataPath + @"\Temp\tempKCD.kcd";
                        if (System.IO.File.Exists(tempFilePath))
                        {
                            try
                            {
                                System.IO.File.Delete(tempFilePath);
                            }
                            catch { }
                        }

                        xDocument.Save(tempFilePath);

                        System.IO.FileInfo tempFileInfo = new System.IO.FileInfo(tempFilePath);
                        string secretKey = Utilities.Security.Decrypt("<ENCRYPTED_KCD_KEY>", Utilities.GALMELIN_Quavivan.Salt);
                        Utilities.AES.EncryptFile(tempFilePath, KCDFilePath, secretKey);
                        System.IO.FileInfo KCDFileInfo = new System.IO.FileInfo(KCDFilePath);
                        if (KCDFileInfo.Length > 0)
                        {
                            try
                            {
                                System.IO.File.Delete(tempFilePath);
                            }
                            catch { }
                        }
                    }
                    else               // not encrypted
                    {
                        xDocument.Save(KCDFilePath);
                    }

                    this.UpdateLayout();
                    System.Console.WriteLine(string.Format("{0} saved successfully.", KCD_Filename));
                    this.Cursor = Cursors.Arrow;
                    _CanClose = true;
                    purchase.KCDFilename = KCD_Filename;
                }
                else
                {
                    // Nothing is written in this case, and the method still returns an empty
                    // string.
                    System.Windows.MessageBox.Show("KCD File Error, Cannot save KCD file!");
                }
            }
            else if (manualSave && !System.IO.File.Exists(KCD_Filename))
            {
                // Manual save to a new path: same encrypted and plain options, but the target is
                // the user's path as given, with no folder or extension added.
                if (ENCRYPT_KCD_FILE)  // encrypted
                {
                    string tempFilePath = PDU.Instance.LocalApplicationDataPath + @"\Temp\tempKCD.kcd";
                    if (System.IO.File.Exists(tempFilePath))
                    {
                        try
                        {
                            System.IO.File.Delete(tempFilePath);
                        }
                        catch { }
                    }

                    xDocument.Save(tempFilePath);

                    System.IO.FileInfo tempFileInfo = new System.IO.FileInfo(tempFilePath);
                    string secretKey = Utilities.Security.Decrypt("<ENCRYPTED_KCD_KEY>", Utilities.GALMELIN_Quavivan.Salt);
                    // The user's path is the encryption target here, and its length decides below
                    // whether the temporary copy is removed.
                    Utilities.AES.EncryptFile(tempFilePath, KCD_Filename, secretKey);
                    System.IO.FileInfo KCDFileInfo = new System.IO.FileInfo(KCD_Filename);
                    if (KCDFileInfo.Length > 0)
                    {
                        try
                        {
                            System.IO.File.Delete(tempFilePath);
                        }
                        catch { }
                    }
                }
                else               // not encrypted
                {
                    xDocument.Save(KCD_Filename);
                }

                // A manual save only logs and resets the cursor; it does not set _CanClose or
                // update the purchase.
                this.UpdateLayout();
                System.Console.WriteLine(string.Format("{0} saved successfully.", KCD_Filename));
                this.Cursor = Cursors.Arrow;
            }
            else if (manualSave && System.IO.File.Exists(KCD_Filename))
            {
                // Existing manual targets are never overwritten; FileInfo is used only to show the
                // full resolved path in the message.
                System.IO.FileInfo fi = new System.IO.FileInfo(KCD_Filename);
                System.Windows.MessageBox.Show(string.Format("Cannot save KCD file over the existing filename:\n{0}\n\nPlease try again and enter a unique filename.", fi.FullName),
                             "KCD File Save Error");
                // "Save" is the only non-empty return value and reports that the manual save was
                // refused.
                return "Save";
            }

            return string.Empty;
        }

        private string GetAccountNumFromAbbrev(string repabbrev)
        {
            return string.Empty;
        }

        /// <summary>
        /// Asks for an .xml target and builds a SalesOrder document: a header, an Attachments
        /// element and a SalesOrderLine holding Structure, PCM, PreDefinedVariant and Product
        /// blocks in that order, each block only if it has content. When comments is true, the
        /// converters and the header get comment nodes. Header values come from AXSalesOrderData
        /// built on the _MainWindow field, while mw is passed only to the structure-block
        /// conversion. Any exception after the dialog is reported in a message box, and no file is
        /// saved.
        /// </summary>
        public void GenerateAXSalesOrderOutput(MainWindow mw, bool comments)
        {
            bool? result = false;

            bool isValidOutput = true;

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

            dlg.Filter = "XML Files |*.xml";
            dlg.RestoreDirectory = true;
            // Suggests the project number with all spaces removed as the default file name.
            dlg.FileName = ProjectProperties.Instance.ProjectNumber.Replace(" ", "");

            // If the dialog throws with the suggested name, it is shown once more with an empty
            // file name; an exception from that second attempt is not caught here.
            try
            {
                result = dlg.ShowDialog();
            }
            catch
            {
                dlg.FileName = string.Empty;
                result = dlg.ShowDialog();
            }

            string theFileName = string.Empty;

            // Only an OK result (true) continues; Cancel or a closed dialog gives false and the
            // method ends without output.
            if (result == true)
            {
                theFileName = dlg.FileName;
                try
                {
                    if (dlg.FileName != string.Empty)
                    {
                        XDocument xDocOutput = new XDocument();

                        AXSalesOrderData salesOrderData = new AXSalesOrderData(_MainWindow, this);
                        // An empty customer account ends the export silently: no file is written
                        // and no message is shown, even though a file name was chosen.
                        if ( salesOrderData.CustAccount == string.Empty ) return;

                        XElement xSalesOrderElement = new XElement("SalesOrder",
                                                                    new XElement("CustomerReference", salesOrderData.CustomerReference),
                                                                    new XElement("Custaccount", salesOrderData.CustAccount),
                                                                    new XElement("CustGroup", salesOrderData.CustGroup),
                                                                    new XElement("DlvMode", salesOrderData.DlvMode),
                                                                    new XElement("DlvTerm", salesOrderData.DlvTerm),
                                                                    new XElement("CurrencyCode", salesOrderData.CurrencyCode),
                                                                    new XElement("ProjectType", salesOrderData.ProjectType),
                                                                    new XElement("LanguageId", salesOrderData.LanguageId),
                                                                    new XElement("DlvReason", salesOrderData.DlvReason),
                                                                    new XElement("SalesGroup", salesOrderData.SalesGroup),
                                                                    new XElement("SalesUnitId", salesOrderData.SalesUnitId),
                                                                    new XElement("TaxGroup", salesOrderData.TaxGroup),
                                                                    new XElement("URL", salesOrderData.URL),
                                                                    new XElement("ReceiptDateRequested", salesOrderData.ReceiptDateRequested),
                                                                    new XElement("ShippingDateRequested", salesOrderData.ShippingDateRequested),
                                                                    new XElement("CustomerRequisition", salesOrderData.CustomerRequisition),
                                                                    new XElement("DeliveryName", salesOrderData.DeliveryName),
                                                                    new XElement("DeliveryAddress", salesOrderData.DeliveryAddress),
                                                                    new XElement("DeliveryStreet", salesOrderData.DeliveryStreet),
                                                                    new XElement("DeliveryZipCode", salesOrderData.DeliveryZipCode),
                                                                    new XElement("DeliveryCity", salesOrderData.DeliveryCity),
                                                                    new XElement("DeliveryCounty", salesOrderData.DeliveryCounty),
                                                                    new XElement("DeliveryState", salesOrderData.DeliveryState),
                                                                    new XElement("DeliveryCountryRegionId", salesOrderData.DeliveryCountryRegionId),
                                                                    new XElement("PaymentTerms", salesOrderData.PaymentTerms),
                                                                    new XElement("SalesResponsibleFirstName", salesOrderData.SalesResponsibleFirstName),
                                                                    new XElement("SalesResponsibleLastName", salesOrderData.SalesResponsibleLastName),
                                                                    new XElement("SalesTakerFirstName", salesOrderData.SalesTakerFirstName),
                                                                    new XElement("SalesTakerLastName", salesOrderData.SalesTakerLastName),
                                                                    new XElement("Freight", salesOrderData.Freight)
                                                                    );
                        // The optional "Notes" comment is added after the header fields and before
                        // Attachments, so it appears between them in the saved XML.
                        if (comments)
                            xSalesOrderElement.Add(new XComment("Notes"));

                        XElement xAttachmentElement = new XElement("Attachments",
                                                                    new XElement("LineNumber", salesOrderData.AttachmentLineNumber),
                                                                    new XElement("CustomerReference", salesOrderData.AttachmentCustomerReference),
                                                                    new XElement("AttachmentType", salesOrderData.AttachmentType),
                                                                    new XElement("AttachmentNotes", salesOrderData.AttachmentNotes),
                                                                    new XElement("AttachmentNoteRestriction", salesOrderData.AttachmentNoteRestriction),
                                                                    new XElement("AttachmentNotesMemo", salesOrderData.AttachmentNotesMemo)
                                                                    );
                        // Attachments is added as a single child element of SalesOrder, and
                        // SalesOrderLine is appended after it further down.
                        xSalesOrderElement.Add(xAttachmentElement);

                        // One counter numbers structure lines and components alike, so every key
                        // across the dictionaries below is unique. Following order of insertion,
                        // the counter runs tab by tab, component by component. For example, a
                        // structure tab takes 1 and two components of the next tab take 2 and 3.
                        int lineCounter = 1;
                        // Structure tabs become finished XML right away; other components are
                        // collected here, keyed by line number, for the block converters.
                        Dictionary<int, XElement> xStructureLineDict = new Dictionary<int, XElement>();
                        Dictionary<int, Component2D> post2DDict = new Dictionary<int, Component2D>();
                        Dictionary<int, Component2D> product2DDict = new Dictionary<int, Component2D>();
                        Dictionary<int, Component2D> variant2DDict = new Dictionary<int, Component2D>();

                        // Records the source design tab for each component line number; it is
                        // filled alongside post2DDict and product2DDict.
                        Dictionary<int, DesignTabInformation> designTabForComponentDictionary = new Dictionary<int, DesignTabInformation>();

                        // The blocks start empty so the content checks below still work when no
                        // non-structure tab exists and the converters are never called.
                        XElement xProductLine = new XElement("ProductBlock");
                        XElement xPreDefinedVariantBlock = new XElement("PreDefinedVariantBlock");
                        XElement xPCMBlock = new XElement("PCMBlock");

                        XElement xSalesOrderLine = new XElement("SalesOrderLine");
                        foreach (DesignTabInformation designTab in _MainWindow.PurchasesDesignTabDictionary.Values)
                        {
                            // Comparison is case-insensitive through ToUpper, so "Structure" and
                            // "STRUCTURE" both take the structure path.
                            if (designTab.ProductType.ToUpper() == "STRUCTURE")
                            {
                                // Each structure tab becomes one block line built by
                                // ConvertDesignTabDataToStructureBlock and uses up one line
                                // number.
                                XElement xStructureBlockLine = ConvertDesignTabDataToStructureBlock(mw, designTab, lineCounter, comments);
                                xStructureLineDict.Add(lineCounter, xStructureBlockLine);
                                lineCounter++;
                            }
                            else
                            {
                                foreach (Component2D originalComponent2d in designTab.DesignTabComponentList.Values)
                                {
                                    // Null entries in the tab's component list are skipped and
                                    // take no line number.
                                    if (originalComponent2d != null)
                                    {
                                        Component2D component2d = originalComponent2d;
                                        // The tab is stored on the component before
                                        // designTabForComponentDictionary reads it back through
                                        // component2d.DesignTab.
                                        component2d.DesignTab = designTab;
                                        // A component is expanded into its sub-components only
                                        // when it is a known sub-assembly with more than one
                                        // sub-component; with one or none it is handled as a plain
                                        // component in the else branch.
                                        if (PD_SubAssembliesDictionary.ContainsKey(component2d.PartNumber) &&
                                             PD_SubAssembliesDictionary[component2d.PartNumber].SubComponentList.Count > 1)
                                        {
                                            PlayDesignerSubAssemblies subAssembly = PD_SubAssembliesDictionary[component2d.PartNumber];

                                            foreach (PlayDesignerSubComponents SubComponents in subAssembly.SubComponentList)
                                            {
                                                // Sub-components whose part number contains "S-"
                                                // anywhere go to the post (PCM) dictionary, all
                                                // others to the product dictionary; both get the
                                                // same fields.
                                                if (SubComponents.PartNumber.Contains("S-"))
                                                {
                                                    // Each sub-component is exported as a new line that
                                                    // keeps the parent's FileName. QtyOverride is the
                                                    // listed quantity minus one, so a quantity of 3
                                                    // gives 2. The description lookup requires the part
                                                    // number to be present in
                                                    // PD_SubComponentsDictionary, or an exception ends
                                                    // the export through the outer catch.
                                                    Component2D SubComponents_component2d = new Component2D
                                                    {
                                                        PartNumber = SubComponents.PartNumber,
                                                        Name = "SUB_COMPONENT",
                                                        ExportDescription = PD_SubComponentsDictionary[SubComponents.PartNumber].Description,
                                                        ExportPartNumber = SubComponents.PartNumber,
                                                        QtyOverride = Convert.ToInt32(SubComponents.Qty - 1),
                                                        FileName = component2d.FileName
                                                    };
                                                    post2DDict.Add(lineCounter, SubComponents_component2d);
                                                    designTabForComponentDictionary.Add(lineCounter, component2d.DesignTab);
                                                    lineCounter++;
                                                }
                                                else
                                                {
                                                    Component2D SubComponents_component2d = new Component2D
                                                    {
                                                        PartNumber = SubComponents.PartNumber,
                                                        Name = "SUB_COMPONENT",
                                                        ExportDescription = PD_SubComponentsDictionary[SubComponents.PartNumber].Description,
                                                        ExportPartNumber = SubComponents.PartNumber,
                                                        QtyOverride = Convert.ToInt32(SubComponents.Qty - 1),
                                                        FileName = component2d.FileName
                                                    };
                                                    product2DDict.Add(lineCounter, SubComponents_component2d);
                                                    designTabForComponentDictionary.Add(lineCounter, component2d.DesignTab);
                                                    lineCounter++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A component without prefixes is a product line; any
                                            // prefix sends it to the post dictionary.
                                            List<string> component2dPrefixes = GetPrefixesForComponent2D(designTab, component2d);

                                            if (component2dPrefixes.Count == 0)
                                            {
                                                product2DDict.Add(lineCounter, component2d);
                                                designTabForComponentDictionary.Add(lineCounter, component2d.DesignTab);
                                                lineCounter++;
                                            }
                                            else if (component2d.PartNumber.Substring(0, 2) == "S-" || component2dPrefixes.Count > 0)
                                            {
                                                // Reached whenever at least one prefix was found;
                                                // the part-number test in the condition is evaluated
                                                // first, so the part number needs at least two
                                                // characters.
                                                post2DDict.Add(lineCounter, component2d);
                                                designTabForComponentDictionary.Add(lineCounter, component2d.DesignTab);
                                                lineCounter++;
                                            }
                                        }
                                    }
                                }

                                // The converters run after each non-structure tab, but the
                                // dictionaries are shared across tabs. Each rebuild therefore
                                // covers every component collected so far, and the last rebuild is
                                // the one added to the output.
                                xProductLine = ConvertComponent2DListToProductBlock(product2DDict, comments);
                                xPreDefinedVariantBlock = ConvertComponent2DToPreDefinedVariantBlock(variant2DDict, comments);
                                xPCMBlock = ConvertComponent2DToPCMBlock(post2DDict, comments);
                            }
                        }

                        #region Post
                        // Structure lines are added in insertion order inside one StructureBlock,
                        // placed first in SalesOrderLine.
                        if (xStructureLineDict.Count > 0)
                        {
                            XElement xStructureBlockNode = new XElement("StructureBlock");

                            foreach (XElement xStructureBlockNodeLine in xStructureLineDict.Values)
                            {
                                xStructureBlockNode.Add(xStructureBlockNodeLine);
                            }

                            xSalesOrderLine.Add(xStructureBlockNode);
                        }


                        // A block is added only if it holds at least one descendant node, so empty
                        // blocks are left out of the XML.
                        if (xPCMBlock.Descendants().Count() > 0)
                        {
                            xSalesOrderLine.Add(xPCMBlock);
                        }

                        if (xPreDefinedVariantBlock.Descendants().Count() > 0)
                        {
                            xSalesOrderLine.Add(xPreDefinedVariantBlock);
                        }

                        if (xProductLine.Descendants().Count() > 0)
                        {
                            xSalesOrderLine.Add(xProductLine);
                        }

                        xSalesOrderElement.Add(xSalesOrderLine);
                        #endregion

                        xDocOutput.Add(xSalesOrderElement);

                        // isValidOutput is true as set above, so the document is saved to the
                        // chosen file.
                        if (isValidOutput)
                        {
                            xDocOutput.Save(theFileName);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("PlayDesigner cannot produce the AX output file because your KCD file contains missing material colors in your DesignTab(s). In 3D Mode, please select a color swatch from the color expanders marked red in the Colors Panel. When all missing material colors are eliminated, you will be able to produce the AX output normally.",
                            "Cannot Produce AX Output File", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while building or saving, such as a missing dictionary key, ends
                    // here and shows the exception message.
                    System.Windows.MessageBox.Show(string.Format("Cannot produce the AX output file:\n{0}", ex.Message),
                    "Cannot Produce AX Output File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Static form of the post part-number builder taking the main window as a parameter; here
        /// only "RV5" takes the direct-height branch. The result is "S-10" followed directly by a
        /// height code, then "-", the system type and a suffix, plus "A" for aluminum in the first
        /// branch. For example, system type "R7" with a file-name height value of 55, no "F", no
        /// "-SM", no dependents and non-aluminum posts gives "S-1008-R7".
        /// </summary>
        public static string GetAXPartNumber(MainWindow mw, DesignTabInformation dt, Component2D post2D)
        {
            string result = string.Empty;

            List<string> getHeightFromFilenameList = new List<string>() { "RV5" };  // determines if system post height is >= 100

            // System types outside the list derive the height code from the file name through a
            // formula and may switch to a feet count; listed ones use the direct height.
            if (!getHeightFromFilenameList.Contains(post2D.SystemType))
            {
                string _S = "S-10";
                // Integer division truncates: a file-name height value of 55 gives (55 + 41) / 12
                // = 8, and 50 gives 91 / 12 = 7.
                int fullInchesHeight = (Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, false) + 41) / 12;
                int fullFeetHeight = 0;
                // Contains is case-sensitive and matches "F" anywhere in the file name, not only a
                // separate "-F-" piece.
                if (post2D.FileName.Contains("F"))
                {
                    // Takes the sixth dash-separated piece; for the sample name shown, the pieces
                    // are R, 7, OQ, F, 1, 000, so the value is 0. A name with fewer than six
                    // pieces throws here.
                    List<string> filenamePieces = post2D.FileName.Split('-').ToList();
                    fullFeetHeight = Convert.ToInt32(filenamePieces[5]); // FileName like R-7-OQ-F-1-000-000-033_000-013_000-000_000_040
                }
                // Pads the inch-based code to two digits: 8 becomes "08", 12 stays "12".
                string height = fullInchesHeight < 10 ? string.Format("0{0}", fullInchesHeight) : fullInchesHeight.ToString();
                string system = post2D.SystemType;
                // "---" marks a suffix that is not yet set; it is cleared to empty before
                // formatting if nothing replaced it.
                string suffix = "---";
                if (post2D.FileName.Contains("-SM")) suffix = "SM";
                // Each dependent item can add a suffix looked up by its file name in
                // FilenameSuffixDictionary. The first match replaces the placeholder, and later
                // matches are appended.
                List<Component2D> postsDependencyList = GetDependentItemsForPostID(dt, post2D.ID);
                foreach (Component2D componore in postsDependencyList)
                {
                    // While no suffix is set, a dependent with no dictionary entry gives "F" for a
                    // Posts-family post whose file name contains "F". Once a suffix exists, the
                    // same case appends another "F" for each such dependent.
                    if ((suffix == string.Empty || suffix == "---"))
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                            suffix = mw.FilenameSuffixDictionary[componore.FileName];
                        else
                            if (post2D.Family == "Posts" && post2D.FileName.Contains("F"))
                            suffix = "F";
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                        {
                            suffix += mw.FilenameSuffixDictionary[componore.FileName];
                        }
                        else if (post2D.Family == "Posts" && post2D.FileName.Contains("F")) suffix += "F";

                    }
                }
                // Aluminum posts get "A" appended to the suffix, or "A" replaces the placeholder.
                // The material value below also becomes "A", so both are written into the result.
                if (dt.PostMaterial != string.Empty && dt.PostMaterial == "Aluminum")
                {
                    if (suffix != "---") suffix += "A";
                    else suffix = "A";
                }
                string material = dt.PostMaterial == "Aluminum" ? "A" : "";
                if (suffix == "---") suffix = string.Empty;
                // File names containing "F" replace the inch code with the feet count padded to
                // three digits: 7 becomes "007", 42 becomes "042", and 120 stays "120".
                if (post2D.FileName.Contains("F"))
                {
                    height = fullFeetHeight < 10 ? string.Format("00{0}", fullFeetHeight) : fullFeetHeight < 100 ? string.Format("0{0}", fullFeetHeight) : fullFeetHeight.ToString();
                }
                result = string.Format("{0}{1}-{2}{3}{4}", _S, height, system, suffix, material);
            }
            else
            {
                string _S = "S-10";
                // Listed system types use the height from the file name directly, padded to three
                // digits below 100: 96 becomes "096". A value below 10 gets only one leading zero,
                // so 5 becomes "05".
                int fullInchesHeight = Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, true);
                string height = fullInchesHeight < 100 ? string.Format("0{0}", fullInchesHeight) : fullInchesHeight.ToString();
                string system = post2D.SystemType;
                string suffix = "---";
                if (post2D.FileName.Contains("-SM")) suffix = "SM";
                List<Component2D> postsDependencyList = GetDependentItemsForPostID(dt, post2D.ID);
                foreach (Component2D componore in postsDependencyList)
                {
                    // In this branch the suffix comes only from "-SM" and dictionary matches of
                    // dependents; no "F" or aluminum letters are added.
                    if (suffix == string.Empty || suffix == "---")
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName)) suffix = mw.FilenameSuffixDictionary[componore.FileName];
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                        {
                            suffix += mw.FilenameSuffixDictionary[componore.FileName];
                        }

                    }
                }
                if (suffix == "---") suffix = string.Empty;
                // No material field is added here, so aluminum posts of these system types get the
                // same format as other posts.
                result = string.Format("{0}{1}-{2}{3}", _S, height, system, suffix);
            }
            return result;
        }

        /// <summary>
        /// Instance form of the post part-number builder using the _MainWindow field for suffix
        /// lookups. It treats "RV5", "RH5" and "RH3" as direct-height system types, where the
        /// static overload treats only "RV5" that way. So an "RH5" or "RH3" post can get a
        /// different height code from each overload.
        /// </summary>
        public string GetAXPartNumber(DesignTabInformation dt, Component2D post2D)
        {
            string result = string.Empty;

            List<string> getHeightFromFilenameList = new List<string>() { "RV5", "RH5", "RH3" };  // determines if system post height is >= 100

            if (!getHeightFromFilenameList.Contains(post2D.SystemType))
            {
                string _S = "S-10";
                int fullInchesHeight = (Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, false) + 41) / 12;
                int fullFeetHeight = 0;
                if (post2D.FileName.Contains("F"))
                {
                    List<string> filenamePieces = post2D.FileName.Split('-').ToList();
                    fullFeetHeight = Convert.ToInt32(filenamePieces[5]); // FileName like R-7-OQ-F-1-000-000-033_000-013_000-000_000_040
                }
                string height = fullInchesHeight < 10 ? string.Format("0{0}", fullInchesHeight) : fullInchesHeight.ToString();
                string system = post2D.SystemType;
                // Suffix lookups read FilenameSuffixDictionary from the window's own main-window
                // reference instead of a passed-in one.
                MainWindow mw = _MainWindow;
                string suffix = "---";
                if (post2D.FileName.Contains("-SM")) suffix = "SM";
                List<Component2D> postsDependencyList = GetDependentItemsForPostID(dt, post2D.ID);
                foreach (Component2D componore in postsDependencyList)
                {
                    if ((suffix == string.Empty || suffix == "---"))
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                            suffix = mw.FilenameSuffixDictionary[componore.FileName];
                        else
                            if (post2D.Family == "Posts" && post2D.FileName.Contains("F"))
                            suffix = "F";
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                        {
                            suffix += mw.FilenameSuffixDictionary[componore.FileName];
                        }
                        else if (post2D.Family == "Posts" && post2D.FileName.Contains("F")) suffix += "F";

                    }
                }
                if (dt.PostMaterial != string.Empty && dt.PostMaterial == "Aluminum")
                {
                    if (suffix != "---") suffix += "A";
                    else suffix = "A";
                }
                // As in the static overload, aluminum adds "A" both to the suffix and as the
                // trailing material value.
                string material = dt.PostMaterial == "Aluminum" ? "A" : "";
                if (suffix == "---") suffix = string.Empty;
                if (post2D.FileName.Contains("F"))
                {
                    // Same feet-count padding as the static overload: 7 becomes "007", 42 becomes
                    // "042".
                    height = fullFeetHeight < 10 ? string.Format("00{0}", fullFeetHeight) : fullFeetHeight < 100 ? string.Format("0{0}", fullFeetHeight) : fullFeetHeight.ToString();
                }
                result = string.Format("{0}{1}-{2}{3}{4}", _S, height, system, suffix, material);
            }
            else
            {
                string _S = "S-10";
                int fullInchesHeight = Utilities.Utilities.GetPostHeightfromFilename(post2D.FileName, true);
                // Direct height padded to three digits below 100, for example 96 becomes "096";
                // values of 100 and up are used as they are.
                string height = fullInchesHeight < 100 ? string.Format("0{0}", fullInchesHeight) : fullInchesHeight.ToString();
                string system = post2D.SystemType;
                MainWindow mw = _MainWindow;
                string suffix = "---";
                if (post2D.FileName.Contains("-SM")) suffix = "SM";
                List<Component2D> postsDependencyList = GetDependentItemsForPostID(dt, post2D.ID);
                foreach (Component2D componore in postsDependencyList)
                {
                    if (suffix == string.Empty || suffix == "---")
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName)) suffix = mw.FilenameSuffixDictionary[componore.FileName];
                    }
                    else
                    {
                        if (mw.FilenameSuffixDictionary.ContainsKey(componore.FileName))
                        {
                            suffix += mw.FilenameSuffixDictionary[componore.FileName];
                        }

                    }
                }
                if (suffix == "---") suffix = string.Empty;
                // Format without a material value; the suffix is empty when neither "-SM" nor any
                // dependent lookup set it.
                result = string.Format("{0}{1}-{2}{3}", _S, height, system, suffix);
            }

            return result;
        }
    }
}

/*
 * Reads each design tab held by the main window and turns it into a DesignTabInformation entry in
 * _DesignTabDictionary. Each tab's XML is read in a fixed order: header attributes and design-lock
 * data, then price overrides and Component2D elements, then StructureProperties and ColorCounts
 * counts, then GetDesignTabCounts, then an optional thumbnail card in DesignTabImagesWp. The
 * structure number is recorded under the purchase's KCD filename in KCDStructureIndex. A key that
 * is already taken gets a random suffix, so loading the same tab again adds a new entry instead of
 * replacing the old one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using GraphicsHelper;
using Microsoft.Win32;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using Component2D = PurchaseManager.DataStructures.Component2D;
using Path = System.IO.Path;
using PDU = PurchaseManager.Utilities.Utilities;
using CAS = GraphicsHelper.Converter;

namespace PurchaseManager.UI.Forms {
  /// <summary>
  /// Interaction logic for FreightQuoteWindow.xaml
  /// </summary>
  public partial class FreightQuoteWindow : Window {
    /// <summary>
    /// Builds WPF elements and adds them to DesignTabImagesWp and KCDContentControl, so it must run
    /// on the window's UI thread. Any exception not caught inside the per-tab blocks leaves the
    /// method, and tabs that come later in the dictionary are not loaded.
    /// </summary>
    private void LoadKCD(PurchasesExt purchase, List<PurchasesDetailExt> PurchasesDetailList) {
      //Get KCD filename
      string kcdFilename = purchase.KCDFilename;

      // Load Design Tab Information
      if (_MainWindow.PurchasesDesignTabDictionary.Count > 0) {
        // Each dictionary value supplies the tab's XElement p. Every value read below comes from p
        // and its child elements.
        foreach (var designtab in _MainWindow.PurchasesDesignTabDictionary) {
          int dt_number = 0;

          // Load Design Tab Information
          XElement p = designtab.Value.DesignTabXElement;
          // q holds only the direct children of the tab element. Their order matters, because
          // dt_nodes[0] is treated as the header that carries the structure attributes.
          var q = from elem1 in p.Elements()
            select elem1;

          // The list is created only once per KCD filename. Later tabs from the same file add
          // their structure numbers to it.
          if (!KCDStructureIndex.ContainsKey(kcdFilename)) {
            KCDStructureIndex.Add(kcdFilename, new List<string>());
          }

          // Load Design Tab attribute information
          DesignTabInformation dti = new DesignTabInformation();

          // An empty tab element makes dt_nodes[0] throw ArgumentOutOfRangeException, and this
          // call is not wrapped in a try.
          var dt_nodes = q.ToList();

          // Load DesignTab information into dictionary
          {
            // Load all attributes from design tab into dictionary
            var attributes = dt_nodes[0].Attributes().ToList();
            // Only DrawnBy gets a default below. The indexer reads of AgeRange, StructureNumber,
            // SystemType, ProductType, MountingType, UseZoneWidth and UseZoneLength throw
            // KeyNotFoundException when the header lacks them.
            var attributeList = new Dictionary<string, string>();

            //Load attributes into a dictionary from design tab
            foreach (XAttribute attr in attributes) {
              attributeList.Add(attr.Name.ToString(), attr.Value);
            }

            //Set drawnby if no value
            if (!attributeList.ContainsKey("DrawnBy")) {
              attributeList.Add("DrawnBy", "---");
            }

            XElement desingLockNode = null;
            //Determine if DesignLock Exists
            foreach (XElement node in dt_nodes) {
              // The name is compared in upper case, so "DesignLock" or "designlock" both match.
              // Only the first matching child is used.
              if (node.Name.ToString().ToUpper() == "DESIGNLOCK") {
                desingLockNode = node;
                break;
              }
            }

            //Load attributes into a dictionary from designlock if it exist
            List<XAttribute> designlockattributes = new List<XAttribute>();

            //Get a list of all the design lock attributes
            if (desingLockNode != null) {
              designlockattributes = desingLockNode.Attributes().ToList();
              //Set the Design Lock Element in the new DesignTabInformation
              dti.DesignLockElement = desingLockNode;
            }

            // These values are copied as raw text. Friendly text is produced later, when the card
            // is built.
            dti.AgeRange = attributeList["AgeRange"];
            dti.StructureNumber = attributeList["StructureNumber"];
            // Takes the value of the tab element's own first attribute, whatever its name. The
            // same value is assigned again after the design-lock block.
            dti.StructureName = p.Attributes().First().Value;

            // Keeps each structure number only once per KCD file, so reloading the same tab does
            // not duplicate it in the index.
            if (!KCDStructureIndex[kcdFilename].Contains(dti.StructureNumber)) {
              KCDStructureIndex[kcdFilename].Add(dti.StructureNumber);
            }

            dti.DrawnBy = attributeList["DrawnBy"];
            dti.SystemType = attributeList["SystemType"];
            dti.ProductType = attributeList["ProductType"];

            // The comparison ignores case. For example, a ProductType of "Shade" forces SystemType
            // to "None", while "structure" keeps the value read from the header.
            if (dti.ProductType.ToUpper() != "STRUCTURE") dti.SystemType = "None";

            dti.MountingType = attributeList["MountingType"];



            //Round UseZone values
            var useZoneWidthText = attributeList["UseZoneWidth"];
            var useZoneLengthText = attributeList["UseZoneLength"];

            var roundedWidth = Math.Ceiling(Convert.ToDouble(useZoneWidthText));
            var roundedLength = Math.Ceiling(Convert.ToDouble(useZoneLengthText));

            dti.UseZone = $"{roundedWidth}' x {roundedLength}'";

            //Determine if designlock exists
            //Attributes: Age, Day, SessionID, UserID
            var AgeEncrypted = string.Empty;
            var DateTimeEncrypted = string.Empty;

            //Design Lock logic
            if (designlockattributes.Count > 0) {
              // Only the first attribute is checked for emptiness. The lock attributes are then
              // read by position: index 0 as the age value and index 1 as the date, whatever their
              // names.
              if (designlockattributes[0].Value.ToString() != "") {
                // Any failure in this block is swallowed by the empty catch at its end, including
                // a failed decryption, a bad number or a missing second attribute. The tab then
                // keeps its default lock fields and shows as "Unlocked". It shows as locked only
                // while the lock time plus _MainWindow.LockDuration days is at or after the
                // current server time. For example, a lock set 3 days ago with a 7-day duration is
                // Locked.
                try {
                  //Get the password for DesignLock attributes
                  var designlockpassword = Security.Decrypt("<DESIGN_LOCK_PASSWORD_CIPHERTEXT>", $"{DataStructures.PDU.Instance.Salt}inc");

                  //Get ID from xml
                  var ageEncrypted = designlockattributes[0].Value;

                  //Decrypt ID
                  var age = Security.Decrypt(ageEncrypted, designlockpassword);


                  //Convert decrypted value into string array
                  if (age != string.Empty) {
                    // Keeps only the text before the first '~'. For example, "1250~abc" gives
                    // "1250", which is then formatted by ConvertToCurrencyText. Text that is not a
                    // number throws, and the outer catch handles it.
                    var ageDec = age.Split(new char[] {'~'});
                    var age1Decrypted = ageDec[0];

                    //Set Age
                    AgeEncrypted = StringUtilities.ConvertToCurrencyText(Convert.ToDouble(age1Decrypted));
                  }

                  //Get the encrypted DateTime from design lock attribute
                  var dtEncrypted = designlockattributes[1].Value;

                  //Decrypt the Date and Time
                  var dt = Security.Decrypt(dtEncrypted, designlockpassword);

                  //Convert decrypted value into string array
                  if (dt != string.Empty) {
                    // The date text also ends at the first '~'. If it is empty or cannot be
                    // converted, the timestamp stays at the current server time. The tab then
                    // counts as just locked, so any LockDuration of a day or more marks it Locked.
                    var dtDecrypted = dt.Split(new char[] {'~'});
                    var dtDecrypt = dtDecrypted[0];

                    //Set the DT Encrypted value
                    DateTimeEncrypted = dtDecrypt;

                  }

                  //Init datetime
                  DateTime designlockdatetime = GALMELIN_Operations.GetSQLServerTime();

                  //Try to convert to datetime, on any faulure, just add the current timestamp
                  try {
                    //Convert the string into datetime
                    if (DateTimeEncrypted != string.Empty) designlockdatetime = Convert.ToDateTime(DateTimeEncrypted);
                  }
                  catch {
                    //Do not need to do anything, default is the current time, already set
                  }

                  //Calculate the difference in time from now minus the lock time 
                  bool isDesignLocked = designlockdatetime.AddDays(_MainWindow.LockDuration) >= GALMELIN_Operations.GetSQLServerTime();

                  //Set the design lock flag
                  if (isDesignLocked) {
                    //Set design lock flag
                    dti.DesignLock = true;
                    //Set the text for the label
                    dti.LockState = "Locked";
                  }
                }
                catch {
                }
              }
            }

            // StructureName is set to the tab element's first attribute value again. This is the
            // name used in dtKey and on the card.
            var productLine = p.Attributes().First() != null ? p.Attributes().First().Value.ToString() : "";
            dti.StructureName = productLine;
          }
          dt_number++;

          //Load Design Tab components from KCD into a dictionary
          {
            //Load components from physical design
            var designTabComponents = from comp2d in p.Elements()
              where comp2d.Name == "Component2D"
              select comp2d;
            // These defaults remain when the tab has no PriceOverrides element or that element has
            // no children.
            var ehwOverride = "0";
            var accPercent = "0";
            var costCode = string.Empty;
            //Load price overrides from design tab
            {
              // Elements returns a sequence here, so the attribute and child queries below run
              // over every PriceOverrides child of the tab.
              var poCollection = p.Elements("PriceOverrides");
              if (poCollection != null && poCollection.Elements("LineItem") != null) {
                if (poCollection.Elements().Count() > 0) {
                  //Load all xml elements
                  foreach (var atr in poCollection.Attributes()) {
                    // Two layouts are accepted. With more than one attribute, the Total,
                    // CostPercent and CostCode attributes are each decrypted on their own. With a
                    // single attribute, that attribute decrypts to a '|' separated list whose
                    // parts are decrypted again, and fields 2, 3 and 4 give total, percent and
                    // code. A list with fewer than five parts throws, and nothing here catches it.
                    if (poCollection.Attributes().Count() > 1) {
                      switch (atr.Name.ToString()) {
                        case "Total":
                          ehwOverride = Security.Decrypt(atr.Value, "<PRICE_OVERRIDE_PASSWORD>");
                          break;
                        case "CostPercent":
                          accPercent = Security.Decrypt(atr.Value, "<PRICE_OVERRIDE_PASSWORD>");
                          break;
                        case "CostCode":
                          costCode = Security.Decrypt(atr.Value, "<PRICE_OVERRIDE_PASSWORD>");
                          break;
                      }
                    }
                    else {
                      var decryptedData = Security.Decrypt(atr.Value, "<PRICE_OVERRIDE_PASSWORD>");
                      var parseArray = decryptedData.Split(new char[] {'|'}).ToList();

                      var parseData = new List<string>();

                      foreach (var item in parseArray) {
                        parseData.Add(Security.Decrypt(item, "<PRICE_OVERRIDE_PASSWORD>"));
                      }

                      ehwOverride = parseData[2];
                      accPercent = parseData[3];
                      costCode = parseData[4];
                    }
                  }

                  {
                    //Load price override items
                    var poList = new List<PricingOverride>();
                    // One PricingOverride is built per LineItem. DesignTab is set to the element's
                    // name, which is "LineItem" for every item this query returns.
                    foreach (var lineitem in poCollection.Elements("LineItem")) {
                      var po = new PricingOverride() {
                        DesignTab = lineitem.Name.ToString()
                      };

                      var pod = string.Empty;
                      var poo = string.Empty;
                      var pop = string.Empty;

                      // A LineItem whose first attribute is named Data uses the packed '|' layout,
                      // with fields 2 to 4 giving description, override and percent. Otherwise
                      // Description, Override and Percent are decrypted one by one. A LineItem
                      // with no attributes makes First throw.
                      if (lineitem.Attributes().First().Name == "Data") {
                        var paattr = lineitem.Attributes().First();
                        var toParse = Security.Decrypt(paattr.Value, "<PRICE_OVERRIDE_PASSWORD>");
                        //Parse and write
                        var parseArray = toParse.Split(new char[] {'|'}).ToList();
                        var parseData = new List<string>();

                        foreach (var item in parseArray) {
                          parseData.Add(Security.Decrypt(item, "<PRICE_OVERRIDE_PASSWORD>"));
                        }

                        pod = parseData[2];
                        poo = parseData[3];
                        pop = parseData[4];
                      }
                      else {
                        if (lineitem.Attribute("Description") != null)
                          pod = Security.Decrypt(lineitem.Attribute("Description").Value,
                            "<PRICE_OVERRIDE_PASSWORD>");
                        if (lineitem.Attribute("Override") != null)
                          poo = Security.Decrypt(lineitem.Attribute("Override").Value,
                            "<PRICE_OVERRIDE_PASSWORD>");
                        if (lineitem.Attribute("Percent") != null)
                          pop = Security.Decrypt(lineitem.Attribute("Percent").Value,
                            "<PRICE_OVERRIDE_PASSWORD>");
                      }

                      // When decryption produced nothing, the raw attribute text is used instead.
                      // If that attribute is also missing, a NullReferenceException is thrown. The
                      // Override and Percent values below follow the same fallback.
                      if (pod == string.Empty) po.Description = lineitem.Attribute("Description").Value;
                      else {
                        po.Description = pod;
                      }

                      //No decrypted value, use data from design tab
                      if (poo == string.Empty) po.Override = Convert.ToDouble(lineitem.Attribute("Override").Value);
                      else {
                        //Convert decrypted text and use it
                        po.Override = Convert.ToDouble(poo);
                      }

                      if (pop == string.Empty) {
                        po.Percent = Convert.ToDouble(lineitem.Attribute("Percent").Value);
                      }
                      else {
                        po.Percent = Convert.ToDouble(pop);
                      }

                      poList.Add(po);
                      // The same list is assigned again after each addition, so it ends up holding
                      // every item. A PriceOverrides element with no LineItem children never
                      // assigns it.
                      dti.DT_Counts.PricingOverrides = poList;
                    }
                  }
                }
              }
            }

            // FileName, ActiveMount, PartNumber, ID, Revision and DesignHeight are required
            // children of a component, and a missing one throws NullReferenceException. Flag,
            // QtyOverride and FlagColor are optional.
            foreach (var component in designTabComponents) {
              var filename = component.Element("FileName").Value;

              var activeMnt = component.Element("ActiveMount").Value;

              var convert = ActiveMountEnum.NONE;

              // Any other mount text, including an empty one, leaves the mount as
              // ActiveMountEnum.NONE.
              switch (activeMnt) {
                case "In_Ground":
                  convert = ActiveMountEnum.IN_GROUND;
                  break;
                case "Surface_Mount":
                  convert = ActiveMountEnum.SURFACE_MOUNT;
                  break;
              }

              var partnumber = component.Element("PartNumber").Value.ToString();

              // The name is mapped through the replacement log first. This means the
              // ComponentDataDictionary lookup and the stored FileName both use the replacement
              // name.
              if (_MainWindow.ReplacementLogXML.ContainsKey(filename))
                filename = _MainWindow.ReplacementLogXML[filename].NewFileName;

              var comp2D = new Component2D() {
                ID = new Guid(component.Element("ID").Value),
                FileName = filename,
                Flag = component.Element("Flag") != null ? component.Element("Flag").Value : string.Empty,
                Revision = component.Element("Revision").Value,
                PartNumber = partnumber,
                DesignHeight = Convert.ToInt32(component.Element("DesignHeight").Value.ToString()),
                QtyOverride = component.Element("QtyOverride") != null
                  ? Convert.ToInt32(component.Element("QtyOverride").Value.ToString())
                  : 0,
                ActiveMount = convert
              };

              //If a flag color was provided, set it; fall back to black when it is invalid
              var flagcolorstring = component.Element("FlagColor") != null
                ? component.Element("FlagColor").Value
                : string.Empty;
              // An empty FlagColor leaves the brush at Component2D's default. A hex string that
              // GetBrushFromHexString rejects falls back to black.
              if (flagcolorstring != string.Empty) {
                try {
                  comp2D.FlagColor = CAS.GetBrushFromHexString(flagcolorstring.ToString());
                }
                catch {
                  comp2D.FlagColor = System.Windows.Media.Brushes.Black;
                }
              }

              //Load post location information
              {
                var postLocationsNode = component.Element("PostLocations");

                if (postLocationsNode != null) {
                  var postLocationsList = new List<Guid>();
                  foreach (var poleInfo in postLocationsNode.Elements("PostInformation")) {
                    var postID = new Guid(poleInfo.Element("PostID").Value);
                    postLocationsList.Add(postID);
                  }

                  // Saved post IDs are copied onto the new component's PostLocations by position,
                  // and only when both lists have the same length. Otherwise the IDs in the XML
                  // are ignored.
                  if (postLocationsList.Count == comp2D.PostLocations.Count) {
                    List<PostInformation> postInfo = new List<PostInformation>();
                    for (int i = 0; i < comp2D.PostLocations.Count; i++) {
                      PostInformation piInfo = comp2D.PostLocations[i];
                      piInfo.PostID = postLocationsList[i];
                      postInfo.Add(piInfo);
                    }

                    comp2D.PostLocations = postInfo;
                  }
                }
              }

              // The part number read from the XML is replaced by the one in
              // ComponentDataDictionary. An unknown file shows one message box per component and
              // skips that component, so it is never added to the tab.
              if (ComponentDataDictionary.Instance.ContainsKey(filename))
                comp2D.PartNumber = ComponentDataDictionary.Instance[filename].Partnumber;
              else {
                MessageBox.Show(
                  $"Cannot find the file: {filename}. This KCD file contains invalid or discontinued files.");
                continue;
              }

              //Load Accessory information
              {
                // AccessoryLocations is required here. Only the first accessory's value is used,
                // as the ID of another Component2D in the same tab. If that component exists, it
                // becomes the single accessory. designTabComponents is a lazy query, so each use
                // walks the tab's children again.
                var accessoryInfo = component.Element("AccessoryLocations").Elements();
                if (accessoryInfo.Count() > 0) {
                  var PostCapID = accessoryInfo.First().Value;
                  var PostCapData = from cap in designTabComponents
                    where cap.Element("ID").Value == PostCapID
                    select cap;

                  if (PostCapData.Count() > 0)
                    comp2D.AccessoryLocations = new List<AccessoryInformation>() {
                      new AccessoryInformation() {
                        AccessoryID = new Guid(PostCapData.First().Element("ID").Value)
                      }
                    };
                }
              }

              //Fix file name and recalculate qty for exceptions only
              var qtyException = false;
              // Both pivot variants of the plain border timber are stored under one file name. The
              // X5 variants map to the same name and also set qtyException.
              if (comp2D.FileName == "540400-BorderTimber_FemalePivot" ||
                  comp2D.FileName == "540400-BorderTimber_MalePivot") {
                comp2D.FileName = "540400-BorderTimber_FemalePivot";
              }
              else if (comp2D.FileName == "540400X5-BorderTimber_FemalePivot" ||
                       comp2D.FileName == "540400X5-BorderTimber_MalePivot") {
                comp2D.FileName = "540400-BorderTimber_FemalePivot";
                qtyException = true;
              }


              // The quantity goes up by 5 from whatever value the Component2D already holds.
              if (qtyException) comp2D.Qty += 5;

              // Components are keyed by their ID. If two components share an ID, the first one is
              // kept and the later one is dropped.
              if (!dti.DesignTabComponentList.ContainsKey(comp2D.ID.ToString()))
                dti.DesignTabComponentList.Add(comp2D.ID.ToString(), comp2D);
            }
          }

          //Load Design Tab Counts
          {
            // The counts are assigned in order. A missing element or attribute, or a value that is
            // not a number, stops the remaining assignments and writes the message to the console.
            // Values assigned before the failure are kept.
            try {
              dti.DT_Counts.CollarCount = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("CollarCount").Value);

              dti.DT_Counts.CollarCountR35 = p.Element("StructureProperties")
                .Attribute("CollarCountR35") != null
                ? Convert.ToInt32(p.Element("StructureProperties")
                  .Attribute("CollarCountR35").Value)
                : 0;

              // A missing or zero CollarCountR35 is calculated from the tab instead. A calculated
              // result of zero leaves the count at 0.
              if (dti.DT_Counts.CollarCountR35 == 0) {
                var calcCollars =
                  PDU.GetR35CollarsCountForDesignTab(_MainWindow, dti);
                if (calcCollars != 0) dti.DT_Counts.CollarCountR35 = calcCollars;
              }

              dti.DT_Counts.DTD_HW2_Count = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("DTD_HW2_Count").Value);
              dti.DT_Counts.DTD_HW3_Count = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("DTD_HW3_Count").Value);
              dti.DT_Counts.ETE_HW_Count = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("ETE_HW_Count").Value);
              dti.DT_Counts.EHW = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("EHW").Value);
              dti.DT_Counts.EHW_Override = Convert.ToInt32(p.Element("StructureProperties")
                .Attribute("EHW_Override").Value);
              dti.DT_Counts.Powdercoat_Colors = Convert.ToInt32(p.Element("ColorCounts")
                .Attribute("Powdercoat_Colors").Value);
              dti.DT_Counts.PlayTuff_Colors = Convert.ToInt32(p.Element("ColorCounts")
                .Attribute("PlayTuff_Colors").Value);
              dti.DT_Counts.SystemType = p.Element("StructureProperties")
                .Attribute("SystemType").Value;
              dti.DT_Counts.ProductType = p.Element("StructureProperties")
                .Attribute("ProductType").Value;
            }
            catch (Exception e) {
              Console.WriteLine(e.Message);
            }
          }

          //Set the structure in the datadictionary
          string dtKey = $"{dti.StructureName}|{dti.StructureNumber}";
          // dtKey is built from the name and number before any suffix, for example "Alpha|1234".
          // DT_Counts is then replaced by whatever GetDesignTabCounts returns for dti.
          dti.DT_Counts = GetDesignTabCounts(dti);

          //Set the price, whether calculated or not from the above DesignTabCounts load
          if (dti.CurrentPrice != null) dti.DT_Counts.CurrentRetailPrice = dti.CurrentPrice;

          {
            // Load structure image
            var thumbnail = p.Elements("ThumbnailImage");

            var thumbnail_Image =
              thumbnail == null
                ? null
                : thumbnail;

            // A card is built only when the tab has a ThumbnailImage element. Tabs without one are
            // still added to the dictionary but get no card. The first ByteArray attribute must be
            // valid base64, or FromBase64String throws.
            if (thumbnail_Image.Count() > 0) {
              //Get image datastring from nodes in the specified element
              var imageDataString = from data in thumbnail_Image.Descendants("ByteArray").Attributes()
                select data;

              //Convert String to byte array
              dti.ByteArray = Convert.FromBase64String(imageDataString.First().Value);

              //Convert byte array to image and place it in the reference on the design tab
              dti.StructureImage.Source = CAS.ByteToImage(dti.ByteArray);
              //Set the rendering options to high quality for the image that will appear in the listview
              RenderOptions.SetBitmapScalingMode(dti.StructureImage, BitmapScalingMode.HighQuality);

              //Generate the list card for the design tab collection portion

              //Create Border with structure image
              var cardBorder = new Border() {
                Margin = new Thickness(5, 5, 0, 5),
                Background = CAS.GetBrushFromHexString("#FF777777"),
                Tag = dti.StructureNumber
              };

              //Create container that holds the filename and the image
              var cardContentPanel = new StackPanel() {
                Orientation = Orientation.Vertical,
                Background = CAS.GetBrushFromHexString("#FF999999")
              };

              //Add Grid to allow for buttons to hover on top of image
              var imageGrid = new Grid();


              //Place image on button
              var img = new Image() {
                Source = dti.StructureImage.Source,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 200,
                Height = 140,
                Tag = dti.StructureNumber
              };
              // The image is added to the grid first. The two buttons are added after it in the
              // same cell, so they are drawn on top of it.
              imageGrid.Children.Add(img);


              // Add button to show the components of the design tab
              var showButtonsImg = new System.Windows.Controls.Button() {
                Content = "\uE700",
                FontSize = 12,
                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 20, 0),
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 20,
                Height = 22,
                Tag = dti
              };
              // The button's Tag carries the DesignTabInformation, so the click handler can reach
              // this tab's record.
              showButtonsImg.Click += ComponentsBtn_Click;
              imageGrid.Children.Add(showButtonsImg);
              
              // Add "X" button to remove design tab
              var removeImage = new System.Windows.Controls.Button() {
                Content = "\uE106",
                FontSize = 12,
                FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Normal,
                Background = Brushes.Transparent,
                BorderThickness = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 20,
                Height = 22,
              };
              // This button's Tag is set to the card border further down, and the delete handler
              // uses that Tag.
              removeImage.Click += DeleteDesignTabBtn_Click;
              imageGrid.Children.Add(removeImage);

              cardContentPanel.Children.Add(imageGrid);

              //Create Data containers
              var strucNumberText = dti.StructureNumber;
              var strucNameText = dti.StructureName;
              // The raw header values are converted to display text. The same text is used on the
              // card and in the DesignTabData stored in the border's Tag.
              var systemTypeText = StringUtilities.ConvertEnumSystemTypeToFriendly(dti.SystemType);
              var installTypeText = StringUtilities.ConvertEnumMountingTypeToFriendly(dti.MountingType);
              // When PostMaterial, LockState or LockDate are not set, the card shows "Steel",
              // "Unlocked" and "---".
              var postMaterialText = dti.PostMaterial == null ? "Steel" : dti.PostMaterial;
              // This text is split on 'x' for DesignTabData. For example, "25' x 31'" gives width
              // "25" and length "31".
              var useZoneText = dti.UseZone;
              var ageRangeText = StringUtilities.ConvertEnumAgeRangeToFriendly(dti.AgeRange);

              //Surfacing
              var surfaceTypeText = dti.SurfacingType;
              var surfacingDepthText = dti.SurfacingDepth;

              //DesignLock information
              var lockStateText = dti.LockState == null ? "Unlocked" : dti.LockState;
              var lockDateText = dti.LockDate == null ? "---" : dti.LockDate;

              //Get EHW pricing value
              var priceText = dti.DT_Counts.CurrentRetailPrice;
              // The retail price from DT_Counts is written back to CurrentPrice, so the record and
              // the card show the same value.
              dti.CurrentPrice = priceText;

              //Load data containers into a stackpanel
              var dataItemsList = new List<FieldType>() {
                new() {Name = "Structure#", Value = strucNumberText},
                {new FieldType() {Name = "System Type", Value = systemTypeText}},
                {new FieldType() {Name = "Installation Type", Value = installTypeText}},
                {new FieldType() {Name = "Post Material", Value = postMaterialText}},
                {new FieldType() {Name = "Use Zone", Value = useZoneText}},
                {new FieldType() {Name = "Price", Value = priceText}}
              };

              //Add surface type and depth conditionally
              if (surfaceTypeText != string.Empty)
                dataItemsList.Add(new FieldType() {Name = "Surfacing Type", Value = surfaceTypeText});
              // The surfacing rows are added only when the text is not empty. The two lock rows
              // follow them and are always added.
              if (surfacingDepthText != string.Empty)
                dataItemsList.Add(new FieldType() {Name = "Surfacing Depth", Value = surfacingDepthText});

              dataItemsList.Add(new FieldType() {Name = "Lock Status", Value = lockStateText});
              dataItemsList.Add(new FieldType() {Name = "Lock Date", Value = lockDateText});


              //StackPanel for all data
              var dataReadout = new StackPanel() {
                Orientation = Orientation.Vertical,
                Background = CAS.GetBrushFromHexString("#FFABABAB"),
              };

              //Generate the data in card based upon above data items
              var RowIdx = 1;
              // The first row has no margin. Each later row gets a -8 top margin so the rows sit
              // close together.
              foreach (var item in dataItemsList) {
                Thickness theThickness = RowIdx == 1 ? new Thickness(0) : new Thickness(0, -8, 0, 0);

                // Adds one label and value row for each entry to dataReadout, in the order the
                // list holds them.
                CreateStructureDataHStack(dataReadout, theThickness, item.Name, item.Value);
                RowIdx++;
              }

              //Add all data to parent container
              if (dataReadout.Children.Count > 0) cardContentPanel.Children.Add(dataReadout);

              //Add all content to the border
              cardBorder.Child = cardContentPanel;

              //Create a container to hold the data about this 
              var card = new DesignTabData() {
                PDVersion = "1.7.4.7.1",
                KCDFilename = "",
                StructureNumber = strucNumberText,
                StructureName = strucNameText,
                SystemType = systemTypeText,
                InstallationType = installTypeText,
                PostMaterial = postMaterialText,
                UseZoneWidth = useZoneText.Split('x')[0].Trim().Replace("'", ""),
                UseZoneLength = useZoneText.Split('x')[1].Trim().Replace("'", ""),
                Image = Utilities.Utilities.EncodeToString(dti.ByteArray),
                ThumbnailByteArray = dti.ByteArray,
                SurfacingType = surfaceTypeText,
                SurfacingDepth = surfacingDepthText,
                AgeRange = ageRangeText,
                Budget = string.Empty,
                ColorScheme = "See KCD",
                Notes = string.Empty
              };

              //Store the dtstructure information above in the Tag container
              cardBorder.Tag = card;

              //Remove Structure Tag - required for "X" button to remove design
              removeImage.Tag = cardBorder;

              //Add border to image wrap panel
              DesignTabImagesWp.Children.Add(cardBorder);

              //Make design tab panel visible
              KCDContentControl.Visibility = Visibility.Visible;
            }
          }

          //Add Design Tab
          if (!_DesignTabDictionary.ContainsKey(dtKey)) {
            // Parsing p's text produces a separate copy of the XML. Changes made to the stored tab
            // do not reach the main window's element.
            var designtabxml = XElement.Parse(p.ToString());
            dti.DesignTabXElement = designtabxml;
            _DesignTabDictionary.Add(dtKey, dti);
          }
          else {
            //Reload the Design tab back in, clone it. Strip it away from previous work, and set a new timestamp on the entry
            var designtabxml = XElement.Parse(p.ToString());
            dti.DesignTabXElement = designtabxml;

            //Update the structure name and number to prevent duplicates
            var randomnumber = PDU.GetRandomNumber(10000, 99999);
            // The name and number each get the same random suffix. For example, 48213 turns
            // "Alpha|1234" into "Alpha_48213|1234_48213". The loop draws again, after a 15 ms
            // pause, until the key is unused.
            dtKey = $"{dti.StructureName}_{randomnumber}|{dti.StructureNumber}_{randomnumber}";
            while (_DesignTabDictionary.ContainsKey(dtKey)) {
              Thread.Sleep(15);
              randomnumber = PDU.GetRandomNumber(10000, 99999);
              dtKey = $"{dti.StructureName}_{randomnumber}|{dti.StructureNumber}_{randomnumber}";
            }

            // Both values are updated to match the new key. KCDStructureIndex still holds the
            // number without the suffix.
            dti.StructureName = $"{dti.StructureName}_{randomnumber}";
            dti.StructureNumber = $"{dti.StructureNumber}_{randomnumber}";
            _DesignTabDictionary.Add(dtKey, dti);
          }
        }
      }
    }
  }
}

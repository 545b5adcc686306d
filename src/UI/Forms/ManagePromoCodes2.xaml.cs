/*
 * Reads a KCD playset file, either plain XML or encrypted text, into an XDocument and turns it
 * into promo-code line items. It also fills this window's project name, project number,
 * salesperson, market type and distributor controls. ReadKCDFile first clears the shared per-tab
 * color and component collections, then walks each DesignTab element in document order, using the
 * loop index i to address that tab's slot in those collections. A STRUCTURE tab adds one item for
 * its structure number; any other tab has its Component2D entries resolved against the replacement
 * log, the component library and ComponentDataDictionary, and border timber parts are merged into
 * one item. Results come back with structure items first, each group sorted descending by item
 * number, or null after an unhandled exception.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;
using PdfSharp.Pdf;
using Renci.SshNet;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using PlayDesignerData.COLOR;

namespace PurchaseManager.UI.Forms
{
   public partial class ManagePromoCodes2 : Window
   {
      //Given a filepath to a KCD playset file, parse the file to extract a part number list and 
      //returns a list of PromoLineItems implmented as a list such PLAY STRUCTURE --> {540800, QTY 1)
      //PLAYSET COMPONENT --> {540814, QTY 1} 
      //PLAYSET COMPONENT --> {654789, QTY 1} 
      public List<PromoLineItem> ReadKCDFile(string filepath)
      {
         // PartNumberList collects structure-level items and ComponentList collects per-component
         // items; they are kept apart so each can be sorted on its own before they are joined at
         // the end.
         var PartNumberList = new List<PromoLineItem>();
         List<PromoLineItem> ComponentList = new List<PromoLineItem>();
         string id = string.Empty;

         try
         {
            var aPartNumber = new PromoLineItem();

            if (File.Exists(filepath))
            {
               var file = new FileInfo(filepath);
               var fileName = file.FullName;
               var strExt = fileName.Substring(fileName.Length - 4, 4).ToUpper();

               if (strExt != ".KCD")
               {
                  // A file whose last four characters, uppercased, are not .KCD yields an empty
                  // list rather than null, so both a.kcd and A.KCD are accepted.
                  return ComponentList;
               }

               // The name logged here is the short file name, while the extension check above uses
               // the full path.
               Console.WriteLine($"Processing {file.Name}");

               // These shared collections are addressed by design tab position, so they are
               // emptied first so that the first tab of this file lands at index 0.
               _Component3DDictionary.Clear();
               DesignTabColorSchemeList.Clear();
               DesignTabComponentList.Clear();

               XMLxDocument = null;


               // In older versions KCD files were XML. Now they're encrypted formatted text.
               // So check the file version.
               var inputList = ReadTxtListFromFile(@filepath);
               // Only the first five characters of the first line decide the format: an XML
               // declaration means a plain XML file, and anything else is treated as encrypted
               // text.
               var lineOne = inputList[0];
               var lineOneSubStr = lineOne.Substring(0, 5); 

               if (lineOneSubStr != "<?xml")
               {
                  PlayDesignerConfig pdc = new PlayDesignerConfig();
                  // The key for the encrypted format is produced by decrypting a stored value with
                  // the configuration salt, and that key is then used to decrypt the file into an
                  // XDocument.
                  var decryptedStr = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", pdc.Salt);
                  XMLxDocument = DecryptKCDToMemory(@filepath, decryptedStr);
               }
               else
               {
                  XMLxDocument = XDocument.Load(@filepath);
               }

               if (XMLxDocument != null)
               {
                  //We're looking for the Playset and the Playset Components.
                  //We'll create a line item in PromoCode with the below fields
                  //PartNumber,QTY
                  //540814, 1
                  //540723, 1

                  //Grab key Project Properties
                  var xProjectProperties = XMLxDocument.Root.Element("ProjectProperties");
                  // Each project attribute falls back to an empty string when absent, and the
                  // values are pushed straight into the form's text boxes and market type combo
                  // box as a side effect of reading the file.
                  var projectname = ((xProjectProperties != null) && (xProjectProperties.Attribute("ProjectName") != null)) ? xProjectProperties.Attribute("ProjectName").Value : string.Empty;
                  ProjectNameTb.Text = projectname;

                  var projecttype = xProjectProperties.Attribute("ProjectType") != null ? xProjectProperties.Attribute("ProjectType").Value : string.Empty;
                  cbMarketType.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cbMarketType, projecttype);

                  var projectnumber = xProjectProperties.Attribute("ProjectNumber") != null ? xProjectProperties.Attribute("ProjectNumber").Value : string.Empty;
                  ProjectNumTb.Text = projectnumber;

                  var salesresponse = xProjectProperties.Attribute("SalesResponsibleFirstName") != null ? xProjectProperties.Attribute("SalesResponsibleFirstName").Value : string.Empty;
                  var salesLastName = xProjectProperties.Attribute("SalesResponsibleLastName") != null ? xProjectProperties.Attribute("SalesResponsibleLastName").Value : string.Empty;
                  // The salesperson text is the first and last name joined by one space, so when
                  // both names are missing the box gets a single space.
                  var salestext = $"{salesresponse} {salesLastName}";
                  SalespersonTb.Text = salestext;

                  var projectPropElementList = xProjectProperties.Elements().Select(elem => elem).ToList();
                  // ToDictionary keys the child elements by local name; two children with the same
                  // name would throw, and the outer catch then shows an error box and returns
                  // null.
                  Dictionary<string, XElement> projectpropElements = projectPropElementList.ToDictionary(p => p.Name.LocalName);

                  // Grab key element attributes from ProjectProperties element (structure and dealer)
                  var projectPropAttributeList = xProjectProperties.Attributes().Select(attrib => attrib).ToList();
                  var projectpropAttributes = projectPropAttributeList.ToDictionary(p => p.Name.LocalName);

                  string dealertext = string.Empty;

                  // The dealer company name may be stored as a child element or as an attribute of
                  // DealerInformation; both are checked and, because the attribute block runs
                  // second, an attribute value wins when both exist.
                  XElement di = projectpropElements.ContainsKey("DealerInformation") ? projectpropElements["DealerInformation"] : null;
                  Dictionary<string, XAttribute> mergedDataAttrib = new Dictionary<string, XAttribute>();
                  Dictionary<string, XElement> mergedDataElement = new Dictionary<string, XElement>();
                  

                  // The distributor combo box is set only when DealerInformation has children or
                  // attributes; otherwise its selection is left unchanged.
                  if(di != null && di.Elements().Count() > 0)
                  {
                     mergedDataElement = di.Elements().ToDictionary(p => p.Name.LocalName);
                     if(mergedDataElement.ContainsKey("CompanyName")) 
                        dealertext = mergedDataElement["CompanyName"].Value;

                     //set distributor dropdown
                     cbDistributors.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cbDistributors, dealertext);
                  }

                  if(di != null && di.Attributes().Count() > 0)
                  {
                     mergedDataAttrib = di.Attributes().ToDictionary(p => p.Name.LocalName);
                     if(mergedDataAttrib.ContainsKey("CompanyName"))
                        dealertext = mergedDataAttrib["CompanyName"].Value;

                     //set distributor dropdown
                     cbDistributors.SelectedIndex = Utilities.Utilities.GetSelectedIndexFromTextValue(cbDistributors, dealertext);
                  }

                  //Grab all design tabs
                  var ProjectTabLineItems = from elem in _XMLxDocument.Root.Elements()
                                            where elem.Name == "DesignTab"
                                            select elem;

                  // Design tabs are processed in document order, and i tracks the current tab so
                  // that DesignTabs and the per-tab collections stay in step.
                  List<XElement> DesignTabs = ProjectTabLineItems.ToList();

                  int i = 0;
                  int DesignTabCounts = 0;

                  foreach (var dt in DesignTabs)
                  {
                     var StructureElementsList = dt.Elements().Select(elem => elem).ToList();

                     // ColorCounts starts as the first child's own ColorCounts element, and the
                     // scan below replaces it with a direct child named ColorCounts if there is
                     // one, stopping as soon as both that and StructureProperties have been seen.
                     XElement ColorCounts = StructureElementsList[0].Element("ColorCounts");
                     XElement XE_StructProperties = null;

                     bool foundStruct = false;
                     bool foundColor = false;

                     foreach (var xe in StructureElementsList)
                     {
                        if (xe.Name == "ColorCounts")
                        {
                           ColorCounts = xe;
                           foundColor = true;
                        }

                        if (xe.Name == "StructureProperties")
                        {
                           XE_StructProperties = xe;
                           foundStruct = true;
                        }

                        if (foundColor && foundStruct)
                        {
                           break;
                        }
                     }

                     var desgintabAttributesXStruct = (XE_StructProperties != null) ? XE_StructProperties.Attributes().ToList() : new List<XAttribute>();

                     Dictionary<string, string> xStructDictionary = new Dictionary<string, string>();

                     foreach (var structAttr in desgintabAttributesXStruct)
                     {
                        // StructureProperties attribute names become keys, and the lookups below
                        // default any missing structure property to ---.
                        xStructDictionary.Add(structAttr.Name.ToString(), structAttr.Value);
                     }

                     //Grab key element attributes
                     //From ProjectDesigns
                     var projectDesignsElementList = StructureElementsList[1].Attributes().ToList();

                     var structure = xStructDictionary.ContainsKey("StructureNumber") ? xStructDictionary["StructureNumber"] : "---";
                     var systype = xStructDictionary.ContainsKey("SystemType") ? xStructDictionary["SystemType"] : "---";
                     var agerange = xStructDictionary.ContainsKey("AgeRange") ? xStructDictionary["AgeRange"] : "---";
                     var producttype = xStructDictionary.ContainsKey("ProductType") ? xStructDictionary["ProductType"] : "---";
                     var mountingtype = xStructDictionary.ContainsKey("MountingType") ? xStructDictionary["MountingType"] : "---";

                     // This gives an index value to a list of structure designs, should only be 1 structure, but kcd creator can create a structure list so this is 
                     // to support that
                     var designTabName = DesignTabs[i].Attributes().First().Value.ToString();
                     // DesignTabCounts counts the tabs seen so far, including the current one.
                     DesignTabCounts++;

                     // Read the locked price and lock date of this design, if any
                     string LockDate = string.Empty;
                     string szPrice = string.Empty;
                     string price = "---";
                     string lockDate = "---";
                     bool foundPrice = false;
                     bool foundDate = false;

                     var ProjectDesignsLockElements = DesignTabs[i].Elements("DesignLock");
                     try
                     {
                        // Only the first DesignLock element is read. Its LockValue and LockDate
                        // attributes each decrypt to fields separated by ~, in the order value,
                        // structure number, system type, project name, project number, and a value
                        // counts only when all four trailing fields match this tab and project.
                        if (ProjectDesignsLockElements.Count() != 0)
                        {
                           foreach (var ProjectDesignsLockAttribute in ProjectDesignsLockElements.First().Attributes())
                           {
                              switch (ProjectDesignsLockAttribute.Name.LocalName)
                              {
                                 case "LockValue":
                                    if (ProjectDesignsLockAttribute.Value != string.Empty)
                                    {
                                       string LockValue = ProjectDesignsLockAttribute.Value;
                                       string ValueDecrypt = Security.Decrypt(LockValue, "<lock-decryption-key>");

                                       string[] ValueDecryptSplit = ValueDecrypt.Split('~');
                                       string CodeValue = ValueDecryptSplit[0];
                                       // szPrice is formatted before the match check, so a
                                       // non-numeric first field throws here and is absorbed by
                                       // the empty catch, leaving price at --- and foundPrice
                                       // false.
                                       szPrice = StringHelper.Numbers.ConvertToCurrencyText(Convert.ToDouble(CodeValue));

                                       // For example, a decrypted value of 1250~S1~SYS~Park~42 is
                                       // accepted only when structure is S1, systype is SYS,
                                       // projectname is Park and projectnumber is 42.
                                       if ((CodeValue != string.Empty) &&
                                             (ValueDecryptSplit[1].ToString() == structure) &&
                                             (ValueDecryptSplit[2].ToString() == systype) &&
                                             (ValueDecryptSplit[3].ToString() == projectname) &&
                                             (ValueDecryptSplit[4].ToString() == projectnumber))
                                       {
                                          price = CodeValue;
                                          foundPrice = true;
                                       }
                                       else
                                       {
                                          foundPrice = false;
                                       }
                                    }
                                    // continue moves to the next attribute; attribute names other
                                    // than LockValue and LockDate are ignored.
                                    continue;

                                 case "LockDate":
                                    if (ProjectDesignsLockAttribute.Value != string.Empty)
                                    {
                                       string LockDateEncrypt = ProjectDesignsLockAttribute.Value;
                                       string LockDateRaw = Security.Decrypt(LockDateEncrypt, "<lock-decryption-key>");

                                       string[] LockValueSplit = LockDateRaw.Split('~');
                                       string LockValue = LockValueSplit[0];
                                       LockDate = LockValue;

                                       if ((LockValue != string.Empty) &&
                                             (LockValueSplit[1].ToString() == structure) &&
                                             (LockValueSplit[2].ToString() == systype) &&
                                             (LockValueSplit[3].ToString() == projectname) &&
                                             (LockValueSplit[4].ToString() == projectnumber))
                                       {
                                          lockDate = LockValue;
                                          foundDate = true;
                                       }
                                       else
                                       {
                                          foundDate = false;
                                       }
                                    }
                                    continue;
                              }
                           }
                        }
                     }
                     catch
                     {
                     }

                     // Any exception while decrypting or splitting, such as fewer than five
                     // fields, is swallowed above, and the design then reads as unlocked; it
                     // counts as locked only when both a matching price and a matching date were
                     // found.
                     string txtLockedResult = "No";

                     if ((foundPrice) && (foundDate))
                     {
                        txtLockedResult = "Yes";
                     }

                     // Each pass appends DesignTabCounts fresh entries to the per-tab lists, so
                     // index i exists in the color and component lists: after tab 0 they hold 1
                     // slot, after tab 1 they hold 3, after tab 2 they hold 6.
                     for (int it = 0; it < DesignTabCounts; it++)
                     {
                        DesignTabColorSchemeList.Add(new Dictionary<string, ColorableItem>());
                        DesignTabComponentList.Add(new Dictionary<string, Component2D>());
                        DesignTabCountsList.Add(new DesignTabCounts());
                     }

                     //Get the ColorScheme from the KCD; This dictionary has the values needed to create the color circles
                     var SM62ColorSettings = from colorsetting in DesignTabs[i].Elements()
                                             where colorsetting.Name == "ColorScheme"
                                             select colorsetting;

                     //Create color circle dictionary that will be used in the place of the MainWindow Dictionary
                     foreach (var SM62ColorSetting in SM62ColorSettings.Elements())
                     {
                        // Each ColorScheme child supplies its color family from its first
                        // attribute and its color value from its last; if a family repeats, only
                        // its first occurrence is kept.
                        var colorFamily = SM62ColorSetting.Attributes().First().Value;
                        var colorValue = SM62ColorSetting.Attributes().Last().Value;

                        ColorableItem PlaysetColorItem = new ColorableItem()
                        {
                           Prefix = colorFamily,
                           ColorValue = colorValue
                        };

                        if (!DesignTabColorSchemeList[i].ContainsKey(colorFamily))
                           DesignTabColorSchemeList[i].Add(colorFamily, PlaysetColorItem);
                     }

                     //Get the Component elements from the KCD
                     var isStructure = producttype.ToUpper() != "STRUCTURE";
                     var aPromoLineItem = new PromoLineItem();

                     if(isStructure)
                     {
                        var ComponentElements = from comp2d in DesignTabs[i].Elements()
                           where comp2d.Name == "Component2D"
                           select comp2d;

                        foreach (var xe in ComponentElements)
                        {
                           //Get the file name for this component
                           var comp2dFileName = xe.Element("FileName").Value;
                           var partNumber = xe.Element("PartNumber").Value.ToString();

                           //In the case that we are loading a KCD from CAD and it has 1 or more replacements, we need to pick that up. E.g. original file name could be Deckbd_GP1_C
                           //(which we can't find) and in the replacement log it shows that it was replaced by Deckbd_GP1_C_New. 
                           //So we need to identify this and do the replacement here. 
                           //We're either doing this here, or in LoadFromXML
                           if (ReplacementLogXML.ContainsKey(comp2dFileName))
                           {
                              var k = ReplacementLogXML[comp2dFileName];
                              comp2dFileName = k.NewFileName;
                           }

                           //Now that we've loaded the 2D components into the Component3D(s) let's load the actual 2D components into the Design Tab
                           //First we have to find the file and path. We now have to look through 2 root locations
                           string search1 = SupportPath + "LIBRARY\\";

                           // Components not found under the LIBRARY folder are skipped silently;
                           // ones found but absent from ComponentDataDictionary are skipped after
                           // a message, and otherwise the dictionary's part number and name
                           // replace the values read from the file.
                           Component2D aComp2DFound = LoadComponent2D(comp2dFileName, search1);

                           if (aComp2DFound == null)
                           {
                              continue;
                           }
                           else
                           {
                              aComp2DFound.PartNumber = partNumber;

                              if (ComponentDataDictionary.Instance.ContainsKey(comp2dFileName))
                              {
                                 aComp2DFound.PartNumber = ComponentDataDictionary.Instance[comp2dFileName].Partnumber;
                                 aComp2DFound.ComponentName = ComponentDataDictionary.Instance[comp2dFileName].Name;
                              }
                              else
                              {
                                 MessageBox.Show($"Cannot find the file: {comp2dFileName}. This KCD file contains invalid or discontinued files.");
                                 continue;
                              }

                              aComp2DFound.ID = new Guid(xe.Element("ID").Value);
                              aComp2DFound.FileName = comp2dFileName;
                              // Optional fields default to 0, false or an empty string when their
                              // element is missing. DesignHeight, RenderTransform, Position and
                              // Rotation must be present: a missing one makes .Value throw, and
                              // the outer catch then returns null for the whole file.
                              aComp2DFound.QtyOverride = xe.Element("QtyOverride") != null ? Convert.ToInt32(xe.Element("QtyOverride").Value) : 0;
                              aComp2DFound.Locked = xe.Element("Locked") != null ? Convert.ToBoolean(xe.Element("Locked").Value) : false;
                              aComp2DFound.IsAttachment = xe.Element("IsAttachment") != null ? Convert.ToBoolean(xe.Element("IsAttachment").Value) : false;
                              aComp2DFound.Layer = xe.Element("Layer") != null ? Int32.Parse(xe.Element("Layer").Value) : 0;
                              aComp2DFound.ZIndex = xe.Element("ZIndex") != null ? Int32.Parse(xe.Element("ZIndex").Value) : 0;
                              aComp2DFound.EventType = xe.Element("EventType") != null ? xe.Element("EventType").Value : "";
                              aComp2DFound.GroundType = xe.Element("GroundType") != null ? xe.Element("GroundType").Value : "";
                              aComp2DFound.DesignHeight = Convert.ToInt32(xe.Element("DesignHeight").Value.ToString());
                              aComp2DFound.RenderTransform = Transform.Parse(xe.Element("RenderTransform").Value);
                              aComp2DFound.Position = Point.Parse(xe.Element("Position").Value);
                              aComp2DFound.Rotation = Convert.ToDouble(xe.Element("Rotation").Value);

                              // An InsertionPoint equal to the default point (0,0) is treated as
                              // absent, so the component keeps whatever insertion point
                              // LoadComponent2D gave it.
                              var insertionPoint = xe.Element("InsertionPoint") != null ? Point.Parse(xe.Element("InsertionPoint").Value) : default(Point);
                              if (insertionPoint != default(Point))
                                 aComp2DFound.InsertionPoint = insertionPoint;

                              // Components are keyed by file name, so a repeated file adds one to
                              // QtyOverride on the first entry instead of creating a new entry;
                              // three copies of one file give one entry whose QtyOverride has been
                              // raised by 2.
                              if (!DesignTabComponentList[i].ContainsKey(aComp2DFound.FileName))
                                 DesignTabComponentList[i].Add(aComp2DFound.FileName, aComp2DFound);
                              else
                                 DesignTabComponentList[i][aComp2DFound.FileName].QtyOverride++;
                           }
                        }

                        // Calculate the price for this design
                        double structureTotal = 0;
                        // Each component's price is looked up by part number, with 999999 used for
                        // an unpriced part, and multiplied by QtyOverride plus one; a part priced
                        // 120 with QtyOverride 2 adds 360 to structureTotal.
                        foreach (var component in DesignTabComponentList[i])
                        {
                           var price1 = _MainWindow.PD_Pricing.ContainsKey(component.Value.PartNumber) ? _MainWindow.PD_Pricing[component.Value.PartNumber].Price : 999999;
                           var extQty = price1 * (component.Value.QtyOverride + 1);
                           structureTotal += extQty;
                        }
                     }
                     // Populate the promo code line item with data extracted from the KCD
                     if(producttype.ToUpper() == "STRUCTURE")
                     {
                        // A STRUCTURE tab contributes one item: the structure number as item
                        // number, the tab name as description, and quantity 1.
                        aPromoLineItem = new PromoLineItem()
                        {
                           ItemNumber = structure,
                           ItemDescription = designTabName,
                           ItemQty = 1,
                           ItemType = producttype.ToUpper()
                        };
                        PartNumberList.Add(aPromoLineItem);
                     }

                     var borderTimbers = new List<Component2D>();
                     var ttlqty = 0;
                     // Border timbers come either as the single part 540407 or as 540407x5 packs
                     // that count five pieces each; ttlqty totals them in single pieces.
                     foreach (var comp in DesignTabComponentList[i])
                     {
                        if (comp.Value.PartNumber == "540407")
                        {
                           ttlqty += (comp.Value.Qty + comp.Value.QtyOverride);
                           borderTimbers.Add(comp.Value);
                        }
                        else if (comp.Value.PartNumber == "540407x5")
                        {
                           ttlqty += 5*(comp.Value.Qty + comp.Value.QtyOverride);
                           borderTimbers.Add(comp.Value);
                        }
                     }

                     // Consolidate all Border Timbers into 1 part number since that is how they appear in the promo code.
                     if(borderTimbers.Count() > 0)
                     {
                        // They are replaced by one new 540407 component keyed by a new GUID
                        // string, whose Qty of 1 plus QtyOverride of ttlqty minus 1 equals the
                        // total. One 540407 with Qty 1 and QtyOverride 2 plus one 540407x5 with
                        // Qty 1 gives 3 + 5 = 8, stored as Qty 1 and QtyOverride 7.
                        foreach(var borderTimber in borderTimbers)
                        {
                           DesignTabComponentList[i].Remove(borderTimber.FileName);
                        }
                        Component2D compBdrTimber = new Component2D()
                        {
                           ID = Guid.NewGuid(),
                           ComponentName = "Border Timber w/ Stake",
                           FileName = "540400-BorderTimber_FemalePivot",
                           PartNumber = "540407",
                           Qty = 1,
                           QtyOverride = ttlqty - 1
                        };
                        DesignTabComponentList[i].Add(compBdrTimber.ID.ToString(), compBdrTimber);
                     }

                     foreach (var comp in DesignTabComponentList[i])
                     {
                        // Every remaining component of the tab becomes one line item whose
                        // quantity is Qty plus QtyOverride, tagged with the tab's product type in
                        // upper case.
                        aPromoLineItem = new PromoLineItem()
                        {
                           ItemNumber = comp.Value.PartNumber,
                           ItemDescription = comp.Value.ComponentName,
                           ItemQty = comp.Value.Qty + comp.Value.QtyOverride,
                           ItemType = producttype.ToUpper()
                        };
                        ComponentList.Add(aPromoLineItem);
                     }

                     i++;
                  }
                  
                  // id gathers the processed file's name followed by a newline.
                  id += string.Format("{0}\n", file.Name);
               }
            }
            else
            {
               // A missing file shows an error box and then falls through to return an empty list,
               // whereas an exception returns null.
               MessageBox.Show(string.Format("Cannot find file: {0}\n", filepath), string.Format("KCD Read Error", Array.Empty<object>()), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
         }
         catch (Exception ex)
         {
            // Any exception escaping the parsing, such as malformed XML, a missing required
            // component element or an unparsable number, ends with an error box and a null return,
            // so callers must handle null as well as an empty list.
            MessageBox.Show(string.Format("Error in file: {0}\n\n {1}", filepath, ex.Message), string.Format("KCD Read Errors", Array.Empty<object>()), MessageBoxButton.OK, MessageBoxImage.Hand);
            return null;
         }

         // Both groups are sorted descending by ItemNumber and joined with Union, which yields the
         // structure items first, followed by those component items not already yielded.
         var sortedstructrureList = PartNumberList.OrderByDescending(structure => structure.ItemNumber);
         var strctList = sortedstructrureList.ToList();

         var sortedList = ComponentList.OrderByDescending(item => item.ItemNumber);
         var itmList = sortedList.ToList();
         return strctList.Union(itmList).ToList();
         
      }
   }
}

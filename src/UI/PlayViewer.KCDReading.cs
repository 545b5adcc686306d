/*
 * Loads a KCD design file into the viewer and prepares the chosen design tab for display. A file
 * whose first line does not start with "<?xml" is decrypted in memory by AES.DecryptKCDToMemory;
 * any other file is loaded as plain XML. The method clears the per-tab state, picks one DesignTab
 * element (every tab, or only those whose first attribute equals designTabName), and shows a
 * thumbnail picker dialog when more than one tab remains. It then removes all Component3D visuals
 * from the viewport, builds a read-only panel of the tab's properties and thumbnail, and records
 * its color scheme. Finally it calls RollThroughComponent2DElements. It returns true only when
 * this whole path finishes; a failed load, a rejected selection or any exception gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using System.IO;

using PlayDesignerData.COLOR;
using PurchaseManager.Utilities;
using PlayDesignerData;
using PurchaseManager.DataStructures;
using PurchaseManager.UI.Helpers;
using GraphicsHelper;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PlayViewer.xaml
    /// </summary>
    public partial class PlayViewer : Window
    {
        /// <summary>
        /// designTabName filters tabs by the value of each DesignTab's first attribute; passing
        /// string.Empty keeps every DesignTab under the root. The return value reports whether a
        /// tab was loaded and handed to RollThroughComponent2DElements.
        /// </summary>
        public bool ReadKCDFile(string fileName, string designTabName)
        {
            // Every failure below, such as a missing attribute, a missing property key, bad Base64
            // or an out-of-range index, is caught at the end of the method and turned into a false
            // return.
            try
            {
                // Starting at 0 means that when only one tab is found the picker dialog is
                // skipped, and tab 0 is the one that gets loaded.
                selectedDesignTab = 0;
                // These per-tab collections are emptied so that the slot index computed later
                // (index - 1, which is 0) lines up with freshly added entries rather than data
                // from an earlier file.
                _Component3DDictionary.Clear();
                DesignTabColorSchemeList.Clear();
                DesignTabComponentList.Clear();
                // colorScheme stays empty in this method and is passed as-is to
                // RollThroughComponent2DElements at the end.
                Dictionary<string, string> colorScheme = new Dictionary<string, string>();

                ActiveColorStack.Children.Clear();
                // Shared height in device-independent units for every label and text box in the
                // property rows, so each row lines up.
                double _lineHeight = 26;

                // When the file does not exist, execution skips to the final return false without
                // touching the viewport.
                if (File.Exists(fileName))
                {
                    // The path is stored before parsing, so it stays set even if decryption or
                    // parsing later fails.
                    _FullFilePath = fileName;

                    XDocument xDoc = null;
                    List<string> ReadFileList = StringUtilities.ReadTxtListFromFile(fileName);
                    // Only the first five characters of the first line are checked. A first line
                    // shorter than five characters makes Substring throw, and the catch then
                    // yields false.
                    string xmlDeclaration = ReadFileList[0].Substring(0, 5);
                    if (xmlDeclaration != "<?xml")
                    {
                        // The key is obtained at run time by decrypting a stored value with the
                        // Salt from Utilities.GALMELIN_Quavivan, and is passed straight to the AES
                        // loader.
                        string decryptKey = PlayDesignerData.UTILITIES.Security.Decrypt("ENCRYPTED_KEY_PLACEHOLDER", Utilities.GALMELIN_Quavivan.Salt);
                        xDoc = AES.DecryptKCDToMemory(fileName, decryptKey);
                    }
                    else
                        xDoc = XDocument.Load(fileName);

                    // A null document means decryption produced nothing usable, so the method
                    // returns before any UI or state is changed beyond the clears above.
                    if (xDoc == null == true)
                        return false;

                    this.KCDxDocument = xDoc;
                    // ProjectProperties is required: if it or its ProjectName attribute is
                    // missing, the null access throws and the method returns false.
                    XElement projectProperties = KCDxDocument.Root.Element("ProjectProperties");
                    string projectName = projectProperties.Attribute("ProjectName").Value;
                    var query = from elem in _KCDxDocument.Root.Element("ProjectProperties").Elements()
                                select elem;
                    List<XElement> PropertyElementList = query.ToList<XElement>();
                    // Reading element [1] requires ProjectProperties to have at least two child
                    // elements, each with at least one attribute; otherwise an exception leads to
                    // false.
                    string PropertyValue = PropertyElementList[1].Attributes().First().Value;

                    this.KCDxDesignTabList = new List<XElement>();

                    // With a name given, only tabs whose first attribute matches exactly are kept.
                    // If none match, the list is empty, and the later _KCDxDesignTabList[0] access
                    // throws, so the method returns false.
                    if (designTabName == string.Empty)
                    {
                        var query1 = from elem in _KCDxDocument.Root.Elements()
                                     where elem.Name == "DesignTab"
                                     select elem;
                        this.KCDxDesignTabList = query1.ToList();
                    }
                    else
                    {
                        var query1 = from elem in _KCDxDocument.Root.Elements()
                                     where elem.Name == "DesignTab" && elem.Attributes().First().Value.ToString() == designTabName
                                     select elem;
                        this.KCDxDesignTabList = query1.ToList();
                    }

                    // index counts the tabs built in this call. Only one tab is ever built, so it
                    // ends at 1 and index - 1 addresses slot 0 of the per-tab lists.
                    int index = 0;
                    int designTabSelectorCount = 0;
                    List<string> MainTabName = new List<string>();
                    Dictionary<int, ImageSource> MainTabImages = new Dictionary<int, ImageSource>();

                    // The picker is shown only when at least two tabs remain; with exactly one,
                    // selectedDesignTab stays 0 and that tab loads directly.
                    if (_KCDxDesignTabList.Count > 1)
                    {
                        string dropdownValues = string.Empty;
                        int designValue = 0;

                        foreach (var elem in this._KCDxDesignTabList)
                        {
                            // Captions combine the running position and the first attribute value;
                            // for example, the third tab with header "Front" becomes "[2] Front".
                            // MainTabName therefore has one entry per tab, in document order.
                            string header = (elem.Attributes().First().Value.ToString());
                            string header2 = string.Format("[{0}] {1}", designValue, header);
                            dropdownValues += string.Format("{0}\n", header2);
                            MainTabName.Add(header2);

                            //Image ThumbnailImage
                            var byteArrayQuery = elem.Elements("ThumbnailImage");
                            string viewName = string.Empty;
                            // Tabs without a ThumbnailImage get no entry in MainTabImages, so
                            // their keys skip that number. The tile loop below uses each key,
                            // so every tile keeps its own tab's caption and number.
                            if (byteArrayQuery?.Count() > 0)
                            {
                                // Only the ViewName attribute of the first ThumbnailImage element
                                // is read; viewName is collected here but not used further in this
                                // method.
                                foreach (var item in byteArrayQuery.First().Attributes())
                                {
                                    switch (item.Name.LocalName)
                                    {
                                        case "ViewName": { viewName = item.Value; break; }
                                    }
                                }
                                // The first attribute of the first ByteArray descendant is taken
                                // as Base64 image data; a tab with a ThumbnailImage but no
                                // ByteArray makes First() throw.
                                var query3 = from data in byteArrayQuery.Descendants("ByteArray").Attributes() select data;
                                byte[] a = Convert.FromBase64String(query3.First().Value);

                                // The key is the tab's position, which matches its index in
                                // MainTabName and _KCDxDesignTabList, so the caption lookup
                                // further down stays aligned.
                                MainTabImages.Add(designValue, Converter.ByteToImage(a));
                            }
                            designValue++;
                        }

                        // Tiles are laid out left to right and wrap at 1070 units, giving a grid
                        // of thumbnails for the dialog.
                        WrapPanel mainTabWrap = new WrapPanel()
                        {
                            MaxWidth = 1070,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Center,
                        };

                        designValue = 0;
                        // One tile is built per thumbnail, so a tab without a thumbnail has no
                        // tile in the picker even though it still has a caption.
                        foreach (var item in MainTabImages)
                        {
                            StackPanel stackV = new StackPanel()
                            {
                                Orientation = Orientation.Vertical,
                                Margin = new Thickness(3),
                            };

                            Border border = new Border()
                            {
                                BorderThickness = new Thickness(2),
                                BorderBrush = Brushes.Transparent,
                            };

                            Image image = new Image()
                            {
                                Source = item.Value,
                                Width = 263,
                                MinHeight = 100,
                                MaxHeight = 197,
                                Tag = item.Key,
                            };
                            border.Child = image;

                            stackV.Children.Add(border);

                            // The caption is looked up by the dictionary key, not by the loop
                            // counter, so each tile shows the caption of its own tab.
                            TextBox textBox = new TextBox()
                            {
                                Text = MainTabName[item.Key],
                                BorderThickness = new Thickness(0),
                                Background = Converter.GetBrushFromHexString("#FFEBEBEB"),
                                Margin = new Thickness(0, 3, 0, 0),
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalContentAlignment = VerticalAlignment.Center,
                            };

                            stackV.Children.Add(textBox);

                            mainTabWrap.Children.Add(stackV);
                            designValue++;
                        }

                        string msg = string.Format("Select DesignTab", designValue);
                        // The dialog gets one input field named DesignTab, and the number the user
                        // enters is read back from FieldDictionary after the modal call returns.
                        ScrollerMsgBox scrollMSGB = new ScrollerMsgBox(msg, mainTabWrap, Brushes.Transparent, 550, 300, 70, 50,
                            new List<string> { string.Format("DesignTab|{0}", string.Empty) }, new List<int> { 255, });
                            
                        // ShowDialog blocks until the dialog closes, so FieldDictionary holds the
                        // user's answer by the time the next line reads it.
                        scrollMSGB.ShowDialog();

                        // TryParse turns the typed text into the tab number. For example, "2"
                        // gives 2, while "abc" or an empty entry leaves 0.
                        int.TryParse(Convert.ToString(scrollMSGB.FieldDictionary.First().Value), out designTabSelectorCount);

                        // A result of 0 is ambiguous, so the raw text decides between the two
                        // cases. Only a literal "0" keeps tab 0; anything else that parsed to 0
                        // becomes -1, which makes the method return false.
                        if (designTabSelectorCount == 0)
                        {
                            if (scrollMSGB.FieldDictionary.First().Value != "0")
                                designTabSelectorCount = -1;
                        }

                        selectedDesignTab = designTabSelectorCount;
                    }

                    // -1 is the rejected-selection marker from the dialog handling above. Any
                    // other value is used directly as an index into _KCDxDesignTabList and
                    // MainTabName.
                    if (selectedDesignTab != -1)
                    {
                        this._SelectedDesignTab = selectedDesignTab;
                        // With several tabs the caption comes from MainTabName. With one tab
                        // MainTabName is empty, so the caption is built from the Header attribute
                        // with a literal "[0] " prefix; for example, Header "Side" gives "[0]
                        // Side".
                        this._DesignTabHeader = (MainTabName.Count > 0) ? MainTabName[selectedDesignTab] :
                            string.Format("[0] {0}", _KCDxDesignTabList[0].Attribute("Header").Value);

                        List<Component3D> lstComponent3D = new List<Component3D>();
                        // The Component3D children are first copied to a separate list, because
                        // removing items from Children while enumerating it would throw an
                        // InvalidOperationException.
                        foreach (Visual3D visible in this._quavivanViewport3D.Children)
                        {
                            if (visible is Component3D)
                                lstComponent3D.Add(visible as Component3D);
                        }

                        foreach (Component3D cmp in lstComponent3D)
                            this._quavivanViewport3D.Children.Remove(cmp);

                        // The viewport is laid out again after the old components are removed,
                        // before the new tab's content is built.
                        this._quavivanViewport3D.UpdateLayout();

                        var designTabElement = _KCDxDesignTabList[selectedDesignTab];
                        var query2 = from elem in designTabElement.Elements()
                                    select elem;
                        // The child order of the DesignTab is significant: element [0] holds the
                        // design properties and element [1] holds the attribute that drives the
                        // Locked display.
                        List<XElement> xeList = query2.ToList<XElement>();

                        ScrollViewer scrollView = new ScrollViewer();

                        StackPanel _MainSP = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(0),
                        };

                        StackPanel _LeftStacker = new StackPanel()
                        {
                            Orientation = Orientation.Vertical,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(2),
                        };

                        StackPanel _RightStacker = new StackPanel()
                        {
                            Orientation = Orientation.Vertical,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(2),
                        };

                        // The thumbnail image sits at the top of the right-hand column; its Source
                        // is set further down only if the tab has a ThumbnailImage with data.
                        Image _viewerImage = new Image()
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Width = 340,
                            MinHeight = 100,
                            MaxHeight = 255,
                            Margin = new Thickness(0, 0, 0, 5),
                        };
                        _RightStacker.Children.Add(_viewerImage);

                        StackPanel _TopLeftStacker = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(0),
                        };

                        List<XAttribute> xaAttributes = xeList[0].Attributes().ToList();


                        Dictionary<string, string> DesignPropertyDictionary = new Dictionary<string, string>();
                        // Attribute names within one XML element are unique, so Add cannot hit a
                        // duplicate key here.
                        foreach (XAttribute xa in xaAttributes)
                        {
                            DesignPropertyDictionary.Add(xa.Name.ToString(), xa.Value);
                        }

                        // DrawnBy is the only property given a default ("---"). AgeRange,
                        // StructureNumber, SystemType, ProductType, MountingType, UseZoneWidth and
                        // UseZoneLength must be present, or the lookup throws KeyNotFoundException
                        // and the method returns false.
                        if (!DesignPropertyDictionary.ContainsKey("DrawnBy"))
                        {
                            DesignPropertyDictionary.Add("DrawnBy", "---");
                        }
                        List<XAttribute> xaProperties = xeList[1].Attributes().ToList();

                        Label _lblAgeRange = new Label()
                        {
                            Content = "Age Range:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        _TopLeftStacker.Children.Add(_lblAgeRange);

                        string _ageRange = (DesignPropertyDictionary["AgeRange"]);
                        TextBox _tbxAgeRange = new TextBox()
                        {
                            Text = _ageRange,
                            Height = _lineHeight,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _TopLeftStacker.Children.Add(_tbxAgeRange);

                        Label _lblStructNum = new Label()
                        {
                            Content = "Structure #:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _TopLeftStacker.Children.Add(_lblStructNum);

                        string _structNum = (DesignPropertyDictionary["StructureNumber"]);
                        TextBox _tbxStructNum = new TextBox()
                        {
                            Text = _structNum,
                            Height = _lineHeight,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _TopLeftStacker.Children.Add(_tbxStructNum);

                        Label _lblDrawnBy = new Label()
                        {
                            Content = "Drawn By:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _TopLeftStacker.Children.Add(_lblDrawnBy);

                        string _drawnBy = (DesignPropertyDictionary["DrawnBy"]);
                        TextBox _tbxDrawnBy = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = _drawnBy,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _TopLeftStacker.Children.Add(_tbxDrawnBy);

                        Label _lblSystemType = new Label()
                        {
                            Content = "System Type:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _TopLeftStacker.Children.Add(_lblSystemType);

                        // SystemType is stored in the _SystemType field rather than a local, so
                        // the value stays available on the viewer after this method returns.
                        _SystemType = (DesignPropertyDictionary["SystemType"]);
                        TextBox _tbxSystemType = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = _SystemType,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _TopLeftStacker.Children.Add(_tbxSystemType);

                        _LeftStacker.Children.Add(_TopLeftStacker);

                        StackPanel _BottomLeftStacker = new StackPanel()
                        {
                            Orientation = Orientation.Horizontal,
                            VerticalAlignment = VerticalAlignment.Top,
                            Margin = new Thickness(0, 0, 0, 0),

                        };

                        Label _lblProductType = new Label()
                        {
                            Content = "Product Type:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(0, 0, 0, 0),
                        };
                        _BottomLeftStacker.Children.Add(_lblProductType);

                        string _productType = (DesignPropertyDictionary["ProductType"]);
                        TextBox _tbxProductType = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = _productType,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _BottomLeftStacker.Children.Add(_tbxProductType);

                        Label _lblMountType = new Label()
                        {
                            Content = "Mounting Type:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _BottomLeftStacker.Children.Add(_lblMountType);

                        string _mountType = (DesignPropertyDictionary["MountingType"]);
                        TextBox _tbxMountType = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = _mountType,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _BottomLeftStacker.Children.Add(_tbxMountType);

                        Label _lblUseZone = new Label()
                        {
                            Content = "Use Zone:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _BottomLeftStacker.Children.Add(_lblUseZone);

                        string _useZoneW = (DesignPropertyDictionary["UseZoneWidth"]);
                        string _useZoneL = (DesignPropertyDictionary["UseZoneLength"]);

                        // Each dimension is rounded up to a whole number for display. For example,
                        // width "12.3" and length "20" show as "13' x 20'".
                        double useZoneWidth = Math.Ceiling(Convert.ToDouble(_useZoneW));
                        double useZoneLength = Math.Ceiling(Convert.ToDouble(_useZoneL));
                        TextBox _tbxUseZone = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = String.Format("{0}' x {1}'", useZoneWidth, useZoneLength),
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _BottomLeftStacker.Children.Add(_tbxUseZone);

                        Label _lblLocked = new Label()
                        {
                            Content = "Locked:",
                            Height = _lineHeight,
                            FontWeight = FontWeights.Bold,
                            Foreground = Brushes.Black,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3, 0, 0, 0),
                        };
                        _BottomLeftStacker.Children.Add(_lblLocked);

                        // Locked shows "Yes" when the first attribute of the DesignTab's second
                        // child has any non-empty value, and "No" when that value is empty.
                        string isLocked = "No";
                        if (xaProperties[0].Value.ToString() != "")
                            isLocked = "Yes";

                        TextBox _tbxLocked = new TextBox()
                        {
                            Height = _lineHeight,
                            Text = isLocked,
                            FontWeight = FontWeights.Normal,
                            Foreground = Brushes.Black,
                            BorderThickness = new Thickness(0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Left,
                            VerticalContentAlignment = VerticalAlignment.Center,
                            IsReadOnly = true
                        };
                        _BottomLeftStacker.Children.Add(_tbxLocked);


                        _LeftStacker.Children.Add(_BottomLeftStacker);


                        // The left column holds the two property rows and the right column holds
                        // the thumbnail, side by side inside the scroll viewer.
                        _MainSP.Children.Add(_LeftStacker);
                        _MainSP.Children.Add(_RightStacker);

                        scrollView.Content = _MainSP;

                        // The tab header is the raw first attribute, without the "[n] " prefix
                        // used in _DesignTabHeader.
                        string header = designTabElement.Attributes().First().Value.ToString();
                        TabItem _tabItemA = new TabItem()
                        {
                            Header = header,
                            Content = scrollView
                        };

                        TabControl designTabA = new TabControl();
                        designTabA.Items.Add(_tabItemA);
                        designTabA.SelectedIndex = 0;

                        designTabA.UpdateLayout();

                        // index is incremented once here, to 1, so data[index - 1] and the per-tab
                        // list slots below all refer to position 0.
                        index++;
                        //Image ThumbnailImage
                        var byteArrayQuery1 = designTabElement.Elements("ThumbnailImage");
                        if ((XElement.Equals(byteArrayQuery1, null)) == true)
                        {
                            byteArrayQuery1 = null;
                        }
                        // The image is set only when at least one ThumbnailImage element exists.
                        // Its first ByteArray attribute is decoded from Base64 into the single
                        // entry of data.
                        if (byteArrayQuery1?.Count() > 0)
                        {
                            var query3 = from attr in byteArrayQuery1.Descendants("ByteArray").Attributes() select attr;
                            List<byte[]> data = new List<byte[]>();
                            data.Add(Convert.FromBase64String(query3.First().Value));
                            _viewerImage.Source = Converter.ByteToImage(data[index - 1]);
                            // High-quality scaling is requested because the thumbnail is shown at
                            // a fixed 340-unit width, whatever its pixel size.
                            RenderOptions.SetBitmapScalingMode(_viewerImage, BitmapScalingMode.HighQuality);
                        }

                        // This adds exactly index entries (one) to each per-tab list, creating the
                        // slot that the color scheme below and RollThroughComponent2DElements use.
                        for (int x = 0; x < index; x++)
                        {
                            DesignTabColorSchemeList.Add(new Dictionary<string, ColorableItem>());
                            DesignTabComponentList.Add(new Dictionary<string, Component2D>());
                            DesignTabCountsList.Add(new DesignTabCounts());
                        }

                        var designTabElementX = from colorsetting in designTabElement.Elements()
                                                where colorsetting.Name == "ColorScheme"
                                                select colorsetting;

                        // This visits the children of every ColorScheme element in the tab. Each
                        // child's first attribute gives the prefix and its last attribute gives
                        // the color value, so a child with a single attribute uses the same value
                        // for both.
                        foreach (var element in designTabElementX.Elements())
                        {
                            string prefix = element.Attributes().First().Value;
                            string colorValue = element.Attributes().Last().Value;
                            ColorableItem colorItem = new ColorableItem() { Prefix = prefix, ColorValue = colorValue };
                            // When a prefix repeats, the first occurrence is kept and later ones
                            // are ignored.
                            if (!DesignTabColorSchemeList[index - 1].ContainsKey(prefix))
                                DesignTabColorSchemeList[index - 1].Add(prefix, colorItem);

                        }
                        // The slot index (0) and the still-empty colorScheme dictionary are passed
                        // on, after the color scheme for that slot has been filled.
                        RollThroughComponent2DElements(index - 1, colorScheme);

                        return true;
                    }
                    else
                        return false;
                }

            }
            catch (Exception ex)
            {
                // The exception message is written to the console with the method name, then
                // control falls through to return false.
                Console.WriteLine(string.Format("{0}\n{1}", "ReadKCDFile", ex.Message));
            }
            return false;
        }
    }
}

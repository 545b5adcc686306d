/*
 * Manages color schemes for the 3D play viewer window. ReadColorSchemesFromXML fills the
 * ColorManager singleton's ColorSchemeDictionary from ColorData.xml, PopulateSchemePanel builds
 * one clickable swatch row per scheme, and BtnSchemeChanged_Click copies the chosen scheme's color
 * names into DesignTabColorSchemeList[0] and then re-colors the models. Most other handlers work
 * on that same first scheme entry and on the per-component ColorOverrides in
 * DesignTabComponentList[0]: clearing and counting overrides, exporting the scheme as text, and
 * opening the tab in PlayDesigner through a handoff file. The dictionary must be loaded before the
 * panel is built or a scheme button is clicked, because both index it by scheme name. Most
 * handlers catch exceptions and write the method name and message to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;

using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.UI.Helpers;

using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;

namespace PurchaseManager.UI
{
    public partial class PlayViewer : Window
    {
        /// <summary>
        /// Returns a two-element list: index 0 holds every mesh name for the component and index 1
        /// holds the prefixes found among them. On an exception neither list is added, so the
        /// result is empty and callers must check Count before indexing.
        /// </summary>
        private List<List<string>> GetMeshPrefixesForComponent3D(Component3D comp3d)
        {
            List<List<string>> meshPrefixList = new List<List<string>>();

            try
            {
                List<string> fullMeshList = GetMeshListForComponent(comp3d);
                List<string> prefixList = new List<string>();

                foreach (var fullMesh in fullMeshList)
                {
                    // Meshes whose prefix lookup returns null are skipped. The prefix list can
                    // therefore be shorter than the mesh list, and the two are not index-aligned.
                    if (ColorManager.Instance.GetPrefixFromMeshName(fullMesh) == null) { }
                    else
                    {
                        var prefix = ColorManager.Instance.GetPrefixFromMeshName(fullMesh);
                        prefixList.Add(string.Format("{0}", prefix));
                    }
                }
                
                meshPrefixList.Add(fullMeshList);
                meshPrefixList.Add(prefixList);
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "GetMeshPrefixesForComponent3D", e.Message));
            }

            return meshPrefixList;
        }

        /// <summary>
        /// The find text is used as a regular expression pattern and is not escaped. Whole-word
        /// mode wraps it in \b anchors, so "Post" matches in "Post Cap" but not in "Post_A",
        /// because '_' counts as a word character. On any exception, such as an invalid pattern,
        /// the result is an empty string rather than the input.
        /// </summary>
        public static string SafeReplace(string input, string find, string replace, bool matchWholeWord)
        {
            try
            {
                string textToFind = matchWholeWord ? string.Format(@"\b{0}\b", find) : find;
                return Regex.Replace(input, textToFind, replace);
            }
            catch(Exception e)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "SafeReplace", e.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Reflects over the public static properties of Brushes, each of which is a predefined
        /// brush, and returns the one at a random index. It falls back to Transparent if anything
        /// throws.
        /// </summary>
        private Brush RandomBrush()
        {
            Brush brush = Brushes.Transparent;

            try
            {
                Random rnd = new Random();

                Type brushesType = typeof(Brushes);
                PropertyInfo[] properties = brushesType.GetProperties();

                int random = rnd.Next(properties.Length);
                brush = (Brush)properties[random].GetValue(null, null);
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "RandomBrush", e.Message));
            }

            return brush;
        }

        /// <summary>
        /// Random.Next's upper bound is exclusive, so each channel falls in the range 0–254.
        /// FromRgb makes the color fully opaque, and White is returned on error.
        /// </summary>
        private System.Windows.Media.Color RandomColor()
        {
            try
            {
                Random rnd = new Random();

                return System.Windows.Media.Color.FromRgb(Convert.ToByte(rnd.Next(0, 255)), Convert.ToByte(rnd.Next(0, 255)), Convert.ToByte(rnd.Next(0, 255)));
            }
            catch(Exception e)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "RandomColor", e.Message));
                return Colors.White;
            }
        }

        /// <summary>
        /// Moves the viewport background by a fixed step of 2 per channel for each slider change,
        /// whatever the size of the move. A lower value than the stored BackgroundSliderValue
        /// lightens it and a higher one darkens it. The current color is parsed from the brush's
        /// "#AARRGGBB" text, skipping the alpha pair. Example: #FF999999 with the slider raised
        /// gives 0x99=153 → 151=0x97, or #FF979797.
        /// </summary>
        private void BackgroundColorSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                if (sender is Slider)
                {
                    Slider s = (Slider)sender;
                    string backgroundString = viewport3DHostingGrid.Background.ToString();

                    // Offsets 3, 5 and 7 assume the background is a solid brush whose string form
                    // is "#AARRGGBB". Any other form makes the parse throw, which is logged and
                    // leaves the background unchanged.
                    string red = backgroundString.Substring(3, 2);
                    string green = backgroundString.Substring(5, 2);
                    string blue = backgroundString.Substring(7, 2);

                    int redValue = Int32.Parse(red, System.Globalization.NumberStyles.HexNumber);
                    int greenValue = Int32.Parse(green, System.Globalization.NumberStyles.HexNumber);
                    int blueValue = Int32.Parse(blue, System.Globalization.NumberStyles.HexNumber);

                    int factor = 2;

                    if (BackgroundSliderValue > s.Value)
                    {
                        // A channel that would pass 255 is left as it is rather than clamped. At
                        // 254, for example, it stays at 254.
                        if ((redValue + factor) <= 255) redValue += factor;
                        if ((greenValue + factor) <= 255) greenValue += factor;
                        if ((blueValue + factor) <= 255) blueValue += factor;

                        // Pads each channel to two hex digits so the rebuilt string keeps the
                        // fixed #FFRRGGBB layout that the substring offsets above depend on.
                        if (redValue.ToString("X").Length < 2) red = "0" + redValue.ToString("X"); else red = redValue.ToString("X");
                        if (greenValue.ToString("X").Length < 2) green = "0" + greenValue.ToString("X"); else green = greenValue.ToString("X");
                        if (blueValue.ToString("X").Length < 2) blue = "0" + blueValue.ToString("X"); else blue = blueValue.ToString("X");

                        viewport3DHostingGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString(string.Format("#FF{0}{1}{2}", red, green, blue));
                        // The stored value is updated only when a direction was detected, so an
                        // unchanged value does nothing.
                        BackgroundSliderValue = s.Value;
                    }
                    else if (BackgroundSliderValue < s.Value)
                    {
                        if ((redValue - factor) >= 0) redValue -= factor;
                        if ((greenValue - factor) >= 0) greenValue -= factor;
                        if ((blueValue - factor) >= 0) blueValue -= factor;

                        if (redValue.ToString("X").Length < 2) red = "0" + redValue.ToString("X"); else red = redValue.ToString("X");
                        if (greenValue.ToString("X").Length < 2) green = "0" + greenValue.ToString("X"); else green = greenValue.ToString("X");
                        if (blueValue.ToString("X").Length < 2) blue = "0" + blueValue.ToString("X"); else blue = blueValue.ToString("X");

                        viewport3DHostingGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString(string.Format("#FF{0}{1}{2}", red, green, blue));
                        BackgroundSliderValue = s.Value;
                    }

                    // A slider value of exactly 0 resets the background to the fixed grey,
                    // overriding any step applied just above.
                    if (s.Value == 0)
                    {
                        viewport3DHostingGrid.Background = GraphicsHelper.Converter.GetBrushFromHexString("#FF999999");
                    }                         
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "BackgroundColorSlider_ValueChanged", ex.Message));
            }
        }

        private void ClearDTCO() { }
        public void ClearDTColorOverrides(bool askPermission)
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Makes every Expander in ActiveColorStack visible again and resets its header swatch to
        /// the scheme color. It then removes override strokes from the swatches in its content.
        /// Each header must be a StackPanel with a Rectangle at index 0 and a TextBox at index 1.
        /// The rectangle's Tag is the key into DesignTabColorSchemeList[0]. An exception ends the
        /// loop, and the remaining expanders are left as they were.
        /// </summary>
        private void UnHideActivePrefixes(bool hideColorOverrides)
        {
            try
            {
                foreach(UIElement element in ActiveColorStack.Children)
                {
                    if(element is Expander)
                    {
                        Expander exp = (Expander)element;
                        if (exp.Visibility != Visibility.Visible) exp.Visibility = Visibility.Visible;
                        StackPanel sp = exp.Header as StackPanel;
                        Rectangle rect = sp.Children[0] as Rectangle;
                        TextBox tb = sp.Children[1] as TextBox;

                        string prefix = tb.Text;
                        string filteredPrefix = rect.Tag.ToString();
                        // The fill comes from the color now stored in the tab's scheme entry, so
                        // any override color shown on the header is replaced.
                        rect.Fill = ColorManager.Instance.GetBrushFromColorName(filteredPrefix, DesignTabColorSchemeList[0][filteredPrefix].ColorValue);

                        WrapPanel wp = exp.Content as WrapPanel;
                        ClearOverrideStrokes(wp);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "UnHideActivePrefixes", e.Message));
            }
        }

        /// <summary>
        /// Prompts for a scheme name in a modal dialog, then writes the current tab scheme to the
        /// file, replacing its contents. The output is an optional comment naming the base scheme,
        /// a Scheme element with Default="False", and one ColorSetting line per entry of
        /// DesignTabColorSchemeList[0]. These use the same element and attribute names that
        /// ReadColorSchemesFromXML reads.
        /// </summary>
        private void ExportColorScheme(string filename)
        {
            try
            {
                FieldType schemeName = new FieldType() { Name = "Name", Description = "Scheme Name" };
                UserPromptWindow upw = new UserPromptWindow("Scheme Name", new List<FieldType>() { schemeName }, false, false);
                upw.ShowDialog();

                string schemeTitle = "Exported";
                // An empty name from the prompt keeps the title "Exported".
                if (upw.Fields["Name"].Value != string.Empty) schemeTitle = upw.Fields["Name"].Value;

                using (TextWriter tw = new StreamWriter(filename))
                {
                    if (_BaseColorSheme != "---")
                    {
                        string commentLine = string.Format("<!-- Based on the color scheme: {0} -->", _BaseColorSheme);
                        tw.WriteLine(commentLine);
                    }

                    string schemeOpenTag = string.Format("<Scheme Name=\"{0}\" Default=\"False\">", schemeTitle);
                    tw.WriteLine(schemeOpenTag);

                    foreach (KeyValuePair<string, ColorableItem> kvp in DesignTabColorSchemeList[0])
                    {
                        string comment = string.Empty;
                        // Entries with an empty color value are followed by a separator comment
                        // line in the output, splitting the settings into visual groups.
                        if (kvp.Value.ColorValue == string.Empty) comment = String.Format("\n\t<!-- ======================================================= -->");

                        tw.WriteLine(string.Format("\t<ColorSetting Name=\"{0}\" Color=\"{1}\" />{2}", kvp.Key, kvp.Value.ColorValue, comment));
                    }

                    string schemeCloseTag = string.Format("</Scheme>");
                    tw.WriteLine(schemeCloseTag);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(String.Format("{0}\n{1}", "ExportColorScheme", e.Message));
            }
        }

        /// <summary>
        /// Sets the Update flag and pushes the tab data back before closing. Close runs outside the
        /// try block, so the window closes even if the update throws.
        /// </summary>
        private void ExitAndUpdateKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Update = true;
                UpdateDesignTabData();
                ExitAndUpdateKCDBtn.Visibility = Visibility.Collapsed;
                OpenDesignTabInPDBtn.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "ExitAndUpdateKCDBtn_Click", ex.Message));
            }

            this.Close();
        }

        /// <summary>
        /// Each selection change flips between the active-color view and the scheme list, based
        /// only on which panel is now visible, not on the selected item. The null checks cover
        /// calls made before the named elements exist.
        /// </summary>
        private void ColorModeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_quavivanViewport3D != null) _quavivanViewport3D.ClearSelected();

                if (ActiveColorStack != null)
                {
                    if (ActiveColorStack.Visibility == Visibility.Visible)
                    {
                        ActiveColorStack.Visibility = Visibility.Collapsed;
                        ColorSchemeStack.Visibility = Visibility.Visible;
                        RefreshColorSwatchesBtn.Visibility = Visibility.Hidden;
                        ClearOverridesBtn.Visibility = Visibility.Visible;
                        ExpandAllBtn.Visibility = Visibility.Hidden;
                        CollapseAllBtn.Visibility = Visibility.Hidden;

                        // The scheme list is built lazily on the first switch. Later switches
                        // reuse the existing rows, so schemes are not re-read from disk.
                        if (ColorSchemeStack.Children.Count == 0)
                        {
                            ReadColorSchemesFromXML();
                            PopulateSchemePanel(150);
                        }
                    }
                    else
                    {
                        ExpandAllBtn.Visibility = Visibility.Visible;
                        CollapseAllBtn.Visibility = Visibility.Visible;
                        RefreshColorSwatchesBtn.Visibility = Visibility.Visible;
                        ClearOverridesBtn.Visibility = Visibility.Visible;
                        ColorSchemeStack.Visibility = Visibility.Collapsed;
                        ActiveColorStack.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "ColorModeCb_SelectionChanged", ex.Message));
            }
        }

        /// <summary>
        /// Clears ColorSchemeDictionary, then loads ColorData.xml from the support path.
        /// SupportPath must end with a path separator, because the file name is appended directly.
        /// Every Scheme under the root's ColorSchemes element becomes a ColorScheme. Each of its
        /// ColorSetting elements is paired with the ColorableItem of the same name for its Material
        /// and Prefix.
        /// </summary>
        private void ReadColorSchemesFromXML()
        {
            try
            {
                ColorManager.Instance.ColorSchemeDictionary.Clear();
                string xmlFilepath = _MainWindow.SupportPath + "ColorData.xml";
                var doc = System.Xml.Linq.XDocument.Load(xmlFilepath);

                foreach (var scheme in doc.Root.Element("ColorSchemes").Descendants("Scheme"))
                {
                    ColorScheme cs = new ColorScheme();
                    cs.Name = (string)scheme.Attribute("Name");
                    cs.Default = (string)scheme.Attribute("Default");

                    foreach (var items in scheme.Descendants("ColorSetting"))
                    {
                        ColorSetting cset = new ColorSetting();
                        cset.Name = (string)items.Attribute("Name");

                        string colorName = (string)items.Attribute("Color");
                        // If no colorable item has this name, the member access throws and the
                        // whole read stops. Schemes added before that point stay in the
                        // dictionary.
                        var item = ColorManager.Instance.GetColorableItemByName(cset.Name);
                        cset.Material = item.Material;
                        cset.Prefix = item.Prefix;
                        cset.ColorName = colorName;
                        cs.Add(cset);
                    }

                    // For duplicate scheme names, the first one read is kept, and each later
                    // duplicate triggers a message box and is dropped.
                    if (!ColorManager.Instance.ColorSchemeDictionary.ContainsKey(cs.Name)) ColorManager.Instance.ColorSchemeDictionary.Add(cs.Name, cs);
                    else MessageBox.Show(string.Format("There is already a color scheme named {0} in your Color Scheme Dictionary. Duplicate color schemes will not be loaded. Please contact PlayDesigner support for an updated ColorData.xml file.",cs.Name));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "ReadColorSchemesFromXML", e.Message));
            }
        }

        /// <summary>
        /// Adds one horizontal row per scheme name. Each row has eight 10×10 swatches followed by a
        /// button labeled with the name. The label is later used as the dictionary key in
        /// BtnSchemeChanged_Click. A name missing from ColorSchemeDictionary throws
        /// KeyNotFoundException, which stops the rows that follow.
        /// </summary>
        private void PopulateSchemePanel(double width)
        {
            try
            {
                
                List<string> list = ColorManager.Instance.GetSchemeList();

                foreach (string scheme in list)
                {
                    Button btn = new Button()
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        BorderThickness = new Thickness(0),
                        Margin = new Thickness(5, 0, 0, 3),
                        Foreground = Brushes.WhiteSmoke,
                        Background = Brushes.Transparent,
                        Width = width,
                        Content = scheme,
                        Style = ToggleOpacityBtn.Style
                    };

                    StackPanel sp = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Background = Brushes.Transparent
                    };

                    sp.MouseEnter += ColorSchemeStack_MouseEnter;
                    sp.MouseLeave += ColorSchemeStack_MouseLeave;

                    var posts = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Posts_");
                    var playTuff = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("PlayTuff_");
                    var metal = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Wall_Metal_");
                    var crawlTube = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Crawl_Tube_LDPE_");
                    var collar = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Collar");
                    // The HDPE solid brush is not shown as its own swatch. It only replaces the
                    // metal wall swatch for R35 systems, below.
                    var hdpeSolid = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Wall_HDPE_Solid_");
                    var plasticSlides = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Slide_LDPE_");
                    var plasticRoofs = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Roof_LDPE_");
                    var climbers = ColorManager.Instance.ColorSchemeDictionary[scheme].GetBrushFromPrefix("Climber_Metal_");

                    double rectDim = 10;
                    double rectDim2 = 10;
                    
                    Dictionary<string, SolidColorBrush> brushDict = new Dictionary<string, SolidColorBrush>()
                    {
                        { "Posts", posts },
                        { "PlayTuff", playTuff },
                        { "Wall - Metal", metal },
                        { "Crawl Tubes", crawlTube },
                        { "Collars", collar },
                        { "Plastic Slides", plasticSlides },
                        { "Plastic Roofs", plasticRoofs },
                        { "Climbers - Metal", climbers }
                    };

                    foreach (KeyValuePair<string, SolidColorBrush> pair in brushDict)
                    {
                        // The first swatch, Posts, gets a 5-unit left margin to pad the row start.
                        // The others get 3 units between swatches.
                        Thickness fincalThickness = (pair.Key == "Posts") ? new Thickness(5, 0, 0, 0) : new Thickness(3, 0, 0, 0);

                        Rectangle rect = new Rectangle()
                        {
                            Width = rectDim,
                            Height = rectDim2,
                            ToolTip = pair.Key,
                            Margin = fincalThickness,
                            Fill = pair.Value
                        };

                        // For system type "R35", the metal wall swatch shows the HDPE solid wall
                        // color and tooltip instead.
                        if(pair.Key == "Wall - Metal" && _SystemType == "R35")
                        {
                            rect.Fill = hdpeSolid;
                            rect.ToolTip = "Wall - HDPE Solid";
                        }

                        sp.Children.Add(rect);
                    }

                    btn.Click += BtnSchemeChanged_Click;
                    sp.Children.Add(btn);
                    ColorSchemeStack.Children.Add(sp);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "PopulateSchemePanel", e.Message));
            }
        }

        /// <summary>
        /// Paired with ColorSchemeStack_MouseEnter, this gives a hover highlight on each scheme
        /// row.
        /// </summary>
        private void ColorSchemeStack_MouseLeave(object sender, MouseEventArgs e)
        {
            if(sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.Transparent;
            }
        }

        private void ColorSchemeStack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackPanel)
            {
                StackPanel sp = sender as StackPanel;
                sp.Background = Brushes.DeepSkyBlue;
            }
        }

        /// <summary>
        /// Applies the scheme named by the clicked button's label. If any component has overrides,
        /// the user can clear them all first; answering No keeps them. Each setting's color name is
        /// then copied into the tab scheme entry keyed by the setting's Prefix. Prefixes the tab
        /// does not contain are skipped. Finally the viewport, if present, is refreshed and
        /// re-colored.
        /// </summary>
        private void BtnSchemeChanged_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is System.Windows.Controls.Button)
                {
                    Button btn = (Button)sender;
                    Button btnSender = sender as Button;
                    string label = btnSender.Content.ToString();

                    ColorScheme cs = ColorManager.Instance.ColorSchemeDictionary[label];

                    int coCount = 0;
                    // This counts components with at least one override, not individual override
                    // entries. Only a nonzero count matters here.
                    foreach (var component2DList in DesignTabComponentList[0].Values)
                    {
                        if(component2DList.ColorOverrides.Count > 0)
                        {
                            coCount++;
                        }
                    }

                    if (coCount != 0)
                    {
                        MessageBoxResult result = MessageBox.Show(string.Format("This DesignTab contains color overrides. Would you like to remove all color overrides from this DesignTab before changing your color scheme?"), "Color Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            foreach (var component2DList in DesignTabComponentList[0].Values)
                            {
                                if (component2DList.ColorOverrides.Count > 0)
                                {
                                    component2DList.ColorOverrides.Clear();
                                }
                            }
                        }
                    }
                        
                    // Only existing keys are updated, so the set of tab scheme entries never grows
                    // from a scheme file.
                    foreach (ColorSetting cset in cs)
                    {
                        if (DesignTabColorSchemeList[0].ContainsKey(cset.Prefix)) DesignTabColorSchemeList[0][cset.Prefix].ColorValue = cset.ColorName;
                    }

                    if (_quavivanViewport3D != null)
                    {
                        _quavivanViewport3D.ClearSelected();
                        RollThroughComponent2DComponents();
                        ColorModels();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "BtnSchemeChanged_Click", ex.Message));
            }
        }

        /// <summary>
        /// The button text works as the mode flag and shows the mode now active. Clicking "Debug"
        /// switches to "Normal": lines off and bounds drawn transparent. Any other text switches to
        /// "Debug": crosshairs and sky-blue bounds. Temporary lines are deleted first in both
        /// cases, and telemetry refreshes even if the sender is not a button.
        /// </summary>
        private void DrawLinesToggle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button)
                {
                    Button b = sender as Button;

                    if (b.Content.ToString() == "Debug")
                    {
                        _DrawLines = false;
                        b.Content = "Normal";
                        b.Background = Brushes.LightGreen;
                        _quavivanViewport3D.DeleteTempLines();
                        _quavivanViewport3D.DrawBounds(_quavivanViewport3D.Extents, Colors.Transparent);
                    }
                    else
                    {
                        _DrawLines = true;
                        b.Content = "Debug";
                        b.Background = Brushes.Salmon;
                        _quavivanViewport3D.DeleteTempLines();
                        _quavivanViewport3D.DrawTargetCrosshairs();
                        _quavivanViewport3D.DrawBounds(_quavivanViewport3D.Extents, Colors.SkyBlue);
                    }
                }

                UpdateView3DTelemetry();
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "DrawLinesToggle_Click", ex.Message));
            }
        }

        /// <summary>
        /// Opens the current DesignTab in PlayDesigner by two routes. The first is a KCD file whose
        /// name panel is showing. The second is a tab name already held in _DesignTabName. Both
        /// require the file to exist and a Yes answer.
        /// </summary>
        private void OpenDesignTabInPDBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Open PlayDesigner from existing KCD file
                if (KCDFilenameStack != null && KCDFilenameStack.Visibility == Visibility.Visible && DesignTabNmeTb != null && DesignTabNmeTb.Text != string.Empty && _FullFilePath != string.Empty && File.Exists(_FullFilePath))
                {
                    FileInfo fi = new FileInfo(_FullFilePath);
                    // The tab name is the text after the first ']', trimmed. For example, "[3]
                    // Front Yard" gives "Front Yard". Text without ']' makes index 1 throw, which
                    // is caught and logged.
                    string designTabName = DesignTabNmeTb.Text.Split(']')[1].Trim();
                    MessageBoxResult result = MessageBox.Show(String.Format("Note: Unless you saved the KCD file, any changes that you have made will not appear in PlayDesigner.\n\n Open the DesignTab [{0}] in PlayDesigner?", designTabName), fi.Name, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        Console.WriteLine(string.Format("Opening the file {0} with PlayDesigner... please wait.", fi.Name));

                        var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        string playDesignerFolderName = "PlayDesigner";

                        //Write .filename file
                        string filenameFilePath = string.Format(@"{0}\{1}\{1}.filename", appData, playDesignerFolderName);
                        // The old handoff file is deleted first, so the append-mode writer starts
                        // a new file holding a single "path|tab" line. The PlayDesigner folder
                        // under LocalApplicationData must already exist, or the writer throws.
                        if (File.Exists(filenameFilePath)) File.Delete(filenameFilePath);
                        using (StreamWriter writetext = new StreamWriter(filenameFilePath, true))
                        {
                            string fileToWriteTo = string.Format("{0}|{1}", _FullFilePath, designTabName);
                            writetext.Write(fileToWriteTo);
                        }

                        // The handoff file is written and closed before the executable starts, so
                        // its contents are in place when the process launches.
                        string playDesignPath = PDU.Instance.BinariesPath + "PlayDesigner.exe";

                        PurchaseManager.Utilities.Utilities.Run(playDesignPath, false, false, "");
                    }
                }
                // Open PlayDesigner from a Quavivan DesignTab
                else if (_DesignTabName != string.Empty && _FullFilePath != string.Empty && File.Exists(_FullFilePath))
                {
                    FileInfo fi = new FileInfo(_FullFilePath);
                    string designTabName = _DesignTabName;
                    MessageBoxResult result = MessageBox.Show(String.Format("Open the DesignTab [{0}] in PlayDesigner?", designTabName), fi.Name, MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (result == MessageBoxResult.Yes)
                    {
                        Console.WriteLine(string.Format("Opening the file {0} with PlayDesigner... please wait.", fi.Name));

                        var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        string playDesignerFolderName = "PlayDesigner";

                        //Write .filename file
                        string filenameFilePath = string.Format(@"{0}\{1}\{1}.filename", appData, playDesignerFolderName);
                        if (File.Exists(filenameFilePath)) File.Delete(filenameFilePath);
                        using (StreamWriter writetext = new StreamWriter(filenameFilePath, true))
                        {
                            string fileToWriteTo = string.Format("{0}|{1}", _FullFilePath, designTabName);
                            writetext.Write(fileToWriteTo);
                        }

                        string playDesignPath = PDU.Instance.BinariesPath + "PlayDesigner.exe";

                        PurchaseManager.Utilities.Utilities.Run(playDesignPath, false, false, "");
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "OpenDesignTabInPDBtn_Click", ex.Message));
            }
        }

        /// <summary>
        /// Clears every component's overrides after confirmation. The count is the number of
        /// components that had overrides, not entries. For example, three components with two
        /// overrides each report "3 Color overrides cleared." Models are re-colored only when
        /// something was cleared. There is no try block, so exceptions leave the handler.
        /// </summary>
        private void ClearOverridesBtn_Click(object sender, RoutedEventArgs e)
        {
            int count = 0;

            MessageBoxResult result = MessageBox.Show("Are you sure you want to clear all color overrides?", "Clear Color Overrides", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                List<Component2D> list = new List<Component2D>();

                foreach (var component2DList in DesignTabComponentList[0].Values)
                {
                    if (component2DList.ColorOverrides.Count > 0)
                    {
                        component2DList.ColorOverrides.Clear();
                        count++;
                    }
                }

                if (count == 0)
                {
                    MessageBox.Show("No color overrides found.", "Clear Color Overrides", MessageBoxButton.OK);
                }
                else
                {
                    RollThroughComponent2DComponents();
                    ColorModels();

                    string overrideDisplayGrammar = string.Empty;
                    if (count > 1) overrideDisplayGrammar = "s";

                    MessageBox.Show(string.Format("{0} Color override{1} cleared.", count, overrideDisplayGrammar), "Clear Color Overrides", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Rebuilds the tab from the KCD file after confirmation. All Component3D children are
        /// removed from the viewport, and the active color panel and component list are cleared.
        /// The tab is then re-read by the name after ']' in _DesignTabHeader.
        /// </summary>
        private void ReloadDesignTabFromKCDBtn_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Are you sure you want to reload the current DesignTab from the KCD file?", "Reload DesignTab", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _quavivanViewport3D.ClearSelected();

                List<Component3D> list3d = new List<Component3D>();
                // The 3D components are collected first and removed in a second loop, because
                // removing from Children while enumerating it would throw.
                foreach (Visual3D v3d in _quavivanViewport3D.Children)
                {
                    if (v3d is Component3D) list3d.Add(v3d as Component3D);
                }
                foreach (Component3D comp3d in list3d)
                {
                    _quavivanViewport3D.Children.Remove(comp3d);
                }

                // Options, close and refresh are dimmed and disabled while the file reloads. They
                // are re-enabled after the read, whether or not it succeeds.
                OptionsStack.Opacity = 0.50;
                OptionsStack.IsHitTestVisible = false;
                CloseCommand.Opacity = 0.50;
                CloseCommand.IsHitTestVisible = false;
                RefreshCommand.Opacity = 0.50;
                RefreshCommand.IsHitTestVisible = false;

                ActiveColorStack.Children.Clear();
                DesignTabComponentList.Clear();

                var readSuccess = ReadKCDFile(_FullFilePath, _DesignTabHeader.Split(']')[1].Trim());
                if (readSuccess)
                {
                    WaitTb.Text = "Reloading KCD File..";
                    WaitBorder.Visibility = Visibility.Visible;
                    // The short sleep and the ContextIdle-priority Invoke give the wait overlay a
                    // chance to render before the lambda runs. ContextIdle is below render
                    // priority, so queued drawing work is processed first.
                    System.Threading.Thread.Sleep(60);
                    this.Dispatcher.Invoke(() =>
                    {
                        FileInfo fi = new FileInfo(_ActiveFilename);

                        KCDFilenameStack.Visibility = Visibility.Visible;
                        OpenDesignTabInPDBtn.Visibility = Visibility.Visible;

                        OptionsStack.Opacity = 1;
                        OptionsStack.IsHitTestVisible = true;
                        CloseCommand.Opacity = 1;
                        CloseCommand.IsHitTestVisible = true;
                        RefreshCommand.Opacity = 1;
                        RefreshCommand.IsHitTestVisible = true;

                        ColorModels();

                        WaitBorder.Visibility = Visibility.Collapsed;
                        WaitTb.Text = "Please wait..";
                    }, DispatcherPriority.ContextIdle);
                }
                else
                {
                    OptionsStack.Opacity = 1;
                    OptionsStack.IsHitTestVisible = true;
                    CloseCommand.Opacity = 1;
                    CloseCommand.IsHitTestVisible = true;
                    RefreshCommand.Opacity = 1;
                    RefreshCommand.IsHitTestVisible = true;

                    MessageBox.Show("The DesignTab could not be read from the KCD file.", "Reload DesignTab", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Shows component and override counts in a scrolling box. Lines are pipe-separated:
        /// "Components|N", "ColorOverrides|M", then "key|value|#00FFFFFF" per override. The
        /// Components count includes Post Caps, but Post Caps are left out of the override listing
        /// and count.
        /// </summary>
        private void DesignTabInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DesignTabComponentList.Count > 0 && DesignTabComponentList[0].Count > 0)
            {
                // Index 1 holds a placeholder that is replaced after the loop, once the override
                // count is known.
                List<string> content = new List<string>() { string.Format("Components|{0}", DesignTabComponentList[0].Count), string.Format("ColorOverrides|{0}", "0") };
                int overrideCount = 0;
                foreach(Component2D comp in DesignTabComponentList[0].Values)
                {
                    if (comp.Family == "Post Caps") continue;
                    if(comp.ColorOverrides.Count > 0)
                    {
                        // The brace-less foreach covers only the Add, so overrideCount rises once
                        // per component, not once per override entry.
                        foreach(KeyValuePair<string, string> kvp in comp.ColorOverrides)
                        content.Add(string.Format("{0}|{1}|#00FFFFFF", kvp.Key, kvp.Value));
                        overrideCount++;
                    }
                }

                content[1] = string.Format("ColorOverrides|{0}", overrideCount);
                string title = string.Format("DesignTab Information");
                string header = string.Format("{0}", _DesignTabHeader);

                ScrollerMsgBox std = new ScrollerMsgBox(header, title, "Lucinda Console", Brushes.Transparent, 640, 480, 170, 120, content, new List<int>() { 64, 64 }, true);
                std.ShowDialog();
            }
        }

        /// <summary>
        /// Applies the selected color brush to the viewport background and stores it in
        /// PVBackgroundColor. _CapturePicker is toggled before and after, so it ends with the value
        /// it started with.
        /// </summary>
        private void ColorPickerImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _CapturePicker = !_CapturePicker;

            viewport3DHostingGrid.Background = SelectedColorBrush;
            PVBackgroundColor = SelectedColorBrush;

            _CapturePicker = !_CapturePicker;
        }
    }

}

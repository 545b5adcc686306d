/*
 * Works out which colours a design tab uses and shows them as swatches, drawing on the 3D
 * components cached in _MainWindow.Component3DDictionary under their ID string. LoadComponent3D
 * fills that cache from XAML files, and it must run first: the counting and swatch methods take
 * mesh names from each cached component's Geometry, turn them into prefixes through ColorManager,
 * and then look up a colour for each prefix in the tab's colour scheme, with per-component
 * overrides taking priority. UpdateColorCounts rebuilds the tab's powdercoat and PlayTuff
 * dictionaries, keyed by colour value. The swatch methods return either plain colour strings or
 * rows of coloured rectangles. The rest of the file opens a swatch in a pop-up window, shows a
 * timed status message, loads the replacement log and sends .KCD files to ReadKCDFile.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Path = System.IO.Path;
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;
using System.Data;
using PurchaseManager.Utilities;
using System.Net.Mail;
using System.Net.Sockets;
using Renci.SshNet;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Printing;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        #region Menu Events

        /// <summary>
        /// Adds one component's colours to dt's two material dictionaries. Each dictionary maps a
        /// colour value to the first ColorableItem seen with it, so the number of keys is the
        /// number of distinct colours for that material. Overrides are handled first, and a prefix
        /// that an override added here is skipped in the geometry pass. For example, an override
        /// RAIL-&gt;Blue on a powdercoat item adds Blue, and later RAIL meshes add nothing. A DECK
        /// mesh with scheme colour Green on a PlayTuff item then adds Green.
        /// </summary>
        public void UpdateColorCountsByComponent(DesignTabInformation dt, Component3D component3D)
        {
            // The caller has already checked that this lookup finds a BOM entry, so comp is not
            // null here.
            Component2D comp = GetComponent2DFromID(dt, component3D.ID);

            // These lists are local and exist only for this one component, so the same prefix on
            // another component is processed again. The dictionaries on dt, however, persist
            // across components.
            List<string> processedPrefixes = new List<string>();
            List<string> processedMaterial3Hex = new List<string>();
            List<string> processedMaterial4Hex = new List<string>();

            //Color overrides
            if (comp.ColorOverrides.Count > 0)
                {
                // Each override key is a prefix and its value is the colour name that replaces the
                // scheme colour.
                foreach (var colorOverride in comp.ColorOverrides)
                {
                    string prefix = colorOverride.Key;
                    ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                    if (ci != null)
                    {
                        // The upper-cased material string is compared with the enum member names,
                        // so the match ignores case. The two material checks are separate ifs, but
                        // one string can match only one of them.
                        if (ci.Material.ToUpper() == MaterialType.POWDERCOAT.ToString())
                        {
                            if (!dt.ColorableItem_Powdercoat.ContainsKey(colorOverride.Value))
                            {
                                dt.ColorableItem_Powdercoat.Add(colorOverride.Value, ci);
                                if (!processedPrefixes.Contains(ci.Prefix))
                                {
                                    // The item is tagged with this component's file name only the
                                    // first time its prefix adds a new colour.
                                    ci.Filename = comp.FileName;
                                    processedPrefixes.Add(ci.Prefix);
                                }
                            }
                        }
                        if (ci.Material.ToUpper() == MaterialType.PLAYTUFF.ToString())
                        {
                            if (!dt.ColorableItem_PlayTuff.ContainsKey(colorOverride.Value))
                            {
                                dt.ColorableItem_PlayTuff.Add(colorOverride.Value, ci);
                                if (!processedPrefixes.Contains(ci.Prefix))
                                {
                                    ci.Filename = comp.FileName;
                                    processedPrefixes.Add(ci.Prefix);
                                }
                            }
                        }
                    }
                    else
                    {
                        string prfx= colorOverride.Key;
                        MessageBox.Show(string.Format("Invalid Color Override for the prefix: {0}.\n", prfx));
                    }
                }
            }

            //Geometry
            List<string> meshList = GetMeshListForComponent(component3D);
            foreach (string mesh in meshList)
            {
                // A null prefix means the mesh name maps to no colourable item, and the mesh is
                // ignored.
                string prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh);
                if (prefix != null)
                    if (!processedPrefixes.Contains(prefix))
                    {
                        ColorableItem ci = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                        // If no scheme entry has this prefix, colorValue stays empty and is still
                        // used as a dictionary key. This scan compares Value.Prefix
                        // case-sensitively, while the swatch methods match on the scheme key and
                        // ignore case.
                        string colorValue = "";
                        foreach(var cs in dt.DesignTabColorScheme)
                        if (cs.Value.Prefix == prefix)
                            {
                                colorValue = cs.Value.ColorValue;
                                break;
                            }
                        if (ci.Material.ToUpper() == MaterialType.POWDERCOAT.ToString())
                        {
                            // A prefix that has an override on this component is left out, because
                            // the override pass already counted its real colour.
                            if (!dt.ColorableItem_Powdercoat.ContainsKey(colorValue) && !comp.HasOverrideForPrefix(prefix) && !processedMaterial3Hex.Contains(colorValue))
                            {
                                ci.Filename = comp.FileName;
                                dt.ColorableItem_Powdercoat.Add(colorValue, ci);
                                processedMaterial3Hex.Add(colorValue);
                            }
                        }
                        if (ci.Material.ToUpper() == MaterialType.PLAYTUFF.ToString())
                        {
                            if (!dt.ColorableItem_PlayTuff.ContainsKey(colorValue) && !comp.HasOverrideForPrefix(prefix) && !processedMaterial4Hex.Contains(colorValue))
                            {
                                ci.Filename = comp.FileName;
                                dt.ColorableItem_PlayTuff.Add(colorValue, ci);
                                processedMaterial4Hex.Add(colorValue);
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Recounts from scratch: both dictionaries are replaced with new ones, so colours from
        /// earlier calls or removed components do not linger. It returns the same dt instance it
        /// modified.
        /// </summary>
        public DesignTabInformation UpdateColorCounts(DesignTabInformation dt)
        {
            dt.ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
            dt.ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();
            foreach (Component2D c in dt.DesignTabComponentList.Values)
            {
                Component2D co2d = c;
                if (co2d != null)
                {
                    Component2D c2d = co2d;
                    // GetComponent3DFromID returns a fresh empty Component3D rather than null when
                    // the ID is unknown, so the component is only counted when the returned ID
                    // also has an entry in the BOM.
                    Component3D c3d = GetComponent3DFromID(dt, c2d.ID);
                    if (c3d != null && GetComponent2DFromID(dt, c3d.ID) != null)
                        UpdateColorCountsByComponent(dt, c3d);
                }
            }
            return dt;
        }

        /// <summary>
        /// Parses a component's XAML file and caches it as a Component3D under id. Only the first
        /// load for an id is kept. The return value is Rect3D.Empty in every case, because
        /// componentBounds is never assigned.
        /// </summary>
        public Rect3D LoadComponent3D(Guid id, string fileName, System.Windows.Media.Media3D.Matrix3D transformationMatrix)
        {
            Rect3D componentBounds = Rect3D.Empty;
            using (StreamReader reader = new StreamReader(fileName))
            {
                string text = reader.ReadToEnd();
                // StaticResource references are resolved while XamlReader.Parse runs, against the
                // viewport's own resources, so the meshes are bound when parsing finishes.
                text = text.Replace("DynamicResource", "StaticResource");
                reader.Close();
                // The file's root must be a Viewport3D whose first child is a ModelVisual3D,
                // otherwise these casts throw.
                Viewport3D viewport = (Viewport3D)XamlReader.Parse(text);
                ModelVisual3D visual = (ModelVisual3D)viewport.Children[0];
                // MeshManager registers the viewport under the full path, while the component
                // stores only the bare file name.
                MeshManager.Instance.AddMesh(fileName, viewport);
                Component3D component = new Component3D(id)
                {
                    Content = visual.Content
                };
                FileInfo ffile = new FileInfo(fileName);
                component.FileName = ffile.Name;
                component.Transform = new MatrixTransform3D(transformationMatrix);
                // Geometry maps each mesh to its resource key. These keys are the mesh names that
                // later become colour prefixes. A key that is not a string makes the cast throw.
                foreach (DictionaryEntry item in viewport.Resources)
                {
                    if (item.Value is MeshGeometry3D)
                    {
                        component.Geometry.Add((MeshGeometry3D)item.Value, (string)item.Key);
                    }
                }
                if (!_MainWindow.Component3DDictionary.ContainsKey(id.ToString())) _MainWindow.Component3DDictionary.Add(id.ToString(), component);               
            }
            return componentBounds;
        }
        #endregion

        #region Colors

        /// <summary>
        /// Finds the first BOM entry with this ID, or returns null when the BOM is empty or nothing
        /// matches. DefaultIfEmpty turns an empty result into a single null, so First() cannot
        /// throw.
        /// </summary>
        public static Component2D GetComponent2DFromID(DesignTabInformation dt, Guid id)
        {
            if (dt.BOM.Count > 0)
            {
                IEnumerable<Component2D> res = from comp in dt.BOM where comp.ID == id select comp;
                res = res.DefaultIfEmpty();
                if (res.First() != null)
                {
                    return res.First();
                }
                else return null;
            }
            else return null;
        }
        /// <summary>
        /// Never returns null. An unknown ID gives a new component whose ID is Guid.Empty and whose
        /// Geometry is empty.
        /// </summary>
        public Component3D GetComponent3DFromID(DesignTabInformation dt, Guid id)
        {
            if (_MainWindow.Component3DDictionary.ContainsKey(id.ToString()))
            {
                return _MainWindow.Component3DDictionary[id.ToString()];
            }
            else return new Component3D(new Guid());
        }
        public List<String> GetMeshListForComponent(Component3D component3D)
        {
            // The values are the resource keys that LoadComponent3D stored, in dictionary
            // enumeration order.
            IEnumerable<string> meshList = component3D.Geometry.Select(mesh => { return mesh.Value.ToString(); });
            return meshList.ToList();
        }

        /// <summary>
        /// The server time is formatted with the default DateTime.ToString, which has no fractional
        /// seconds. Two calls within the same second therefore produce the same header.
        /// </summary>
        private string GetUniqueHeader(string header)
        {
            DateTime now = GALMELIN_Operations.GetSQLServerTime();
            string time = now.ToString();
            return header + "|" + time;
        }

        /// <summary>
        /// Lists the distinct non-empty colour names used by the tab's loaded components.
        /// Components missing from the 3D cache are skipped.
        /// </summary>
        public List<string> GetColorSwatchesListForDesignTab(DesignTabInformation designTab)
        {
            List<String> swatchList = new List<string>();
            List<String> prefixProcessedList = new List<string>();

            foreach (var comp in designTab.DesignTabComponentList)
            {
                if(_MainWindow.Component3DDictionary.ContainsKey(comp.Value.ID.ToString()))
                {
                    Component3D c3d = _MainWindow.Component3DDictionary[comp.Value.ID.ToString()];

                    if (c3d == null)
                    {
                        continue;
                    }
                    foreach (var mesh in c3d.Geometry)
                    {
                        string prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh.Value.ToString());
                        if (prefix == null)
                        {
                            continue;
                        }
                        // Scheme keys are matched against the prefix ignoring case, and only the
                        // first match supplies the colour.
                        var match = from cs in designTab.DesignTabColorScheme
                                    where cs.Key.ToString().ToUpper() == prefix.ToUpper()
                                    select cs;
                        int count = match.Count();
                        if (count > 0)
                        {
                            String color = match.First().Value.ColorValue;

                            // A component's own override for the prefix replaces the scheme
                            // colour.
                            if (comp.Value.ColorOverrides.ContainsKey(prefix))
                                color = comp.Value.ColorOverrides[prefix];
                            String prefixPlusColor = String.Format("{0}|{1}", prefix, color);
                            // The prefix|colour pair is processed only once per call, and
                            // swatchList then holds each colour only once. For example, RAIL|Red
                            // and POST|Red produce a single "Red" entry.
                            if (!prefixProcessedList.Contains(prefixPlusColor))
                            {
                                prefixProcessedList.Add(prefixPlusColor);
                                if ((color != String.Empty) && comp.Value.ColorOverrides.ContainsKey(prefix) && (color != comp.Value.ColorOverrides[prefix]))
                                {
                                    if (comp.Value.ColorOverrides.ContainsKey(prefix))
                                    {
                                        string colorO = comp.Value.ColorOverrides[prefix];
                                        if (colorO != String.Empty && !swatchList.Contains(colorO))
                                            swatchList.Add(colorO);
                                    }
                                }
                                else if (color != String.Empty && !swatchList.Contains(color))
                                    swatchList.Add(color);
                            }
                        }
                    }
                }
            }
            return swatchList;
        }


        /// <summary>
        /// Walks the components the same way as the list method, but adds one rectangle per
        /// distinct prefix|colour pair, so RAIL|Red and POST|Red give two red swatches. The
        /// rectangles have a fixed size and sit left-aligned with a 2-unit left margin.
        /// </summary>
        public StackPanel GetColorSwatchesForDesignTab(DesignTabInformation designTab, double swatchsize)
        {
            StackPanel stackSwatch = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0) };

            List<String> prefixProcessedList = new List<string>();

            foreach (var comp in designTab.DesignTabComponentList)
            {
                if (_MainWindow.Component3DDictionary.ContainsKey(comp.Value.ID.ToString()))
                {
                    Component3D c3d = _MainWindow.Component3DDictionary[comp.Value.ID.ToString()];

                    if (c3d == null)
                    {
                        continue;
                    }
                    foreach (var mesh in c3d.Geometry)
                    {
                        string prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh.Value.ToString());
                        if (prefix == null)
                        {
                            continue;
                        }
                        var match = from cs in designTab.DesignTabColorScheme
                                    where cs.Key.ToString().ToUpper() == prefix.ToUpper()
                                    select cs;
                        int count = match.Count();
                        if (count > 0)
                        {
                            String color = match.First().Value.ColorValue;

                            if (comp.Value.ColorOverrides.ContainsKey(prefix))
                                color = comp.Value.ColorOverrides[prefix];
                            String prefixPlusColor = String.Format("{0}|{1}", prefix, color);
                            if (!prefixProcessedList.Contains(prefixPlusColor))
                            {
                                prefixProcessedList.Add(prefixPlusColor);
                                // The tooltip shows the prefix and the colour in effect, which is
                                // the override when one exists.
                                Rectangle rect = new Rectangle() { Margin = new Thickness(2, 0, 0, 0), Height = swatchsize, Width = swatchsize, HorizontalAlignment = HorizontalAlignment.Left, ToolTip = string.Format("Prefix: {0} - {1}", prefix, color) };

                                // A prefix with an empty colour still gets a swatch, but a
                                // transparent one.
                                if (color != String.Empty)
                                    rect.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, color);
                                else rect.Fill = Brushes.Transparent;

                                if ((color != String.Empty) && comp.Value.ColorOverrides.ContainsKey(prefix) && (color != comp.Value.ColorOverrides[prefix]))
                                {
                                    if (comp.Value.ColorOverrides.ContainsKey(prefix))
                                        rect.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, comp.Value.ColorOverrides[prefix]);
                                }
                                stackSwatch.Children.Add(rect);
                            }
                        }
                    }
                }
            }
            return stackSwatch;
        }

        #endregion

        #region Swatches

                /// <summary>
                /// Works like GetColorSwatchesForDesignTab, but reads only the first component list
                /// and the first colour scheme list of the viewer.
                /// </summary>
                public StackPanel GetColorSwatchesForDesignViewer(PlayViewer dtv, double swatchsize)
        {
            StackPanel stackSwatch = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0) };

            List<String> prefixProcessedList = new List<string>();

            foreach (var comp in dtv.DesignTabComponentList[0])
            {
                // The indexer does not check for the key, so every component in that list must
                // already be loaded into the 3D cache, otherwise this throws KeyNotFoundException.
                Component3D render = _MainWindow.Component3DDictionary[comp.Value.ID.ToString()];
                
                foreach (var mesh in render.Geometry)
                {
                    string prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh.Value.ToString());
                    if (prefix == null)
                    {
                        continue;
                    }
                    var match = from cs in dtv.DesignTabColorSchemeList[0]
                            where cs.Key.ToString().ToUpper() == prefix.ToUpper()
                            select cs;

                    int count = match.Count();
                    if (count > 0)
                    {
                        String color = match.First().Value.ColorValue;

                        if (comp.Value.ColorOverrides.ContainsKey(prefix))
                            color = comp.Value.ColorOverrides[prefix];
                        String prefixPlusColor = String.Format("{0}|{1}", prefix, color);
                        if (!prefixProcessedList.Contains(prefixPlusColor))
                        {
                            prefixProcessedList.Add(prefixPlusColor);
                            Rectangle rect = new Rectangle() { Margin = new Thickness(2, 0, 0, 0), Height = swatchsize, Width = swatchsize, HorizontalAlignment = HorizontalAlignment.Left, ToolTip = string.Format("Prefix: {0} - {1}", prefix, color) };

                            if (color != String.Empty)
                                rect.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, color);
                            else rect.Fill = Brushes.Transparent;

                            // The 3D component can carry its own overrides as well. Its override
                            // is applied last and therefore wins over the 2D component's override.
                            // The deduplication key and the tooltip still show the colour taken
                            // from the scheme or the 2D override.
                            if (((color != String.Empty) && comp.Value.ColorOverrides.ContainsKey(prefix) && (color != comp.Value.ColorOverrides[prefix])) || (render.ColorOverrides.Count > 0 && render.ColorOverrides.ContainsKey(prefix)))
                            {
                                if (comp.Value.ColorOverrides.ContainsKey(prefix))
                                    rect.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, comp.Value.ColorOverrides[prefix]);
                                if(render.ColorOverrides.ContainsKey(prefix))
                                    rect.Fill = ColorManager.Instance.GetBrushFromColorName(prefix, render.ColorOverrides[prefix]);
                            }
                            stackSwatch.Children.Add(rect);
                        }
                    }
                }
            }
            return stackSwatch;
        }

        /// <summary>
        /// Opens the clicked swatch rectangle, enlarged, in a modal window.
        /// </summary>
        private void ImageRect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CreateImageWindowFromRectangle(sender);
        }

        /// <summary>
        /// Any state change, such as maximising, is undone: the window goes back to Normal at 90%
        /// of the primary screen's working area and is centred on the primary screen. Setting
        /// WindowState to Normal raises this event again, but the second pass changes nothing
        /// further.
        /// </summary>
        private void ImageWindow_StateChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.PrimaryScreen;
            System.Drawing.Rectangle workingRectangle = currentScreen.WorkingArea;
            System.Drawing.Rectangle screenBounds = currentScreen.Bounds;

            Window window = sender as Window;
            window.WindowState = WindowState.Normal;
            window.Width = workingRectangle.Width * 0.9;
            window.Height = workingRectangle.Height * 0.9;
            window.Left = screenBounds.Width / 2 - (window.Width / 2);
            window.Top = screenBounds.Height / 2 - (window.Height / 2);
        }

        /// <summary>
        /// Keeps the picture at 90% of the window's size. The picture is stored in the window's Tag
        /// by CreateImageWindowFromRectangle.
        /// </summary>
        private void ImageWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
            Window window = sender as Window;
            Rectangle picture = window.Tag as Rectangle;
            picture.Width = window.Width * 0.9;
            picture.Height = window.Height * 0.9;
        }

        /// <summary>
        /// Shows a coloured status message that DelayTimer_Tick replaces with "Ok" when the delay
        /// elapses. ClearText records which text box the tick should reset.
        /// </summary>
        private void DelayTimer_Write(TextBox tb, String message, Brush foreground, Brush background, int delay)
        {
            tb.Foreground = foreground;
            StatusStack.Background = background;

            DelayTimer.Enabled = true;
            DelayTimer.Interval = delay;
            tb.Text = message;
            DelayTimer.Start();

            // The handler is attached on every call, after the timer has already been started.
            DelayTimer.Tick += new EventHandler(DelayTimer_Tick);
            ClearText = tb;
        }

        /// <summary>
        /// Stops the timer so the reset happens once. It then puts the remembered text box back to
        /// "Ok" and the status area back to gray.
        /// </summary>
        private void DelayTimer_Tick(Object myObject, EventArgs myEventArgs)
        {
            DelayTimer.Stop();

            if (ClearText is TextBox)
            {
                TextBox tb = ClearText as TextBox;
                tb.Text = "Ok";
                StatusStack.Background = Brushes.Gray;
            }
        }

        /// <summary>
        /// The sender must be a Rectangle whose Tag is not null, because the Tag becomes the window
        /// title. The pop-up shares the same Fill brush as the clicked rectangle.
        /// </summary>
        private void CreateImageWindowFromRectangle(Object sender)
        {
            Rectangle rect = sender as Rectangle;
            Window imageWindow = new Window()
            {
                Title = rect.Tag.ToString(),
                Width = 690,
                Height = 520,
                MinWidth = 340,
                MinHeight = 255,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow
            };
            Rectangle picture = new Rectangle()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 690,
                Height = 520
            };
            picture.Fill = rect.Fill;

            // Create a Grid to contain the image.
            Grid grid = new Grid() { HorizontalAlignment = HorizontalAlignment.Center };
            grid.Children.Add(picture);
            imageWindow.Content = grid;

            // Add the event handlers.
            imageWindow.SizeChanged += ImageWindow_SizeChanged;
            imageWindow.StateChanged += ImageWindow_StateChanged;
            // Tag is set before ShowDialog, so the first SizeChanged raised when the window is
            // shown can already find the picture. ShowDialog blocks until the window is closed.
            imageWindow.Tag = picture;
            imageWindow.ShowDialog();
        }
        #endregion

        #region Replacements


        /// <summary>
        /// Rebuilds ReplacementLogXML from ReplacementLog.xml in the support folder. _SupportPath
        /// is joined to the file name by plain concatenation, so it must end with a separator. If
        /// the file does not exist, the log is left empty.
        /// </summary>
        public void GetReplacementLogFromXML()
        {
            string path = _SupportPath;
            if (File.Exists(path + "ReplacementLog.xml"))
            {
                // Load is outside the try block, so a file that is not valid XML throws out of
                // this method instead of being reported.
                XDocument docs = XDocument.Load(path + "ReplacementLog.xml");
                try
                {
                    _MainWindow.ReplacementLogXML.Clear();
                    // Expects Component elements under Root/Components, each with Name,
                    // PartNumber, Family, FileName and NewFileName attributes. A missing attribute
                    // throws, the catch below reports it, and the entries read before that element
                    // are kept.
                    var replacementItems = from elem in docs.Root.Element("Components").Descendants("Component") select elem;
                    foreach (var item in replacementItems)
                    {
                        ReplacementLogData rld = new ReplacementLogData();
                        rld.Name = item.Attribute("Name").Value.ToString();
                        rld.PartNumber = item.Attribute("PartNumber").Value.ToString();
                        rld.Family = item.Attribute("Family").Value.ToString();
                        rld.FileName = item.Attribute("FileName").Value.ToString();
                        rld.NewFileName = item.Attribute("NewFileName").Value.ToString();
                        // Entries are keyed by the old file name. For a duplicate, the first entry
                        // is kept and the repeat is only printed.
                        if (!_MainWindow.ReplacementLogXML.ContainsKey(rld.FileName))
                            _MainWindow.ReplacementLogXML.Add(rld.FileName, rld);
                        else System.Console.WriteLine(string.Format("Duplicate key: {0}\n", rld.FileName));
                    }
                }
                catch
                {
                    System.Console.WriteLine("Error reading ReplacementLog xml file");
                }
            }
            else
                _MainWindow.ReplacementLogXML.Clear();
        }

        /// <summary>
        /// Only files ending in .KCD, in any case, are read; other names are ignored without any
        /// message. A null filename throws on Length.
        /// </summary>
        public void LoadFile(DateTime timestamp, string filename, bool loadData, bool saved)
        {
            var n = filename.Length;

            if(filename!="" && n >= 4 && filename.Substring(n - 4, 4).ToUpper() == ".KCD")
            {
                // Dispatcher.Invoke is synchronous: the calling thread waits until the UI thread
                // is idle enough for ContextIdle priority and ReadKCDFile has finished.
                // KCDFileName is set only after that. The timestamp is passed as a string in the
                // default format.
                Dispatcher.Invoke(() =>
                {
                    ReadKCDFile(timestamp.ToString(), filename, loadData, saved);
                }, System.Windows.Threading.DispatcherPriority.ContextIdle);

                KCDFileName = filename;
            }
        }

        #endregion
    }
}

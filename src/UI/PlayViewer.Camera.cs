/*
 * Builds the color swatch expanders for a component's core color override, drives the 3D viewport
 * camera through preset views, rotation and panning, and rewrites the selected design tab's XML
 * from the window's in-memory design data. The camera methods all end by calling
 * UpdateView3DTelemetry, which turns the viewport's angles, target and sizes into the text fields
 * of the window. UpdateDesignTabData rebuilds the tab from DesignTabColorSchemeList[0] and
 * DesignTabComponentList[0], then calls UpdateColorCounts. UpdateColorCounts resets the shared
 * powder-coat and PlayTuff dictionaries before UpdateColorCountsByComponent fills them. Most
 * methods catch exceptions, write the method name and message to the console, and go on without
 * rethrowing.
 */
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;
using Brushes = System.Windows.Media.Brushes;
using TextBox = System.Windows.Controls.TextBox;

namespace PurchaseManager.UI
{
    public partial class PlayViewer : Window
    {
        #region Methods
        //Returns the color swatch area for a given Core 
        private Expander CreateSwatchesForCoreOverride(ColorPairSetting colorpair, Component3D component3d)
        {
            // Any exception is logged and turned into a null return, so the caller gets null both
            // on failure and when there is no core override to show.
            try 
            {
                // The face section runs only when this flag is true, and the core section needs
                // its own flag as well. With the values set here, the core override expander is
                // the only result this method can produce.
                bool SHOW_FACE_OVERRIDE_CONTROL = false;
                bool SHOW_CORE_OVERRIDE_CONTROL = true;

                //Face Color Swatch
                if (SHOW_FACE_OVERRIDE_CONTROL)
                {
                    // The current face color comes from the first color scheme. The palette shown
                    // below is chosen by this item's Material.
                    ColorableItem active_color = DesignTabColorSchemeList.First()[colorpair.FacePrefix];

                    // When the scheme item has the same prefix as the default item, its Material
                    // is copied from the default, so the palette lookup below uses the default
                    // material.
                    ColorableItem default_color = ColorManager.Instance.GetColorableItemByPrefix(colorpair.FacePrefix);
                    if (default_color.Prefix == active_color.Prefix)
                        active_color.Material = default_color.Material;

                    string active_color_name = active_color.ColorValue;
                    StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                    // Header swatch for the face color. Its Fill is set further down, and only if
                    // a palette entry matches the scheme's current color.
                    Rectangle rect = new Rectangle() { Width = 20, Height = 20, Margin = new Thickness(0, 0, 3, 3), Stroke = Brushes.Transparent, StrokeThickness = 2, ToolTip = active_color.ColorValue, Tag = colorpair.FacePrefix };
                    panel.Children.Add(rect);

                    TextBox textBox = new TextBox() { Text = ColorManager.Instance.GetColorNameByPrefix(colorpair.FacePrefix), Background = Brushes.Transparent, Foreground = Brushes.WhiteSmoke, BorderThickness = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(5, 0, 0, 0) };
                    panel.Children.Add(textBox);

                    Expander expander = new Expander()
                    {
                        Name = colorpair.FacePrefix,
                        ExpandDirection = System.Windows.Controls.ExpandDirection.Down,
                        IsExpanded = false,
                        Foreground = Brushes.WhiteSmoke,
                        Header = panel,
                        Tag = ColorManager.Instance.GetColorNameByPrefix(colorpair.FacePrefix)
                    };

                    WrapPanel wrapPanel = new WrapPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };

                    string colorName = ColorManager.Instance.GetColorNameByPrefix(colorpair.FacePrefix);

                    // Starts as an empty dictionary, so a material with no palette entry gives an
                    // expander with no swatches instead of a failed lookup.
                    Dictionary<string, MaterialColor> colorDict = new Dictionary<string, MaterialColor>();
                    if (ColorManager.Instance.MaterialColorDictionary.ContainsKey(active_color.Material))
                        colorDict = ColorManager.Instance.MaterialColorDictionary[active_color.Material];

                    // One clickable rectangle is made per palette entry, in the dictionary's
                    // enumeration order.
                    if (colorDict.Count > 0)
                    {
                        foreach (KeyValuePair<string, MaterialColor> mat in colorDict)
                        {

                            int rect_id = 1;
                            // Tag holds, in this order: color name, scheme item, face prefix,
                            // owning expander and header swatch. Any code that reads the Tag
                            // depends on that order.
                            Rectangle rectCol = new Rectangle()
                            {
                                Name = string.Format("Rect_{0}", rect_id.ToString()),
                                Fill = ColorManager.Instance.GetBrushFromColorName(colorpair.FacePrefix, mat.Value.Name),
                                Width = 20,
                                Height = 20,
                                Margin = new Thickness(0, 0, 3, 3),
                                Stroke = Brushes.Transparent,
                                StrokeThickness = 2,
                                ToolTip = mat.Value.Name,
                                Tag = new List<object>() { mat.Value.Name, active_color, colorpair.FacePrefix, expander, rect }
                            };

                            if (DesignTabColorSchemeList[0].ContainsKey(colorpair.FacePrefix))
                            {
                                // The palette entry equal to the scheme's current color fills the
                                // header swatch and gets an outline, which marks it as the
                                // selection.
                                if (DesignTabColorSchemeList[0][colorpair.FacePrefix].ColorValue == mat.Value.Name)
                                {
                                    //Update the swatch to have the selected Color
                                    rect.Fill = ColorManager.Instance.GetBrushFromColorName(colorpair.FacePrefix, mat.Value.Name);
                                    rect.ToolTip = mat.Value.Name;

                                    // A brush's ToString gives an "#AARRGGBB" string. A fill of
                                    // opaque white or fully transparent white gets a black
                                    // outline, because a white one would not show against it.
                                    if (rectCol.Fill.ToString() == "#00FFFFFF" || rectCol.Fill.ToString() == "#FFFFFFFF")
                                    {
                                        rectCol.Stroke = Brushes.Black;
                                    }
                                    else
                                    {
                                        rectCol.Stroke = Brushes.White;
                                    }
                                }
                            }

                            // Face swatches use Color_MouseDown. Core swatches further down use
                            // ColorOverride_MouseDown instead.
                            rectCol.MouseDown += Color_MouseDown;

                            wrapPanel.Children.Add(rectCol);
                            rect_id += 1;
                        }
                    }

                    expander.Content = wrapPanel;
                    // The face expander is added straight to ActiveColorStack and is not returned,
                    // unlike the core expander.
                    ActiveColorStack.Children.Add(expander);
                }

                //Core Override Swatch
                if (DesignTabComponentList[0].ContainsKey(component3d.ID.ToString()))
                {
                    // When the 2D design data has an entry for this component, its ColorOverrides
                    // are copied onto the 3D component first, so the checks below see the 2D
                    // data's current overrides.
                    Component2D current = DesignTabComponentList[0][component3d.ID.ToString()];
                    component3d.ColorOverrides = current.ColorOverrides;
                }

                // An expander is built only when the core prefix has an override. Otherwise
                // control falls through to the final null return.
                if (SHOW_CORE_OVERRIDE_CONTROL && component3d.ColorOverrides.ContainsKey(colorpair.CorePrefix))
                {
                    string override_color_name = component3d.ColorOverrides[colorpair.CorePrefix];

                    ColorableItem default_color = ColorManager.Instance.GetColorableItemByPrefix(colorpair.CorePrefix);
 
                    StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
                    // The header swatch is filled with the override color right away, and its
                    // tooltip labels it as an override.
                    Rectangle rect = new Rectangle() { Fill = ColorManager.Instance.GetBrushFromColorName(colorpair.CorePrefix, override_color_name), Width = 20, Height = 20, Margin = new Thickness(0, 0, 3, 3), Stroke = Brushes.Transparent, StrokeThickness = 2, ToolTip = string.Format("Color Override: {0}", override_color_name), Tag = colorpair.CorePrefix };
                    panel.Children.Add(rect);

                    TextBox textBox = new TextBox() { Text = colorpair.CoreName, Background = Brushes.Transparent, Foreground = Brushes.WhiteSmoke, BorderThickness = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(5, 0, 0, 0) };
                    panel.Children.Add(textBox);

                    Expander expander = new Expander()
                    {
                        Name = colorpair.CorePrefix,
                        ExpandDirection = System.Windows.Controls.ExpandDirection.Down,
                        IsExpanded = false,
                        Foreground = Brushes.WhiteSmoke,
                        Header = panel,
                        Tag = colorpair.CoreName
                    };


                    WrapPanel wrapPanel = new WrapPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };



                    // Collects the core colors that are paired with the current face override,
                    // keyed "face|core". For example, with face override "Red" and pairs
                    // (Red,Black), (Red,Grey) and (Blue,Black), the keys are "Red|Black" and
                    // "Red|Grey", so two swatches. A pair listed twice adds only one key.
                    Dictionary<string, MaterialColor> colorDict = new Dictionary<string, MaterialColor>();

                    foreach(PairColors p in colorpair.FaceCoreList)
                    {
                        // The face override is read for each pair and compared with each pair's
                        // Face. This assumes the face prefix also has an entry in ColorOverrides.
                        string color_face = component3d.ColorOverrides[colorpair.FacePrefix];
                        if(p.Face == color_face)
                        {
                            string key = string.Format("{0}|{1}", color_face, p.Core);
                            if(!colorDict.ContainsKey(key))
                            {
                                // Each core color's palette entry is looked up under the default
                                // core item's material, using the core color name as the key.
                                colorDict.Add(key, ColorManager.Instance.MaterialColorDictionary[default_color.Material][p.Core]);
                            }
                        }
                    }

                    // When no pair matches the face override, the expander is still returned, with
                    // an empty WrapPanel.
                    if (colorDict.Count > 0)
                    {
                        foreach (KeyValuePair<string, MaterialColor> mat in colorDict)
                        {

                            int rect_id = 1;
                            // This Tag adds the ColorPairSetting and the Component3D after the
                            // five items the face swatches carry, in this order.
                            Rectangle rectCol = new Rectangle()
                            {
                                Name = string.Format("Rect_{0}", rect_id.ToString()),
                                Fill = ColorManager.Instance.GetBrushFromColorName(colorpair.CorePrefix, mat.Value.Name),
                                Width = 20,
                                Height = 20,
                                Margin = new Thickness(0, 0, 3, 3),
                                Stroke = Brushes.Transparent,
                                StrokeThickness = 2,
                                ToolTip = mat.Value.Name,
                                Tag = new List<object>() { mat.Value.Name, default_color, colorpair.CorePrefix, expander, rect, colorpair, component3d }
                            };
                            
                            // The swatch for the current core override is outlined in DeepSkyBlue,
                            // and the header swatch is filled again with that same color.
                            if(component3d.ColorOverrides[colorpair.CorePrefix] == mat.Value.Name)
                            {
                                //Update the swatch to have the selected Color
                                rect.Fill = ColorManager.Instance.GetBrushFromColorName(colorpair.CorePrefix, mat.Value.Name);
                                rectCol.Stroke = Brushes.DeepSkyBlue;
                            }

                            rectCol.MouseDown += ColorOverride_MouseDown;

                            wrapPanel.Children.Add(rectCol);
                            rect_id += 1;
                        }
                    }

                    expander.Content = wrapPanel;
                    return expander;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "CreateSwatchesForOverridePrefix", ex.Message));
                return null;
            }

            // Reached when the core override control is off or the component has no override for
            // the core prefix.
            return null;
        }

        //Sets the 3D window camera to one of the PACs default views
        private void ResetCamera(string presetView)
        {
            try
            {
                // The camera is reset when either viewport dimension has a value (its string is
                // not "NaN") or when either angle is NaN.
                if (_quavivanViewport3D.Width.ToString() != "NaN" || _quavivanViewport3D.Height.ToString() != "NaN" || _quavivanViewport3D.CameraAngle.ToString() == "NaN" || _quavivanViewport3D.RotationAngle.ToString() == "NaN")
                    _quavivanViewport3D.ResetCamera();

                // Fits the model once after the possible reset and again after the preset angles
                // are set, so the final framing matches the new view direction.
                ZoomToExtents3D();

                // Preset names are matched case-insensitively. An unknown name leaves the angles
                // as they were, but the view is still zoomed and the telemetry refreshed.
                switch (presetView.ToUpper())
                {
                    case "SW":
                        {
                            // Diagonal presets offset a ±90 base by ±35 degrees: SW = 125, NE =
                            // -55, SE = 55, NW = -125. All of them use a 10-degree camera angle.
                            _quavivanViewport3D.RotationAngle = 90 + 35;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "NE":
                        {
                            _quavivanViewport3D.RotationAngle = (90 * -1) + 35;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "SE":
                        {
                            _quavivanViewport3D.RotationAngle = 90 + -35;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "NW":
                        {
                            _quavivanViewport3D.RotationAngle = (90 * -1) + -35;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "TOP":
                        {
                            // TOP uses an 85-degree camera angle to look nearly straight down.
                            // BOTTOM sets 275, and the telemetry normalizes that to 275.
                            _quavivanViewport3D.RotationAngle = 90;
                            _quavivanViewport3D.CameraAngle = 85;
                            break;
                        }
                    case "BOTTOM":
                        {
                            _quavivanViewport3D.RotationAngle = 90;
                            _quavivanViewport3D.CameraAngle = 275;
                            break;
                        }
                    case "FRONT":
                        {
                            _quavivanViewport3D.RotationAngle = 90;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "BACK":
                        {
                            // BACK is FRONT turned half a revolution: 90 + 180 = 270. LEFT and
                            // RIGHT use 180 and 0.
                            _quavivanViewport3D.RotationAngle = 90 + 180;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "LEFT":
                        {
                            _quavivanViewport3D.RotationAngle = 180;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                    case "RIGHT":
                        {
                            _quavivanViewport3D.RotationAngle = 0;
                            _quavivanViewport3D.CameraAngle = 10;
                            break;
                        }
                }

                ZoomToExtents3D();
                UpdateView3DTelemetry();

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "ResetCamera", ex.Message));
            }
        }

        //Updates telemetry data for the 3D camera
        private void UpdateView3DTelemetry()
        {
            try
            {
                // Maps the angles into 0–359 and rounds them. For example, -55 becomes (305 % 360)
                // = 305, and 125 becomes 485 % 360 = 125. The result stays non-negative only for
                // angles above -360, since C# % keeps the sign of its left operand.
                double rotation = Math.Round((360 + _quavivanViewport3D.RotationAngle) % 360.0, 0);
                double camAngle = Math.Round((360 + _quavivanViewport3D.CameraAngle) % 360.0, 0);
                string Target = string.Format("{0}, {1}", Math.Round(_quavivanViewport3D.Target.X, 0), Math.Round(_quavivanViewport3D.Target.Y, 0));
                double Distance = Math.Round(_quavivanViewport3D.CameraDistance, 0);

                CameraRotationTxt.Text = string.Format("{0}", rotation);
                CameraAngleTxt.Text = string.Format("{0}", camAngle);
                CameraPositionTxt.Text = string.Format("{0}", Target);
                CameraDistanceTxt.Text = string.Format("{0}", Distance);

                double actualWidth = Math.Round(_quavivanViewport3D.Width, 0);
                double actualHeight = Math.Round(_quavivanViewport3D.Height, 0);
                // The viewport's aspect ratio. It is NaN when its Width or Height is NaN, and
                // infinite when Height rounds to 0.
                double viewPortRatio = Math.Round(actualWidth / actualHeight, 2);

                //Draw the Crosshairs 
                if (_DrawLines)
                    _quavivanViewport3D.DrawTargetCrosshairs();

                //Get and process the bounding rectangle
                Rect rect = Get2DBoundingBox(_quavivanViewport3D);
                double widthRect = Math.Round(rect.Width, 0);
                double heightRect = Math.Round(rect.Height, 0);
                // Aspect ratio of the 2D bounding rectangle that Get2DBoundingBox returns for the
                // viewport.
                double arcRect = Math.Round(rect.Width / rect.Height, 2);
                double left = Math.Round(rect.Left, 0);
                double top = Math.Round(rect.Top, 0);
                double right = Math.Round(rect.Right, 0);
                double bottom = Math.Round(rect.Bottom, 0);

                //Get Center of Window
                Point3D center = new Point3D(Math.Round(_quavivanViewport3D.Target.X, 0), Math.Round(_quavivanViewport3D.Target.Y, 0), Math.Round(_quavivanViewport3D.Target.Z, 0));

                //Math to get the new multiplier 
                double win_arc = Math.Round(Width / Height, 2);

                // The multiplier is twice the largest of the three ratios, plus bias. For example,
                // ratios 1.5, 1.78 and 2.1 give 2.1 × 2 + bias = 4.2 + bias. Here it is only
                // written into the diagnostic text.
                List<double> multList = new List<double>() { viewPortRatio, win_arc, arcRect };
                double maxRatio = HighestDouble(multList);
                double multiplier = maxRatio * 2 + bias;

                // new_center is built from the same rounded target coordinates as center, so both
                // print the same point.
                double orig_center_X = Math.Round(_quavivanViewport3D.Target.X, 0);
                double orig_center_Y = Math.Round(_quavivanViewport3D.Target.Y, 0);
                double orig_center_Z = Math.Round(_quavivanViewport3D.Target.Z, 0);
                Point3D new_center = new Point3D(orig_center_X, orig_center_Y, orig_center_Z);
                // The diagnostic line is always rebuilt, but its panel is visible only while
                // _DrawLines is set.
                RectInfoTb.Text = string.Format("{0} x {1} ({2}:1) [{3},{4},{5},{6}], Center[{7}] Selected Aspect Ratio[{8}({9})] Bias[{10}] Multiplier[{11}] Target[{12}]", widthRect, heightRect, arcRect, left, top, right, bottom, center.ToString(), maxRatio, maxRatio * 2, bias, multiplier, new_center.ToString());
                if (_DrawLines)
                {
                    RectInfoStack.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    RectInfoStack.Visibility = System.Windows.Visibility.Collapsed;
                }

                double width = Math.Round(Width, 0);
                double height = Math.Round(Height, 0);
                WindowSizeTxt.Text = string.Format("{0}x{1} ({2}:1)", width, height, win_arc);

                // The viewport size text falls back to "---" only when both Width and Height are
                // NaN.
                if (_quavivanViewport3D.Width.ToString() != "NaN" || _quavivanViewport3D.Height.ToString() != "NaN")
                {
                    double actualWidth3d = Math.Round(_quavivanViewport3D.Width, 0);
                    double actualHeight3d = Math.Round(_quavivanViewport3D.Height, 0);
                    double viewPortRatio3d = Math.Round(actualWidth3d / actualHeight3d, 2);
                    View3dTxt.Text = string.Format("{0}x{1} ({2}:1)", actualWidth3d, actualHeight3d, viewPortRatio3d);
                }
                else
                    View3dTxt.Text = string.Format("---");

            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "UpdateView3DTelemetry", ex.Message));
            }
        }

        //Rotates the 3D camera in a given direction and refreshes telemetry
        private void CameraRotate(string direction)
        {
            try
            {
                // Rotating from a NaN angle cannot work, so the camera is reset and zoomed first.
                if (_quavivanViewport3D.CameraAngle.ToString() == "NaN" || _quavivanViewport3D.RotationAngle.ToString() == "NaN")
                {
                    _quavivanViewport3D.ResetCamera();
                    ZoomToExtents3D();
                }

                // Direction names are matched exactly and are case-sensitive, unlike ResetCamera's
                // presets. Any other string only refreshes the telemetry.
                switch (direction)
                {
                    case "Left":
                        {
                            // Turning left or right goes in 5-degree steps through
                            // RotateCameraByDegrees, with no limit applied here.
                            _quavivanViewport3D.RotateCameraByDegrees(-5d);
                            break;
                        }
                    case "Right":
                        {
                            _quavivanViewport3D.RotateCameraByDegrees(5d);
                            break;
                        }
                    case "Up":
                        {
                            // Tilt moves in 5-degree steps and is kept within -89..89. For
                            // example, at 85 an Up step would give 90, so it is ignored and the
                            // angle stays at 85.
                            if (_quavivanViewport3D.CameraAngle + 5 <= 89)
                            {
                                _quavivanViewport3D.CameraAngle += 5;
                            }
                            break;
                        }
                    case "Down":
                        {
                            if (_quavivanViewport3D.CameraAngle - 5 >= -89)
                            {
                                _quavivanViewport3D.CameraAngle -= 5;
                            }
                            break;
                        }
                }

                UpdateView3DTelemetry();
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "CameraRotate", ex.Message));
            }
        }

        //Pans the 3D camera in a given direction and refreshes telemetry
        private void Pan(string direction, double offset)
        {
            try
            {
                // Pan guide lines are drawn transparent unless _DrawLines is on, in which case
                // they are SkyBlue.
                Color lineColor = Colors.Transparent;

                if (_DrawLines)
                    lineColor = Colors.SkyBlue;

                switch (direction)
                {
                    // Sign convention: Left passes +offset and Right passes -offset horizontally,
                    // while Up passes -offset and Down passes +offset vertically.
                    case "Left":
                        {
                            _quavivanViewport3D.PanCameraHorizontal(offset, lineColor);
                            break;
                        }
                    case "Right":
                        {
                            _quavivanViewport3D.PanCameraHorizontal(-offset, lineColor);
                            break;
                        }
                    case "Up":
                        {
                            _quavivanViewport3D.PanCameraVertical(-offset, lineColor);
                            break;
                        }
                    case "Down":
                        {
                            _quavivanViewport3D.PanCameraVertical(offset, lineColor);
                            break;
                        }
                }

                UpdateView3DTelemetry();
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "Pan", ex.Message));
            }
        }

        //Search for a component given its ID 
        private Component3D GetComponent3DFromID(Guid id, QuavivanViewport3D quavivanViewport3D)
        {
            // Scans only the viewport's direct children and returns the first Component3D whose ID
            // matches, or null. Nested visuals are not searched.
            foreach (Visual3D child in quavivanViewport3D.Children)
            {
                if (child is Component3D)
                {
                    if ((child as Component3D).ID == id)
                        return child as Component3D;
                }
            }
            //If we get here, then the ID wasn't found
            return null;
        }


        //Gets a list of components dependant on the component with the given post ID 
        private List<Component2D> GetDependentItemsForPostID(Guid id)
        {
            // Returns the 2D components, among those shown in the viewport, whose post lists
            // reference the given post ID.
            List<Component2D> returnList = new List<Component2D>();
            foreach (Visual3D child in _quavivanViewport3D.Children)
            {
                if (child is Component3D)
                {
                    Component3D component3D = child as Component3D;
                    if (DesignTabComponentList[0].ContainsKey(component3D.ID.ToString()))
                    {
                        Component2D cur2d = DesignTabComponentList[0][component3D.ID.ToString()];
                        if (cur2d.PostLocations.Count > 0)
                        {
                            // A component is added once for each matching entry in PostLocations
                            // and again for each match in RVPostLocations. So it can appear more
                            // than once, for example twice when both lists reference the post, and
                            // callers needing unique items must deduplicate.
                            foreach (PostInformation pi in cur2d.PostLocations)
                            {
                                if (pi.PostID == id)
                                    returnList.Add(cur2d);
                            }
                        }
                        if (cur2d.RVPostLocations.Count > 0)
                        {
                            foreach (PostInformation pi in cur2d.RVPostLocations)
                            {
                                if (pi.PostID == id)
                                    returnList.Add(cur2d);
                            }
                        }
                    }
                }
            }
            return returnList;
        }

        //Refreshes this windows design data 
        private void UpdateDesignTabData()
        {
            try
            {
                // The selection is cleared first, before the thumbnail below is captured from the
                // tab.
                _quavivanViewport3D.ClearSelected();

                // The tab is read from _KCDxDesignTabList at selectedDesignTab. The rebuilt tab is
                // stored through KCDxDesignTabList at the same index at the end.
                XElement designTab = _KCDxDesignTabList[selectedDesignTab];

                //Get the view name 
                string viewName = designTab.FirstAttribute.Value;

                //Update the thumbnail 
                byte[] imageThumbnail = GetThumbnailImage(designTab, 263, 197, 2, 0.4);
                // The thumbnail bytes are stored as a Base64 string in an attribute of a new
                // ByteArray element.
                string Base64_imageThumbnail = Convert.ToBase64String(imageThumbnail);


                XElement thumbImage = new XElement("ThumbnailImage");
                thumbImage.SetAttributeValue("ViewName", viewName);
                XElement thumbBytes = new XElement("ByteArray");
                thumbBytes.Add(new XAttribute("Base64String", string.Format("{0}", Base64_imageThumbnail)));

                // First() throws when the tab has no ThumbnailImage child, which sends the method
                // to its catch. The found element's ByteArray is then replaced in the variable by
                // the newly built one, and that new element is what gets written.
                IEnumerable<XElement> resultThumbImage = from Ti in designTab.Elements() where (Ti != null) && (Ti.Name == "ThumbnailImage") select Ti;
                XElement ByteArray = resultThumbImage.First().Element("ByteArray");
                ByteArray = thumbBytes;

                IEnumerable<XElement> resultColorScheme = from Cs in designTab.Elements() where (Cs != null) && (Cs.Name == "ColorScheme") select Cs;

                // A ColorScheme child is required in the same way. The new scheme has one
                // ColorSetting, with Prefix and Color, for each entry of the first color scheme.
                XElement colorScheme = resultColorScheme.First();
                XElement newColorScheme = new XElement("ColorScheme");

                foreach (KeyValuePair<string, ColorableItem> colorSetting in DesignTabColorSchemeList[0])
                {
                    XElement setting = new XElement("ColorSetting");
                    setting.Add(new XAttribute("Prefix", colorSetting.Value.Prefix));
                    setting.Add(new XAttribute("Color", colorSetting.Value.ColorValue));
                    newColorScheme.Add(setting);
                }

                // Only the Header attribute is carried over to the new DesignTab element.
                XElement newDesignTab = new XElement("DesignTab");
                XAttribute attHeader = new XAttribute("Header", viewName);
                newDesignTab.Add(attHeader);

                // Each distinct family gets one XComment, placed before the first Component2D of
                // that family. For example, families A, A, B, A give a comment "A" before the
                // first element and "B" before the third, and none before the fourth.
                List<string> reoccuringFamily = new List<string>();
                //Create a white list of elements to skip for the Family Comments
                List<string> nodeSkipList = new List<string>() { "ThumbnailImage", "ColorScheme" };
                //Create the new list of elements with comments wedged in appropriately.
                foreach (XElement ele in designTab.Elements())
                {
                    // ThumbnailImage and ColorScheme are swapped for their rebuilt versions at the
                    // same position, and the original elements are not added.
                    if (nodeSkipList.Contains(ele.Name.ToString()))
                    {
                        switch (ele.Name.ToString())
                        {
                            case "ThumbnailImage":
                                {
                                    thumbImage.Add(ByteArray);

                                    newDesignTab.Add(thumbImage);
                                    break;
                                }
                            case "ColorScheme":
                                {
                                    newDesignTab.Add(newColorScheme);
                                    break;
                                }
                        }
                        continue;
                    }

                    //Update any color overrides if things got changed 
                    if (ele.Name.ToString() == "Component2D")
                    {
                        // Each Component2D element is expected to have ID and FileName children.
                        // Elements whose ID has no entry in the 2D data keep their overrides XML
                        // unchanged.
                        string id = ele.Element("ID").Value;
                        // An existing ColorOverrides node is removed when the 2D data has no
                        // overrides for the component.
                        if (ele.Element("ColorOverrides") != null && DesignTabComponentList[0].ContainsKey(id) && DesignTabComponentList[0][id].ColorOverrides.Count == 0)
                        {
                            ele.Element("ColorOverrides").Remove();
                        }

                        if (DesignTabComponentList[0].ContainsKey(id) && DesignTabComponentList[0][id].ColorOverrides.Count > 0)
                        {
                            // When overrides exist, any old node is removed and a rebuilt one is
                            // appended at the end of the element, with one ColorSetting per
                            // override.
                            if (ele.Element("ColorOverrides") != null)
                            {
                                ele.Element("ColorOverrides").Remove();
                                XElement colorOverrides = new XElement("ColorOverrides");
                                foreach (KeyValuePair<string, string> overrideics in DesignTabComponentList[0][id].ColorOverrides)
                                {
                                    XElement colorOI = new XElement("ColorSetting");
                                    colorOI.Add(new XAttribute("Prefix", overrideics.Key));
                                    colorOI.Add(new XAttribute("Color", overrideics.Value));
                                    colorOverrides.Add(colorOI);
                                }
                                ele.Add(colorOverrides);
                            }
                            else
                            {
                                //Add the color overrides node 
                                XElement colorOverrides = new XElement("ColorOverrides");
                                foreach (KeyValuePair<string, string> overrideics in DesignTabComponentList[0][id].ColorOverrides)
                                {
                                    XElement colorOI = new XElement("ColorSetting");
                                    colorOI.Add(new XAttribute("Prefix", overrideics.Key));
                                    colorOI.Add(new XAttribute("Color", overrideics.Value));
                                    colorOverrides.Add(colorOI);
                                }
                                ele.Add(colorOverrides);
                            }
                        }

                        string fileName = ele.Element("FileName").Value;
                        // Components whose file name is not in ComponentDataDictionary are grouped
                        // under "Family Unknown".
                        string family = ComponentDataDictionary.Instance.ContainsKey(fileName) ? ComponentDataDictionary.Instance[fileName].Family : "Family Unknown";
                        if (!reoccuringFamily.Contains(family))
                        {
                            reoccuringFamily.Add(family);
                            XComment comment = new XComment(family);
                            newDesignTab.Add(comment);
                        }
                        // ele still belongs to designTab, so LINQ to XML's Add stores a copy. The
                        // override edits above are made on ele before this call, which is why they
                        // appear in the new tab.
                        newDesignTab.Add(ele);
                    }
                    else
                    {
                        newDesignTab.Add(ele);
                    }
                }

                //Count colors in the model and store them so they can be dynamically added to the Bill Of Materials 
                UpdateColorCounts();

                DesignTabThumbnailImage = imageThumbnail;
                // The new tab replaces the old one at the same index, and the thumbnail bytes are
                // kept in DesignTabThumbnailImage.
                KCDxDesignTabList[selectedDesignTab] = newDesignTab;
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "UpdateDesignTabData", ex.Message));
            }
        }

        /// <summary>
        /// Adds this component's powder-coat and PlayTuff colors to the shared
        /// ColorableItem_Powdercoat and ColorableItem_PlayTuff dictionaries without clearing them
        /// first. Each dictionary is keyed by color name, so a color is stored once, together with
        /// the first ColorableItem found for it.
        /// </summary>
        public void UpdateColorCountsByComponent(Component3D component3D)
        {
            try
            {
                List<string> powderCoatsTotal = new List<string>();
                List<string> powderCoatsColor = new List<string>();
                List<string> playTuffs = new List<string>();
                List<string> meshList = GetMeshListForComponent(component3D);
                foreach (string mesh in meshList)
                {
                    // Mesh names with no matching prefix are skipped.
                    string prefix = ColorManager.Instance.GetPrefixFromMeshName(mesh);
                    if (prefix == null)
                        continue;
                    if (!powderCoatsTotal.Contains(prefix))
                    {
                        ColorableItem cur_col = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                        string cur_color = "";
                        // The color currently assigned to the prefix is taken from the first
                        // scheme entry with the same prefix.
                        foreach (ColorableItem col in DesignTabColorSchemeList[0].Values)
                        {
                            if (col.Prefix == prefix)
                            {
                                cur_color = col.ColorValue;
                                break;
                            }
                        }
                        // Material is compared case-insensitively through ToUpper. For example,
                        // two prefixes both set to the same powder-coat color produce a single
                        // entry for that color name.
                        if (cur_col.Material.ToUpper() == "POWDERCOAT")
                        {
                            //Check to see if we already have this color name
                            if (!ColorableItem_Powdercoat.ContainsKey(cur_color))
                            {
                                if (!powderCoatsColor.Contains(cur_color))
                                {
                                    ColorableItem_Powdercoat.Add(cur_color, cur_col);
                                    powderCoatsColor.Add(cur_color);
                                }
                            }
                        }
                        if (cur_col.Material.ToUpper() == "PLAYTUFF")
                        {
                            //Check to see if we already have this color name
                            if (!ColorableItem_PlayTuff.ContainsKey(cur_color))
                            {
                                if (!playTuffs.Contains(cur_color))
                                {
                                    ColorableItem_PlayTuff.Add(cur_color, cur_col);
                                    playTuffs.Add(cur_color);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "UpdateColorCountsByComponent", ex.Message));
            }
        }

        //Refreshes the Color Scheme Lists for this window
        public void UpdateColorCounts()
        {
            try
            {
                // New, empty dictionaries make the result reflect only the components now in the
                // viewport. Calling UpdateColorCountsByComponent on its own adds to whatever the
                // dictionaries already hold.
                ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
                ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();
                foreach (Visual3D child in _quavivanViewport3D.Children)
                {
                    if (child is Component3D)
                    {
                        Component3D component3D = child as Component3D;
                        if (component3D != null)
                            UpdateColorCountsByComponent(component3D);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "UpdateColorCounts", ex.Message));
            }

        }

        public static List<string> GetMeshListForComponent(Component3D component3D)
        {
            List<string> meshList = new List<string>();
            if (component3D != null)
            {
                // Returns the string form of each Geometry entry's Value, in Geometry's
                // enumeration order. A null component gives an empty list.
                IEnumerable<string> result = component3D.Geometry.Select(mesh => mesh.Value.ToString());
                meshList = result.ToList();
            }
            return meshList;
        }

        #endregion
    }
}

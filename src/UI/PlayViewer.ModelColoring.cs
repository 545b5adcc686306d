using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Xml.Linq;

namespace PurchaseManager.UI
{
    public partial class PlayViewer : Window
    {
        #region Camera

        /// <summary>
        /// Turns the camera so the whole model fits the view: the target moves to the centre of
        /// the model's extents and the distance is the one at which the extents' bounding sphere
        /// fills the camera's field of view.
        /// </summary>
        private void ZoomToExtents3D()
        {
            Rect3D extents = _quavivanViewport3D.Extents;

            if (extents.IsEmpty)
                return;

            _quavivanViewport3D.Target = new Point3D(extents.X + extents.SizeX / 2, extents.Y + extents.SizeY / 2, extents.Z + extents.SizeZ / 2);
            _quavivanViewport3D.CameraDistance = GetFitDistance(Math.Sqrt(extents.SizeX * extents.SizeX + extents.SizeY * extents.SizeY + extents.SizeZ * extents.SizeZ) / 2);

            UpdateView3DTelemetry();
        }

        /// <summary>
        /// The thumbnail keeps the target and distance that CalculateCameraZoom gave and only
        /// brings the distance in when the model would not fit.
        /// </summary>
        private void ZoomToExtents3DForThumbnail()
        {
            Rect3D extents = _quavivanViewport3D.Extents;

            if (extents.IsEmpty)
                return;

            double fitDistance = GetFitDistance(Math.Sqrt(extents.SizeX * extents.SizeX + extents.SizeY * extents.SizeY + extents.SizeZ * extents.SizeZ) / 2);

            if (_quavivanViewport3D.CameraDistance < fitDistance)
                _quavivanViewport3D.CameraDistance = fitDistance;
        }

        /// <summary>
        /// Camera distance and target for a use zone of the given width and length: [0] the
        /// distance at which the zone's diagonal fills the field of view, [1] the centre of the
        /// structure. The angles do not change the distance of a sphere fit.
        /// </summary>
        private string[] CalculateCameraZoom(double zoneWidth, double zoneLength, double cameraAngle, double rotationAngle)
        {
            double distance = GetFitDistance(Math.Sqrt(zoneWidth * zoneWidth + zoneLength * zoneLength) / 2);

            return new string[] { distance.ToString(), _quavivanViewport3D.Center.ToString() };
        }

        /// <summary>
        /// The distance at which a sphere of the given radius fills the camera's field of view.
        /// </summary>
        private double GetFitDistance(double radius)
        {
            double fieldOfView = _quavivanViewport3D.Viewport3DPerspectiveCamera.FieldOfView;

            return radius / Math.Sin(fieldOfView / 2 * Math.PI / 180);
        }

        /// <summary>
        /// The 2D rectangle on the viewport that the model's visuals cover.
        /// </summary>
        private Rect Get2DBoundingBox(Viewport3D viewport3D)
        {
            Rect rect = Rect.Empty;

            foreach (Visual3D child in viewport3D.Children)
            {
                if (child is ModelVisual3D && (child as ModelVisual3D).Content != null && !(child is GroundPlane))
                {
                    GeneralTransform3DTo2D transform = child.TransformToAncestor(viewport3D);

                    if (transform != null)
                        rect.Union(transform.TransformBounds((child as ModelVisual3D).Content.Bounds));
                }
            }

            return rect;
        }

        private double HighestDouble(List<double> values)
        {
            return values.Max();
        }

        private void CameraRotate_Click(object sender, RoutedEventArgs e)
        {
            CameraRotate((sender as FrameworkElement).Tag.ToString());
        }

        private void Pan_Click(object sender, RoutedEventArgs e)
        {
            Pan((sender as FrameworkElement).Tag.ToString(), 100);
        }

        private void PresetView_Click(object sender, RoutedEventArgs e)
        {
            ResetCamera((sender as FrameworkElement).Tag.ToString());
        }

        private void ZoomToFit_Click(object sender, RoutedEventArgs e)
        {
            ZoomToExtents3D();
        }

        /// <summary>
        /// Each click brings the camera a tenth nearer ("In") or takes it a tenth farther ("Out").
        /// </summary>
        private void ZoomBtn_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement).Tag.ToString() == "In")
                _quavivanViewport3D.CameraDistance *= 0.9;
            else
                _quavivanViewport3D.CameraDistance *= 1.1;

            UpdateView3DTelemetry();
        }

        /// <summary>
        /// The wheel zooms as the zoom buttons do: a tenth nearer forward, a tenth farther back.
        /// </summary>
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            _quavivanViewport3D.CameraDistance *= e.Delta > 0 ? 0.9 : 1.1;

            UpdateView3DTelemetry();
        }

        /// <summary>
        /// The telemetry shows the window's size.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateView3DTelemetry();
        }

        /// <summary>
        /// A click on the label laid over the viewport goes through to the viewport's selection.
        /// </summary>
        private void PassthroughViewport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _quavivanViewport3D.MouseDown(e);
        }

        /// <summary>
        /// Keeps LeftShiftButtonPressed, CtrlButtonPressed and AltButtonPressed with the keys.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            SetModifierKeyState(e, true);
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            SetModifierKeyState(e, false);
        }

        private void SetModifierKeyState(KeyEventArgs e, bool pressed)
        {
            // Alt comes as a system key.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (key == Key.LeftShift) LeftShiftButtonPressed = pressed;
            if (key == Key.LeftCtrl || key == Key.RightCtrl) CtrlButtonPressed = pressed;
            if (key == Key.LeftAlt || key == Key.RightAlt) AltButtonPressed = pressed;
        }

        /// <summary>
        /// A component picked in the viewport becomes the selected component, and the colour panel
        /// shows its colours.
        /// </summary>
        private void QuavivanViewport3D_ComponentSelected(object sender, ModelVisual3D modelVisual3D)
        {
            if (modelVisual3D is Component3D)
            {
                SelectedComponent = modelVisual3D as Component3D;
                FilterColorPanelByComponent(false, SelectedComponent);
                SortActiveColorStack();
            }
        }

        private void QuavivanViewport3D_ComponentDeselected(object sender, ModelVisual3D modelVisual3D)
        {
            if (SelectedComponent == modelVisual3D)
            {
                SelectedComponent = null;
                FilterColorPanelByComponent(false, null);
            }
        }

        #endregion

        #region Colour

        /// <summary>
        /// Colours every mesh of the component: the component's override for the mesh's prefix
        /// when it has one, else the colour of the design tab's scheme. Meshes without a colour
        /// prefix keep their material.
        /// </summary>
        private void ColorModel(Component3D component3D)
        {
            if (component3D == null || component3D.Content == null)
                return;

            foreach (GeometryModel3D model in GetGeometryModels(component3D.Content))
            {
                MeshGeometry3D mesh = model.Geometry as MeshGeometry3D;

                if (mesh == null || !component3D.Geometry.ContainsKey(mesh))
                    continue;

                string prefix = ColorManager.Instance.GetPrefixFromMeshName(component3D.Geometry[mesh]);

                if (prefix == null)
                    continue;

                string colorName = null;

                if (component3D.ColorOverrides.ContainsKey(prefix))
                    colorName = component3D.ColorOverrides[prefix];
                else if (DesignTabColorSchemeList.Count > 0 && DesignTabColorSchemeList[0].ContainsKey(prefix))
                    colorName = DesignTabColorSchemeList[0][prefix].ColorValue;

                if (colorName == null)
                    continue;

                SolidColorBrush brush = ColorManager.Instance.GetBrushFromColorName(prefix, colorName);
                model.Material = new DiffuseMaterial(brush);
                model.BackMaterial = new DiffuseMaterial(brush);
            }
        }

        /// <summary>
        /// Colours every component in the viewport.
        /// </summary>
        private void ColorModels()
        {
            foreach (Visual3D child in _quavivanViewport3D.Children)
            {
                if (child is Component3D)
                    ColorModel(child as Component3D);
            }
        }

        private void ColorComponent3Ds(List<Component3D> component3Ds)
        {
            foreach (Component3D component3D in component3Ds)
                ColorModel(component3D);
        }

        private List<GeometryModel3D> GetGeometryModels(Model3D model)
        {
            List<GeometryModel3D> models = new List<GeometryModel3D>();

            if (model is GeometryModel3D)
                models.Add(model as GeometryModel3D);
            else if (model is Model3DGroup)
            {
                foreach (Model3D child in (model as Model3DGroup).Children)
                    models.AddRange(GetGeometryModels(child));
            }

            return models;
        }

        /// <summary>
        /// The colour prefixes of the component's meshes.
        /// </summary>
        private List<string> GetPrefixesForComponent3D(Component3D component3D)
        {
            List<List<string>> meshPrefixList = GetMeshPrefixesForComponent3D(component3D);

            return meshPrefixList.Count > 1 ? meshPrefixList[1] : new List<string>();
        }

        /// <summary>
        /// Removes the core override expanders (those that CreateSwatchesForCoreOverride makes,
        /// whose swatches carry a colour pair) from the stack.
        /// </summary>
        private void RemoveOverrideExpanders(StackPanel stack)
        {
            List<Expander> overrideExpanders = new List<Expander>();

            foreach (UIElement element in stack.Children)
            {
                if (element is Expander && (element as Expander).Content is WrapPanel)
                {
                    foreach (UIElement swatch in ((element as Expander).Content as WrapPanel).Children)
                    {
                        if (swatch is Rectangle && (swatch as Rectangle).Tag is List<object> && ((swatch as Rectangle).Tag as List<object>).Count > 6)
                        {
                            overrideExpanders.Add(element as Expander);
                            break;
                        }
                    }
                }
            }

            foreach (Expander expander in overrideExpanders)
                stack.Children.Remove(expander);
        }

        /// <summary>
        /// Sorts the colour expanders by the name in their header.
        /// </summary>
        private void SortActiveColorStack()
        {
            List<UIElement> elements = ActiveColorStack.Children.Cast<UIElement>().ToList();

            List<UIElement> sorted = elements.OrderBy(element => GetExpanderHeaderText(element)).ToList();

            ActiveColorStack.Children.Clear();

            foreach (UIElement element in sorted)
                ActiveColorStack.Children.Add(element);
        }

        private string GetExpanderHeaderText(UIElement element)
        {
            if (element is Expander && (element as Expander).Header is StackPanel)
            {
                StackPanel sp = (element as Expander).Header as StackPanel;

                if (sp.Children.Count > 1 && sp.Children[1] is TextBox)
                    return (sp.Children[1] as TextBox).Text;
            }

            return string.Empty;
        }

        private void ExpandAllBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement element in ActiveColorStack.Children)
            {
                if (element is Expander)
                    (element as Expander).IsExpanded = true;
            }
        }

        private void CollapseAllBtn_Click(object sender, RoutedEventArgs e)
        {
            foreach (UIElement element in ActiveColorStack.Children)
            {
                if (element is Expander)
                    (element as Expander).IsExpanded = false;
            }
        }

        /// <summary>
        /// Shows or hides the colour sidebar. ReadyInterface hides it and gives its 200 to the
        /// viewport's border, so the border gives them back while the sidebar shows.
        /// </summary>
        private void ToggleColorsBtn_Click(object sender, RoutedEventArgs e)
        {
            bool show = ColorSideBar.Visibility != Visibility.Visible;

            ColorSideBar.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            PV_Border.Width += show ? -200 : 200;
        }

        /// <summary>
        /// Builds the colour swatches again from the design tab's components and recolours their
        /// models; the selection is cleared first, as the panel then lists every component.
        /// </summary>
        private void RefreshColorSwatchesBtn_Click(object sender, RoutedEventArgs e)
        {
            _quavivanViewport3D.ClearSelected();
            RollThroughComponent2DComponents();
        }

        private void ExportColorSchemeBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog() { Filter = "XML Files (*.xml)|*.xml", DefaultExt = ".xml" };

            if (sfd.ShowDialog() == true)
                ExportColorScheme(sfd.FileName);
        }

        #endregion

        #region File

        private void SaveKCDAsBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveKCDAs();
        }

        private void CloseCommand_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Design tab

        /// <summary>
        /// Reads the design tab's Component2D entries into DesignTabComponentList[dtNum] (each
        /// component from the library, with the tab's ID, height, place, turn and colour
        /// overrides), loads each one's 3D model into the viewport at its place on the plan (the
        /// plan's X and Y on the ground, the design height up, turned about the vertical axis)
        /// and files the model under each of its colour prefixes. Components that are not in the
        /// component dictionary or the library are left out. materialxdef is not read.
        /// </summary>
        private void RollThroughComponent2DElements(int dtNum, Dictionary<string, string> materialxdef)
        {
            try
            {
                IEnumerable<XElement> comp2dList = from comp2d in _KCDxDesignTabList[dtNum].Elements()
                                                   where comp2d.Name == "Component2D"
                                                   select comp2d;

                foreach (XElement xe in comp2dList)
                {
                    string fileName = xe.Element("FileName").Value;

                    if (ReplacementLogXML.ContainsKey(fileName))
                        fileName = ReplacementLogXML[fileName].NewFileName;

                    if (!ComponentDataDictionary.Instance.ContainsKey(fileName))
                        continue;

                    string family = ComponentDataDictionary.Instance[fileName].Family;
                    Component2D component = DownloadComponent(LibraryPath, fileName, family);

                    if (component == null)
                        continue;

                    component.ID = new Guid(xe.Element("ID").Value);
                    component.FileName = fileName;
                    component.Family = family;
                    component.PartNumber = ComponentDataDictionary.Instance[fileName].Partnumber;
                    component.DesignHeight = xe.Element("DesignHeight") != null ? Convert.ToInt32(xe.Element("DesignHeight").Value) : 0;
                    component.Position = xe.Element("Position") != null ? Point.Parse(xe.Element("Position").Value) : new Point();
                    component.Rotation = xe.Element("Rotation") != null ? Convert.ToDouble(xe.Element("Rotation").Value) : 0;
                    component.QtyOverride = xe.Element("QtyOverride") != null ? Convert.ToInt32(xe.Element("QtyOverride").Value) : 0;
                    component.ColorOverrides = new Dictionary<string, string>();

                    if (xe.Element("ColorOverrides") != null)
                    {
                        foreach (XElement overrideItem in xe.Element("ColorOverrides").Elements())
                            component.ColorOverrides[overrideItem.Attribute("Prefix").Value] = overrideItem.Attribute("Color").Value;
                    }

                    if (!DesignTabComponentList[dtNum].ContainsKey(component.ID.ToString()))
                        DesignTabComponentList[dtNum].Add(component.ID.ToString(), component);

                    string file3D = string.Format("{0}{1}\\{2}\\{2}-3D.xaml", LibraryPath, family, fileName);

                    if (!File.Exists(file3D))
                        continue;

                    Matrix3D matrix = Matrix3D.Identity;
                    matrix.Rotate(new Quaternion(new Vector3D(0, 1, 0), -component.Rotation));
                    matrix.Translate(new Vector3D(component.Position.X, component.DesignHeight, component.Position.Y));

                    Component3D component3D = _quavivanViewport3D.Load3DComponent(component, file3D, matrix);
                    component3D.Family = family;
                    component3D.ColorOverrides = new Dictionary<string, string>(component.ColorOverrides);

                    foreach (string prefix in GetPrefixesForComponent3D(component3D))
                    {
                        if (!_Component3DDictionary.ContainsKey(prefix))
                            _Component3DDictionary.Add(prefix, new List<Component3D>());

                        if (!_Component3DDictionary[prefix].Contains(component3D))
                            _Component3DDictionary[prefix].Add(component3D);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("{0}\n{1}", "RollThroughComponent2DElements", ex.Message));
            }
        }

        /// <summary>
        /// Adds to the colour panel an expander for each colour prefix of the component that the
        /// panel does not show yet (groupDict: display text to prefix): its header shows the
        /// scheme's colour, its swatches the colours of the prefix's material.
        /// </summary>
        private void CreateSwatchesForPrefix(Dictionary<string, string> groupDict, Component3D component3D)
        {
            if (component3D == null)
                return;

            foreach (string prefix in GetPrefixesForComponent3D(component3D))
            {
                string displayText = ColorManager.Instance.GetColorNameByPrefix(prefix);

                if (displayText == null || groupDict.ContainsKey(displayText) || !DesignTabColorSchemeList[0].ContainsKey(prefix))
                    continue;

                groupDict.Add(displayText, prefix);

                ColorableItem active_color = DesignTabColorSchemeList[0][prefix];
                ColorableItem default_color = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                if (default_color != null && default_color.Prefix == active_color.Prefix)
                    active_color.Material = default_color.Material;

                StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left };
                Rectangle rect = new Rectangle() { Fill = ColorManager.Instance.GetBrushFromColorName(prefix, active_color.ColorValue), Width = 20, Height = 20, Margin = new Thickness(0, 0, 3, 3), Stroke = Brushes.Transparent, StrokeThickness = 2, ToolTip = active_color.ColorValue, Tag = prefix };
                panel.Children.Add(rect);

                TextBox textBox = new TextBox() { Text = displayText, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(5, 0, 0, 0) };
                panel.Children.Add(textBox);

                Expander expander = new Expander()
                {
                    Name = prefix,
                    ExpandDirection = ExpandDirection.Down,
                    IsExpanded = false,
                    Header = panel,
                    Tag = displayText
                };

                WrapPanel wrapPanel = new WrapPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0) };

                if (active_color.Material != null && ColorManager.Instance.MaterialColorDictionary.ContainsKey(active_color.Material))
                {
                    foreach (KeyValuePair<string, MaterialColor> mat in ColorManager.Instance.MaterialColorDictionary[active_color.Material])
                    {
                        Rectangle rectCol = new Rectangle()
                        {
                            Fill = ColorManager.Instance.GetBrushFromColorName(prefix, mat.Value.Name),
                            Width = 20,
                            Height = 20,
                            Margin = new Thickness(0, 0, 3, 3),
                            Stroke = mat.Value.Name == active_color.ColorValue ? Brushes.White : Brushes.Transparent,
                            StrokeThickness = 2,
                            ToolTip = mat.Value.Name,
                            Tag = new List<object>() { mat.Value.Name, active_color, prefix, expander, rect }
                        };
                        rectCol.MouseDown += Color_MouseDown;

                        wrapPanel.Children.Add(rectCol);
                    }
                }

                expander.Content = wrapPanel;
                ActiveColorStack.Children.Add(expander);
            }
        }

        /// <summary>
        /// Shows in the colour panel only the prefixes of the given component, with an override
        /// expander for each of its face/core colour pairs that has a core override (unless
        /// hideColorOverrides). Without a component every prefix is shown again.
        /// </summary>
        private void FilterColorPanelByComponent(bool hideColorOverrides, Component3D component3D)
        {
            RemoveOverrideExpanders(ActiveColorStack);

            if (component3D == null)
            {
                UnHideActivePrefixes(hideColorOverrides);
                return;
            }

            List<string> prefixes = GetPrefixesForComponent3D(component3D);

            foreach (UIElement element in ActiveColorStack.Children)
            {
                if (element is Expander)
                    element.Visibility = prefixes.Contains((element as Expander).Name) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (hideColorOverrides)
                return;

            foreach (string prefix in prefixes.Distinct())
            {
                List<ColorPairSetting> pairs = ColorManager.Instance.GetColorPairSettingsFromColorName(ColorManager.Instance.GetColorNameByPrefix(prefix));

                if (pairs == null)
                    continue;

                foreach (ColorPairSetting pair in pairs)
                {
                    if (pair.FacePrefix != prefix)
                        continue;

                    Expander expander = CreateSwatchesForCoreOverride(pair, component3D);

                    if (expander != null)
                        ActiveColorStack.Children.Add(expander);
                }
            }
        }

        /// <summary>
        /// "Override Color" on a swatch: the selected component takes the swatch's colour for the
        /// swatch's prefix, in its design record and its model, and is recoloured.
        /// </summary>
        private void SetColorOverride_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem && (sender as MenuItem).Tag is Rectangle && _SelectedComponent != null)
            {
                List<object> tag = ((sender as MenuItem).Tag as Rectangle).Tag as List<object>;

                if (tag == null)
                    return;

                string colorName = tag[0].ToString();
                string prefix = tag[2].ToString();
                string id = _SelectedComponent.ID.ToString();

                if (DesignTabComponentList[0].ContainsKey(id))
                    DesignTabComponentList[0][id].ColorOverrides[prefix] = colorName;

                _SelectedComponent.ColorOverrides[prefix] = colorName;

                ColorModel(_SelectedComponent);
                FilterColorPanelByComponent(false, _SelectedComponent);
                SortActiveColorStack();
            }
        }

        #endregion
    }
}

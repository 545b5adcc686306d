/*
 * Handles the colour-override swatches in the viewer's colour panel. A left click on a swatch (a
 * Rectangle or an Ellipse) reads the details packed into its Tag. It writes the override into the
 * component's design record in DesignTabComponentList[0] and into its 3D model's ColorOverrides,
 * copies it to accessories of a post component, then recolours the models and refreshes the panel.
 * A right click attaches a Clear Override menu whose Click undoes this for the selected component
 * and restores the colour from DesignTabColorSchemeList[0]. The SkyBlue stroke marks the chosen
 * swatch, and both handlers catch every exception and write it to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PlayViewer.xaml
    /// </summary>
    public partial class PlayViewer : Window
    {
        /// <summary>
        /// Sets the outline of every Rectangle and Ellipse in the panel to transparent, whatever
        /// colour it had, so no swatch in that group looks outlined. Children of other types are
        /// left alone. ColorOverride_MouseDown calls it before it outlines the newly chosen swatch.
        /// </summary>
        private void ClearStrokes(WrapPanel ColorExpanderWrapPanel) 
        {
            foreach (var wpChild in ColorExpanderWrapPanel.Children) 
            {
                if (wpChild is Rectangle)
                {
                    Rectangle rect = (Rectangle)wpChild;
                    // The test compares brush objects, not colour values, and it only skips the
                    // assignment when the stroke is already that exact brush.
                    if (rect.Stroke != Brushes.Transparent)
                        rect.Stroke = Brushes.Transparent;
                }
                else if (wpChild is Ellipse)
                {
                    Ellipse elipse = (Ellipse)wpChild;
                    if (elipse.Stroke != Brushes.Transparent)
                        elipse.Stroke = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Unlike ClearStrokes, this clears only outlines that are Brushes.SkyBlue, the stroke
        /// ColorOverride_MouseDown puts on a chosen override swatch. Outlines of any other colour
        /// stay as they are. ClearOverride_Click uses it to drop the selection mark without
        /// touching other strokes in the panel.
        /// </summary>
        private void ClearOverrideStrokes(WrapPanel ColorExpanderWrapPanel)
        {
            foreach (var wpChild in ColorExpanderWrapPanel.Children)
            {
                if (wpChild is Rectangle)
                {
                    Rectangle rect = (Rectangle)wpChild;
                    if (rect.Stroke == Brushes.SkyBlue)
                        rect.Stroke = Brushes.Transparent;
                }
                else if (wpChild is Ellipse)
                {
                    Ellipse elipse = (Ellipse)wpChild;
                    if (elipse.Stroke == Brushes.SkyBlue)
                        elipse.Stroke = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Mouse-down handler shared by Rectangle and Ellipse swatches; the two branches run the
        /// same steps and differ only in the cast of sender. Left button alone (right released)
        /// applies the override. Right button alone (left released) installs the context menu. Both
        /// buttons down, neither, or a sender of another type does nothing.
        /// </summary>
        private void ColorOverride_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Rectangle)
                {
                    if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                    {
                        bool isPost = false;
                        string colorName = string.Empty;
                        ColorableItem colorableItem = new ColorableItem();
                        string material = string.Empty;
                        ColorableItem colorItemToChange = new ColorableItem();
                        Rectangle colorSwatch = (Rectangle)sender;
                        string colorOverride = string.Empty;
                        ColorableItem colorableItemOriginal = new ColorableItem();
                        string originalMaterial = string.Empty;
                        string original3DColorPrefix = string.Empty;
                        string originalColorSection = string.Empty;
                        Expander expander;
                        WrapPanel wrapPanel = new WrapPanel();
                        Rectangle originalRectangle = new Rectangle();
                        ColorPairSetting colorPairSetting = null;
                        Component3D colorSwatchComponent = null;
                        // The Tag is a positional list: [0] the override colour name, [1] the
                        // original ColorableItem or a material string, [2] the 3D colour prefix
                        // used as the ColorOverrides key, [3] the Expander whose Content is the
                        // swatch WrapPanel and whose Tag names the colour section, [4] the
                        // Rectangle showing the section's current colour, and optionally [5] a
                        // ColorPairSetting and [6] the Component3D. If the Tag is not such a list,
                        // every local keeps its default.
                        if (colorSwatch.Tag != null && colorSwatch.Tag is List<object>)
                        {
                            List<object> overrideDetails = colorSwatch.Tag as List<object>;
                            colorOverride = overrideDetails[0].ToString();
                            // Entry [1] may be either type. originalMaterial ends up as the item's
                            // Material, as the string itself, or stays empty for any other object.
                            colorableItemOriginal = overrideDetails[1] is ColorableItem ? overrideDetails[1] as ColorableItem : null;
                            if (colorableItemOriginal != null)
                                originalMaterial = colorableItemOriginal.Material;
                            else if (overrideDetails[1] is string)
                                originalMaterial = overrideDetails[1] as string;
                            original3DColorPrefix = overrideDetails[2].ToString();
                            expander = overrideDetails[3] as Expander;
                            wrapPanel = expander.Content as WrapPanel;
                            originalColorSection = expander.Tag.ToString();
                            originalRectangle = overrideDetails[4] as Rectangle;
                            // Entries 5 and 6 are read only when the list has seven or more items;
                            // Count 7 gives indexes 0 to 6. colorSwatchComponent is dereferenced
                            // when cID is built below, so with a shorter list control goes to the
                            // catch block there, after the swatch visuals have already changed. A
                            // non-pair object at [5] leaves colorPairSetting null, and the
                            // single-prefix path is taken.
                            if (overrideDetails.Count > 6)
                            {
                                colorPairSetting = overrideDetails[5] as ColorPairSetting;
                                colorSwatchComponent = overrideDetails[6] as Component3D;
                            }                  
                        }
                        // Order matters here. Every stroke in the section's panel is cleared
                        // first, and only then does the chosen swatch get SkyBlue, so the new mark
                        // is not wiped. The section's display Rectangle takes the swatch's brush
                        // and a "Color Override" tooltip before any data is written.
                        ClearStrokes(wrapPanel);
                        originalRectangle.Fill = colorSwatch.Fill;
                        originalRectangle.ToolTip = string.Format("Color Override: {0}", colorOverride);
                        colorSwatch.Stroke = Brushes.SkyBlue;
                        RemoveOverrideExpanders(ActiveColorStack);
                        // The design record is keyed by the component's ID as a string. If the
                        // record has the prefix key, the value is overwritten; if the record lacks
                        // it, the key is added; if there is no record, nothing is written here and
                        // only the 3D model below changes. For a colour pair, both branches write
                        // CorePrefix instead. Example: a pair with CorePrefix C and override O
                        // sets record[C] = O whether or not the prefix key was present.
                        string cID = colorSwatchComponent.ID.ToString();
                        if (DesignTabComponentList[0].ContainsKey(cID) &&
                            DesignTabComponentList[0][cID].ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                // In this branch the face colour handed to GetCoreColors comes
                                // from the 3D model's own override at FacePrefix.
                                List<KeyValuePair<string, Color>> coreList = ColorManager.Instance.GetCoreColors(
                                    colorSwatchComponent.ColorOverrides[colorPairSetting.FacePrefix],
                                    colorPairSetting.CoreName, colorPairSetting.CoreMaterial);
                                DesignTabComponentList[0][cID].ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                DesignTabComponentList[0][cID].ColorOverrides[original3DColorPrefix] = colorOverride;
                        }
                        else if (DesignTabComponentList[0].ContainsKey(cID) &&
                                 !DesignTabComponentList[0][cID].ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                // Here the record has no override for the prefix, so the face
                                // colour handed to GetCoreColors is the current scheme value
                                // DesignTabColorSchemeList[0][FacePrefix].ColorValue.
                                List<KeyValuePair<string, Color>> coreList = ColorManager.Instance.GetCoreColors(
                                    DesignTabColorSchemeList[0][colorPairSetting.FacePrefix].ColorValue,
                                    colorPairSetting.CoreName, colorPairSetting.CoreMaterial);
                                DesignTabComponentList[0][cID].ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                DesignTabComponentList[0][cID].ColorOverrides.Add(original3DColorPrefix, colorOverride);
                        }

                        // Add is only reached when original3DColorPrefix is absent. For a colour
                        // pair, the key set is CorePrefix, whether or not it is already
                        // present.
                        if (!colorSwatchComponent.ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                colorSwatchComponent.ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                colorSwatchComponent.ColorOverrides.Add(original3DColorPrefix, colorOverride);
                        }
                        else
                        {
                            if (colorPairSetting != null)
                            {
                                colorSwatchComponent.ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                colorSwatchComponent.ColorOverrides[original3DColorPrefix] = colorOverride;
                        }

                        // The override is then copied to accessories of a post. This happens only
                        // when the component's design record has Family exactly "Posts" and at
                        // least one accessory location. Each accessory gets the plain prefix key
                        // even when a colour pair was chosen above.
                        if (DesignTabComponentList[0].ContainsKey(colorSwatchComponent.ID.ToString()))
                        {
                            Component2D comp2d = DesignTabComponentList[0][colorSwatchComponent.ID.ToString()];
                            if (comp2d != null && comp2d.AccessoryLocations.Count > 0 && comp2d.Family == "Posts")
                            {
                                foreach (var intAccess in comp2d.AccessoryLocations)
                                {
                                    // Each accessory is found by scanning every child of the 3D
                                    // viewport for a Component3D whose ID matches AccessoryID.
                                    // There is no break, so every matching model is updated, and a
                                    // location with no matching model is passed over.
                                    foreach (var v in _quavivanViewport3D.Children)
                                    {
                                        if (v is Component3D && ((Component3D) v).ID == intAccess.AccessoryID)
                                        {
                                            Component3D comp3d = (Component3D) v;
                                            string comp3dID = comp3d.ID.ToString();
                                            // Accessories follow the same rules as the main
                                            // component: overwrite or add in the accessory's
                                            // record if it has one, then set the key on its 3D
                                            // model. The model is recoloured straight away.
                                            if (DesignTabComponentList[0].ContainsKey(comp3dID) &&
                                                DesignTabComponentList[0][comp3dID].ColorOverrides.ContainsKey(
                                                    original3DColorPrefix))
                                            {
                                                DesignTabComponentList[0][comp3dID].ColorOverrides[original3DColorPrefix] = colorOverride;
                                            }
                                            else if (DesignTabComponentList[0].ContainsKey(comp3dID) &&
                                                     !DesignTabComponentList[0][comp3dID].ColorOverrides.ContainsKey(
                                                         original3DColorPrefix))
                                            {
                                                DesignTabComponentList[0][comp3dID].ColorOverrides.Add(original3DColorPrefix, colorOverride);
                                            }

                                            if (!comp3d.ColorOverrides.ContainsKey(original3DColorPrefix))
                                            {
                                                comp3d.ColorOverrides.Add(original3DColorPrefix, colorOverride);
                                            }
                                            else
                                            {
                                                comp3d.ColorOverrides[original3DColorPrefix] = colorOverride;
                                            }

                                            ColorModel(comp3d);
                                        }
                                    }
                                }
                            }
                        }

                        // Recolouring comes only after both the record and the 3D model hold the
                        // new value. It is followed by the panel calls, which use
                        // SelectedComponent rather than the component from the Tag.
                        ColorModel(colorSwatchComponent);
                        FilterColorPanelByComponent(false, SelectedComponent);
                        SortActiveColorStack();
                    }
                    else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
                    {
                        Rectangle colorSwatch = (Rectangle)sender;
                        ContextMenu contextMenu = new ContextMenu();
                        MenuItem clearOverrideItem = new MenuItem()
                        {
                            Header = "Clear Override",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            Tag = colorSwatch
                        };
                        clearOverrideItem.Click += ClearOverride_Click;
                        contextMenu.Items.Add(clearOverrideItem);
                        colorSwatch.ContextMenu = contextMenu;
                    }
                }
                else if (sender is Ellipse)
                {
                    // Ellipse swatches take the same steps with the same Tag layout as the
                    // Rectangle branch above. Entry [4] is still a Rectangle here, because the
                    // section's display shape is a Rectangle for both kinds of swatch.
                    if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
                    {
                        bool isPost = false;
                        string colorName = string.Empty;
                        ColorableItem colorableItem = new ColorableItem();
                        string material = string.Empty;
                        ColorableItem colorItemToChange = new ColorableItem();
                        Ellipse colorSwatch = (Ellipse)sender;
                        string colorOverride = string.Empty;
                        ColorableItem colorableItemOriginal = new ColorableItem();
                        string originalMaterial = string.Empty;
                        string original3DColorPrefix = string.Empty;
                        string originalColorSection = string.Empty;
                        Expander expander;
                        WrapPanel wrapPanel = new WrapPanel();
                        Rectangle originalRectangle = new Rectangle();
                        ColorPairSetting colorPairSetting = null;
                        Component3D colorSwatchComponent = null;
                        if (colorSwatch.Tag != null && colorSwatch.Tag is List<object>)
                        {
                            List<object> overrideDetails = colorSwatch.Tag as List<object>;
                            colorOverride = overrideDetails[0].ToString();
                            colorableItemOriginal = overrideDetails[1] is ColorableItem ? overrideDetails[1] as ColorableItem : null;
                            if (colorableItemOriginal != null)
                                originalMaterial = colorableItemOriginal.Material;
                            else if (overrideDetails[1] is string)
                                originalMaterial = overrideDetails[1] as string;
                            original3DColorPrefix = overrideDetails[2].ToString();
                            expander = overrideDetails[3] as Expander;
                            wrapPanel = expander.Content as WrapPanel;
                            originalColorSection = expander.Tag.ToString();
                            originalRectangle = overrideDetails[4] as Rectangle;
                            // As above, the component and pair setting exist only when the list
                            // has at least seven entries, and cID below needs the component.
                            if (overrideDetails.Count > 6)
                            {
                                colorPairSetting = overrideDetails[5] as ColorPairSetting;
                                colorSwatchComponent = overrideDetails[6] as Component3D;
                            }
                        }
                        ClearStrokes(wrapPanel);
                        originalRectangle.Fill = colorSwatch.Fill;
                        originalRectangle.ToolTip = string.Format("Color Override: {0}", colorOverride);
                        colorSwatch.Stroke = Brushes.SkyBlue;
                        RemoveOverrideExpanders(ActiveColorStack);
                        // This uses the same record update rules as the Rectangle branch:
                        // overwrite when the record has the prefix, add when it does not, and
                        // write CorePrefix instead for a colour pair.
                        string cID = colorSwatchComponent.ID.ToString();
                        if (DesignTabComponentList[0].ContainsKey(cID) &&
                            DesignTabComponentList[0][cID].ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                List<KeyValuePair<string, Color>> coreList = ColorManager.Instance.GetCoreColors(
                                    colorSwatchComponent.ColorOverrides[colorPairSetting.FacePrefix],
                                    colorPairSetting.CoreName, colorPairSetting.CoreMaterial);
                                DesignTabComponentList[0][cID].ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                DesignTabComponentList[0][cID].ColorOverrides[original3DColorPrefix] = colorOverride;
                        }
                        else if (DesignTabComponentList[0].ContainsKey(cID) &&
                                 !DesignTabComponentList[0][cID].ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                List<KeyValuePair<string, Color>> coreList = ColorManager.Instance.GetCoreColors(
                                    DesignTabColorSchemeList[0][colorPairSetting.FacePrefix].ColorValue,
                                    colorPairSetting.CoreName, colorPairSetting.CoreMaterial);
                                DesignTabComponentList[0][cID].ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                DesignTabComponentList[0][cID].ColorOverrides.Add(original3DColorPrefix, colorOverride);
                        }

                        if (!colorSwatchComponent.ColorOverrides.ContainsKey(original3DColorPrefix))
                        {
                            if (colorPairSetting != null)
                            {
                                colorSwatchComponent.ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                colorSwatchComponent.ColorOverrides.Add(original3DColorPrefix, colorOverride);
                        }
                        else
                        {
                            if (colorPairSetting != null)
                            {
                                colorSwatchComponent.ColorOverrides[colorPairSetting.CorePrefix] = colorOverride;
                            }
                            else
                                colorSwatchComponent.ColorOverrides[original3DColorPrefix] = colorOverride;
                        }

                        // Post components pass the plain-prefix override on to every matching
                        // accessory model and its record, as in the Rectangle branch.
                        if (DesignTabComponentList[0].ContainsKey(colorSwatchComponent.ID.ToString()))
                        {
                            Component2D comp2d = DesignTabComponentList[0][colorSwatchComponent.ID.ToString()];
                            if (comp2d != null && comp2d.AccessoryLocations.Count > 0 && comp2d.Family == "Posts")
                            {
                                foreach (var intAccess in comp2d.AccessoryLocations)
                                {
                                    foreach (var v in _quavivanViewport3D.Children)
                                    {
                                        if (v is Component3D && ((Component3D) v).ID == intAccess.AccessoryID)
                                        {
                                            Component3D comp3d = (Component3D)v;
                                            string comp3dID = comp3d.ID.ToString();
                                            if (DesignTabComponentList[0].ContainsKey(comp3dID) &&
                                                DesignTabComponentList[0][comp3dID].ColorOverrides.ContainsKey(
                                                    original3DColorPrefix))
                                            {
                                                DesignTabComponentList[0][comp3dID].ColorOverrides[original3DColorPrefix] = colorOverride;
                                            }
                                            else if (DesignTabComponentList[0].ContainsKey(comp3dID) &&
                                                     !DesignTabComponentList[0][comp3dID].ColorOverrides.ContainsKey(
                                                         original3DColorPrefix))
                                            {
                                                DesignTabComponentList[0][comp3dID].ColorOverrides.Add(original3DColorPrefix, colorOverride);
                                            }

                                            if (!comp3d.ColorOverrides.ContainsKey(original3DColorPrefix))
                                            {
                                                comp3d.ColorOverrides.Add(original3DColorPrefix, colorOverride);
                                            }
                                            else
                                            {
                                                comp3d.ColorOverrides[original3DColorPrefix] = colorOverride;
                                            }

                                            ColorModel(comp3d);
                                        }
                                    }
                                }
                            }
                        }

                        // As in the Rectangle branch, the swatch's own component is recoloured
                        // last, after any accessories.
                        ColorModel(colorSwatchComponent);
                        FilterColorPanelByComponent(false, SelectedComponent);
                        SortActiveColorStack();
                    }
                    else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
                    {
                        // Rebuilds and attaches the Clear Override menu just as the Rectangle
                        // branch does, with the Ellipse itself as the item's Tag.
                        Ellipse colorSwatch = (Ellipse)sender;
                        ContextMenu contextMenu = new ContextMenu();
                        MenuItem clearOverrideItem = new MenuItem()
                        {
                            Header = "Clear Override",
                            HorizontalAlignment = HorizontalAlignment.Left,
                            FontWeight = FontWeights.Normal,
                            Tag = colorSwatch
                        };
                        clearOverrideItem.Click += ClearOverride_Click;
                        contextMenu.Items.Add(clearOverrideItem);
                        colorSwatch.ContextMenu = contextMenu;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is written to the console with the handler name and its message
                // and then swallowed. Changes made before the failure, such as strokes, fills or
                // dictionary writes, are not rolled back.
                Console.WriteLine(string.Format("{0}\n{1}", "ColorOverride_MouseDown", ex.Message));
            }
        }

        /// <summary>
        /// Click handler of the Clear Override item. It acts on _SelectedComponent, not on the
        /// component stored in the swatch Tag, and does nothing unless that component has at least
        /// one override in its design record or its 3D model. The swatch comes from the item's Tag,
        /// and only entries 0 to 4 of the swatch's list are read here.
        /// </summary>
        private void ClearOverride_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is MenuItem)
                {
                    MenuItem miSender = (MenuItem)sender;
                    // determine if this is a set of posts or not
                    bool ContainsPosts = false;
                    // With no selected component, the click has no effect.
                    if (_SelectedComponent != null)
                    {
                        Component3D comp3d = _SelectedComponent;
                        Component2D comp2d = null;
                        if(DesignTabComponentList[0].ContainsKey(comp3d.ID.ToString()))
                            comp2d = DesignTabComponentList[0][comp3d.ID.ToString()];
                        // comp2d is null when the selected component has no design record. The
                        // Count check and the DependentComponents loop then skip it.
                        if (comp3d != null && ((comp2d != null && comp2d.ColorOverrides.Count > 0) || comp3d.ColorOverrides.Count > 0))
                        {
                            // ContainsPosts is set when the component's own prefixes include
                            // exactly "Posts_". Further down, it gates the removal from every post
                            // in PostLocations.
                            List<string> Prefixes = GetPrefixesForComponent3D(comp3d);
                            if (Prefixes.Contains("Posts_"))
                                ContainsPosts = true;

                            // determine if posts are in the dependent components
                            object reactEllip = new Rectangle();
                            // hasPostsDependentComponent becomes true if any mesh of any dependent
                            // component has POSTS_ in its upper-cased name, so lower-case names
                            // match too. The break leaves only the mesh loop, so the other
                            // dependents are still visited. When the flag is true, a single-prefix
                            // override is kept on this component's record and model instead of
                            // being removed.
                            bool hasPostsDependentComponent = false;
                            if (comp2d != null)
                            foreach (Guid guidID in comp2d.DependentComponents)
                            {
                                Component3D comp3dTemp = GetComponent3DFromID(guidID, _quavivanViewport3D);
                                List<string> meshList = GetMeshListForComponent(comp3dTemp);
                                foreach (string mesh in meshList)
                                {
                                    if (mesh.ToUpper().Contains("POSTS_"))
                                    {
                                        hasPostsDependentComponent = true;
                                        break;
                                    }
                                }
                            }
                            // If the Tag is neither shape, reactEllip stays the new Rectangle
                            // created above. Its Tag is null, so no details are read and every
                            // local keeps its empty default.
                            if (miSender.Tag is Rectangle)
                                reactEllip = miSender.Tag as Rectangle;
                            else if (miSender.Tag is Ellipse)
                                reactEllip = miSender.Tag as Ellipse;
                            string colorOverride = string.Empty;
                            ColorableItem colorableItemOriginal = new ColorableItem();
                            string originalMaterial = string.Empty;
                            string original3DColorPrefix = string.Empty;
                            string originalColorSection = string.Empty;
                            Expander expander;
                            WrapPanel wrapPanel = new WrapPanel();
                            Rectangle originalRectangle = new Rectangle();
                            if (reactEllip is Rectangle)
                            {
                                // This is the same positional layout used in
                                // ColorOverride_MouseDown: colour name, original item or material,
                                // prefix, expander and display Rectangle.
                                if ((reactEllip as Rectangle).Tag != null && (reactEllip as Rectangle).Tag is List<object>)
                                {
                                    List<object> colorDetails = (reactEllip as Rectangle).Tag as List<object>;
                                    colorOverride = colorDetails[0].ToString();
                                    colorableItemOriginal = colorDetails[1] is ColorableItem ? colorDetails[1] as ColorableItem : null;
                                    if (colorableItemOriginal != null)
                                        originalMaterial = colorableItemOriginal.Material;
                                    else if (colorDetails[1] is string)
                                        originalMaterial = colorDetails[1] as string;
                                    original3DColorPrefix = colorDetails[2].ToString();
                                    expander = colorDetails[3] as Expander;
                                    wrapPanel = expander.Content as WrapPanel;
                                    originalColorSection = expander.Tag.ToString();
                                    originalRectangle = colorDetails[4] as Rectangle;
                                }
                            }
                            else if (reactEllip is Ellipse)
                            {
                                if ((reactEllip as Ellipse).Tag != null && (reactEllip as Ellipse).Tag is List<object>)
                                {
                                    List<object> colorDetails = (reactEllip as Ellipse).Tag as List<object>;
                                    colorOverride = colorDetails[0].ToString();
                                    colorableItemOriginal = colorDetails[1] is ColorableItem ? colorDetails[1] as ColorableItem : null;
                                    if (colorableItemOriginal != null)
                                        originalMaterial = colorableItemOriginal.Material;
                                    else if (colorDetails[1] is string)
                                        originalMaterial = colorDetails[1] as string;
                                    original3DColorPrefix = colorDetails[2].ToString();
                                    expander = colorDetails[3] as Expander;
                                    wrapPanel = expander.Content as WrapPanel;
                                    originalColorSection = expander.Tag.ToString();
                                    originalRectangle = colorDetails[4] as Rectangle;
                                }
                            }

                            // Only the SkyBlue selection mark is dropped from the section's panel;
                            // other outlines stay.
                            ClearOverrideStrokes(wrapPanel);
                            // always set back to face 1 description, core affects both sides and will revert back to proper color
                            string originalColorValue = DesignTabColorSchemeList[0][original3DColorPrefix].ColorValue;
                            // The display Rectangle gets a brush built from the prefix and the
                            // scheme's colour value, and its tooltip shows that value. This
                            // replaces the fill and the "Color Override" tooltip set when the
                            // swatch was clicked.
                            originalRectangle.Fill = ColorManager.Instance.GetBrushFromColorName(original3DColorPrefix,originalColorValue);
                            originalRectangle.ToolTip = originalColorValue;

                            // The section name from the expander Tag looks up the colour pair
                            // settings, and only the first one is used. A null or empty list means
                            // a single-prefix override.
                            List<ColorPairSetting> colorPairSettings =
                                    ColorManager.Instance.GetColorPairSettingsFromColorName(originalColorSection);
                            ColorPairSetting colorPairSetting = null;
                            if (colorPairSettings != null && colorPairSettings.Count >= 1)
                                colorPairSetting = colorPairSettings[0];
                            // FileInfo.Name keeps only the file name with its extension, without
                            // folders. The key joins it with the pair's CoreName as "name|core";
                            // for example, a model file gate.obj with CoreName Oak gives
                            // "gate.obj|Oak". Without a pair the key is empty and nothing is
                            // removed.
                            string intComp = new FileInfo(comp3d.FileName).Name;
                            string strComp2d = colorPairSetting != null ? string.Format("{0}|{1}", intComp, colorPairSetting.CoreName) : string.Empty;
                            if (strComp2d != string.Empty && ExpandersToHide.ContainsKey(strComp2d))
                            {
                                ExpandersToHide.Remove(strComp2d);
                            }

                            // remove the material from the comp3d colorOverrides property (which hides the associated button)
                            string compID = comp3d.ID.ToString();
                            // For a colour pair, both face and core keys are removed. Otherwise the
                            // gate is whether original3DColorPrefix is present.
                            if (DesignTabComponentList[0].ContainsKey(compID) && (colorPairSetting != null ||
                                DesignTabComponentList[0][compID].ColorOverrides.ContainsKey(original3DColorPrefix)))
                            {
                                if (colorPairSetting != null)
                                {
                                    DesignTabComponentList[0][compID].ColorOverrides.Remove(
                                        colorPairSetting.FacePrefix);
                                    DesignTabComponentList[0][compID].ColorOverrides.Remove(
                                        colorPairSetting.CorePrefix);
                                }
                                else
                                {
                                    // When a dependent component has POSTS_ meshes, the record
                                    // keeps its single-prefix override. The 3D model below follows
                                    // the same rule.
                                    if (!hasPostsDependentComponent)
                                        DesignTabComponentList[0][compID].ColorOverrides.Remove(original3DColorPrefix);
                                }
                            }

                            // The 3D model needs no record for this step. A pair removes both its
                            // face and core keys. A single prefix is removed only if present and
                            // only when no posts dependent was found.
                            if (colorPairSetting != null || comp3d.ColorOverrides.ContainsKey(original3DColorPrefix))
                            {
                                if (colorPairSetting != null)
                                {
                                    comp3d.ColorOverrides.Remove(colorPairSetting.FacePrefix);
                                    comp3d.ColorOverrides.Remove(colorPairSetting.CorePrefix);
                                }
                                else
                                {
                                    if (!hasPostsDependentComponent)
                                        comp3d.ColorOverrides.Remove(original3DColorPrefix);
                                }
                            }

                            // remove the override key from this component's posts if necessary
                            if (ContainsPosts && original3DColorPrefix == "Posts_")
                            {
                                // This runs only when the component's prefixes include "Posts_"
                                // and the cleared prefix is exactly "Posts_". Each PostLocations
                                // entry that has a design record loses that key in both places,
                                // and each such post is recoloured at once.
                                if (DesignTabComponentList[0].ContainsKey(comp3d.ID.ToString()))
                                {
                                    Component2D val = DesignTabComponentList[0][comp3d.ID.ToString()];
                                    foreach (PostInformation postInfo in val.PostLocations)
                                    {
                                        if (DesignTabComponentList[0].ContainsKey(postInfo.PostID.ToString()))
                                        {
                                            Component2D comp2dPost = DesignTabComponentList[0][postInfo.PostID.ToString()];
                                            Component3D comp3dPost =
                                                GetComponent3DFromID(postInfo.PostID, _quavivanViewport3D);
                                            // Both the post's design record (comp2dPost) and its
                                            // 3D model lose the override.
                                            comp2dPost.ColorOverrides.Remove(original3DColorPrefix);
                                            comp3dPost.ColorOverrides.Remove(original3DColorPrefix);
                                            ColorModel(comp3dPost);
                                        }
                                    }
                                }
                            }

                            // This is the reverse of the accessory copy in
                            // ColorOverride_MouseDown. For a record of Family "Posts" with
                            // accessory locations, every matching viewport model loses the prefix
                            // in its record and its model and is recoloured. Only the plain prefix
                            // is removed, even when a colour pair was cleared.
                            if (DesignTabComponentList[0].ContainsKey(comp3d.ID.ToString()))
                            {
                                Component2D comp2dAccessory = DesignTabComponentList[0][comp3d.ID.ToString()];
                                if (comp2dAccessory != null && comp2dAccessory.AccessoryLocations.Count > 0 && comp2dAccessory.Family == "Posts")
                                {
                                    foreach (var intAccess in comp2dAccessory.AccessoryLocations)
                                    {
                                        foreach (var v in _quavivanViewport3D.Children)
                                        {
                                            if (v is Component3D && ((Component3D) v).ID == intAccess.AccessoryID)
                                            {
                                                Component3D comp3d1 = (Component3D)v;
                                                string comp3dID = comp3d1.ID.ToString();
                                                if (DesignTabComponentList[0].ContainsKey(comp3dID) &&
                                                    DesignTabComponentList[0][comp3dID].ColorOverrides.ContainsKey(
                                                        original3DColorPrefix))
                                                {
                                                    DesignTabComponentList[0][comp3dID].ColorOverrides.Remove(original3DColorPrefix);
                                                }

                                                if (comp3d1.ColorOverrides.ContainsKey(original3DColorPrefix))
                                                {
                                                    comp3d1.ColorOverrides.Remove(original3DColorPrefix);
                                                }

                                                ColorModel(comp3d1);
                                            }
                                        }
                                    }
                                }
                            }

                            // Recolouring the selected component comes after all removals. Unlike
                            // the apply path, this path also calls
                            // RollThroughComponent2DComponents before it filters the panel and
                            // sorts the active colour stack.
                            ColorModel(comp3d);
                            RollThroughComponent2DComponents();
                            FilterColorPanelByComponent(false, SelectedComponent);
                            SortActiveColorStack();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in ColorOverride_MouseDown, failures are only logged to the console. Removals
                // and recolours already done before the exception stay in effect.
                Console.WriteLine(string.Format("{0}\n{1}", "ClearOverride_Click", ex.Message));
            }
        }
    }
}

/*
 * Handles mouse clicks on the colour swatches of the design colour panel, where each swatch is a
 * Rectangle or an Ellipse. A left click applies the swatch's colour to the active colour scheme
 * and repaints the matching 3D components. When the swatch's region has face/core pair settings,
 * the same click also rebuilds the core region's swatch panel and picks a core colour. A right
 * click attaches an override context menu to the swatch instead. Every swatch the handler builds
 * is wired back to the same handler, so later clicks on core swatches run through this code again.
 */
using PlayDesignerData;
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;
using Rectangle = System.Windows.Shapes.Rectangle;
using Window = System.Windows.Window;

#nullable disable
namespace PurchaseManager.UI
{
  public partial class PlayViewer : Window
  {
    /// <summary>
    /// Bound to each swatch's MouseDown. It reads everything it needs from the swatch's Tag list,
    /// finds a palette, works out which scheme keys to recolour, writes them into
    /// DesignTabColorSchemeList[0], and then calls ColorComponent3Ds for each key that has 3D
    /// components. Any exception is caught and logged at the end. Changes already written to the
    /// scheme or the panels before the failure stay in place.
    /// </summary>
    private void Color_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // Becomes true only when the clicked prefix contains "PC_Mound_". Combined with more than
      // one target key, it triggers the viewport refresh at the end of the method.
      bool moundClicked = false;
      // Set to "No Turf" when that colour is the one chosen.
      string selectLid = string.Empty;
      // Declared outside the branches because both the rectangle and ellipse paths, for left and
      // right clicks, read the swatch's owning Expander from tag slot 3.
      Expander selectMaterial = null;
      // Scheme keys (prefixes) that receive the chosen colour during the apply phase. It is also
      // read after the try body, as part of the mound refresh check.
      List<string> targetKeys = new List<string>();
      try
      {
        // The Rectangle and Ellipse branches follow the same steps. They differ in the shape they
        // build for new swatches and in a few details of the paired-region handling.
        if (sender is Rectangle)
        {
          // Only a pure left click applies a colour. A click with both buttons pressed matches
          // neither this branch nor the right-click branch, so it does nothing.
          if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
          {
            // Becomes true when the clicked prefix equals the CorePrefix of any pair setting for
            // the region. That means the user clicked a core swatch, not a face swatch, and the
            // palette and targets are chosen differently.
            bool isJerseyCuffBandSpecial = false;
            ColorableItem colorableItem1 = new ColorableItem();
            List<string> corePrefixes = new List<string>();
            Dictionary<string, ColorableItem> coreItems = new Dictionary<string, ColorableItem>();
            Rectangle rectangle = (Rectangle) sender;
            string chosenColor = string.Empty;
            ColorableItem taggedItem = new ColorableItem();
            string material = string.Empty;
            string prefix = string.Empty;
            string regionColorName = string.Empty;
            WrapPanel wrapPanel1 = new WrapPanel();
            Rectangle rect = new Rectangle();
            // The Tag layout is: [0] colour name, [1] a ColorableItem or a material name string,
            // [2] region prefix, [3] the owning Expander (its Tag holds the region colour name),
            // [4] the header preview rectangle. Swatches built further down use the same layout,
            // with a material string in slot 1. A Tag with fewer than five entries throws, and the
            // catch block handles it.
            if (rectangle.Tag != null && rectangle.Tag is List<object>)
            {
              List<object> tag = rectangle.Tag as List<object>;
              chosenColor = tag[0].ToString();
              taggedItem = tag[1] is ColorableItem ? tag[1] as ColorableItem : null;
              // If slot 1 holds a ColorableItem, its Material is used. If slot 1 holds a string,
              // that string is used. Otherwise material stays empty. For example, the core
              // swatches built below carry CoreMaterial as a string, so material becomes that core
              // material.
              material = taggedItem == null ? (!(tag[1] is string) ? material : tag[1] as string) : taggedItem.Material;
              prefix = tag[2].ToString();
              selectMaterial = tag[3] as Expander;
              wrapPanel1 = selectMaterial.Content as WrapPanel;
              regionColorName = selectMaterial.Tag.ToString();
              rect = tag[4] as Rectangle;
            }
            List<string> moundKeys = new List<string>();
            // Mound keys are collected only when the clicked prefix exists in the scheme.
            // Otherwise moundColors stays empty and cannot trigger the "No Turf" rule.
            if (this.DesignTabColorSchemeList[0].ContainsKey(prefix))
              moundKeys = PurchaseManager.Utilities.Utilities.FindStringsContainingFragment(this.DesignTabColorSchemeList[0].Keys.ToList<string>(), "PC_Mound_");
            // Holds the current colour of every mound entry in the scheme. If any of them is "No
            // Turf", the apply phase spreads the new colour across all mounds.
            List<string> moundColors = new List<string>();
            foreach (string key in moundKeys)
            {
              if (this.DesignTabColorSchemeList[0].ContainsKey(key))
                moundColors.Add(this.DesignTabColorSchemeList[0][key].ColorValue);
            }
            // Strokes in the clicked swatch's panel are cleared first, so only the clicked swatch
            // ends up outlined. The header preview (rect) is then set to the clicked fill.
            this.ClearStrokes(wrapPanel1);
            rect.Fill = rectangle.Fill;
            rect.ToolTip = chosenColor;
            // White fills, opaque or fully transparent, get a black outline. Every other fill gets
            // a white outline.
            rectangle.Stroke = rectangle.Fill.ToString() == "#00FFFFFF" || rectangle.Fill.ToString() == "#FFFFFFFF" ? Brushes.Black : Brushes.White;
            // The pair settings are looked up by the Expander's Tag, the region's colour name. A
            // null or empty result means the region is unpaired and uses its material palette
            // directly.
            List<ColorPairSetting> colorPairSettingsFromColorName = ColorManager.Instance.GetColorPairSettingsFromColorName(regionColorName);
            Dictionary<string, MaterialColor> palette = new Dictionary<string, MaterialColor>();
            if (colorPairSettingsFromColorName != null && colorPairSettingsFromColorName.Count >= 1)
            {
              foreach (ColorPairSetting colorPairSetting in colorPairSettingsFromColorName)
              {
                // Checks whether the clicked prefix is one of the region's core prefixes. One
                // match is enough to switch the whole handling to the core-click path.
                if (prefix == colorPairSetting.CorePrefix)
                  isJerseyCuffBandSpecial = true;
              }
              foreach (ColorPairSetting colorPairSetting1 in colorPairSettingsFromColorName)
              {
                foreach (PairColors faceCore in colorPairSetting1.FaceCoreList)
                {
                  // Face click: the palette becomes the union of the core colours allowed with the
                  // chosen face colour, over all pair settings. When two settings offer the same
                  // colour name, the first one added keeps its MaterialColor entry.
                  if (!isJerseyCuffBandSpecial)
                  {
                    List<KeyValuePair<string, System.Windows.Media.Color>> coreColors = ColorManager.Instance.GetCoreColors(chosenColor, colorPairSetting1.CoreName, colorPairSetting1.CoreMaterial);
                    foreach (KeyValuePair<string, System.Windows.Media.Color> keyValuePair in coreColors)
                    {
                      // GetCoreColors is called once per FaceCoreList entry with the same
                      // arguments. The ContainsKey guard stops the repeated calls from adding
                      // duplicate keys.
                      if (!palette.ContainsKey(keyValuePair.Key))
                        palette.Add(keyValuePair.Key, ColorManager.Instance.MaterialColorDictionary[colorPairSetting1.CoreMaterial][keyValuePair.Key]);
                    }
                  }
                  else
                  {
                    // Core click: this looks up the face region's Expander by name in
                    // ActiveColorStack, the same way the core lookup below does.
                    Expander expander = new Expander();
                    WrapPanel content = new WrapPanel();
                    Rectangle rectangle1 = new Rectangle();
                    string facePrefix = colorPairSetting1.FacePrefix;
                    foreach (UIElement child in this.ActiveColorStack.Children)
                    {
                      if (child is Expander && (child as Expander).Name == facePrefix)
                      {
                        expander = child as Expander;
                        rectangle1 = (expander.Header as StackPanel).Children[0] as Rectangle;
                        content = expander.Content as WrapPanel;
                        break;
                      }
                    }
                    // The chosen core colour goes into the palette only when the pair (chosen
                    // core, current face colour in the scheme) appears in FaceCoreList. Its key is
                    // the clicked prefix. If no pair matches, the palette stays empty and nothing
                    // is applied.
                    string colorValue = this.DesignTabColorSchemeList[0][colorPairSetting1.FacePrefix].ColorValue;
                    if (faceCore.Core == chosenColor && faceCore.Face == colorValue)
                      palette.Add(prefix, ColorManager.Instance.MaterialColorDictionary[colorPairSetting1.CoreMaterial][chosenColor]);
                  }
                }
              }
            }
            else if (ColorManager.Instance.MaterialColorDictionary.ContainsKey(material))
              palette = ColorManager.Instance.MaterialColorDictionary[material];
            // An empty palette adds no target keys. The apply phase is then skipped, and only the
            // stroke and preview changes made above remain.
            if (palette.Count > 0)
            {
              if (colorPairSettingsFromColorName != null && colorPairSettingsFromColorName.Count >= 1)
              {
                foreach (ColorPairSetting colorPairSetting2 in colorPairSettingsFromColorName)
                {
                  // On a face click, each distinct face prefix becomes a target. On a core click,
                  // only the clicked prefix does. colorableItem1 always ends up as the item of the
                  // last prefix that was looked up.
                  if (!isJerseyCuffBandSpecial && !targetKeys.Contains(colorPairSetting2.FacePrefix))
                  {
                    targetKeys.Add(colorPairSetting2.FacePrefix);
                    colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(colorPairSetting2.FacePrefix);
                  }
                  else if (isJerseyCuffBandSpecial && !targetKeys.Contains(prefix))
                  {
                    targetKeys.Add(prefix);
                    colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                  }
                  colorableItem1.ColorValue = chosenColor;
                  // Only a face click rebuilds the core region's swatches. A core click leaves the
                  // panels alone and just recolours the clicked prefix.
                  if (!isJerseyCuffBandSpecial)
                  {
                    Expander expander = new Expander();
                    WrapPanel content = new WrapPanel();
                    Rectangle rectangle1 = new Rectangle();
                    string corePrefix = colorPairSetting2.CorePrefix;
                    // The core region's Expander is found by Name equal to CorePrefix. Its header
                    // StackPanel's first child is taken as the preview rectangle, and its Content
                    // as the swatch panel.
                    foreach (UIElement child in this.ActiveColorStack.Children)
                    {
                      if (child is Expander && (child as Expander).Name == corePrefix)
                      {
                        expander = child as Expander;
                        rectangle1 = (expander.Header as StackPanel).Children[0] as Rectangle;
                        content = expander.Content as WrapPanel;
                        break;
                      }
                    }
                    if (expander != new Expander() && !(content == new WrapPanel()))
                    {
                      // The core panel is emptied and refilled from the new palette. This way it
                      // offers only the core colours allowed with the face colour just chosen.
                      content.Children.Clear();
                      bool coreColorSelected = false;
                      foreach (KeyValuePair<string, MaterialColor> keyValuePair in palette)
                      {
                        int num = 1;
                        // These swatches follow the Tag layout read at the top of the handler.
                        // Slot 1 is the core material string, slot 2 the core prefix, and slot 3
                        // the core Expander. A later click on one of them is detected as a core
                        // click.
                        Rectangle rectangle2 = new Rectangle()
                        {
                          Name = string.Format("Rect_{0}", num.ToString()),
                          Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting2.CorePrefix, keyValuePair.Value.Name),
                          Width = 20.0,
                          Height = 20.0,
                          Margin = new Thickness(0.0, 0.0, 3.0, 3.0),
                          Stroke = Brushes.Transparent,
                          StrokeThickness = 2.0,
                          ToolTip = keyValuePair.Value.Name,
                          Tag = new List<object>()
                          {
                            keyValuePair.Value.Name,
                            colorPairSetting2.CoreMaterial,
                            colorPairSetting2.CorePrefix,
                            expander,
                            rectangle1
                          }
                        };
                        // corePrefixes and coreItems record each rebuilt core region once. The
                        // write-back at the end copies coreItems into the scheme.
                        if (!corePrefixes.Contains(colorPairSetting2.CorePrefix))
                          corePrefixes.Add(colorPairSetting2.CorePrefix);
                        if (!coreItems.ContainsKey(colorPairSetting2.CorePrefix))
                          coreItems.Add(colorPairSetting2.CorePrefix, ColorManager.Instance.GetColorableItemByPrefix(colorPairSetting2.CorePrefix));
                        // The first allowed core colour becomes the core region's current colour
                        // and gets the selection outline. coreColorSelected makes sure only one
                        // colour is selected per rebuild.
                        if (this.DesignTabColorSchemeList[0].ContainsKey(colorPairSetting2.CorePrefix) && !coreColorSelected)
                        {
                          if (coreItems.ContainsKey(colorPairSetting2.CorePrefix))
                            coreItems[colorPairSetting2.CorePrefix].ColorValue = keyValuePair.Value.Name;
                          this.DesignTabColorSchemeList[0][colorPairSetting2.CorePrefix].ColorValue = keyValuePair.Value.Name;
                          rectangle1.Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting2.CorePrefix, keyValuePair.Value.Name);
                          rectangle1.ToolTip = keyValuePair.Value.Name;
                          coreColorSelected = true;
                          rectangle2.Stroke = rectangle2.Fill.ToString() == "#00FFFFFF" || rectangle2.Fill.ToString() == "#FFFFFFFF" ? Brushes.Black : Brushes.White;
                        }
                        // Each new swatch is wired to this same handler, so clicking it re-enters
                        // this method through the core path.
                        rectangle2.MouseDown += new MouseButtonEventHandler(this.Color_MouseDown);
                        // Swatches whose brush string contains "#00", which includes fully
                        // transparent fills, are left out of the panel. The header preview takes
                        // the last visible colour only when no colour was selected.
                        if (!rectangle2.Fill.ToString().Contains("#00"))
                        {
                          // The header preview takes a visible swatch's colour only while no
                          // colour has been selected. Once a selection is made, the selected
                          // colour stays in the header.
                          if (!coreColorSelected)
                            rectangle1.Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting2.CorePrefix, keyValuePair.Value.Name);
                          content.Children.Add(rectangle2);
                        }
                        ++num;
                      }
                    }
                  }
                }
              }
              else
              {
                // An unpaired region targets only the clicked prefix, with the chosen colour.
                if (!targetKeys.Contains(prefix))
                  targetKeys.Add(prefix);
                colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                colorableItem1.ColorValue = chosenColor;
              }
            }
            // This is the apply phase. It runs only when there is at least one target key and an
            // item has been chosen.
            if (targetKeys.Count != 0 && !(colorableItem1 == new ColorableItem()))
            {
              if (prefix.Contains("PC_Mound_"))
                moundClicked = true;
              // "No Turf" applies to all mounds together. Choosing it on one mound makes every
              // "PC_Mound_" key in ColorableItemDictionary a target. If any mound already has "No
              // Turf", choosing another colour such as red also recolours every mound, which
              // replaces the earlier No Turf state.
              if (chosenColor == "No Turf" || moundColors.Contains("No Turf"))
              {
                targetKeys = PurchaseManager.Utilities.Utilities.FindStringsContainingFragment(ColorManager.Instance.ColorableItemDictionary.Keys.ToList<string>(), "PC_Mound_");
                if (chosenColor == "No Turf")
                  selectLid = "No Turf";
              }
              // Keys missing from the scheme are skipped. For each key, the scheme entry is
              // replaced by the ColorableItem from ColorManager with the chosen colour, and any 3D
              // components are repainted. Both inner branches do the same work.
              foreach (string key in targetKeys)
              {
                if (this.DesignTabColorSchemeList[0].ContainsKey(key))
                {
                  if (this.DesignTabColorSchemeList[0][key].Prefix == key)
                  {
                    ColorableItem colorableItem2 = ColorManager.Instance.GetColorableItemByPrefix(key);
                    // If the item lookup returns null, the method returns at once. Later targets,
                    // the core write-back and the mound refresh are all skipped.
                    if (colorableItem2 != null)
                    {
                      colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(key);
                      colorableItem1.ColorValue = chosenColor;
                      this.DesignTabColorSchemeList[0][key] = colorableItem1;
                      if (this._Component3DDictionary.ContainsKey(key))
                        this.ColorComponent3Ds(this._Component3DDictionary[key]);
                    }
                    else
                      return;
                  }
                  else
                  {
                    ColorableItem colorableItem3 = ColorManager.Instance.GetColorableItemByPrefix(key);
                    if (colorableItem3 != null)
                    {
                      colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(key);
                      colorableItem1.ColorValue = chosenColor;
                      this.DesignTabColorSchemeList[0][key] = colorableItem1;
                      if (this._Component3DDictionary.ContainsKey(key))
                        this.ColorComponent3Ds(this._Component3DDictionary[key]);
                    }
                    else
                      return;
                  }
                }
              }
            }
            // The write-back runs only if at least one core region was rebuilt and the first
            // recorded core item has a colour. It then replaces each core scheme entry with its
            // recorded item, so the scheme holds the core colour selected during the rebuild.
            if (corePrefixes.Count != 0 && coreItems.Count > 0 && coreItems.First<KeyValuePair<string, ColorableItem>>().Value.ColorValue != null)
            {
              foreach (string key in corePrefixes)
              {
                // The coreItems lookup uses the scheme entry's own Prefix, not the loop key. An
                // entry whose Prefix differs from its key is updated only if coreItems holds that
                // Prefix.
                if (this.DesignTabColorSchemeList[0].ContainsKey(key) && coreItems.ContainsKey(this.DesignTabColorSchemeList[0][key].Prefix))
                {
                  this.DesignTabColorSchemeList[0][key] = coreItems[this.DesignTabColorSchemeList[0][key].Prefix];
                  if (this._Component3DDictionary.ContainsKey(key))
                    this.ColorComponent3Ds(this._Component3DDictionary[key]);
                }
              }
            }
          }
          else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
          {
            string prefix = string.Empty;
            string regionColorName = string.Empty;
            string colorName = string.Empty;
            WrapPanel wrapPanel1 = new WrapPanel();
            Rectangle rectangle1 = new Rectangle();
            List<ColorPairSetting> colorPairSettingList = new List<ColorPairSetting>();
            bool showOverrideMenu = true;
            if (sender is Rectangle)
            {
              if (((Rectangle) sender).Tag != null && ((Rectangle) sender).Tag is List<object>)
              {
                List<object> tag = ((Rectangle) sender).Tag as List<object>;
                colorName = tag[0].ToString();
                prefix = tag[2].ToString();
                selectMaterial = tag[3] as Expander;
                wrapPanel1 = selectMaterial.Content as WrapPanel;
                regionColorName = selectMaterial.Tag.ToString();
                List<ColorPairSetting> colorPairSettingsFromColorName = ColorManager.Instance.GetColorPairSettingsFromColorName(regionColorName);
                // The menu is suppressed when the clicked prefix is the core prefix of the
                // region's first pair setting. Core swatches generated by this handler fall into
                // that case.
                if (colorPairSettingsFromColorName != null && colorPairSettingsFromColorName.Count >= 1 && colorPairSettingsFromColorName[0].CorePrefix == prefix)
                  showOverrideMenu = false;
              }
              // Collar swatches never get the override menu.
              if (prefix != "Collar" & showOverrideMenu)
              {
                // Each menu item's Tag holds the clicked shape, so the override handlers can read
                // the swatch's own Tag list. The menu is attached to the shape, so it can be
                // opened on that swatch.
                ContextMenu contextMenu = new ContextMenu();
                MenuItem menuItem1 = new MenuItem()
                {
                  Header = "Override Color",
                  HorizontalAlignment = HorizontalAlignment.Left,
                  FontWeight = FontWeights.Normal,
                  Tag = sender as Rectangle
                };
                menuItem1.Click += new RoutedEventHandler(this.SetColorOverride_Click);
                contextMenu.Items.Add(menuItem1);
                MenuItem menuItem2 = new MenuItem()
                {
                  Header = "Clear Override",
                  HorizontalAlignment = HorizontalAlignment.Left,
                  FontWeight = FontWeights.Normal,
                  Tag = sender as Rectangle
                };
                menuItem2.Click += new RoutedEventHandler(this.ClearOverride_Click);
                contextMenu.Items.Add(menuItem2);
                ((Rectangle) sender).ContextMenu = contextMenu;
              }
            }
          }
        }
        else if (sender is Ellipse)
        {
          if (e.LeftButton == MouseButtonState.Pressed && e.RightButton == MouseButtonState.Released)
          {
            bool hasPairSettings = false;
            ColorableItem colorableItem1 = new ColorableItem();
            List<string> corePrefixes = new List<string>();
            Dictionary<string, ColorableItem> coreItems = new Dictionary<string, ColorableItem>();
            Ellipse ellipse = (Ellipse) sender;
            string chosenColor = string.Empty;
            ColorableItem taggedItem = new ColorableItem();
            string material = string.Empty;
            string prefix = string.Empty;
            string regionColorName = string.Empty;
            WrapPanel wrapPanel1 = new WrapPanel();
            Rectangle rect = new Rectangle();
            if (ellipse.Tag != null && ellipse.Tag is List<object>)
            {
              List<object> tag = ellipse.Tag as List<object>;
              chosenColor = tag[0].ToString();
              taggedItem = tag[1] is ColorableItem ? tag[1] as ColorableItem : null;
              material = taggedItem == null ? (!(tag[1] is string) ? material : tag[1] as string) : taggedItem.Material;
              prefix = tag[2].ToString();
              selectMaterial = tag[3] as Expander;
              wrapPanel1 = selectMaterial.Content as WrapPanel;
              regionColorName = selectMaterial.Tag.ToString();
              rect = tag[4] as Rectangle;
            }
            List<string> moundKeys = new List<string>();
            if (this.DesignTabColorSchemeList[0].ContainsKey(prefix))
              moundKeys = PurchaseManager.Utilities.Utilities.FindStringsContainingFragment(this.DesignTabColorSchemeList[0].Keys.ToList<string>(), "PC_Mound_");
            List<string> moundColors = new List<string>();
            foreach (string key in moundKeys)
            {
              if (this.DesignTabColorSchemeList[0].ContainsKey(key))
                moundColors.Add(this.DesignTabColorSchemeList[0][key].ColorValue);
            }
            this.ClearStrokes(wrapPanel1);
            rect.Fill = ellipse.Fill;
            rect.ToolTip = chosenColor;
            ellipse.Stroke = ellipse.Fill.ToString() == "#00FFFFFF" || ellipse.Fill.ToString() == "#FFFFFFFF" ? Brushes.Black : Brushes.White;
            List<ColorPairSetting> colorPairSettingsFromColorName = ColorManager.Instance.GetColorPairSettingsFromColorName(regionColorName);
            Dictionary<string, MaterialColor> palette = new Dictionary<string, MaterialColor>();
            if (colorPairSettingsFromColorName != null && colorPairSettingsFromColorName.Count >= 1)
            {
              // Any pair settings mean the palette is built from the core colours allowed for the
              // chosen colour. The FaceCoreList comparison used on the rectangle path is not done
              // here.
              hasPairSettings = true;
              foreach (ColorPairSetting colorPairSetting in colorPairSettingsFromColorName)
              {
                foreach (PairColors faceCore in colorPairSetting.FaceCoreList)
                {
                  List<KeyValuePair<string, System.Windows.Media.Color>> coreColors = ColorManager.Instance.GetCoreColors(chosenColor, colorPairSetting.CoreName, colorPairSetting.CoreMaterial);
                  foreach (KeyValuePair<string, System.Windows.Media.Color> keyValuePair in coreColors)
                  {
                    if (!palette.ContainsKey(keyValuePair.Key))
                      palette.Add(keyValuePair.Key, ColorManager.Instance.MaterialColorDictionary[colorPairSetting.CoreMaterial][keyValuePair.Key]);
                  }
                }
              }
            }
            else if (ColorManager.Instance.MaterialColorDictionary.ContainsKey(material))
              palette = ColorManager.Instance.MaterialColorDictionary[material];
            if (palette.Count > 0)
            {
              if (colorPairSettingsFromColorName != null && colorPairSettingsFromColorName.Count >= 1)
              {
                foreach (ColorPairSetting colorPairSetting in colorPairSettingsFromColorName)
                {
                  // Each pair setting's face prefix is a target once. The item is fetched again
                  // for every setting, so colorableItem1 ends as the item of the last setting.
                  if (!targetKeys.Contains(colorPairSetting.FacePrefix))
                    targetKeys.Add(colorPairSetting.FacePrefix);
                  colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(colorPairSetting.FacePrefix);
                  colorableItem1.ColorValue = chosenColor;
                  Expander expander = new Expander();
                  WrapPanel content = new WrapPanel();
                  Rectangle rectangle = new Rectangle();
                  string corePrefix = colorPairSetting.CorePrefix;
                  foreach (UIElement child in this.ActiveColorStack.Children)
                  {
                    if (child is Expander && (child as Expander).Name == corePrefix)
                    {
                      expander = child as Expander;
                      rectangle = (expander.Header as StackPanel).Children[0] as Rectangle;
                      content = expander.Content as WrapPanel;
                      break;
                    }
                  }
                  // The core Expander is found by name, as on the rectangle path. Its panel is
                  // rebuilt as ellipses carrying the same five-slot Tag.
                  if (expander != new Expander() && !(content == new WrapPanel()))
                  {
                    content.Children.Clear();
                    bool coreColorSelected = false;
                    foreach (KeyValuePair<string, MaterialColor> keyValuePair in palette)
                    {
                      int num = 1;
                      Ellipse ellipse1 = new Ellipse()
                      {
                        Name = string.Format("Ellipse_{0}", num.ToString()),
                        Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting.CorePrefix, keyValuePair.Value.Name),
                        Width = 20.0,
                        Height = 20.0,
                        Margin = new Thickness(0.0, 0.0, 3.0, 3.0),
                        Stroke = Brushes.Transparent,
                        StrokeThickness = 2.0,
                        ToolTip = keyValuePair.Value.Name,
                        Tag = new List<object>()
                        {
                          keyValuePair.Value.Name,
                          colorPairSetting.CoreMaterial,
                          colorPairSetting.CorePrefix,
                          expander,
                          rectangle
                        }
                      };
                      if (!corePrefixes.Contains(colorPairSetting.CorePrefix))
                        corePrefixes.Add(colorPairSetting.CorePrefix);
                      if (!coreItems.ContainsKey(colorPairSetting.CorePrefix))
                        coreItems.Add(colorPairSetting.CorePrefix, ColorManager.Instance.GetColorableItemByPrefix(colorPairSetting.CorePrefix));
                      if (this.DesignTabColorSchemeList[0].ContainsKey(colorPairSetting.CorePrefix) && !coreColorSelected)
                      {
                        if (coreItems.ContainsKey(colorPairSetting.CorePrefix))
                          coreItems[colorPairSetting.CorePrefix].ColorValue = keyValuePair.Value.Name;
                        this.DesignTabColorSchemeList[0][colorPairSetting.CorePrefix].ColorValue = keyValuePair.Value.Name;
                        rectangle.Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting.CorePrefix, keyValuePair.Value.Name);
                        rectangle.ToolTip = keyValuePair.Value.Name;
                        coreColorSelected = true;
                        ellipse1.Stroke = ellipse1.Fill.ToString() == "#00FFFFFF" || ellipse1.Fill.ToString() == "#FFFFFFFF" ? Brushes.Black : Brushes.White;
                      }
                      ellipse1.MouseDown += new MouseButtonEventHandler(this.Color_MouseDown);
                      if (!ellipse1.Fill.ToString().Contains("#00"))
                      {
                        // Unlike the rectangle path, the header preview is overwritten for every
                        // visible swatch. It therefore ends on the last visible palette colour,
                        // even after a colour was selected above.
                        rectangle.Fill = ColorManager.Instance.GetBrushFromColorName(colorPairSetting.CorePrefix, keyValuePair.Value.Name);
                        content.Children.Add(ellipse1);
                      }
                      ++num;
                    }
                  }
                }
              }
              else
              {
                if (!targetKeys.Contains(prefix))
                  targetKeys.Add(prefix);
                colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(prefix);
                colorableItem1.ColorValue = chosenColor;
              }
            }
            // The apply phase and the "No Turf" mound rule work exactly as on the rectangle path.
            if (targetKeys.Count != 0 && !(colorableItem1 == new ColorableItem()))
            {
              if (prefix.Contains("PC_Mound_"))
                moundClicked = true;
              if (chosenColor == "No Turf" || moundColors.Contains("No Turf"))
              {
                targetKeys = PurchaseManager.Utilities.Utilities.FindStringsContainingFragment(ColorManager.Instance.ColorableItemDictionary.Keys.ToList<string>(), "PC_Mound_");
                if (chosenColor == "No Turf")
                  selectLid = "No Turf";
              }
              foreach (string key in targetKeys)
              {
                if (this.DesignTabColorSchemeList[0].ContainsKey(key))
                {
                  if (this.DesignTabColorSchemeList[0][key].Prefix == key)
                  {
                    ColorableItem colorableItem2 = ColorManager.Instance.GetColorableItemByPrefix(key);
                    if (colorableItem2 != null)
                    {
                      colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(key);
                      colorableItem1.ColorValue = chosenColor;
                      this.DesignTabColorSchemeList[0][key] = colorableItem1;
                      if (this._Component3DDictionary.ContainsKey(key))
                        this.ColorComponent3Ds(this._Component3DDictionary[key]);
                    }
                    else
                      return;
                  }
                  else
                  {
                    ColorableItem colorableItem3 = ColorManager.Instance.GetColorableItemByPrefix(key);
                    if (colorableItem3 != null)
                    {
                      colorableItem1 = ColorManager.Instance.GetColorableItemByPrefix(key);
                      colorableItem1.ColorValue = chosenColor;
                      this.DesignTabColorSchemeList[0][key] = colorableItem1;
                      if (this._Component3DDictionary.ContainsKey(key))
                        this.ColorComponent3Ds(this._Component3DDictionary[key]);
                    }
                    else
                      return;
                  }
                }
              }
            }
            // The core write-back works the same as on the rectangle path. It replaces each
            // recorded core region's scheme entry and repaints its 3D components.
            if (corePrefixes.Count != 0 && coreItems.Count > 0 && coreItems.First<KeyValuePair<string, ColorableItem>>().Value.ColorValue != null)
            {
              foreach (string key in corePrefixes)
              {
                if (this.DesignTabColorSchemeList[0].ContainsKey(key) && coreItems.ContainsKey(this.DesignTabColorSchemeList[0][key].Prefix))
                {
                  this.DesignTabColorSchemeList[0][key] = coreItems[this.DesignTabColorSchemeList[0][key].Prefix];
                  if (this._Component3DDictionary.ContainsKey(key))
                    this.ColorComponent3Ds(this._Component3DDictionary[key]);
                }
              }
            }
          }
          else if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Pressed)
          {
            // The ellipse right-click reads only the prefix. Here only Collar is excluded, with no
            // pair-setting check.
            Ellipse ellipse = (Ellipse) sender;
            string prefix = string.Empty;
            if (ellipse.Tag != null && ellipse.Tag is List<object>)
            {
              List<object> tag = ellipse.Tag as List<object>;
              prefix = tag[2].ToString();
            }
            if (prefix != "Collar")
            {
              ContextMenu contextMenu = new ContextMenu();
              MenuItem menuItem1 = new MenuItem()
              {
                Header = "Override Color",
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                Tag = ellipse
              };
              menuItem1.Click += new RoutedEventHandler(this.SetColorOverride_Click);
              contextMenu.Items.Add(menuItem1);
              MenuItem menuItem2 = new MenuItem()
              {
                Header = "Clear Override",
                HorizontalAlignment = HorizontalAlignment.Left,
                FontWeight = FontWeights.Normal,
                Tag = ellipse
              };
              menuItem2.Click += new RoutedEventHandler(this.ClearOverride_Click);
              contextMenu.Items.Add(menuItem2);
              ellipse.ContextMenu = contextMenu;
            }
          }
        }
        // The viewport is refreshed only after a mound click that recoloured more than one key,
        // such as the "No Turf" spread. Every other path, right clicks included, returns here.
        if (!(moundClicked && targetKeys.Count > 1))
          return;
        // Clears the 3D viewport's current selection before re-running
        // RollThroughComponent2DComponents.
        this._quavivanViewport3D.ClearSelected();
        this.RollThroughComponent2DComponents();
      }
      catch (Exception ex)
      {
        // Logs the method name and exception message to the console. The exception is not
        // rethrown, so the click ends quietly with any updates already made still in place.
        Console.WriteLine(string.Format("{0}\n{1}", nameof (Color_MouseDown), ex.Message));
      }
    }
  }
}

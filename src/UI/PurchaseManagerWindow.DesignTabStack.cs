#pragma warning disable 1591

using System;
using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.UI {
    
    
    /// <summary>
    /// PurchaseManagerWindow
    /// </summary>
    public partial class PurchaseManagerWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Builds the display block for one design tab, appends it to PurchaseDataStack and
        /// registers the item in PurchasesDesignTabDictionary under "itemKey|timestamp". The item
        /// passed in is changed in place: its DT_Counts, CurrentPrice, BOM, LockPrice and Tag are
        /// set, and LockDate too when it is not locked. StructureNumber must be non-empty, because
        /// Substring(0, 1) throws on an empty string. ProductType, AgeRange and MountingType must
        /// be non-null, because ToUpper is called on them. When itemKey is not in
        /// designTabsXelements, count must be a valid index into designTabsXList.
        /// </summary>
        private void processDesignTabs(string KCDFilename, int count, System.DateTime timestamp, string itemKey, PurchaseManager.DataStructures.DesignTabInformation item, System.Collections.Generic.List<System.Xml.Linq.XElement> designTabsXList, System.Collections.Generic.Dictionary<string, System.Xml.Linq.XElement> designTabsXelements) {
            // Stack Panels
            System.Windows.Controls.StackPanel dtStack = new StackPanel() { Orientation = DT_Template_VStack.Orientation };
            // WPF rejects a Name that does not start with a letter or underscore. A first
            // character not found in Alphabet therefore gets an "S" prefix. Spaces are removed,
            // and the regex then strips every other non-alphanumeric character. For example, "12-A
            // 3" becomes "S12A3", and "B 7.1" becomes "B71" when "B" is in Alphabet.
            if (PurchaseManager.DataStructures.PDU.Instance.Alphabet.Contains(item.StructureNumber.Substring(0, 1))) { dtStack.Name = System.Text.RegularExpressions.Regex.Replace((!item.StructureNumber.Contains(" ")) ? $"{item.StructureNumber}" : item.StructureNumber.Replace(" ", ""), "[^0-9a-zA-Z ]+", ""); }
            else { dtStack.Name = System.Text.RegularExpressions.Regex.Replace("S" + ((!item.StructureNumber.Contains(" ")) ? item.StructureNumber : item.StructureNumber.Replace(" ", "")), "[^0-9a-zA-Z ]+", ""); }
            
            // Design Tab Name
            TextBox DesignTabName = new TextBox {  Text = item.StructureName,                                  BorderThickness = DT_Template_Header.BorderThickness,                     FontWeight = DT_Template_Header.FontWeight,                                    Padding = DT_Template_Header.Padding,  
                                                            MinWidth = DT_Template_Header.MinWidth,                 Height = DT_Template_Header.Height,                         Background = DT_Template_Header.Background,                             HorizontalAlignment = DT_Template_Header.HorizontalAlignment,
                                     VerticalContentAlignment = DT_Template_Header.VerticalContentAlignment,  VerticalAlignment = DT_Template_Header.VerticalAlignment,  HorizontalContentAlignment = DT_Template_Header.HorizontalContentAlignment,    IsReadOnly = DT_Template_Header.IsReadOnly, IsTabStop = false }; dtStack.Children.Add(DesignTabName);
            
            // Image info stack
            StackPanel Stack1 = new StackPanel() { Orientation = DT_Template_TabContent.Orientation,                VerticalAlignment = DT_Template_TabContent.VerticalAlignment,                          Background = DT_Template_TabContent.Background,            Margin = DT_Template_TabContent.Margin };
            
            // Image
            Grid DesignTabGrid = new Grid() { HorizontalAlignment = HorizontalAlignment.Left, Width = 1170};
            // Holds the thumbnail and the data columns side by side.
            StackPanel Stack2 = new StackPanel() { Orientation = DT_Template_HStack.Orientation };
            Border DesignTabImageBorder = new Border  { BorderBrush = DT_Template_ImageBorder.BorderBrush,  BorderThickness = DT_Template_ImageBorder.BorderThickness,  Background = DT_Template_ImageBorder.Background,  Width = DT_Template_ImageBorder.Width,  HorizontalAlignment = DT_Template_ImageBorder.HorizontalAlignment,  Margin = DT_Template_ImageBorder.Margin};
            // The Tag carries the structure name to DesignTabImage_MouseDown.
            Image DesignTabImage = new Image()        {  Width = ThumbnailImage.Width,                             Height = ThumbnailImage.Height,                             Source = GraphicsHelper.Converter.ByteToImage(item.ThumbnailByteArray),                  Tag = item.StructureName };
            // The thumbnail is resized to the ThumbnailImage dimensions, so high-quality scaling
            // keeps it readable.
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(DesignTabImage, System.Windows.Media.BitmapScalingMode.HighQuality);
            DesignTabImage.MouseDown += new System.Windows.Input.MouseButtonEventHandler(DesignTabImage_MouseDown);
            DesignTabImageBorder.Child = DesignTabImage; Stack2.Children.Add(DesignTabImageBorder);

            // Data Stack
            StackPanel Stack3 = new StackPanel()      {  Orientation = DT_Template_VDataStack.Orientation,        Margin = DT_Template_VDataStack.Margin};

                    // Stack 4
                    StackPanel Stack4 = new StackPanel() { Orientation = DT_Template_HDataStack1.Orientation, Margin = DT_Template_HDataStack1.Margin };
                    TextBox StructureNumberLabel = new TextBox       {  Text = DT_StructNumLblTb.Text,                           BorderThickness = DT_StructNumLblTb.BorderThickness,                        FontWeight = DT_StructNumLblTb.FontWeight,                      Width = DT_StructNumLblTb.Width,                        Height = DT_StructNumLblTb.Height,                  
                                                                       Background = DT_StructNumLblTb.Background,                  VerticalContentAlignment = DT_StructNumLblTb.VerticalContentAlignment, HorizontalContentAlignment = DT_StructNumLblTb.HorizontalContentAlignment,    IsHitTestVisible = DT_StructNumLblTb.IsHitTestVisible,     IsReadOnly = true,      Margin = DT_StructNumLblTb.Margin, IsTabStop = false }; Stack4.Children.Add(StructureNumberLabel);
                    TextBox StructureNumber = new TextBox            {  Text = item.StructureNumber,                                  BorderThickness = DT_StructNumTb.BorderThickness,        BorderBrush = DT_StructNumTb.BorderBrush,                       FontWeight = DT_StructNumTb.FontWeight,                         Width = DT_StructNumTb.Width,                           Height = DT_StructNumTb.Height,
                                                                         Background = DT_StructNumTb.Background,            HorizontalContentAlignment = DT_StructNumTb.HorizontalContentAlignment, VerticalContentAlignment = DT_StructNumTb.VerticalContentAlignment,      Margin = DT_StructNumTb.Margin,       Padding = DT_StructNumTb.Padding,                       IsReadOnly = DT_StructNumTb.IsReadOnly, IsTabStop = false }; Stack4.Children.Add(StructureNumber);
                    // System type appears only when ProductType is "STRUCTURE" in any letter case.
                    // Hidden rather than Collapsed keeps the space reserved, so the other boxes in
                    // this row keep their positions.
                    TextBox SystemTypeLabel = new TextBox            {  Text = DT_SystemTypeLblTb.Text,                               BorderThickness = DT_SystemTypeLblTb.BorderThickness,                        FontWeight = DT_SystemTypeLblTb.FontWeight,                        Width = DT_SystemTypeLblTb.Width,                  Height = DT_SystemTypeLblTb.Height,                                   Margin = DT_SystemTypeLblTb.Margin,                   
                                                                    Background = DT_SystemTypeLblTb.Background,                 VerticalContentAlignment = DT_SystemTypeLblTb.VerticalContentAlignment,          IsHitTestVisible = DT_SystemTypeLblTb.IsHitTestVisible,            IsReadOnly = DT_SystemTypeLblTb.IsReadOnly,     IsTabStop = false,   Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible }; Stack4.Children.Add(SystemTypeLabel);
                    string systemType = PurchaseManager.Utilities.FieldConverter.Instance.GetSystemTypeName(item.SystemType);
                    TextBox SystemType = new TextBox                 {  Text = systemType,                                            BorderThickness = DT_SystemTypeTb.BorderThickness,         BorderBrush = DT_SystemTypeTb.BorderBrush,                      FontWeight = DT_SystemTypeTb.FontWeight,                        Width = DT_SystemTypeTb.Width,          HorizontalContentAlignment = DT_SystemTypeTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_SystemTypeTb.VerticalContentAlignment,   Margin = DT_SystemTypeTb.Margin, 
                                                                      IsReadOnly = DT_SystemTypeTb.IsReadOnly,                     Padding = DT_SystemTypeTb.Padding,                      Background = DT_SystemTypeTb.Background,                        Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible, IsTabStop = false }; Stack4.Children.Add(SystemType);

                // This comparison is case-sensitive, unlike the visibility tests around it. Only
                // the exact value "Structure" adds the lock-state fields.
                if (item.ProductType == "Structure")
                    {
                        TextBox LockStateLabel = new TextBox     {  Text = DT_LockStateLblTb.Text,                           BorderThickness = DT_LockStateLblTb.BorderThickness,                        FontWeight = DT_LockStateLblTb.FontWeight,                      Width = DT_LockStateLblTb.Width,                        Height = DT_LockStateLblTb.Height,
                                                                       Background = DT_LockStateLblTb.Background,                  VerticalContentAlignment = DT_LockStateLblTb.VerticalContentAlignment, IsHitTestVisible = DT_LockStateLblTb.IsHitTestVisible,              IsReadOnly = true,                                      Margin = DT_LockStateLblTb.Margin, IsTabStop = false }; Stack4.Children.Add(LockStateLabel);
                        TextBox LockState = new TextBox          {  Text = item.LockState,                                        BorderThickness = DT_LockStateTb.BorderThickness,            BorderBrush = DT_LockStateTb.BorderBrush,                                  FontWeight = DT_LockStateTb.FontWeight,                        Width = DT_LockStateTb.Width,                      Margin = DT_LockStateTb.Margin,
                                                                        HorizontalContentAlignment = DT_LockStateTb.HorizontalContentAlignment,VerticalContentAlignment = DT_LockStateTb.VerticalContentAlignment,       IsReadOnly = DT_LockStateTb.IsReadOnly,       Background = DT_LockStateTb.Background,       IsTabStop = false }; 
                        // The tooltip shows the lock date and its expiry, which is the lock date
                        // plus LockDuration days. With LockDuration 30, the expiry is thirty days
                        // after the lock date. LockDate is parsed as en-US text and throws if it
                        // cannot be parsed. An empty value or "---" skips the tooltip. The expiry
                        // is printed in the current culture's short date format.
                        if (item.LockState == "Locked" && item.LockDate != string.Empty && item.LockDate != "---") {  LockState.ToolTip = $"{item.LockDate} (Expires: {System.DateTime.Parse(item.LockDate, System.Globalization.CultureInfo.GetCultureInfo("en-us")).AddDays(_MainWindow.LockDuration).ToShortDateString()})"; }
                        // Any letter case counts as locked for the highlight. An item that is not
                        // locked has its LockDate reset to "---" on the item itself. The lock date
                        // box further down displays that value. LockPrice is overwritten again
                        // below.
                        if (item.LockState.ToUpper() == "LOCKED") { LockState.Background = System.Windows.Media.Brushes.LightGreen; }
                        else { item.LockDate = "---"; item.LockPrice = "---"; }
                        Stack4.Children.Add(LockState);
                    }          Stack3.Children.Add(Stack4);

                    // Stack 5
                    StackPanel Stack5 = new StackPanel() { Orientation = DT_Template_HDataStack2.Orientation, Margin = DT_Template_HDataStack2.Margin };
                    TextBox AgeRangeLabel = new TextBox              {  Text = DT_AgeRangeLblTb.Text,                              BorderThickness = DT_AgeRangeLblTb.BorderThickness,                      FontWeight = DT_AgeRangeLblTb.FontWeight,                           Width = DT_AgeRangeLblTb.Width,                           Height = DT_AgeRangeLblTb.Height,
                                                                       Background = DT_AgeRangeLblTb.Background,                   VerticalContentAlignment = DT_AgeRangeLblTb.VerticalContentAlignment, IsHitTestVisible = DT_AgeRangeLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_AgeRangeLblTb.Margin, IsTabStop = false }; Stack5.Children.Add(AgeRangeLabel);
                    // Any code not listed, including an empty one, is shown as "---".
                    string AgeRange = "---";
                    switch (item.AgeRange.ToUpper()) {
                            case "AGE6_23": { AgeRange = "6-23"; break; }
                            case "AGE2_5": { AgeRange = "2-5"; break; }
                            case "AGE5_12": { AgeRange = "5-12"; break; }
                            case "AGE2_12": { AgeRange = "2-12"; break; }
                            case "AGE9_14": { AgeRange = "9-14"; break; }
                            case "AGE13PLUS": { AgeRange = "13+"; break; }
                            case "AGE14PLUS": { AgeRange = "14+"; break; }
                        }
                    TextBox AgeRange2 = new TextBox                  {  Text = AgeRange,                                             BorderThickness = DT_AgeRangeTb.BorderThickness,         BorderBrush = DT_AgeRangeTb.BorderBrush,                      FontWeight = DT_AgeRangeTb.FontWeight,                       Width = DT_AgeRangeTb.Width,                             Height = DT_AgeRangeTb.Height,
                                                                     Background = DT_AgeRangeTb.Background,           HorizontalContentAlignment = DT_AgeRangeTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_AgeRangeTb.VerticalContentAlignment,   Margin = DT_AgeRangeTb.Margin,         Padding = DT_AgeRangeTb.Padding,          Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_AgeRangeTb.IsReadOnly, IsTabStop = false }; Stack5.Children.Add(AgeRange2);
                    TextBox MountingTypeLabel = new TextBox          {  Text = DT_MountingTypeLblTb.Text,                        BorderThickness = DT_MountingTypeLblTb.BorderThickness,                   FontWeight = DT_MountingTypeLblTb.FontWeight,                       Width = DT_MountingTypeLblTb.Width,                           Height = DT_MountingTypeLblTb.Height,
                                                                     Background = DT_MountingTypeLblTb.Background,               VerticalContentAlignment = DT_MountingTypeLblTb.VerticalContentAlignment, IsHitTestVisible = DT_MountingTypeLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_MountingTypeLblTb.Margin, IsTabStop = false }; Stack5.Children.Add(MountingTypeLabel);
                    // Only the two listed codes are translated. Anything else shows "---" at the
                    // default width of 100.
                    string MountingType = "---";
                    switch (item.MountingType.ToUpper()) {
                            case "IN_GROUND": { MountingType = "In-Ground"; break; }
                            case "SURFACE_MOUNT": { MountingType = "Surface Mount"; break; }
                        }
                    string MountingType2 = string.Empty;
                    double width = 100;
                    // Surface mount text also carries the surfacing type and depth, so the box
                    // widens from 100 to 300 to fit it.
                    if (MountingType == "Surface Mount") { 
                        MountingType2 = $"{MountingType} [Type: {item.SurfacingType}, Depth: {item.SurfacingDepth}]"; 
                        width = 300;
                        }                    
                    TextBox MountingType3 = new TextBox              {  Text = (MountingType == "Surface Mount") ? MountingType2 : MountingType,                BorderThickness = DT_MountingTypeTb.BorderThickness,      BorderBrush = DT_MountingTypeTb.BorderBrush,                  FontWeight = DT_MountingTypeTb.FontWeight,                   Width = width,                          Height = DT_MountingTypeTb.Height,
                                                                     Background = DT_MountingTypeTb.Background,       HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,    VerticalContentAlignment = DT_MountingTypeTb.VerticalContentAlignment,  Margin = DT_MountingTypeTb.Margin,       Padding = DT_MountingTypeTb.Padding,        Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_MountingTypeTb.IsReadOnly, IsTabStop = false }; Stack5.Children.Add(MountingType3);
                    TextBox PostMaterialLabel = new TextBox          {  Text = DT_PostMaterialLblTb.Text,                        BorderThickness = DT_PostMaterialLblTb.BorderThickness,                   FontWeight = DT_PostMaterialLblTb.FontWeight,                       Width = DT_PostMaterialLblTb.Width,                           Height = DT_PostMaterialLblTb.Height,
                                                                     Background = DT_PostMaterialLblTb.Background,               Margin = DT_PostMaterialLblTb.Margin,                               VerticalContentAlignment = DT_PostMaterialLblTb.VerticalContentAlignment, IsHitTestVisible = DT_PostMaterialLblTb.IsHitTestVisible,                   IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible,    IsTabStop = false }; Stack5.Children.Add(PostMaterialLabel);
                    // An empty or null PostMaterial is shown as "Steel".
                    string postMaterial = "Steel";
                    if (item.PostMaterial != null && item.PostMaterial != string.Empty) { postMaterial = item.PostMaterial; }
                    TextBox PostMaterial = new TextBox               {  Text = postMaterial,                                         BorderThickness = DT_PostMaterialTb.BorderThickness,      BorderBrush = DT_PostMaterialTb.BorderBrush,                  FontWeight = DT_PostMaterialTb.FontWeight,                   Width = DT_PostMaterialTb.Width,                              HorizontalContentAlignment = DT_PostMaterialTb.HorizontalContentAlignment,      VerticalContentAlignment = DT_PostMaterialTb.VerticalContentAlignment,   Margin = DT_PostMaterialTb.Margin, 
                                                                      IsReadOnly = DT_PostMaterialTb.IsReadOnly,                  Padding = DT_PostMaterialTb.Padding,                          Background = DT_PostMaterialTb.Background,                  Visibility = (item.ProductType.ToUpper() != "STRUCTURE") ? Visibility.Hidden : Visibility.Visible,        IsTabStop = false }; Stack5.Children.Add(PostMaterial);
            Stack3.Children.Add(Stack5);

                    // Stack 6
                    StackPanel Stack6 = new StackPanel() { Orientation = DT_Template_HDataStack3.Orientation, Margin = DT_Template_HDataStack3.Margin };
                    TextBox UseZoneLabel = new TextBox                {  Text = DT_UseZoneLblTb.Text,                             BorderThickness = DT_UseZoneLblTb.BorderThickness,                      FontWeight = DT_UseZoneLblTb.FontWeight,                        Width = DT_UseZoneLblTb.Width,                          Height = DT_UseZoneLblTb.Height,                        
                                                                       Background = DT_UseZoneLblTb.Background,                  VerticalContentAlignment = DT_UseZoneLblTb.VerticalContentAlignment, IsHitTestVisible = DT_UseZoneLblTb.IsHitTestVisible,                IsReadOnly = true,       Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_UseZoneLblTb.Margin, IsTabStop = false }; Stack6.Children.Add(UseZoneLabel);
                    // Feet are rounded up to whole feet. Metres are computed from the unrounded
                    // feet and rounded to two places, with midpoint values going to the even
                    // digit. For example, width 20.4 and length 30 give "21' x 30' (6.22m x
                    // 9.14m)". A null value converts to 0, and text is parsed with the current
                    // culture.
                    TextBox UseZone2 = new TextBox                    {  Text = $"{Math.Ceiling(Convert.ToDouble(item.UseZoneWidth))}' x {Math.Ceiling(Convert.ToDouble(item.UseZoneLength))}' ({Math.Round((Convert.ToDouble(item.UseZoneWidth) * 0.3048),2)}m x {Math.Round((Convert.ToDouble(item.UseZoneLength) * 0.3048),2)}m)",    
                        BorderThickness = DT_UseZoneTb.BorderThickness,          BorderBrush = DT_UseZoneTb.BorderBrush,                   FontWeight = DT_UseZoneTb.FontWeight,                       Width = DT_UseZoneTb.Width,                   Height = DT_UseZoneTb.Height,                   
                        Background = DT_UseZoneTb.Background,                HorizontalContentAlignment = DT_UseZoneTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_UseZoneTb.VerticalContentAlignment,     Margin = DT_UseZoneTb.Margin,            Padding = DT_UseZoneTb.Padding, Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible, IsReadOnly = DT_UseZoneTb.IsReadOnly, IsTabStop = false }; 
                        Stack6.Children.Add(UseZone2);
                    TextBox ADA_CountsLabel = new TextBox            {  Text = DT_ADACountsLblTb.Text,                           BorderThickness = DT_ADACountsLblTb.BorderThickness,                    FontWeight = DT_ADACountsLblTb.FontWeight,                      Width = DT_ADACountsLblTb.Width,                        Height = DT_ADACountsLblTb.Height,                      
                                                                       Background = DT_ADACountsLblTb.Background,                 VerticalContentAlignment = DT_ADACountsLblTb.VerticalContentAlignment,  IsHitTestVisible = DT_ADACountsLblTb.IsHitTestVisible,              IsReadOnly = true,    Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,    Margin = DT_ADACountsLblTb.Margin, IsTabStop = false }; Stack6.Children.Add(ADA_CountsLabel);
                    // The "GT" entry displays the TC count.
                    TextBox ADACounts = new TextBox                  {  Text = $"EC: {item.ADA_Counts.EC}, AC: {item.ADA_Counts.AC}, RC: {item.ADA_Counts.RC}, GC: {item.ADA_Counts.GC}, GT: {item.ADA_Counts.TC}",
                                                                         BorderThickness = DT_ADACountsTb.BorderThickness,        BorderBrush = DT_ADACountsTb.BorderBrush,                               FontWeight = DT_ADACountsTb.FontWeight,                        Width = DT_ADACountsTb.Width,                          Height = DT_ADACountsTb.Height,                      
                                                                          Background = DT_ADACountsTb.Background,                    HorizontalContentAlignment = DT_ADACountsTb.HorizontalContentAlignment,   VerticalContentAlignment = DT_ADACountsTb.VerticalContentAlignment,     Margin = DT_ADACountsTb.Margin,      Padding = DT_ADACountsTb.Padding,      Visibility = (item.ProductType.ToUpper() == "SITE_FURNISHINGS") ? Visibility.Hidden : Visibility.Visible,        IsReadOnly = DT_ADACountsTb.IsReadOnly, IsTabStop = false }; Stack6.Children.Add(ADACounts);
            Stack3.Children.Add(Stack6);

                    // Stack 7
                    StackPanel Stack7 = new StackPanel() { Orientation = SwatchesStack1.Orientation, Margin = SwatchesStack1.Margin };
                    // Swatches come from the temporary dictionary's copy when one exists under
                    // this key, otherwise from the item itself. This key is built from
                    // StructureName. The registration key at the end is built from itemKey, so the
                    // two lookups agree only when those values are equal.
                    PurchaseManager.DataStructures.DesignTabInformation item2 = item;
                    string key = item.StructureName + "|" + timestamp.ToString();
                    if (_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key)) { item2 = _MainWindow.PurchasesDesignTabDictionaryTemp[key]; }
                    StackPanel colorSwatchStack = GetColorSwatchesForDesignTab(item2, 16);
            StackPanel ColorsLabelStack = new StackPanel() { Orientation = DT_Template_ClrStack.Orientation, Margin = DT_Template_ClrStack.Margin };
                    TextBox ColorsLabel = new TextBox                 {  Text = DT_ColorsLblTb.Text,                               BorderThickness = DT_ColorsLblTb.BorderThickness,                                     FontWeight = DT_ColorsLblTb.FontWeight,
                                                                        Padding = DT_ColorsLblTb.Padding,                         MinWidth = DT_ColorsLblTb.MinWidth,                                   Width = DT_ColorsLblTb.Width,
                                                                         Height = DT_ColorsLblTb.Height,                             Background = DT_ColorsLblTb.Background,                               HorizontalAlignment = DT_ColorsLblTb.HorizontalAlignment,
                     VerticalContentAlignment = DT_ColorsLblTb.VerticalContentAlignment,  VerticalAlignment = DT_ColorsLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_ColorsLblTb.HorizontalContentAlignment,                  IsReadOnly = DT_ColorsLblTb.IsReadOnly, IsTabStop = false }; ColorsLabelStack.Children.Add(ColorsLabel);
                WrapPanel wrapItem = new WrapPanel { Width = 577 };
            Stack7.Children.Add(colorSwatchStack);
                wrapItem.Children.Add(Stack7);
            ColorsLabelStack.Children.Add(wrapItem);
            
            // The whole colours section is collapsed when there are no swatches, so it takes no
            // space at all.
            if (colorSwatchStack.Children.Count == 0) { ColorsLabelStack.Visibility = System.Windows.Visibility.Collapsed; }
            Stack3.Children.Add(ColorsLabelStack);

            // Stack 8
            StackPanel Stack8 = new StackPanel() {Orientation = DT_Template_ClrStack.Orientation, Margin = DT_Template_ClrStack.Margin };
                    // For a backorder purchase, every price label and value is shown as "---".
                    TextBox RetailPriceLabel = new TextBox            {  Text = (_BackorderPurchase != null) ? "---" : DT_RetailPriceLblTb.Text,                          BorderThickness = DT_RetailPriceLblTb.BorderThickness,                                      FontWeight = DT_RetailPriceLblTb.FontWeight,
                                                                        Padding = DT_RetailPriceLblTb.Padding,                    MinWidth = DT_RetailPriceLblTb.MinWidth,                                     Width = DT_RetailPriceLblTb.Width,
                                                                         Height = DT_RetailPriceLblTb.Height,                        Background = DT_RetailPriceLblTb.Background,                                 HorizontalAlignment = DT_RetailPriceLblTb.HorizontalAlignment,
                                        VerticalContentAlignment = DT_RetailPriceLblTb.VerticalContentAlignment,  VerticalAlignment = DT_RetailPriceLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_RetailPriceLblTb.HorizontalContentAlignment,                  IsHitTestVisible = DT_RetailPriceLblTb.IsHitTestVisible,       IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(RetailPriceLabel);

                    // Counts are looked up by "StructureName|timestamp". The same counts object is
                    // later shared by the Bill of Materials and viewer buttons through their Tags.
                    PurchaseManager.DataStructures.DesignTabDataCounts designTabCounts = GetDesignTabCounts(item.StructureName + "|" + timestamp.ToString());
                        item.DT_Counts = designTabCounts;
                        // CurrentPrice is captured before the backorder reset below. For a
                        // backorder, the item keeps "---" while the shared counts object carries
                        // "$0.00".
                        item.CurrentPrice = (_BackorderPurchase != null) ? "---" : designTabCounts.CurrentRetailPrice;
                        if (_BackorderPurchase != null) { designTabCounts.CurrentRetailPrice = "$0.00"; }
                        item.BOM = designTabCounts.BOM;
                    TextBox RetailPrice = new TextBox                 {  Text = (_BackorderPurchase != null) ? "---" : item.CurrentPrice,                         BorderThickness = DT_RetailPriceTb.BorderThickness,                                              FontWeight = DT_RetailPriceTb.FontWeight,
                                                                        Padding = DT_RetailPriceTb.Padding,                            MinWidth = DT_RetailPriceTb.MinWidth,                   Width = DT_RetailPriceTb.Width,
                                                                           Height = DT_RetailPriceTb.Height,                               Background = DT_RetailPriceTb.Background,              HorizontalAlignment = DT_RetailPriceTb.HorizontalAlignment,
                                           VerticalContentAlignment = DT_RetailPriceTb.VerticalContentAlignment,  VerticalAlignment = DT_RetailPriceTb.VerticalAlignment,  HorizontalContentAlignment = DT_RetailPriceTb.HorizontalContentAlignment,                  IsReadOnly = DT_RetailPriceTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(RetailPrice);
                if (_BackorderPurchase == null)
                {
                    System.Windows.Media.Brush darkBlue = GraphicsHelper.Converter.GetBrushFromHexString("#FF0080C0");
                    TextBox PriceOverrideLabel = new TextBox          {  Text = DT_PriceOverrideLblTb.Text,
                                                                     BorderThickness = DT_PriceOverrideLblTb.BorderThickness,       FontWeight = DT_PriceOverrideLblTb.FontWeight,                 Padding = DT_PriceOverrideLblTb.Padding,                    MinWidth = DT_PriceOverrideLblTb.MinWidth,    Width = DT_PriceOverrideLblTb.Width,    Height = DT_PriceOverrideLblTb.Height,    Foreground = darkBlue,  Background = DT_PriceOverrideLblTb.Background,                  
                                                                      HorizontalAlignment = DT_PriceOverrideLblTb.HorizontalAlignment,   VerticalContentAlignment = DT_PriceOverrideLblTb.VerticalContentAlignment,  VerticalAlignment = DT_PriceOverrideLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_PriceOverrideLblTb.HorizontalContentAlignment,    IsHitTestVisible = DT_PriceOverrideLblTb.IsHitTestVisible, IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(PriceOverrideLabel);
                    // The override label is collapsed unless UserClass matches the compared value.
                    // The matching check for the value box must stay in step with this one.
                    if (_MainWindow.UserInformation.UserClass != "Quavivan") { PriceOverrideLabel.Visibility = System.Windows.Visibility.Collapsed; }
                    double OverrideValue = 0.0;
                    // The override total is the sum of every PricingOverride. An empty list shows
                    // zero.
                    foreach (PlayDesignerData.PricingOverride po in designTabCounts.PricingOverrides) { OverrideValue += po.Override; }
                    TextBox PriceOverride = new TextBox              {  Text = PurchaseManager.Utilities.StringUtilities.ConvertToCurrencyText(OverrideValue), 
                                                                     BorderThickness = DT_PriceOverrideTb.BorderThickness,            FontWeight = DT_PriceOverrideTb.FontWeight,       Padding = DT_PriceOverrideTb.Padding,                       MinWidth = DT_PriceOverrideTb.MinWidth,       Width = DT_PriceOverrideTb.Width,       Height = DT_PriceOverrideTb.Height,       Foreground = darkBlue,  Background = DT_PriceOverrideTb.Background,                 
                                                                      HorizontalAlignment = DT_PriceOverrideTb.HorizontalAlignment,    VerticalContentAlignment = DT_PriceOverrideTb.VerticalContentAlignment,  VerticalAlignment = DT_PriceOverrideTb.VerticalAlignment,  HorizontalContentAlignment = DT_PriceOverrideTb.HorizontalContentAlignment,    IsReadOnly = DT_PriceOverrideTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(PriceOverride);
                    if (_MainWindow.UserInformation.UserClass != "Quavivan") { PriceOverride.Visibility = System.Windows.Visibility.Collapsed; }
                }

                // This runs for every item and replaces any "---" set earlier for unlocked items.
                // For a backorder, the value is stored on the item but the box still displays
                // "---".
                item.LockPrice = StringHelper.Numbers.ConvertToCurrencyText(item.CurrentPriceValue);
                string lockPrice = item.LockPrice;

                // Created for every product type, because the viewer button's Tag references it.
                // It is added to the visual tree only for structures.
                TextBox LockPrice2 = new TextBox                 {  Text = (_BackorderPurchase != null) ? "---" : lockPrice,                                 BorderThickness = DT_LockPriceTb.BorderThickness,                                              FontWeight = DT_LockPriceTb.FontWeight,
                                                                        Padding = DT_LockPriceTb.Padding,                         MinWidth = DT_LockPriceTb.MinWidth,                                   Width = DT_LockPriceTb.Width,
                                                                         Height = DT_LockPriceTb.Height,                             Background = DT_LockPriceTb.Background,                               HorizontalAlignment = DT_LockPriceTb.HorizontalAlignment,
                                         VerticalContentAlignment = DT_LockPriceTb.VerticalContentAlignment,  VerticalAlignment = DT_LockPriceTb.VerticalAlignment,  HorizontalContentAlignment = DT_LockPriceTb.HorizontalContentAlignment,                  IsReadOnly = DT_LockPriceTb.IsReadOnly, IsTabStop = false };
                // The lock price pair is added before the lock date pair. Each pair is guarded by
                // its own exact "Structure" test.
                if (item.ProductType == "Structure")
                    {
                        TextBox LockPriceLabel = new TextBox         {  Text = (_BackorderPurchase != null) ? "---" : DT_LockPriceLblTb.Text,                    BorderThickness = DT_LockPriceLblTb.BorderThickness,                                        FontWeight = DT_LockPriceLblTb.FontWeight,
                                                                        Padding = DT_LockPriceLblTb.Padding,                      MinWidth = DT_LockPriceLblTb.MinWidth,                                 Width = DT_LockPriceLblTb.Width,
                                                                         Height = DT_LockPriceLblTb.Height,                         Background = DT_LockPriceLblTb.Background,                             HorizontalAlignment = DT_LockPriceLblTb.HorizontalAlignment,
                                          VerticalContentAlignment = DT_LockPriceLblTb.VerticalContentAlignment,  VerticalAlignment = DT_LockPriceLblTb.VerticalAlignment,  HorizontalContentAlignment = DT_LockPriceLblTb.HorizontalContentAlignment,                  IsHitTestVisible = DT_LockPriceLblTb.IsHitTestVisible,     IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(LockPriceLabel);
                        Stack8.Children.Add(LockPrice2);
                    }
                if (item.ProductType == "Structure")
                    {
                        TextBox LockDateLabel = new TextBox      {  Text = DT_LockDateLblTb.Text,                            BorderThickness = DT_LockDateLblTb.BorderThickness,                                      FontWeight = DT_LockDateLblTb.FontWeight,
                                                                        Padding = DT_LockDateLblTb.Padding,                       MinWidth = DT_LockDateLblTb.MinWidth,                                  Width = DT_LockDateLblTb.Width,
                                                                         Height = DT_LockDateLblTb.Height,                           Background = DT_LockDateLblTb.Background,                              HorizontalAlignment = DT_LockDateLblTb.HorizontalAlignment,
                                             VerticalContentAlignment = DT_LockDateLblTb.VerticalContentAlignment, VerticalAlignment = DT_LockDateLblTb.VerticalAlignment, HorizontalContentAlignment = DT_LockDateLblTb.HorizontalContentAlignment,          IsHitTestVisible = DT_LockDateLblTb.IsHitTestVisible,      IsReadOnly = true, IsTabStop = false }; Stack8.Children.Add(LockDateLabel);
                        // Shows "---" for items that are not locked, because of the reset made
                        // with the lock state.
                        TextBox LockDate = new TextBox           {  Text = item.LockDate,                                    BorderThickness = DT_LockDateTb.BorderThickness,                                  FontWeight = DT_LockDateTb.FontWeight,
                                                                         Padding = DT_LockDateTb.Padding,                          MinWidth = DT_LockDateTb.MinWidth,                                        Width = DT_LockDateTb.Width,                   Height = DT_LockDateTb.Height,                   Background = DT_LockDateTb.Background,                  HorizontalAlignment = DT_LockDateTb.HorizontalAlignment,        VerticalContentAlignment = DT_LockDateTb.VerticalContentAlignment, VerticalAlignment = DT_LockDateTb.VerticalAlignment, HorizontalContentAlignment = DT_LockDateTb.HorizontalContentAlignment,  IsReadOnly = DT_LockDateTb.IsReadOnly, IsTabStop = false }; Stack8.Children.Add(LockDate);
                    }
                Stack3.Children.Add(Stack8);

                    //Stack 9
                    StackPanel Stack9 = new StackPanel() { Orientation = DT_Template_ClrStack.Orientation, Margin = new System.Windows.Thickness(0) };
                    Stack3.Children.Add(Stack9);
            Stack2.Children.Add(Stack3); 

            // Design Tab option buttons
            StackPanel LogoLockStack = new StackPanel() { Orientation = DT_Button_Stack.Orientation, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top, Margin = new System.Windows.Thickness(70, 0, 0, 0) };
                StackPanel InfoBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    // The Tag is a positional list of the item followed by its counts. The counts
                    // are stamped here with the tab name, structure number and file name before
                    // any click can read them.
                    Button InfoBtn = new Button      { Content = "\uE700", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, Tag = new System.Collections.Generic.List<object>() { item, designTabCounts } }; designTabCounts.DesignTabName = item.StructureName; designTabCounts.StructureNumber = item.StructureNumber; designTabCounts.KCDFilename = KCDFileName; InfoBtn.Click += new System.Windows.RoutedEventHandler(InfoButton_Click); InfoBtnStack.Children.Add(InfoBtn);
                    Label InfoBtnLabel = new Label   { Content = "Bill of Materials", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; InfoBtnStack.Children.Add(InfoBtnLabel);
            LogoLockStack.Children.Add(InfoBtnStack);
                StackPanel PVBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    // The same text as dtStack.Tag and the registration key. String interpolation
                    // and timestamp.ToString() both use the current culture, so the three keys
                    // match.
                    string itemPVKey = $"{itemKey}|{timestamp}";
                    designTabCounts.key = itemPVKey;
                    // The Tag is positional: counts, image, swatch stack, retail price box, lock
                    // price box and info button. Whatever reads this Tag depends on that order.
                    Button PVBtn = new Button        { Content = "\uE11A", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, Tag = new System.Collections.Generic.List<object>() { designTabCounts, DesignTabImage, Stack7, RetailPrice, LockPrice2, InfoBtn } }; PVBtn.Click += new System.Windows.RoutedEventHandler(PVButton_Click); PVBtnStack.Children.Add(PVBtn);
                    Label PVBtnLabel = new Label     { Content = "Open w/ PlayViewer", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; PVBtnStack.Children.Add(PVBtnLabel);
            LogoLockStack.Children.Add(PVBtnStack);
                StackPanel ColorReportBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button ColorReportBtn = new Button               { Content = "\uE790", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Color Report", Tag = item }; ColorReportBtn.Click += new System.Windows.RoutedEventHandler(ColorReportBtn_Click); ColorReportBtnStack.Children.Add(ColorReportBtn);
                    Label ColorReportBtnLabel = new Label            { Content = "Color Report", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; ColorReportBtnStack.Children.Add(ColorReportBtnLabel);
            LogoLockStack.Children.Add(ColorReportBtnStack);
                StackPanel MoveUpBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    // The Tag carries the outer panel, which is the element that sits directly in
                    // PurchaseDataStack.
                    Button MoveUpBtn = new Button                    { Content = "\uE014", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Hold SHIFT and click to move to the top", Tag = dtStack }; MoveUpBtn.Click += new System.Windows.RoutedEventHandler(MoveUpButton_Click); MoveUpBtnStack.Children.Add(MoveUpBtn);
                    Label MoveUpBtnLabel = new Label                 { Content = "Move Up", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; MoveUpBtnStack.Children.Add(MoveUpBtnLabel);
                // In review mode (_ReviewPurchase set), the move buttons are built and wired but
                // never shown.
                if (_ReviewPurchase == null) { LogoLockStack.Children.Add(MoveUpBtnStack); }
                StackPanel MoveDwnBtnStack = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Margin = new System.Windows.Thickness(0, 2, 0, 0) };
                    Button MoveDwnBtn = new Button                   { Content = "\uE015", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontWeight = System.Windows.FontWeights.Normal, Width = GrayBtnTemplateBtn.Width, Height = GrayBtnTemplateBtn.Height, Margin = new System.Windows.Thickness(0), Style = GrayBtnTemplateBtn.Style, ToolTip = "Hold SHIFT and click to move to the bottom", Tag = dtStack }; MoveDwnBtn.Click += new System.Windows.RoutedEventHandler(MoveDownButton_Click); MoveDwnBtnStack.Children.Add(MoveDwnBtn);
                    Label MoveDwnBtnLabel = new Label                { Content = "Move Down", Background = System.Windows.Media.Brushes.Transparent, Foreground = System.Windows.Media.Brushes.Black, FontSize = 14, FontWeight = System.Windows.FontWeights.Normal }; MoveDwnBtnStack.Children.Add(MoveDwnBtnLabel);
                if (_ReviewPurchase == null) { LogoLockStack.Children.Add(MoveDwnBtnStack); }

            // The grid has no rows or columns, so both children share one cell. The right-aligned
            // button stack overlays the right side of the 1170-wide data area.
            DesignTabGrid.Children.Add(Stack2); DesignTabGrid.Children.Add(LogoLockStack);
            Stack1.Children.Add(DesignTabGrid);
            // The panel and the item carry the same "itemKey|timestamp" tag.
            dtStack.Tag = $"{itemKey}|{timestamp}";
            dtStack.Children.Add(Stack1);
            item.Tag = dtStack.Tag.ToString();

            PurchaseDataStack.Children.Add(dtStack);

            PurchaseManager.DataStructures.DesignTabInformation newItem = new PurchaseManager.DataStructures.DesignTabInformation();
            // After this assignment, newItem refers to the same object as item. The XElement set
            // below, and both dictionary adds, therefore act on the item passed in.
            newItem = item;
            // The XElement is taken by key first. Otherwise it falls back to position count, which
            // throws if count is out of range.
            if (designTabsXelements.ContainsKey(itemKey)) { newItem.DesignTabXElement = designTabsXelements[itemKey]; } else { newItem.DesignTabXElement = designTabsXList[count]; }


            string key2 = itemKey + "|" + timestamp.ToString(); 
            // A key unseen in both dictionaries registers the item as is.
            if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(key2) && !_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key2)) { _MainWindow.PurchasesDesignTabDictionary.Add(key2, newItem); }
            else
            {
                // A key present only in the temporary dictionary keeps that entry's colour scheme,
                // component list and byte array. These are copied onto the item before it is
                // added. When the key is already in PurchasesDesignTabDictionary, the existing
                // entry stays and nothing is added, which also avoids Add throwing on a duplicate
                // key.
                if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(key2) && _MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(key2))
                {
                    item.DesignTabColorScheme = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].DesignTabColorScheme;
                    item.DesignTabComponentList = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].DesignTabComponentList;
                    item.ByteArray = _MainWindow.PurchasesDesignTabDictionaryTemp[key2].ByteArray;
                    _MainWindow.PurchasesDesignTabDictionary.Add(key2, item);
                }

            }
        }
    }
}

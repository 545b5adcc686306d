/*
 * Builds one WPF panel (a "design tab") for each detail line of a purchase and appends it to
 * PurchaseDataStack. Each panel shows a structure's thumbnail, three rows of data, its color
 * swatches, its pricing and a column of action buttons. processBODesignTabs gets a
 * DesignTabInformation for each detail and creates fresh controls whose look is copied, property
 * by property, from template elements on the window. It shares state with the main window through
 * two dictionaries: a temporary one that supplies swatch and cached design data, and
 * PurchasesDesignTabDictionary, where each tab's data is registered under a Header|timestamp key.
 * Backorder mode (_BackorderPurchase non-null) shows "---" for prices and leaves out the price
 * override controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;

using GraphicsHelper;

using PlayDesignerData;
using PurchaseManager.DataStructures;
using PdfSharp.Pdf;
using System.Windows.Media.TextFormatting;

namespace PurchaseManager.UI
{
    /// <summary>
    /// Interaction logic for PurchaseManagerWindow.xaml
    /// </summary>
    public partial class PurchaseManagerWindow : Window
    {
        /// <summary>
        /// Walks purchase.Detail in order and appends one finished panel per detail to
        /// PurchaseDataStack. It never clears existing children, so a second call for the same
        /// purchase adds the panels again, while the dictionary step at the end skips keys already
        /// registered. timestamp is part of every key built here, and username is only passed on to
        /// GetDesignTabData.
        /// </summary>
        private void processBODesignTabs(DateTime timestamp, PurchasesExt purchase, string username)
        {
            // Design Tabs
            foreach (PurchasesDetailExt purchaseDetail in purchase.Detail)
            {
                // The source of the data depends on the mode: outside backorder mode the detail's
                // xElement is read, in backorder mode the overload taking the whole detail object
                // is used. Everything below works only on the returned structureInfo.
                DesignTabInformation structureInfo = null;
                if (_BackorderPurchase == null) structureInfo = GetDesignTabData(purchaseDetail.xElement, username);
                else structureInfo = GetDesignTabData(purchaseDetail, username);

                // Root panel of the tab. Its first child is the header textbox and its second is
                // DesignTabContent; its Name and Tag, set below, identify the tab.
                StackPanel OuterDesignTabStack = new StackPanel() { Orientation = DT_Template_VStack.Orientation };
                // A WPF element Name must start with a letter or underscore and hold only letters,
                // digits and underscores, and an invalid Name throws. A StructureNumber whose
                // first character is in PDU.Instance.Alphabet is used as it stands; any other gets
                // an "S" prefix. For example, if '1' is not in Alphabet, "12 A-3" becomes "S12A3".
                // StructureNumber must be non-empty, because Substring(0, 1) throws on an empty
                // string.
                if (PDU.Instance.Alphabet.Contains(structureInfo.StructureNumber.Substring(0, 1)))
                {
                    // Spaces are removed first. The regex then drops every run of characters that
                    // are not ASCII letters, digits or spaces, so "A-12 B" becomes "A12B".
                    string structureNumberString = !structureInfo.StructureNumber.Contains(" ") ? structureInfo.StructureNumber : structureInfo.StructureNumber.Replace(" ", "");
                    OuterDesignTabStack.Name = Regex.Replace(structureNumberString, "[^0-9a-zA-Z ]+", "");
                }
                else
                {
                    string structureNumberString = !structureInfo.StructureNumber.Contains(" ") ? structureInfo.StructureNumber : structureInfo.StructureNumber.Replace(" ", "");
                    // The prefix is added before stripping, so the finished Name always starts
                    // with S, whatever the number held.
                    OuterDesignTabStack.Name = Regex.Replace("S" + structureNumberString, "[^0-9a-zA-Z ]+", "");
                }

                //Design Tab Header
                TextBox StructureName = new TextBox()
                {
                    Text = structureInfo.StructureName,
                    BorderThickness = DT_Template_Header.BorderThickness,
                    FontWeight = DT_Template_Header.FontWeight,
                    Padding = DT_Template_Header.Padding,
                    MinWidth = DT_Template_Header.MinWidth,
                    Height = DT_Template_Header.Height,
                    Background = DT_Template_Header.Background,
                    HorizontalAlignment = DT_Template_Header.HorizontalAlignment,
                    VerticalContentAlignment = DT_Template_Header.VerticalContentAlignment,
                    VerticalAlignment = DT_Template_Header.VerticalAlignment,
                    HorizontalContentAlignment = DT_Template_Header.HorizontalContentAlignment,
                    IsReadOnly = DT_Template_Header.IsReadOnly,
                    IsTabStop = false
                };

                // The header shows StructureName and is added first, so it sits above the content
                // added at the end of the loop body.
                OuterDesignTabStack.Children.Add(StructureName);

                // DesignTabContent wraps only the grid built below; its orientation, background
                // and margin come from DT_Template_TabContent.
                StackPanel DesignTabContent = new StackPanel()
                {
                    Orientation = DT_Template_TabContent.Orientation,
                    VerticalAlignment = DT_Template_TabContent.VerticalAlignment,
                    Background = DT_Template_TabContent.Background,
                    Margin = DT_Template_TabContent.Margin
                };

                // The grid has no row or column definitions, so both children added later share
                // its single cell. The data column lies on the left and the button column is
                // right-aligned over the same 1170-wide area.
                Grid grid = new Grid()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Width = 1170
                };

                // Horizontal stack that holds the bordered thumbnail first and DTMiddleStack
                // second (added further down).
                StackPanel DTImageStack = new StackPanel() { Orientation = DT_Template_HStack.Orientation };

                Border border = new Border();

                // The border's brush, thickness, background, width, alignment and margin are
                // copied from DT_Template_ImageBorder when the tab is built, so editing that
                // template element restyles tabs built afterwards.
                border.BorderBrush = DT_Template_ImageBorder.BorderBrush;
                border.BorderThickness = DT_Template_ImageBorder.BorderThickness;
                border.Background = DT_Template_ImageBorder.Background;
                border.Width = DT_Template_ImageBorder.Width;
                border.HorizontalAlignment = DT_Template_ImageBorder.HorizontalAlignment;
                border.Margin = DT_Template_ImageBorder.Margin;

                // The thumbnail bytes are decoded by Converter.ByteToImage and drawn at
                // ThumbnailImage's size. Tag holds the structure name, which
                // DesignTabImage_MouseDown can read from its sender.
                Image DesignTabImage = new Image()
                {
                    Width = ThumbnailImage.Width,
                    Height = ThumbnailImage.Height,
                    Source = Converter.ByteToImage(structureInfo.ThumbnailByteArray),
                    Tag = structureInfo.StructureName
                };

                // HighQuality scaling smooths the bitmap when it is stretched or shrunk to the
                // fixed thumbnail width and height.
                RenderOptions.SetBitmapScalingMode(DesignTabImage, System.Windows.Media.BitmapScalingMode.HighQuality);

                // A handler is attached to each tab's image. The same image object is also put
                // into the viewer button's Tag further down.
                DesignTabImage.MouseDown += DesignTabImage_MouseDown;
                border.Child = DesignTabImage;
                DTImageStack.Children.Add(border);

                // Vertical column that receives, in this order: data rows 1 to 3, the colors row,
                // the pricing row and an empty ending stack.
                StackPanel DTMiddleStack = new StackPanel()
                {
                    Orientation = DT_Template_VDataStack.Orientation,
                    Margin = DT_Template_VDataStack.Margin
                };

                // Row 1 holds structure number, system type and, for structures only, lock state.
                StackPanel DTStackHDataStack1 = new StackPanel()
                {
                    Orientation = DT_Template_HDataStack1.Orientation,
                    Margin = DT_Template_HDataStack1.Margin
                };

                // Labels take their text and look from the DT_*LblTb template boxes. IsReadOnly is
                // forced true here whatever the template says.
                TextBox sNumLabelTextBox = new TextBox
                {
                    Text = DT_StructNumLblTb.Text,
                    BorderThickness = DT_StructNumLblTb.BorderThickness,
                    FontWeight = DT_StructNumLblTb.FontWeight,
                    Width = DT_StructNumLblTb.Width,
                    Height = DT_StructNumLblTb.Height,
                    Background = DT_StructNumLblTb.Background,
                    VerticalContentAlignment = DT_StructNumLblTb.VerticalContentAlignment,
                    HorizontalContentAlignment = DT_StructNumLblTb.HorizontalContentAlignment,
                    IsHitTestVisible = DT_StructNumLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Margin = DT_StructNumLblTb.Margin,
                    IsTabStop = false
                };

                DTStackHDataStack1.Children.Add(sNumLabelTextBox);

                // Shows StructureNumber exactly as stored, spaces and punctuation included, unlike
                // the sanitized panel Name.
                TextBox sNumTextBox = new TextBox
                {
                    Text = structureInfo.StructureNumber,
                    BorderThickness = DT_StructNumTb.BorderThickness,
                    BorderBrush = DT_StructNumTb.BorderBrush,
                    FontWeight = DT_StructNumTb.FontWeight,
                    Width = DT_StructNumTb.Width,
                    Height = DT_StructNumTb.Height,
                    Background = DT_StructNumTb.Background,
                    HorizontalContentAlignment = DT_StructNumTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_StructNumTb.VerticalContentAlignment,
                    Margin = DT_StructNumTb.Margin,
                    Padding = DT_StructNumTb.Padding,
                    IsReadOnly = DT_StructNumTb.IsReadOnly,
                    IsTabStop = false
                };

                DTStackHDataStack1.Children.Add(sNumTextBox);

                // Hidden, unlike Collapsed, keeps the control's space in the layout, so later
                // controls in the row stay at the same position for every product type. This
                // comparison ignores case, and ProductType must be non-null for ToUpper.
                TextBox sTypeLabelTextBox = new TextBox
                {
                    Text = DT_SystemTypeLblTb.Text,
                    BorderThickness = DT_SystemTypeLblTb.BorderThickness,
                    FontWeight = DT_SystemTypeLblTb.FontWeight,
                    Width = DT_SystemTypeLblTb.Width,
                    Height = DT_SystemTypeLblTb.Height,
                    Margin = DT_SystemTypeLblTb.Margin,
                    Background = DT_SystemTypeLblTb.Background,
                    VerticalContentAlignment = DT_SystemTypeLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_SystemTypeLblTb.IsHitTestVisible,
                    IsReadOnly = DT_SystemTypeLblTb.IsReadOnly,
                    IsTabStop = false,
                    Visibility = structureInfo.ProductType.ToUpper() != "STRUCTURE" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible
                };

                DTStackHDataStack1.Children.Add(sTypeLabelTextBox);

                // GetSystemTypeName turns the stored SystemType into the text shown; the result is
                // used as it comes back.
                string SystemTypeString = Utilities.FieldConverter.Instance.GetSystemTypeName(structureInfo.SystemType);
                TextBox sTypeTextBox = new TextBox
                {
                    Text = SystemTypeString,
                    BorderThickness = DT_SystemTypeTb.BorderThickness,
                    BorderBrush = DT_SystemTypeTb.BorderBrush,
                    FontWeight = DT_SystemTypeTb.FontWeight,
                    Width = DT_SystemTypeTb.Width,
                    
                    HorizontalContentAlignment = DT_SystemTypeTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_SystemTypeTb.VerticalContentAlignment,
                    Margin = DT_SystemTypeTb.Margin,
                    IsReadOnly = DT_SystemTypeTb.IsReadOnly,
                    Padding = DT_SystemTypeTb.Padding,
                    Background = DT_SystemTypeTb.Background,
                    Visibility = structureInfo.ProductType.ToUpper() != "STRUCTURE" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsTabStop = false
                };

                DTStackHDataStack1.Children.Add(sTypeTextBox);

                //---------------------- Lock State ----------------------
                if (structureInfo.ProductType == "Structure")
                {
                    // These controls are built only when ProductType is exactly "Structure". This
                    // check is case-sensitive, unlike the ToUpper checks above, so for any other
                    // spelling row 1 ends after the system type.
                    TextBox lockStateLabelTextBox = new TextBox
                    {
                        Text = DT_LockStateLblTb.Text,
                        BorderThickness = DT_LockStateLblTb.BorderThickness,
                        FontWeight = DT_LockStateLblTb.FontWeight,
                        Width = DT_LockStateLblTb.Width,
                        Height = DT_LockStateLblTb.Height,
                        Background = DT_LockStateLblTb.Background,
                        VerticalContentAlignment = DT_LockStateLblTb.VerticalContentAlignment,
                        IsHitTestVisible = DT_LockStateLblTb.IsHitTestVisible,
                        IsReadOnly = true,
                        Margin = DT_LockStateLblTb.Margin,
                        IsTabStop = false
                    };

                    DTStackHDataStack1.Children.Add(lockStateLabelTextBox);

                    // Starts with the template background; it is replaced by LightGreen below when
                    // the structure is locked.
                    TextBox lockStateTextBox = new TextBox
                    {
                        Text = structureInfo.LockState,
                        BorderThickness = DT_LockStateTb.BorderThickness,
                        BorderBrush = DT_LockStateTb.BorderBrush,
                        FontWeight = DT_LockStateTb.FontWeight,
                        Width = DT_LockStateTb.Width,
                        Margin = DT_LockStateTb.Margin,
                        HorizontalContentAlignment = DT_LockStateTb.HorizontalContentAlignment,
                        VerticalContentAlignment = DT_LockStateTb.VerticalContentAlignment,
                        IsReadOnly = DT_LockStateTb.IsReadOnly,
                        Background = DT_LockStateTb.Background,
                        IsTabStop = false
                    };

                    // The tooltip needs LockState to be exactly "Locked" and a LockDate that is
                    // neither empty nor "---". The date is parsed with en-US rules (month before
                    // day), and text that does not parse makes DateTime.Parse throw. If
                    // LockDuration were 30, the tooltip would read "<LockDate> (Expires: <lock
                    // date plus 30 days>)".
                    if (structureInfo.LockState == "Locked" && structureInfo.LockDate != string.Empty && structureInfo.LockDate != "---")
                    {
                        DateTime dt = DateTime.Parse(structureInfo.LockDate, System.Globalization.CultureInfo.GetCultureInfo("en-us"));
                        // The expiry is shown with ToShortDateString, which uses the current
                        // culture, while the input was read as en-US.
                        dt = dt.AddDays(_MainWindow.LockDuration);
                        lockStateTextBox.ToolTip = string.Format("{0} (Expires: {1})", structureInfo.LockDate, dt.ToShortDateString());
                    }

                    // This check ignores case, unlike the tooltip check above. When not locked,
                    // "---" is written into structureInfo itself. LockDate then feeds lockDateText
                    // further down, and LockPrice is recomputed later anyway.
                    if (structureInfo.LockState.ToUpper() == "LOCKED") lockStateTextBox.Background = Brushes.LightGreen;
                    else
                    {
                        structureInfo.LockDate = "---";
                        structureInfo.LockPrice = "---";
                    }

                    // The lock state box is added only after its tooltip and background have been
                    // decided.
                    DTStackHDataStack1.Children.Add(lockStateTextBox);
                }

                // Row 1 is finished and placed at the top of the middle column.
                DTMiddleStack.Children.Add(DTStackHDataStack1);

                // row 2
                StackPanel DTStackHDataStack2 = new StackPanel()
                {
                    Orientation = DT_Template_HDataStack2.Orientation,
                    Margin = DT_Template_HDataStack2.Margin
                };

                // Row 2 holds age range, mounting type and post material. Age and mounting
                // controls are Hidden, not removed, for SITE_FURNISHINGS so the row keeps its
                // width.
                TextBox ageRangeLabelTextBox = new TextBox
                {
                    Text = DT_AgeRangeLblTb.Text,
                    BorderThickness = DT_AgeRangeLblTb.BorderThickness,
                    FontWeight = DT_AgeRangeLblTb.FontWeight,
                    Width = DT_AgeRangeLblTb.Width,
                    Height = DT_AgeRangeLblTb.Height,
                    Background = DT_AgeRangeLblTb.Background,
                    VerticalContentAlignment = DT_AgeRangeLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_AgeRangeLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden: System.Windows.Visibility.Visible,
                    Margin = DT_AgeRangeLblTb.Margin,
                    IsTabStop = false
                };

                DTStackHDataStack2.Children.Add(ageRangeLabelTextBox);

                // Maps the stored age code to display text. Codes not listed, including an empty
                // string, leave "---", and AgeRange must be non-null. Example: "age5_12" becomes
                // "AGE5_12" after ToUpper and shows "5-12".
                string ageRange = "---";
                switch (structureInfo.AgeRange.ToUpper())
                {
                    case "AGE6_23":
                        ageRange = "6-23";
                        break;
                    case "AGE2_5":
                        ageRange = "2-5";
                        break;
                    case "AGE5_12":
                        ageRange = "5-12";
                        break;
                    case "AGE2_12":
                        ageRange = "2-12";
                        break;
                    case "AGE9_14":
                        ageRange = "9-14";
                        break;
                    case "AGE13PLUS":
                        ageRange = "13+";
                        break;
                    case "AGE14PLUS":
                        ageRange = "14+";
                        break;
                }

                TextBox ageRangeTextBox = new TextBox
                {
                    Text = ageRange,
                    BorderThickness = DT_AgeRangeTb.BorderThickness,
                    BorderBrush = DT_AgeRangeTb.BorderBrush,
                    FontWeight = DT_AgeRangeTb.FontWeight,
                    Width = DT_AgeRangeTb.Width, 
                    Height = DT_AgeRangeTb.Height,
                    Background = DT_AgeRangeTb.Background,
                    HorizontalContentAlignment = DT_AgeRangeTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_AgeRangeTb.VerticalContentAlignment,
                    Margin = DT_AgeRangeTb.Margin,
                    Padding = DT_AgeRangeTb.Padding,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden: System.Windows.Visibility.Visible,
                    IsReadOnly = DT_AgeRangeTb.IsReadOnly,
                    IsTabStop = false
                };

                DTStackHDataStack2.Children.Add(ageRangeTextBox);

                TextBox mTypeLabelTextBox = new TextBox
                {
                    Text = DT_MountingTypeLblTb.Text,
                    BorderThickness = DT_MountingTypeLblTb.BorderThickness,
                    FontWeight = DT_MountingTypeLblTb.FontWeight,
                    Width = DT_MountingTypeLblTb.Width,
                    Height = DT_MountingTypeLblTb.Height,
                    Background = DT_MountingTypeLblTb.Background,
                    VerticalContentAlignment = DT_MountingTypeLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_MountingTypeLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    Margin = DT_MountingTypeLblTb.Margin,
                    IsTabStop = false
                };

                DTStackHDataStack2.Children.Add(mTypeLabelTextBox);

                // Only IN_GROUND and SURFACE_MOUNT (any case) are mapped; anything else shows
                // "---".
                string MountingType = "---";
                switch (structureInfo.MountingType.ToUpper())
                {
                    case "IN_GROUND":
                        MountingType = "In-Ground";
                        break;
                    case "SURFACE_MOUNT":
                        MountingType = "Surface Mount";
                        break;
                }

                // The box is 100 wide by default and widened to 300 only for surface mount,
                // because that text also carries surfacing details. Example: type T and depth D
                // give "Surface Mount [Type: T, Depth: D]".
                string surfacingInfoString = string.Empty;
                double width = 100;
                if (MountingType == "Surface Mount")
                {
                    surfacingInfoString = string.Format("{0} [Type: {1}, Depth: {2}]", MountingType, structureInfo.SurfacingType, structureInfo.SurfacingDepth);
                    width = 300;
                }

                // The Text choice repeats the surface mount test above. Width comes from the local
                // variable, not the template, and content alignment is fixed to Left.
                TextBox mTypeTextBox = new TextBox
                {
                    Text = (MountingType == "Surface Mount") ? surfacingInfoString : MountingType,
                    BorderThickness = DT_MountingTypeTb.BorderThickness,
                    BorderBrush = DT_MountingTypeTb.BorderBrush,
                    FontWeight = DT_MountingTypeTb.FontWeight,
                    Width = width,
                    Height = DT_MountingTypeTb.Height,
                    Background = DT_MountingTypeTb.Background,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = DT_MountingTypeTb.VerticalContentAlignment,
                    Margin = DT_MountingTypeTb.Margin,
                    Padding = DT_MountingTypeTb.Padding,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsReadOnly = DT_MountingTypeTb.IsReadOnly,
                    IsTabStop = false
                };
                DTStackHDataStack2.Children.Add(mTypeTextBox);

                // The post material label and value are shown only for structures
                // (case-insensitive), and Hidden otherwise to keep row 2 aligned.
                TextBox postMaterialLabelText = new TextBox
                {
                    Text = DT_PostMaterialLblTb.Text,
                    BorderThickness = DT_PostMaterialLblTb.BorderThickness,
                    FontWeight = DT_PostMaterialLblTb.FontWeight,
                    Width = DT_PostMaterialLblTb.Width,
                    Height = DT_PostMaterialLblTb.Height,
                    Background = DT_PostMaterialLblTb.Background,
                    Margin = DT_PostMaterialLblTb.Margin,
                    VerticalContentAlignment = DT_PostMaterialLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_PostMaterialLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Visibility = structureInfo.ProductType.ToUpper() != "STRUCTURE" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsTabStop = false
                };

                DTStackHDataStack2.Children.Add(postMaterialLabelText);

                // Falls back to "Steel" only when PostMaterial is null or empty; a whitespace-only
                // value is shown as it is.
                string postMaterial = "Steel";
                if (!(structureInfo.PostMaterial is null) && structureInfo.PostMaterial != string.Empty) postMaterial = structureInfo.PostMaterial;
                TextBox postMaterialText = new TextBox
                {
                    Text = postMaterial,
                    BorderThickness = DT_PostMaterialTb.BorderThickness,
                    BorderBrush = DT_PostMaterialTb.BorderBrush,
                    FontWeight = DT_PostMaterialTb.FontWeight,
                    Width = DT_PostMaterialTb.Width,
                    HorizontalContentAlignment = DT_PostMaterialTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_PostMaterialTb.VerticalContentAlignment,
                    Margin = DT_PostMaterialTb.Margin,
                    IsReadOnly = DT_PostMaterialTb.IsReadOnly,
                    Padding = DT_PostMaterialTb.Padding,
                    Background = DT_PostMaterialTb.Background,
                    Visibility = structureInfo.ProductType.ToUpper() != "STRUCTURE" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsTabStop = false
                };

                DTStackHDataStack2.Children.Add(postMaterialText);

                DTMiddleStack.Children.Add(DTStackHDataStack2);

                // row 3
                StackPanel DTStackHDataStack3 = new StackPanel()
                {
                    Orientation = DT_Template_HDataStack3.Orientation,
                    Margin = DT_Template_HDataStack3.Margin
                };

                // Row 3 holds use zone and ADA counts, both Hidden for SITE_FURNISHINGS.
                TextBox useZoneLabelText = new TextBox
                {
                    Text = DT_UseZoneLblTb.Text,
                    BorderThickness = DT_UseZoneLblTb.BorderThickness,
                    FontWeight = DT_UseZoneLblTb.FontWeight,
                    Width = DT_UseZoneLblTb.Width,
                    Height = DT_UseZoneLblTb.Height,
                    Background = DT_UseZoneLblTb.Background,
                    VerticalContentAlignment = DT_UseZoneLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_UseZoneLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    Margin = DT_UseZoneLblTb.Margin,
                    IsTabStop = false
                };
                DTStackHDataStack3.Children.Add(useZoneLabelText);

                // Feet are rounded up with Math.Ceiling, and meters come from 0.3048 m per foot
                // rounded to 2 places. Example: width 20.4 and length 30 give 21' x 30' and 20.4 ×
                // 0.3048 = 6.21792 → 6.22, 30 × 0.3048 = 9.144 → 9.14, so the text is "21' x 30'
                // (6.22m x 9.14m)".
                TextBox useZoneText = new TextBox
                {
                    Text = string.Format("{0}' x {1}' ({2}m x {3}m)", Math.Ceiling(Convert.ToDouble(structureInfo.UseZoneWidth)), Math.Ceiling(Convert.ToDouble(structureInfo.UseZoneLength)), Math.Round((Convert.ToDouble(structureInfo.UseZoneWidth) * 0.3048), 2), Math.Round((Convert.ToDouble(structureInfo.UseZoneLength) * 0.3048), 2)),
                    BorderThickness = DT_UseZoneTb.BorderThickness,
                    BorderBrush = DT_UseZoneTb.BorderBrush,
                    FontWeight = DT_UseZoneTb.FontWeight,
                    Width = DT_UseZoneTb.Width,
                    Height = DT_UseZoneTb.Height,
                    Background = DT_UseZoneTb.Background,
                    HorizontalContentAlignment = DT_UseZoneTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_UseZoneTb.VerticalContentAlignment,
                    Margin = DT_UseZoneTb.Margin,
                    Padding = DT_UseZoneTb.Padding,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsReadOnly = DT_UseZoneTb.IsReadOnly,
                    IsTabStop = false
                };

                DTStackHDataStack3.Children.Add(useZoneText);

                TextBox adaCountLabelText = new TextBox
                {
                    Text = DT_ADACountsLblTb.Text,
                    BorderThickness = DT_ADACountsLblTb.BorderThickness,
                    FontWeight = DT_ADACountsLblTb.FontWeight,
                    Width = DT_ADACountsLblTb.Width,
                    Height = DT_ADACountsLblTb.Height,
                    Background = DT_ADACountsLblTb.Background,
                    VerticalContentAlignment = DT_ADACountsLblTb.VerticalContentAlignment,
                    IsHitTestVisible = DT_ADACountsLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    Margin = DT_ADACountsLblTb.Margin,
                    IsTabStop = false
                };
                DTStackHDataStack3.Children.Add(adaCountLabelText);

                // Five counts go in a fixed order; the one labelled GT shows the TC field.
                TextBox adaCountText = new TextBox
                {
                    Text = string.Format("EC: {0}, AC: {1}, RC: {2}, GC: {3}, GT: {4}", structureInfo.ADA_Counts.EC, structureInfo.ADA_Counts.AC, structureInfo.ADA_Counts.RC, structureInfo.ADA_Counts.GC, structureInfo.ADA_Counts.TC),
                    BorderThickness = DT_ADACountsTb.BorderThickness,
                    BorderBrush = DT_ADACountsTb.BorderBrush,
                    FontWeight = DT_ADACountsTb.FontWeight,
                    Width = DT_ADACountsTb.Width,
                    Height = DT_ADACountsTb.Height,
                    Background = DT_ADACountsTb.Background,
                    HorizontalContentAlignment = DT_ADACountsTb.HorizontalContentAlignment,
                    VerticalContentAlignment = DT_ADACountsTb.VerticalContentAlignment,
                    Margin = DT_ADACountsTb.Margin,
                    Padding = DT_ADACountsTb.Padding,
                    Visibility = structureInfo.ProductType.ToUpper() == "SITE_FURNISHINGS" ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible,
                    IsReadOnly = DT_ADACountsTb.IsReadOnly,
                    IsTabStop = false
                };
                DTStackHDataStack3.Children.Add(adaCountText);

                // Row 3 is finished; the colors row follows.
                DTMiddleStack.Children.Add(DTStackHDataStack3);

                // Swatches
                StackPanel dsSwatchesStack = new StackPanel()
                {
                    Orientation = SwatchesStack1.Orientation,
                    Margin = SwatchesStack1.Margin
                };

                // Swatch data defaults to structureInfo. A cached entry in the temporary
                // dictionary under StructureName|timestamp replaces it. This key uses
                // StructureName while structureKey below uses Header, so the two lookups can find
                // different entries. Both keys format timestamp with the current culture.
                DesignTabInformation tempDesignTab = structureInfo;
                string tempDesignTabKey = structureInfo.StructureName + "|" + timestamp.ToString();
                if (_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(tempDesignTabKey)) tempDesignTab = _MainWindow.PurchasesDesignTabDictionaryTemp[tempDesignTabKey];
                // GetColorSwatchesForDesignTab builds the swatch panel from the chosen data; the
                // 16 is passed through unchanged.
                StackPanel dsColorSwatches = GetColorSwatchesForDesignTab(tempDesignTab, 16);

                // The colors row is a label followed by a fixed-width wrap panel holding the
                // swatches.
                StackPanel ColorLabelText = new StackPanel()
                {
                    Orientation = DT_Template_ClrStack.Orientation,
                    Margin = DT_Template_ClrStack.Margin
                };

                TextBox swatchesLabelText = new TextBox
                {
                    Text = DT_ColorsLblTb.Text,
                    BorderThickness = DT_ColorsLblTb.BorderThickness,
                    FontWeight = DT_ColorsLblTb.FontWeight,
                    Padding = DT_ColorsLblTb.Padding,
                    MinWidth = DT_ColorsLblTb.MinWidth,
                    Width = DT_ColorsLblTb.Width,
                    Height = DT_ColorsLblTb.Height,
                    Background = DT_ColorsLblTb.Background,
                    HorizontalAlignment = DT_ColorsLblTb.HorizontalAlignment,
                    VerticalContentAlignment = DT_ColorsLblTb.VerticalContentAlignment,
                    VerticalAlignment = DT_ColorsLblTb.VerticalAlignment,
                    HorizontalContentAlignment = DT_ColorsLblTb.HorizontalContentAlignment,
                    IsReadOnly = DT_ColorsLblTb.IsReadOnly,
                    IsTabStop = false
                };

                ColorLabelText.Children.Add(swatchesLabelText);

                dsSwatchesStack.Children.Add(dsColorSwatches);
                // The wrap panel is 577 wide, so swatches that do not fit on one line move to the
                // next.
                WrapPanel swatchesSP = new WrapPanel() { Width = 577 };
                swatchesSP.Children.Add(dsSwatchesStack);
                ColorLabelText.Children.Add(swatchesSP);

                // With no swatches the whole colors row is Hidden rather than Collapsed, so the
                // pricing row keeps its position.
                if (dsColorSwatches.Children.Count == 0) 
                    ColorLabelText.Visibility = System.Windows.Visibility.Hidden;

                DTMiddleStack.Children.Add(ColorLabelText);

                // The pricing row reuses the DT_Template_ClrStack orientation and margin.
                StackPanel DTPricingStack = new StackPanel()
                {
                    Orientation = DT_Template_ClrStack.Orientation,
                    Margin = DT_Template_ClrStack.Margin
                };

                // In backorder mode even the label text becomes "---".
                TextBox retailPriceLabelText = new TextBox
                {
                    Text = (_BackorderPurchase != null) ? "---": DT_RetailPriceLblTb.Text,
                    BorderThickness = DT_RetailPriceLblTb.BorderThickness,
                    FontWeight = DT_RetailPriceLblTb.FontWeight,
                    Padding = DT_RetailPriceLblTb.Padding,
                    MinWidth = DT_RetailPriceLblTb.MinWidth,
                    Width = DT_RetailPriceLblTb.Width,
                    Height = DT_RetailPriceLblTb.Height,
                    Background = DT_RetailPriceLblTb.Background,
                    HorizontalAlignment = DT_RetailPriceLblTb.HorizontalAlignment,
                    VerticalContentAlignment = DT_RetailPriceLblTb.VerticalContentAlignment,
                    VerticalAlignment = DT_RetailPriceLblTb.VerticalAlignment,
                    HorizontalContentAlignment = DT_RetailPriceLblTb.HorizontalContentAlignment,
                    IsHitTestVisible = DT_RetailPriceLblTb.IsHitTestVisible,
                    IsReadOnly = true,
                    IsTabStop = false
                };

                DTPricingStack.Children.Add(retailPriceLabelText);

                // Counts are fetched with the same StructureName|timestamp key used for the swatch
                // lookup. Storing them on structureInfo means the registered data carries them
                // too.
                DesignTabDataCounts dtc = GetDesignTabCounts(structureInfo.StructureName + "|" + timestamp.ToString());
                structureInfo.DT_Counts = dtc;
                // The order matters. CurrentPrice is taken from dtc before dtc's retail price is
                // overwritten with "$0.00" in backorder mode. The same dtc object travels in both
                // button Tags below, so whatever reads it from there sees "$0.00" in that mode.
                structureInfo.CurrentPrice = (_BackorderPurchase != null) ? "---" : dtc.CurrentRetailPrice;
                if (_BackorderPurchase != null) dtc.CurrentRetailPrice = "$0.00";
                // The bill of materials comes from the counts object and is kept on structureInfo.
                structureInfo.BOM = dtc.BOM;

                // Shows structureInfo.CurrentPrice, or "---" in backorder mode. This box is also
                // handed to the viewer button through its Tag.
                TextBox retailPrice = new TextBox
                {
                    Text = (_BackorderPurchase != null) ? "---": structureInfo.CurrentPrice,
                    BorderThickness = DT_RetailPriceTb.BorderThickness,
                    FontWeight = DT_RetailPriceTb.FontWeight,
                    Padding = DT_RetailPriceTb.Padding,
                    MinWidth = DT_RetailPriceTb.MinWidth,
                    Width = DT_RetailPriceTb.Width,
                    Height = DT_RetailPriceTb.Height,
                    Background = DT_RetailPriceTb.Background,
                    HorizontalAlignment = DT_RetailPriceTb.HorizontalAlignment,
                    VerticalContentAlignment = DT_RetailPriceTb.VerticalContentAlignment,
                    VerticalAlignment = DT_RetailPriceTb.VerticalAlignment,
                    HorizontalContentAlignment = DT_RetailPriceTb.HorizontalContentAlignment,
                    IsReadOnly = DT_RetailPriceTb.IsReadOnly,
                    IsTabStop = false
                };

                DTPricingStack.Children.Add(retailPrice);

                // The price override row is only built outside backorder mode. It is visible only
                // to users whose UserClass is "Quavivan"; for everyone else it is hidden but still
                // takes its space.
                if (_BackorderPurchase == null)
                {
                    Brush bc1 = Converter.GetBrushFromHexString("#FF2AAAEA");
                    Brush bc2 = Converter.GetBrushFromHexString("#FF0080C0");

                    // Label and value share the bc2 foreground; the label text comes from the
                    // template.
                    TextBox priceOverrideLabelText = new TextBox
                    {
                        Text = DT_PriceOverrideLblTb.Text,
                        BorderThickness = DT_PriceOverrideLblTb.BorderThickness,
                        FontWeight = DT_PriceOverrideLblTb.FontWeight,
                        Padding = DT_PriceOverrideLblTb.Padding,
                        MinWidth = DT_PriceOverrideLblTb.MinWidth,
                        Width = DT_PriceOverrideLblTb.Width,
                        Height = DT_PriceOverrideLblTb.Height,
                        Foreground = bc2,
                        Background = DT_PriceOverrideLblTb.Background,
                        HorizontalAlignment = DT_PriceOverrideLblTb.HorizontalAlignment,
                        VerticalContentAlignment = DT_PriceOverrideLblTb.VerticalContentAlignment,
                        VerticalAlignment = DT_PriceOverrideLblTb.VerticalAlignment,
                        HorizontalContentAlignment = DT_PriceOverrideLblTb.HorizontalContentAlignment,
                        IsHitTestVisible = DT_PriceOverrideLblTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };

                    DTPricingStack.Children.Add(priceOverrideLabelText);

                    if (_MainWindow.UserInformation.UserClass != "Quavivan")
                        priceOverrideLabelText.Visibility = System.Windows.Visibility.Hidden;

                    // Sums every override amount of the design tab; an empty list leaves 0.00.
                    // Example: overrides of 25.5 and -10 give 15.5.
                    double od = 0.00;
                    foreach (PricingOverride po in dtc.PricingOverrides)
                    {
                        od += po.Override;
                    }

                    // The sum is shown as currency text by
                    // Utilities.StringUtilities.ConvertToCurrencyText.
                    TextBox priceOverride = new TextBox
                    {
                        Text = Utilities.StringUtilities.ConvertToCurrencyText(od),
                        BorderThickness = DT_PriceOverrideTb.BorderThickness,
                        FontWeight = DT_PriceOverrideTb.FontWeight,
                        Padding = DT_PriceOverrideTb.Padding,
                        MinWidth = DT_PriceOverrideTb.MinWidth,
                        Width = DT_PriceOverrideTb.Width,
                        Height = DT_PriceOverrideTb.Height,
                        Foreground = bc2,
                        Background = DT_PriceOverrideTb.Background,
                        HorizontalAlignment = DT_PriceOverrideTb.HorizontalAlignment,
                        VerticalContentAlignment = DT_PriceOverrideTb.VerticalContentAlignment,
                        VerticalAlignment = DT_PriceOverrideTb.VerticalAlignment,
                        HorizontalContentAlignment = DT_PriceOverrideTb.HorizontalContentAlignment,
                        IsReadOnly = DT_PriceOverrideTb.IsReadOnly,
                        IsTabStop = false
                    };

                    DTPricingStack.Children.Add(priceOverride);

                    if (_MainWindow.UserInformation.UserClass != "Quavivan")
                        priceOverride.Visibility = System.Windows.Visibility.Hidden;
                }

                // LockPrice is always recomputed from CurrentPriceValue, replacing any "---"
                // written in the lock state branch. The formatter here is StringHelper.Numbers,
                // not the one used for the override total.
                structureInfo.LockPrice = StringHelper.Numbers.ConvertToCurrencyText(structureInfo.CurrentPriceValue);
                string lockPriceString = structureInfo.LockPrice;
                // This box is created for every product type but added to the tree only for
                // "Structure". It is still passed in the viewer button's Tag for any product type.
                TextBox lockedPriceText = new TextBox
                {
                    Text = (_BackorderPurchase != null) ? "---": lockPriceString,
                    BorderThickness = DT_LockPriceTb.BorderThickness,
                    FontWeight = DT_LockPriceTb.FontWeight,
                    Padding = DT_LockPriceTb.Padding,
                    MinWidth = DT_LockPriceTb.MinWidth,
                    Width = DT_LockPriceTb.Width,
                    Height = DT_LockPriceTb.Height,
                    Background = DT_LockPriceTb.Background,
                    HorizontalAlignment = DT_LockPriceTb.HorizontalAlignment,
                    VerticalContentAlignment = DT_LockPriceTb.VerticalContentAlignment,
                    VerticalAlignment = DT_LockPriceTb.VerticalAlignment,
                    HorizontalContentAlignment = DT_LockPriceTb.HorizontalContentAlignment,
                    IsReadOnly = DT_LockPriceTb.IsReadOnly,
                    IsTabStop = false
                };

                // Exact, case-sensitive match, as for the lock state controls in row 1.
                if (structureInfo.ProductType == "Structure")
                {
                    TextBox lockedPriceLabelText = new TextBox
                    {
                        Text = (_BackorderPurchase != null) ? "---": DT_LockPriceLblTb.Text,
                        BorderThickness = DT_LockPriceLblTb.BorderThickness,
                        FontWeight = DT_LockPriceLblTb.FontWeight,
                        Padding = DT_LockPriceLblTb.Padding,
                        MinWidth = DT_LockPriceLblTb.MinWidth,
                        Width = DT_LockPriceLblTb.Width,
                        Height = DT_LockPriceLblTb.Height,
                        Background = DT_LockPriceLblTb.Background,
                        HorizontalAlignment = DT_LockPriceLblTb.HorizontalAlignment,
                        VerticalContentAlignment = DT_LockPriceLblTb.VerticalContentAlignment,
                        VerticalAlignment = DT_LockPriceLblTb.VerticalAlignment,
                        HorizontalContentAlignment = DT_LockPriceLblTb.HorizontalContentAlignment,
                        IsHitTestVisible = DT_LockPriceLblTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };

                    DTPricingStack.Children.Add(lockedPriceLabelText);
                    DTPricingStack.Children.Add(lockedPriceText);
                }

                // The lock date box shows structureInfo.LockDate, which is "---" whenever the lock
                // state above was not "LOCKED".
                if (structureInfo.ProductType == "Structure")
                {
                    TextBox lockDateLabelText = new TextBox
                    {
                        Text = DT_LockDateLblTb.Text,
                        BorderThickness = DT_LockDateLblTb.BorderThickness,
                        FontWeight = DT_LockDateLblTb.FontWeight,
                        Padding = DT_LockDateLblTb.Padding,
                        MinWidth = DT_LockDateLblTb.MinWidth,
                        Width = DT_LockDateLblTb.Width,
                        Height = DT_LockDateLblTb.Height,
                        Background = DT_LockDateLblTb.Background,
                        HorizontalAlignment = DT_LockDateLblTb.HorizontalAlignment,
                        VerticalContentAlignment = DT_LockDateLblTb.VerticalContentAlignment,
                        VerticalAlignment = DT_LockDateLblTb.VerticalAlignment,
                        HorizontalContentAlignment = DT_LockDateLblTb.HorizontalContentAlignment,
                        IsHitTestVisible = DT_LockDateLblTb.IsHitTestVisible,
                        IsReadOnly = true,
                        IsTabStop = false
                    };

                    DTPricingStack.Children.Add(lockDateLabelText);

                    TextBox lockDateText = new TextBox
                    {
                        Text = structureInfo.LockDate,
                        BorderThickness = DT_LockDateTb.BorderThickness,
                        FontWeight = DT_LockDateTb.FontWeight,
                        Padding = DT_LockDateTb.Padding,
                        MinWidth = DT_LockDateTb.MinWidth,
                        Width = DT_LockDateTb.Width,
                        Height = DT_LockDateTb.Height,
                        Background = DT_LockDateTb.Background,
                        HorizontalAlignment = DT_LockDateTb.HorizontalAlignment,
                        VerticalContentAlignment = DT_LockDateTb.VerticalContentAlignment,
                        VerticalAlignment = DT_LockDateTb.VerticalAlignment,
                        HorizontalContentAlignment = DT_LockDateTb.HorizontalContentAlignment,
                        IsReadOnly = DT_LockDateTb.IsReadOnly,
                        IsTabStop = false
                    };

                    DTPricingStack.Children.Add(lockDateText);
                }

                DTMiddleStack.Children.Add(DTPricingStack);

                // An empty panel with zero margin is added as the last child of the middle column.
                StackPanel outerDTEndingStack = new StackPanel()
                {
                    Orientation = DT_Template_ClrStack.Orientation,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                DTMiddleStack.Children.Add(outerDTEndingStack);

                // Nesting order: the border with the image, then the middle column, side by side
                // in DTImageStack.
                DTImageStack.Children.Add(DTMiddleStack);
                // The right-hand column stacks three icon buttons with text labels: bill of
                // materials, open in viewer and color report.
                StackPanel imageButtonStack = new StackPanel()
                {
                    Orientation = DT_Button_Stack.Orientation,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(70, 0, 0, 0)
                };
                StackPanel bomButtonSP = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                // Tag holds structureInfo and dtc in that order. Because it holds a reference to
                // dtc, the DesignTabName, StructureNumber and KCDFilename set just after this are
                // already present when the button is clicked.
                Button bomButton = new Button()
                {
                    Content = "\uE700",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    FontWeight = System.Windows.FontWeights.Normal,
                    Width = GrayBtnTemplateBtn.Width,
                    Height = GrayBtnTemplateBtn.Height,
                    Margin = new Thickness(0, 0, 0, 0),
                    Style = GrayBtnTemplateBtn.Style,
                    Tag = new List<object> { structureInfo, dtc }
                };
                dtc.DesignTabName = structureInfo.StructureName;
                dtc.StructureNumber = structureInfo.StructureNumber;
                // KCDFileName is the window's value at build time; later changes to it do not
                // reach this dtc.
                dtc.KCDFilename = KCDFileName;

                bomButton.Click += InfoButton_Click;
                bomButtonSP.Children.Add(bomButton);

                Label bomLabel = new Label()
                {
                    Content = "Bill of Materials",
                    Background = Brushes.Transparent,
                    Foreground = Brushes.Black,
                    FontSize = 14,
                    FontWeight = FontWeights.Normal
                };
                bomButtonSP.Children.Add(bomLabel);

                imageButtonStack.Children.Add(bomButtonSP);

                // Registration key built from Header and timestamp. The same string becomes
                // dtc.key, the dictionary key and, through the format at the panel Tag, the tab's
                // Tag.
                string structureKey = string.Format("{0}|{1}", structureInfo.Header, timestamp);
                StackPanel viewDesignTabSP = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 2, 0, 0)
                };

                dtc.key = structureKey;
                // Tag bundles dtc with this tab's own image, swatch stack, retail price box, lock
                // price box and BOM button, so the click reaches these exact objects without
                // searching the tree. Anything that reads the list by position depends on this
                // order.
                Button viewDesignTabButton = new Button()
                {
                    Content = "\uE11A",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    FontWeight = System.Windows.FontWeights.Normal,
                    Width = GrayBtnTemplateBtn.Width,
                    Height = GrayBtnTemplateBtn.Height,
                    Margin = new Thickness(0, 0, 0, 0),
                    Style = GrayBtnTemplateBtn.Style,
                    Tag = new List<object> { dtc, DesignTabImage, dsSwatchesStack, retailPrice, lockedPriceText, bomButton }
                };
                // PVButton_Click is attached per button; each button carries its own tab's objects
                // through its Tag.
                viewDesignTabButton.Click += PVButton_Click;
                viewDesignTabSP.Children.Add(viewDesignTabButton);

                Label ViewDesignTabLabel = new Label()
                {
                    Content = "Open w/ PlayViewer",
                    Background = Brushes.Transparent,
                    Foreground = Brushes.Black,
                    FontSize = 14,
                    FontWeight = FontWeights.Normal
                };
                viewDesignTabSP.Children.Add(ViewDesignTabLabel);
                imageButtonStack.Children.Add(viewDesignTabSP);

                StackPanel viewReportSP = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                // Unlike the other two buttons, this Tag is structureInfo alone, and a tooltip is
                // set.
                Button viewReportButton = new Button()
                {
                    Content = "\uE790",
                    FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"),
                    FontWeight = System.Windows.FontWeights.Normal,
                    Width = GrayBtnTemplateBtn.Width,
                    Height = GrayBtnTemplateBtn.Height,
                    Margin = new Thickness(0, 0, 0, 0),
                    Style = GrayBtnTemplateBtn.Style,
                    ToolTip = "Color Report",
                    Tag = structureInfo
                };

                // ColorReportBtn_Click gets this tab's data through the sender's Tag.
                viewReportButton.Click += ColorReportBtn_Click;
                viewReportSP.Children.Add(viewReportButton);

                Label mylabel3 = new Label()
                {
                    Content = "Color Report",
                    Background = Brushes.Transparent,
                    Foreground = Brushes.Black,
                    FontSize = 14,
                    FontWeight = FontWeights.Normal
                };
                viewReportSP.Children.Add(mylabel3);
                imageButtonStack.Children.Add(viewReportSP);

                // The data column is added before the button column. Both land in the grid's
                // single cell, with the button column drawn above and pinned right.
                grid.Children.Add(DTImageStack);
                grid.Children.Add(imageButtonStack);
                DesignTabContent.Children.Add(grid);

                // Same text as structureKey, so the panel's Tag, dtc.key, structureInfo.Tag and
                // the dictionary key all match.
                OuterDesignTabStack.Tag = string.Format("{0}|{1}", structureInfo.Header, timestamp);
                // Content is added after the header, giving the header-above-body order.
                OuterDesignTabStack.Children.Add(DesignTabContent);

                //Add tag to structure.Header 
                structureInfo.Tag = OuterDesignTabStack.Tag.ToString();

                // The panel is appended to the window only after it is fully built, in the same
                // order as purchase.Detail.
                PurchaseDataStack.Children.Add(OuterDesignTabStack);

                // Three cases. If the key is in neither dictionary, structureInfo is added as it
                // is. If it is only in the temporary dictionary, its color scheme, component list
                // and byte array are copied over first and then it is added. If it is already in
                // the main dictionary, nothing is stored, so the first registration stays. These
                // checks keep Dictionary.Add from throwing on a duplicate key.
                if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(structureKey) && !_MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(structureKey))
                {
                    _MainWindow.PurchasesDesignTabDictionary.Add(structureKey, structureInfo);
                }
                else
                if (!_MainWindow.PurchasesDesignTabDictionary.ContainsKey(structureKey) && _MainWindow.PurchasesDesignTabDictionaryTemp.ContainsKey(structureKey))
                {
                    // Only these three members come from the cached entry. Counts, prices, lock
                    // data and Tag stay as computed in this pass.
                    structureInfo.DesignTabColorScheme = _MainWindow.PurchasesDesignTabDictionaryTemp[structureKey].DesignTabColorScheme;
                    structureInfo.DesignTabComponentList = _MainWindow.PurchasesDesignTabDictionaryTemp[structureKey].DesignTabComponentList;
                    structureInfo.ByteArray = _MainWindow.PurchasesDesignTabDictionaryTemp[structureKey].ByteArray;
                    _MainWindow.PurchasesDesignTabDictionary.Add(structureKey, structureInfo);
                }
            }
        }
    }
}

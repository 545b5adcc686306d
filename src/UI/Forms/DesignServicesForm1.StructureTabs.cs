/*
 * Builds one "Structure N" tab in the manual-entry tab control, holding combo boxes and text boxes
 * for one structure's settings, and prefills them when a DesignTabData is given. Most controls
 * copy their size and style from the form's S1... controls, so every tab matches the first
 * structure's layout. Each input is stored in a StructureStackData together with its Border and
 * row panel, and that object becomes the TabItem's Tag, which is how other code finds this tab's
 * controls. The system type combo gets Cb_SelectionChanged only after all initial selections are
 * set. That handler reads the post material row from the combo's Tag and passes it to
 * TriggerSystemTypeChanges.
 */
using PlayDesignerData.COLOR;
using PurchaseManager.DataStructures;
using PurchaseManager.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm1.xaml
    /// </summary>
    public partial class DesignServicesForm1 : Window
    {
        /// <summary>
        /// Builds the controls for structure tab number i and appends the tab to
        /// ManualEntryStructureTabControl. With dtd null, every combo box is left unselected, the
        /// text boxes are empty and the surfacing depth row stays hidden. With dtd given, each
        /// combo is preselected by looking up the display text in its freshly loaded items. The
        /// layout is a left and a right column side by side, then a surfacing row, then a color
        /// scheme and notes row, all stacked in a panel 176 high.
        /// </summary>
        private void CreateTabItemInTabControl(int i, DesignTabData dtd)
        {
            // Collects every input, its Border and its row panel as they are built; it ends up in
            // the TabItem's Tag, so it is the only handle other code gets to this tab's controls.
            StructureStackData structurestackData = new StructureStackData();

            // One transparent brush is shared by every Border built here, so no field shows an
            // outline when the tab is created.
            Brush brush = Brushes.Transparent;
            // Holds the combo boxes that get Cb_SelectionChanged at the end; only the system type
            // combo is added, so only it reaches that handler.
            List<ComboBox> comboBoxes = new List<ComboBox>();

            // Fixed height of 176 for the whole tab content; the left column below is fixed at
            // 109.
            StackPanel provideDataStackPanel = new StackPanel { Height = 176 };
            StackPanel horizontalPanelForStackAndUPStack = new StackPanel { Orientation = Orientation.Horizontal };

            // start for left stack (vertical)
            StackPanel leftSidePanelStack = new StackPanel { Height = 109, Background = Brushes.Transparent }; // important
            // Each field row is a horizontal panel of a label followed by a bordered input; rows
            // in the left column get a 5-pixel left and top margin.
            StackPanel horizontalPanelForPostMaterial = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // The label is a TextBox that is neither a tab stop nor hit-test visible, so the user
            // can't focus or edit it; its text, size and style are copied from S1PostMaterialLbl.
            TextBox postMaterialLbl = new TextBox { Text = S1PostMaterialLbl.Text, BorderThickness = S1PostMaterialLbl.BorderThickness, FontWeight = S1PostMaterialLbl.FontWeight, Width = S1PostMaterialLbl.Width, Height = S1PostMaterialLbl.Height, IsTabStop = false, Background = S1PostMaterialLbl.Background, VerticalContentAlignment = S1PostMaterialLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1PostMaterialLbl.Padding };
            horizontalPanelForPostMaterial.Children.Add(postMaterialLbl);
            // adding combobox here
            ComboBox postMaterialCb = new ComboBox { BorderThickness = S1PostMaterialCb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1PostMaterialCb.Width, Height = S1PostMaterialCb.Height, Margin = S1PostMaterialCb.Margin, HorizontalContentAlignment = S1PostMaterialCb.HorizontalContentAlignment, VerticalContentAlignment = S1PostMaterialCb.VerticalContentAlignment, SelectedIndex = -1 };
            // Items must be loaded before the selection lookup below, because
            // GetComboBoxIndexForValue searches this combo's items.
            GetComboBoxItemsFromDatabase("PostMaterial", postMaterialCb);
            if (dtd != null)
            {
                // Post material is matched using the stored value as it is, without the
                // enum-to-text conversion that system type, age range and install type need.
                postMaterialCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.PostMaterial, postMaterialCb);
            }

            // The combo sits inside a Border that takes the template's size and margin; the Border
            // is kept in the stack data along with the combo.
            Border postMaterialBorder = new Border { Child = postMaterialCb, BorderThickness = S1PostMaterialBorder.BorderThickness, BorderBrush = brush, Width = S1PostMaterialBorder.Width, Height = S1PostMaterialBorder.Height, Margin = S1PostMaterialBorder.Margin };
            horizontalPanelForPostMaterial.Children.Add(postMaterialBorder);

            structurestackData.PostMaterialCb = postMaterialCb;
            structurestackData.PostMaterialBorder = postMaterialBorder;
            structurestackData.PostMaterialStack = horizontalPanelForPostMaterial;

            //start for system type
            StackPanel horizontalPanelForSystemType = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // The text is fixed to "System Type" instead of being copied from S1SystemTypeLbl,
            // although the rest of that label's styling is still copied.
            TextBox systemTypeLbl = new TextBox { Text = "System Type", BorderThickness = S1SystemTypeLbl.BorderThickness, FontWeight = S1SystemTypeLbl.FontWeight, Width = S1SystemTypeLbl.Width, Height = S1SystemTypeLbl.Height, IsTabStop = false, Background = S1SystemTypeLbl.Background, VerticalContentAlignment = S1SystemTypeLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1SystemTypeLbl.Padding };
            horizontalPanelForSystemType.Children.Add(systemTypeLbl);
            ComboBox systemTypeCb = new ComboBox { BorderThickness = S1SystemTypeCb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1SystemTypeCb.Width, Height = S1SystemTypeCb.Height, Margin = S1SystemTypeCb.Margin, HorizontalContentAlignment = S1SystemTypeCb.HorizontalContentAlignment, VerticalContentAlignment = S1SystemTypeCb.VerticalContentAlignment, SelectedIndex = -1 };
            GetComboBoxItemsFromDatabase("SystemType", systemTypeCb);
            if (dtd != null)
            {
                // System type is stored as an enum, so it is first turned into its friendly text,
                // because the combo items and the lookup both work on text.
                var systemTypeCbText = StringUtilities.ConvertEnumSystemTypeToFriendlyPR(dtd.SystemType);
                systemTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(systemTypeCbText, systemTypeCb);
            }
            // The post material row is parked in Tag; Cb_SelectionChanged reads it back and hands
            // it to TriggerSystemTypeChanges when the system type changes.
            systemTypeCb.Tag = horizontalPanelForPostMaterial;
            // Only collected here; the handler is attached after the tab is built, so the
            // preselection above does not trigger it.
            comboBoxes.Add(systemTypeCb);
            Border systemTypeBorder = new Border { Child = systemTypeCb, BorderThickness = S1SystemTypeBorder.BorderThickness, BorderBrush = brush, Width = S1SystemTypeBorder.Width, Height = S1SystemTypeBorder.Height, Margin = S1SystemTypeBorder.Margin };
            horizontalPanelForSystemType.Children.Add(systemTypeBorder);
            structurestackData.SystemTypeCb = systemTypeCb;
            structurestackData.SystemTypeBorder = systemTypeBorder;
            structurestackData.SystemTypeStack = horizontalPanelForSystemType;
            //end for system types
            //start for age range
            leftSidePanelStack.Children.Add(horizontalPanelForSystemType);
            // Post material is built first, but system type is added to the left column first, so
            // system type shows above post material.
            leftSidePanelStack.Children.Add(horizontalPanelForPostMaterial);
            StackPanel horizontalPanelForAgeRange = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            TextBox ageRangeLbl = new TextBox { Text = S1AgeRangeLbl.Text, BorderThickness = S1AgeRangeLbl.BorderThickness, FontWeight = S1AgeRangeLbl.FontWeight, Width = S1AgeRangeLbl.Width, Height = S1AgeRangeLbl.Height, IsTabStop = false, Background = S1AgeRangeLbl.Background, VerticalContentAlignment = S1AgeRangeLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1AgeRangeLbl.Padding };
            horizontalPanelForAgeRange.Children.Add(ageRangeLbl);
            // The margin is fixed at zero instead of being copied from S1AgeRangeCb as the other
            // combos do.
            ComboBox ageRangeCb = new ComboBox { BorderThickness = S1AgeRangeCb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1AgeRangeCb.Width, Height = S1AgeRangeCb.Height, Margin = new Thickness(0, 0, 0, 0), HorizontalContentAlignment = S1AgeRangeCb.HorizontalContentAlignment, VerticalContentAlignment = S1AgeRangeCb.VerticalContentAlignment, SelectedIndex = -1 };
            GetComboBoxItemsFromDatabase("AgeRange", ageRangeCb);
            if (dtd != null)
            {
                var ageRangeComboboxText = StringUtilities.ConvertEnumAgeRangeToFriendly(dtd.AgeRange);
                // The combo items carry a unit, so one is appended: exactly "6-23" gets " Months"
                // and every other friendly range gets " Years"; for example "6-23" is looked up as
                // "6-23 Months".
                var years = ageRangeComboboxText == "6-23" ? " Months" : " Years";
                ageRangeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue($"{ageRangeComboboxText}" + years, ageRangeCb);
            }
            Border ageRangeBorder = new Border { Child = ageRangeCb, BorderThickness = S1AgeRangeBorder.BorderThickness, BorderBrush = brush, Width = S1AgeRangeBorder.Width, Height = S1AgeRangeBorder.Height, Margin = S1AgeRangeBorder.Margin };
            horizontalPanelForAgeRange.Children.Add(ageRangeBorder);

            structurestackData.AgeRangeCb = ageRangeCb;
            structurestackData.AgeRangeBorder = ageRangeBorder;
            structurestackData.AgeRangeStack = horizontalPanelForAgeRange;
            leftSidePanelStack.Children.Add(horizontalPanelForAgeRange);
            //end for agerange
            horizontalPanelForStackAndUPStack.Children.Add(leftSidePanelStack);
            // right sidepanel start
            StackPanel rightSidePanel = new StackPanel { Margin = new Thickness(10, 5, 0, 0) };
            // This first row of the right column has no top margin, because the right panel itself
            // already has a top margin of 5; the later rows each add 5.
            StackPanel horizontalPanelForInstallType = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            TextBox installTypeLbl = new TextBox { Text = S1InstallTypeLbl.Text, BorderThickness = S1InstallTypeLbl.BorderThickness, FontWeight = S1InstallTypeLbl.FontWeight, Width = S1InstallTypeLbl.Width, Height = S1InstallTypeLbl.Height, IsTabStop = false, Background = S1InstallTypeLbl.Background, VerticalContentAlignment = S1InstallTypeLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1InstallTypeLbl.Padding };
            horizontalPanelForInstallType.Children.Add(installTypeLbl);

            ComboBox installTypeCb = new ComboBox { BorderThickness = S1InstallTypeCb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1InstallTypeCb.Width, Height = S1InstallTypeCb.Height, Margin = S1InstallTypeCb.Margin, HorizontalContentAlignment = S1InstallTypeCb.HorizontalContentAlignment, VerticalContentAlignment = S1InstallTypeCb.VerticalContentAlignment, SelectedIndex = -1 };
            GetComboBoxItemsFromDatabase("InstallType", installTypeCb);
            if (dtd != null)
            {
                // Installation type is also stored as an enum and is converted to friendly text
                // before the lookup, the same as system type.
                var installComboboxText = StringUtilities.ConvertEnumInstallationTypeToFriendly(dtd.InstallationType);
                installTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(installComboboxText, installTypeCb);
            }
            Border installTypeBorder = new Border { Child = installTypeCb, BorderThickness = S1InstallTypeBorder.BorderThickness, BorderBrush = brush, Width = S1InstallTypeBorder.Width, Height = S1InstallTypeBorder.Height, Margin = S1InstallTypeBorder.Margin };
            horizontalPanelForInstallType.Children.Add(installTypeBorder);

            structurestackData.InstallTypeCb = installTypeCb;
            structurestackData.InstallTypeBorder = installTypeBorder;
            structurestackData.InstallTypeStack = horizontalPanelForInstallType;
            //end for install type
            rightSidePanel.Children.Add(horizontalPanelForInstallType);
            //start for utilization zone
            StackPanel horizontalPanelForUtilizationZone = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            TextBox utlizationZoneLbl = new TextBox { Text = S1UZLbl.Text, BorderThickness = S1UZLbl.BorderThickness, FontWeight = S1UZLbl.FontWeight, Width = S1UZLbl.Width, Height = S1UZLbl.Height, IsTabStop = false, Background = S1UZLbl.Background, VerticalContentAlignment = S1UZLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1UZLbl.Padding };
            horizontalPanelForUtilizationZone.Children.Add(utlizationZoneLbl);

            //start for width and length
            StackPanel utilizationZoneStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
            // The width-by-length editor uses fixed sizes rather than a template control: a grey
            // "W" tag, the width box, a grey "x", a grey "L" tag, then the length box.
            var useZoneWidthText = new TextBox { Text = "W", BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, Width = 17, Height = 26, IsTabStop = false, Background = Brushes.LightGray, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, IsHitTestVisible = false, Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0) };
            utilizationZoneStackPanel.Children.Add(useZoneWidthText);
            // The width and length boxes are not tab stops, so Tab skips them, while the budget
            // and notes boxes are.
            var utilizationZoneWidth = new TextBox { BorderThickness = new Thickness(1), BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = 100, Height = 26, IsTabStop = false, Background = Brushes.Transparent, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(3, 0, 0, 0) };
            utilizationZoneStackPanel.Children.Add(utilizationZoneWidth);
            // The stored width string is copied directly, with no parsing or checking here; the
            // same holds for length and budget.
            if (dtd != null)
                utilizationZoneWidth.Text = dtd.UseZoneWidth;
            var multiple = new TextBox { Text = "x", BorderThickness = new Thickness(0), Foreground = Brushes.Gray, FontWeight = FontWeights.Normal, Width = 15, Height = 26, IsTabStop = false, Background = Brushes.Transparent, VerticalContentAlignment = VerticalAlignment.Center, IsHitTestVisible = false, Padding = new Thickness(3, 0, 0, 0) };
            utilizationZoneStackPanel.Children.Add(multiple);
            var utilizationZoneLengthText = new TextBox { Text = "L", BorderThickness = new Thickness(0), FontWeight = FontWeights.Normal, Width = 17, Height = 26, IsTabStop = false, Background = Brushes.LightGray, VerticalContentAlignment = VerticalAlignment.Center, HorizontalContentAlignment = HorizontalAlignment.Center, IsHitTestVisible = false, Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0) };
            utilizationZoneStackPanel.Children.Add(utilizationZoneLengthText);
            var utilizationZoneLength = new TextBox
            { BorderThickness = new Thickness(1), BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = 101, Height = 26, IsTabStop = false, Background = Brushes.Transparent, VerticalContentAlignment = VerticalAlignment.Center, Padding = new Thickness(3, 0, 0, 0) };
            utilizationZoneStackPanel.Children.Add(utilizationZoneLength);
            if (dtd != null)
                utilizationZoneLength.Text = dtd.UseZoneLength;
            // 15 * 17 = 255 wide. The children add up to 17 + 100 + 15 + 17 + 101 = 250, and the
            // 2-pixel border on each side brings that to 254, leaving one pixel spare.
            Border useZoneBorder = new Border { Child = utilizationZoneStackPanel, BorderThickness = new Thickness(2), BorderBrush = brush, Width = 15 * 17, Height = 30, Margin = new Thickness(5, 0, 0, 0) };
            horizontalPanelForUtilizationZone.Children.Add(useZoneBorder);
            //end for width and length
            structurestackData.UZWidthTb = utilizationZoneWidth;
            // Both boxes are stored separately, but the single use zone border wraps the whole W x
            // L panel rather than either box.
            structurestackData.UZLengthTb = utilizationZoneLength;
            structurestackData.UseZoneBorder = useZoneBorder;
            structurestackData.UseZoneStack = horizontalPanelForUtilizationZone;
            //end for utilization zone
            rightSidePanel.Children.Add(horizontalPanelForUtilizationZone);

            // start for budget
            StackPanel horizontalPanelForBudget = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // The budget label copies all of its styling, including its text, from
            // S1StructureBudgetLbl.
            TextBox budgetLbl = new TextBox { Text = S1StructureBudgetLbl.Text, BorderThickness = S1StructureBudgetLbl.BorderThickness, FontWeight = S1StructureBudgetLbl.FontWeight, Width = S1StructureBudgetLbl.Width, Height = S1StructureBudgetLbl.Height, IsTabStop = false, Background = S1StructureBudgetLbl.Background, VerticalContentAlignment = S1StructureBudgetLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1StructureBudgetLbl.Padding };
            horizontalPanelForBudget.Children.Add(budgetLbl);
            // Unlike the use zone boxes, the budget box is a tab stop.
            TextBox budgetTb = new TextBox { BorderThickness = S1StructureBudgetTb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1StructureBudgetTb.Width, Height = S1StructureBudgetTb.Height, IsTabStop = true, Background = Brushes.Transparent, VerticalContentAlignment = S1StructureBudgetTb.VerticalContentAlignment, Padding = S1StructureBudgetTb.Padding, Margin = S1StructureBudgetTb.Margin };

            if (dtd != null)
                budgetTb.Text = dtd.Budget;
            Border budgetBorder = new Border { Child = budgetTb, BorderThickness = S1StructureBudgetBorder.BorderThickness, BorderBrush = brush, Width = S1StructureBudgetBorder.Width, Height = S1StructureBudgetBorder.Height, Margin = S1StructureBudgetBorder.Margin };

            horizontalPanelForBudget.Children.Add(budgetBorder);

            structurestackData.BudgetTb = budgetTb;
            structurestackData.BudgetBorder = budgetBorder;
            structurestackData.BudgetStack = horizontalPanelForBudget;
            rightSidePanel.Children.Add(horizontalPanelForBudget);
            //end for budget
            horizontalPanelForStackAndUPStack.Children.Add(rightSidePanel);
            //right side panel end
            provideDataStackPanel.Children.Add(horizontalPanelForStackAndUPStack);
            //start serfacing type  stackpanel
            StackPanel horizontalPanelForSurfacingType = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 0, 5), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // The surfacing labels force a border thickness of 0 instead of taking it from the
            // template.
            TextBox surfacingTypeLbl = new TextBox { Text = "Surfacing Type", BorderThickness = new Thickness(0), FontWeight = S1SurfacingTypeLbl.FontWeight, Width = S1SurfacingTypeLbl.Width, Height = S1SurfacingTypeLbl.Height, IsTabStop = false, Background = S1SurfacingTypeLbl.Background, VerticalContentAlignment = S1SurfacingTypeLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1SurfacingTypeLbl.Padding, Margin = S1SurfacingTypeLbl.Margin };
            horizontalPanelForSurfacingType.Children.Add(surfacingTypeLbl);
            ComboBox surfacingTypeCb = new ComboBox { BorderThickness = new Thickness(0), BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1SurfacingTypeCb.Width, Height = S1SurfacingTypeCb.Height, Margin = S1SurfacingTypeCb.Margin, HorizontalContentAlignment = S1SurfacingTypeCb.HorizontalContentAlignment, VerticalContentAlignment = S1SurfacingTypeCb.VerticalContentAlignment };
            // The handler is subscribed before the items are loaded and before the preselection.
            // So when dtd supplies a matching value, SurfacingTypeCb_SelectionChanged can run
            // inside this method before the Tag holding the depth controls is set.
            surfacingTypeCb.SelectionChanged += SurfacingTypeCb_SelectionChanged;
            GetComboBoxItemsFromDatabase("SurfacingType", surfacingTypeCb);

            if (dtd != null)
            {
                surfacingTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.SurfacingType, surfacingTypeCb);
            }

            // The border takes its size from S1SurfacingTypeBorder, while the combo inside keeps a
            // zero border thickness.
            Border surfacingTypeBorder = new Border { Child = surfacingTypeCb, BorderThickness = S1SurfacingTypeBorder.BorderThickness, BorderBrush = brush, Width = S1SurfacingTypeBorder.Width, Height = S1SurfacingTypeBorder.Height, Margin = S1SurfacingTypeBorder.Margin };
            horizontalPanelForSurfacingType.Children.Add(surfacingTypeBorder);
            //end serfacing types
            //start for surfacing depth
            TextBox surfacingDepthLbl = new TextBox { Text = "Surfacing Depth", BorderThickness = new Thickness(0), FontWeight = S1SurfacingDepthLbl.FontWeight, Width = S1SurfacingDepthLbl.Width, Height = S1SurfacingDepthLbl.Height, IsTabStop = false, Background = S1SurfacingDepthLbl.Background, VerticalContentAlignment = S1SurfacingDepthLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1SurfacingDepthLbl.Padding, Margin = S1SurfacingDepthLbl.Margin, Visibility = Visibility.Hidden };
            // The depth label and combo start hidden and become visible only when existing data is
            // loaded below.
            horizontalPanelForSurfacingType.Children.Add(surfacingDepthLbl);
            ComboBox surfacingDepthCb = new ComboBox { BorderThickness = new Thickness(0), BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = S1SurfacingDepthCb.Width, Height = S1SurfacingDepthCb.Height, Margin = S1SurfacingDepthCb.Margin, HorizontalContentAlignment = S1SurfacingDepthCb.HorizontalContentAlignment, VerticalContentAlignment = S1SurfacingDepthCb.VerticalContentAlignment, Visibility = Visibility.Hidden };
            // Which depth list is loaded depends on the surfacing type: the exact text "Loose
            // Fill" loads "SurfacingDepthLF", and any other value, or a new tab, loads
            // "SurfacingDepth".
            if (dtd != null)
            {
                if (dtd.SurfacingType == "Loose Fill")
                    GetComboBoxItemsFromDatabase("SurfacingDepthLF", surfacingDepthCb);
                else
                    GetComboBoxItemsFromDatabase("SurfacingDepth", surfacingDepthCb);
            }
            else
                GetComboBoxItemsFromDatabase("SurfacingDepth", surfacingDepthCb);
            // The depth controls are shown whenever dtd exists, whether or not the stored depth
            // was found in the list; a new tab keeps both hidden.
            if (dtd != null)
            {
                // The stored depth text is looked up in whichever list was loaded above.
                surfacingDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.SurfacingDepth, surfacingDepthCb);
                surfacingDepthLbl.Visibility = Visibility.Visible;
                surfacingDepthCb.Visibility = Visibility.Visible;
            }
            Border surfacingDepthBorder = new Border { Child = surfacingDepthCb, BorderThickness = S1SurfacingDepthBorder.BorderThickness, BorderBrush = brush, Width = S1SurfacingDepthBorder.Width, Height = S1SurfacingDepthBorder.Height, Margin = S1SurfacingDepthBorder.Margin };
            // Tag holds the depth combo first and the label second; any code that reads this list
            // depends on that order.
            surfacingTypeCb.Tag = new List<object> { surfacingDepthCb, surfacingDepthLbl }; // added surfacingDepth to change footers
            horizontalPanelForSurfacingType.Children.Add(surfacingDepthBorder);

            structurestackData.SurfacingTypeCb = surfacingTypeCb;
            structurestackData.SurfacingTypeBorder = surfacingTypeBorder;
            structurestackData.SurfacingDepthCb = surfacingDepthCb;
            structurestackData.SurfacingDepthBorder = surfacingDepthBorder;

            //end for surfacing depth

            StackPanel horizontalPaneForColorScheme = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5, 0, 0, 5), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            // The text is fixed to "Color Scheme"; the rest of the styling comes from
            // S1ColorSchemeLbl.
            TextBox surfacingColorSchemeLbl = new TextBox { Text = "Color Scheme", BorderThickness = S1ColorSchemeLbl.BorderThickness, FontWeight = S1ColorSchemeLbl.FontWeight, Width = S1ColorSchemeLbl.Width, Height = S1ColorSchemeLbl.Height, IsTabStop = false, Background = S1ColorSchemeLbl.Background, VerticalContentAlignment = S1ColorSchemeLbl.VerticalContentAlignment, IsHitTestVisible = false, Padding = S1ColorSchemeLbl.Padding };
            horizontalPaneForColorScheme.Children.Add(surfacingColorSchemeLbl);
            // Styling is copied from ColorSchemeCb rather than from an S1 control.
            ComboBox structureColorSchemeCb = new ComboBox { BorderThickness = ColorSchemeCb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = ColorSchemeCb.Width, Height = ColorSchemeCb.Height, Margin = ColorSchemeCb.Margin, HorizontalContentAlignment = ColorSchemeCb.HorizontalContentAlignment, VerticalContentAlignment = ColorSchemeCb.VerticalContentAlignment, SelectedIndex = -1 };
            // Items come from the keys of ColorManager's scheme dictionary, not from
            // GetComboBoxItemsFromDatabase, and follow that dictionary's enumeration order.
            foreach (var item in ColorManager.Instance.ColorSchemeDictionary.Keys)
            {
                // The key itself is the item's Content, so the preselection below matches
                // dtd.ColorScheme against key text.
                ComboBoxItem comboBoxItem = new ComboBoxItem { Content = item };
                structureColorSchemeCb.Items.Add(comboBoxItem);
            }
            if (dtd != null)
                structureColorSchemeCb.SelectedIndex =
                    Utilities.Utilities.GetComboBoxIndexForValue(dtd.ColorScheme, structureColorSchemeCb);
            // 8 * 18 = 144 wide, with height 30 and border thickness 2, the same height and
            // thickness as the use zone border.
            Border colorSchemeBorder = new Border { Child = structureColorSchemeCb, BorderThickness = new Thickness(2), BorderBrush = brush, Width = 8 * 18, Height = 30, Margin = new Thickness(5, 0, 0, 0) };
            horizontalPaneForColorScheme.Children.Add(colorSchemeBorder);

            // Unlike the other labels, the notes label stays hit-test visible, wraps its text and
            // has a transparent background.
            TextBox surfacingNotesLbl = new TextBox { Text = "Notes", BorderThickness = S1CNotesLbl.BorderThickness, FontWeight = S1CNotesLbl.FontWeight, Width = S1CNotesLbl.Width, Height = S1CNotesLbl.Height, IsTabStop = false, Background = Brushes.Transparent, VerticalContentAlignment = S1CNotesLbl.VerticalContentAlignment, TextWrapping = TextWrapping.Wrap, Padding = S1CNotesLbl.Padding, Margin = S1CNotesLbl.Margin };
            horizontalPaneForColorScheme.Children.Add(surfacingNotesLbl);
            // A new tab gets an empty string for notes rather than null.
            TextBox surfacingNotesTb = new TextBox { Text = dtd != null ? dtd.Notes : string.Empty, BorderThickness = NotesTb.BorderThickness, BorderBrush = Brushes.LightGray, FontWeight = FontWeights.Normal, Width = NotesTb.Width, Height = NotesTb.Height, IsTabStop = true, Background = Brushes.Transparent, VerticalContentAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap, Padding = NotesTb.Padding, Margin = new Thickness(7, 0, 0, 0) };
            horizontalPaneForColorScheme.Children.Add(surfacingNotesTb);

            structurestackData.ColorSchemeCb = structureColorSchemeCb;
            structurestackData.ColorSchemeBorder = colorSchemeBorder;
            structurestackData.NotesTb = surfacingNotesTb;
            structurestackData.ColorStack = horizontalPaneForColorScheme;
            // Rows appear in the tab in this order: the two-column panel, then surfacing, then
            // color scheme with notes.
            provideDataStackPanel.Children.Add(horizontalPanelForSurfacingType);
            provideDataStackPanel.Children.Add(horizontalPaneForColorScheme);
            // The header uses i exactly as passed in; the StructureStackData in Tag is how later
            // code reaches this tab's fields.
            TabItem tabItem = new TabItem { Header = $"Structure {i}", Content = provideDataStackPanel, Tag = structurestackData };
            // The tab is added to the tab control before the system type handler is attached.
            ManualEntryStructureTabControl.Items.Add(tabItem);
            // Attached last, after every preselection, so building a tab from dtd does not call
            // TriggerSystemTypeChanges.
            foreach (var cb in comboBoxes)
            {
                cb.SelectionChanged += Cb_SelectionChanged;
            }
            
        }
        /// <summary>
        /// Handles selection changes for the combos wired in CreateTabItemInTabControl, which are
        /// only the system type combos. It acts only when the sender is a ComboBox whose Tag is a
        /// StackPanel, meaning the post material row stored at creation. It then passes the combo
        /// and that row to TriggerSystemTypeChanges; in any other case it does nothing.
        /// </summary>
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // "is ComboBox" is false for null and "is StackPanel" is false for a null Tag, so the
            // condition comes down to those two type tests.
            if (sender is ComboBox && sender is not null && (sender as ComboBox).Tag is not null && (sender as ComboBox).Tag is StackPanel)
            {
                ComboBox cb = sender as ComboBox;
                StackPanel stackPanel = cb.Tag as StackPanel;
                TriggerSystemTypeChanges(cb, stackPanel);
            }
        }
    }
}

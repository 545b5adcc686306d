/*
 * Builds one "Structure N" tab page at runtime and adds it to ManualEntryStructureTabControl. It
 * copies label text, sizes, borders, padding and margins from the form's existing S1... controls,
 * fills the combo boxes from database lookup lists (or from the color manager), and, when a
 * DesignTabData is given, preselects or fills each field from it. Every input control, its
 * wrapping Border and its row StackPanel are recorded in a StructureStackData, which is stored in
 * the TabItem's Tag so other code can reach a tab's controls through the tab. Two combo boxes
 * carry related controls in their own Tag: the system type box carries the post material row, read
 * by Cb_SelectionChanged and passed to TriggerSystemTypeChanges, and the surfacing type box
 * carries the depth combo and its label. PosterCb_SelectionChanged is separate: it shows or hides
 * GraphicsDataStack based on PosterSwitch.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PlayDesignerData.COLOR;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Interaction logic for DesignServicesForm2.xaml
    /// </summary>
    public partial class DesignServicesForm2 : Window
    {
        /// <summary>
        /// Ignores the sender and the selection itself and only reads PosterSwitch's checked state.
        /// The null check means calls made while PosterSwitch is not yet assigned change nothing.
        /// </summary>
        void PosterCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (PosterSwitch != null)
            {
                // GetValueOrDefault turns an indeterminate (null) check state into false, so an
                // indeterminate switch collapses the stack just like an unchecked one.
                if (PosterSwitch.IsChecked.GetValueOrDefault())
                {
                    GraphicsDataStack.Visibility = Visibility.Visible;
                }
                else
                {
                    // Collapsed, not Hidden, so the graphics stack also gives up its layout space.
                    GraphicsDataStack.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Creates and appends one structure tab; i is used only in the header text. With dtd null
        /// the tab is blank: combo boxes have no selection, text boxes are empty and the surfacing
        /// depth controls stay hidden. With dtd set, each combo box is selected by looking up dtd's
        /// value (converted to display text where needed) among the items just loaded, and text
        /// boxes receive dtd's strings as they are.
        /// </summary>
        private void CreateTabItemInTabControl(int i, DesignTabData dtd)
        {
            // Collects references to every input, border and row built below; it ends up as the
            // TabItem's Tag.
            StructureStackData newStructureData = new StructureStackData();
            // Every wrapping Border uses this brush, so each border's thickness reserves space
            // around its control without drawing a visible line until BorderBrush is changed.
            Brush transparentBrush = Brushes.Transparent;

            // Only the system type combo box is put in this list. Its handler is attached at the
            // end, after its initial SelectedIndex is set, so preselecting from dtd does not raise
            // Cb_SelectionChanged.
            List<ComboBox> postMaterials = new List<ComboBox>();

            // Content of the tab, with a fixed height of 176; it stacks firstSection, then the
            // surfacing row, then the color/notes row.
            StackPanel structureStackPanel = new StackPanel()
            {
                Height = 176
            };
            // Horizontal, so leftSide and rightSide sit next to each other.
            StackPanel firstSection = new StackPanel() { Orientation = Orientation.Horizontal};

            #region Left Side -- Attrs
            // Fixed height of 109; holds, top to bottom, system type, post material and age range,
            // the order in which they are added below, not the order they are built.
            StackPanel leftSide = new StackPanel()
            {
                Height = 109,
                Background = Brushes.Transparent
            };

            // This row is also what the system type combo box's Tag points to, so
            // TriggerSystemTypeChanges receives the whole post material row.
            StackPanel postMaterialSP = new StackPanel() 
            { 
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 5, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            // Labels are TextBoxes with IsHitTestVisible and IsTabStop false, so they cannot be
            // clicked, focused or tabbed into; text and look are copied from S1PostMaterialLbl.
            TextBox postMaterialLbl = new TextBox()
            {
                Text = S1PostMaterialLbl.Text,
                BorderThickness = S1PostMaterialLbl.BorderThickness,
                FontWeight = S1PostMaterialLbl.FontWeight,
                Width = S1PostMaterialLbl.Width,
                Height = S1PostMaterialLbl.Height,
                IsTabStop = false,
                Background = S1PostMaterialLbl.Background,
                VerticalContentAlignment = S1PostMaterialLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1PostMaterialLbl.Padding
            };
            postMaterialSP.Children.Add(postMaterialLbl);

            // SelectedIndex -1 leaves the box empty until a dtd value is matched.
            ComboBox postMaterialCb = new ComboBox() 
            { 
                BorderThickness = S1PostMaterialCb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1PostMaterialCb.Width,
                Height = S1PostMaterialCb.Height,
                Margin = S1PostMaterialCb.Margin,
                HorizontalContentAlignment = S1PostMaterialCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1PostMaterialCb.VerticalContentAlignment,
                SelectedIndex = -1
            };
            // Items must be loaded before the lookup below, because the index is found by
            // searching these items.
            GetComboBoxItemsFromDatabase("PostMaterial",postMaterialCb);
            if (dtd != null)
            {
                // The stored PostMaterial string is matched directly, with no conversion, unlike
                // system type and install type.
                postMaterialCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.PostMaterial, postMaterialCb);
            }
            // The combo box lives inside this Border; the Border, not the combo, takes
            // S1PostMaterialBorder's size and margin.
            Border postMaterialBorder = new Border()
            {
                Child = postMaterialCb,
                BorderThickness = S1PostMaterialBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1PostMaterialBorder.Width,
                Height = S1PostMaterialBorder.Height,
                Margin = S1PostMaterialBorder.Margin
            };
            postMaterialSP.Children.Add(postMaterialBorder);
            
            // Control, border and row are all stored so each can be reached later from the tab.
            newStructureData.PostMaterialCb = postMaterialCb;
            newStructureData.PostMaterialBorder = postMaterialBorder;
            newStructureData.PostMaterialStack = postMaterialSP;

            // Same layout as the post material row: label, then a bordered combo box.
            StackPanel systemTypeSP = new StackPanel() 
            { 
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 5, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            // The label text here is a literal, whereas the other labels copy their text from the
            // S1 label.
            TextBox systemTypeLbl = new TextBox()
            {
                Text = "System Type",
                BorderThickness = S1SystemTypeLbl.BorderThickness,
                FontWeight = S1SystemTypeLbl.FontWeight,
                Width = S1SystemTypeLbl.Width,
                Height = S1SystemTypeLbl.Height,
                IsTabStop = false,
                Background = S1SystemTypeLbl.Background,
                VerticalContentAlignment = S1SystemTypeLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1SystemTypeLbl.Padding
            };
            systemTypeSP.Children.Add(systemTypeLbl);

            ComboBox systemTypeCb = new ComboBox()
            {
                BorderThickness = S1SystemTypeCb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1SystemTypeCb.Width,
                Height = S1SystemTypeCb.Height,
                Margin = S1SystemTypeCb.Margin,
                HorizontalContentAlignment = S1SystemTypeCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1SystemTypeCb.VerticalContentAlignment,
                SelectedIndex = -1
            };
            GetComboBoxItemsFromDatabase("SystemType", systemTypeCb);
            if (dtd != null)
            {
                // dtd.SystemType goes through ConvertEnumSystemTypeToFriendlyPR first, so the
                // match is made against the converted text, not the stored value.
                string sysType = StringUtilities.ConvertEnumSystemTypeToFriendlyPR(dtd.SystemType);
                systemTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(sysType, systemTypeCb);
            }
            // Cb_SelectionChanged reads this Tag back; only a StackPanel Tag makes it act.
            systemTypeCb.Tag = postMaterialSP;
            // Queued here, subscribed at the end of the method.
            postMaterials.Add(systemTypeCb);
            Border systemTypeBorder = new Border()
            {
                Child = systemTypeCb,
                BorderThickness = S1SystemTypeBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1SystemTypeBorder.Width,
                Height = S1SystemTypeBorder.Height,
                Margin = S1SystemTypeBorder.Margin
            };
            systemTypeSP.Children.Add(systemTypeBorder);

            newStructureData.SystemTypeCb = systemTypeCb;
            newStructureData.SystemTypeBorder = systemTypeBorder;
            newStructureData.SystemTypeStack = systemTypeSP;

            // System type is added above post material, although post material was built first.
            leftSide.Children.Add(systemTypeSP);
            leftSide.Children.Add(postMaterialSP);

            //AgeRange
            StackPanel ageRangeSP = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5,5,0,0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            TextBox ageRangeLbl = new TextBox()
            {
                Text = S1AgeRangeLbl.Text,
                BorderThickness = S1AgeRangeLbl.BorderThickness,
                FontWeight = S1AgeRangeLbl.FontWeight,
                Width = S1AgeRangeLbl.Width,
                Height = S1AgeRangeLbl.Height,
                IsTabStop = false,
                Background = S1AgeRangeLbl.Background,
                VerticalContentAlignment = S1AgeRangeLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1AgeRangeLbl.Padding
            };
            ageRangeSP.Children.Add(ageRangeLbl);

            // The margin is set to zero here instead of being copied from S1AgeRangeCb like the
            // other combo boxes.
            ComboBox ageCb = new ComboBox()
            {
                BorderThickness = S1AgeRangeCb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1AgeRangeCb.Width,
                Height = S1AgeRangeCb.Height,
                Margin = new Thickness(0,0,0,0),
                HorizontalContentAlignment = S1AgeRangeCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1AgeRangeCb.VerticalContentAlignment,
                SelectedIndex = -1
            };
            // Loaded before the lookup below, which searches these items.
            GetComboBoxItemsFromDatabase("AgeRange", ageCb);

            if (dtd != null)
            {
                // The converted range gets a unit suffix before matching because the item text
                // carries the unit.
                var age = StringUtilities.ConvertEnumAgeRangeToFriendly(dtd.AgeRange);
                // Only "6-23" is in months; every other range is in years. For example "6-23" is
                // looked up as "6-23 Months", and a range like "5-12" as "5-12 Years".
                var yearsSuffix = age != "6-23" ? " Years" : " Months";
                ageCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(age + yearsSuffix, ageCb);
            }
            Border ageRangeBorder = new Border()
            {
                Child = ageCb,
                BorderThickness = S1AgeRangeBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1AgeRangeBorder.Width,
                Height = S1AgeRangeBorder.Height,
                Margin = S1AgeRangeBorder.Margin
            };
            ageRangeSP.Children.Add(ageRangeBorder);

            newStructureData.AgeRangeCb = ageCb;
            newStructureData.AgeRangeBorder = ageRangeBorder;
            newStructureData.AgeRangeStack = ageRangeSP;

            leftSide.Children.Add(ageRangeSP);

            firstSection.Children.Add(leftSide);
            #endregion 

            #region Right Side -- Attrs part 2
            // The left margin of 10 separates this column from leftSide; it holds install type,
            // use zone and budget rows, top to bottom.
            StackPanel rightSide = new StackPanel() 
            {
                Margin = new Thickness(10,5,0,0)
            };

            // Zero margin, unlike the left-side rows, because rightSide's own margin supplies the
            // offset.
            StackPanel installTypeSP = new StackPanel() 
            { 
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            TextBox installTypeLbl = new TextBox()
            {
                Text = S1InstallTypeLbl.Text,
                BorderThickness = S1InstallTypeLbl.BorderThickness,
                FontWeight = S1InstallTypeLbl.FontWeight,
                Width = S1InstallTypeLbl.Width,
                Height = S1InstallTypeLbl.Height,
                IsTabStop = false,
                Background = S1InstallTypeLbl.Background,
                VerticalContentAlignment = S1InstallTypeLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1InstallTypeLbl.Padding
            };
            installTypeSP.Children.Add(installTypeLbl);

            ComboBox installTypeCb = new ComboBox()
            {
                BorderThickness = S1InstallTypeCb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1InstallTypeCb.Width,
                Height = S1InstallTypeCb.Height,
                Margin = S1InstallTypeCb.Margin,
                HorizontalContentAlignment = S1InstallTypeCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1InstallTypeCb.VerticalContentAlignment,
                SelectedIndex = -1
            };
            GetComboBoxItemsFromDatabase("InstallType", installTypeCb);
            if (dtd != null)
            {
                // The installation type is converted to display text before matching, as with
                // system type.
                string instType = StringUtilities.ConvertEnumInstallationTypeToFriendly(dtd.InstallationType);
                installTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(instType, installTypeCb);
            }
            Border installTypeBorder = new Border()
            {
                Child = installTypeCb,
                BorderThickness = S1InstallTypeBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1InstallTypeBorder.Width,
                Height = S1InstallTypeBorder.Height,
                Margin = S1InstallTypeBorder.Margin
            };
            installTypeSP.Children.Add(installTypeBorder);

            newStructureData.InstallTypeCb = installTypeCb;
            newStructureData.InstallTypeBorder = installTypeBorder;
            newStructureData.InstallTypeStack = installTypeSP;

            rightSide.Children.Add(installTypeSP);

            // Holds the use zone label and one Border around the whole width-by-length input
            // group.
            StackPanel useWidthSP = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            // Inner row, left to right: "W" tag, width box, "x", "L" tag, length box.
            StackPanel innerUZSP = new StackPanel()
            {
                Orientation = Orientation.Horizontal
            };

            TextBox zoneWidthLbl = new TextBox()
            {
                Text = S1UZLbl.Text,
                BorderThickness = S1UZLbl.BorderThickness,
                FontWeight = S1UZLbl.FontWeight,
                Width = S1UZLbl.Width,
                Height = S1UZLbl.Height,
                IsTabStop = false,
                Background = S1UZLbl.Background,
                VerticalContentAlignment = S1UZLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1UZLbl.Padding
            };
            useWidthSP.Children.Add(zoneWidthLbl);

            // A fixed 17x26 grey tag marking the width box; not clickable or focusable.
            TextBox wLblWidth = new TextBox()
            {
                Text = "W",
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = 17,
                Height = 26,
                IsTabStop = false,
                Background = Brushes.LightGray,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0,0,0,0)
            };
            innerUZSP.Children.Add(wLblWidth);

            // Width input; IsTabStop is false, so keyboard tabbing skips it, though it can still
            // be clicked and typed in.
            TextBox uzWidthTb = new TextBox()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = 100,
                Height = 26,
                IsTabStop = false,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 0, 0 ,0)
            };
            innerUZSP.Children.Add(uzWidthTb);
            // Copied as text; nothing here parses or checks it.
            if (dtd != null) uzWidthTb.Text = dtd.UseZoneWidth;

            // A separator between the two inputs, not clickable.
            TextBox xLbl = new TextBox()
            {
                Text = "x",
                BorderThickness = new Thickness(0),
                Foreground = Brushes.Gray,
                FontWeight = FontWeights.Normal,
                Width = 15,
                Height = 26,
                IsTabStop = false,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                Padding = new Thickness(3, 0, 0, 0)
            };
            innerUZSP.Children.Add(xLbl);

            // Same as the "W" tag, but for the length box.
            TextBox lLblWidth = new TextBox()
            {
                Text = "L",
                BorderThickness = new Thickness(0),
                FontWeight = FontWeights.Normal,
                Width = 17,
                Height = 26,
                IsTabStop = false,
                Background = Brushes.LightGray,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                IsHitTestVisible = false,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 0)
            };
            innerUZSP.Children.Add(lLblWidth);

            // One unit wider than the width box (101 against 100).
            TextBox uzLengthTb = new TextBox()
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = 101,
                Height = 26,
                IsTabStop = false,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(3, 0, 0, 0)
            };
            innerUZSP.Children.Add(uzLengthTb);
            // Copied as text, as with the width.
            if (dtd != null) uzLengthTb.Text = dtd.UseZoneLength;

            // A single fixed 255x30 border wraps both inputs, so the pair is outlined together,
            // not box by box.
            Border useZoneBorder = new Border()
            {
                Child = innerUZSP, 
                BorderThickness = new Thickness(2),
                BorderBrush = transparentBrush,
                Width = 255,
                Height = 30,
                Margin = new Thickness(5,0,0,0)
            };
            useWidthSP.Children.Add(useZoneBorder);

            // Both text boxes are stored separately but share one border and one row entry.
            newStructureData.UZWidthTb = uzWidthTb;
            newStructureData.UZLengthTb = uzLengthTb;
            newStructureData.UseZoneBorder = useZoneBorder;
            newStructureData.UseZoneStack = useWidthSP;

            // The use zone row goes between install type and budget.
            rightSide.Children.Add(useWidthSP);

            // Budget row: label, then a bordered text box.
            StackPanel budgetSP = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0,5,0,0),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            TextBox budgetLbl = new TextBox()
            {
                Text = S1StructureBudgetLbl.Text,
                BorderThickness = S1StructureBudgetLbl.BorderThickness,
                FontWeight = S1StructureBudgetLbl.FontWeight,
                Width = S1StructureBudgetLbl.Width,
                Height = S1StructureBudgetLbl.Height,
                IsTabStop = false,
                Background = S1StructureBudgetLbl.Background,
                VerticalContentAlignment = S1StructureBudgetLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1StructureBudgetLbl.Padding
            };
            budgetSP.Children.Add(budgetLbl);

            // Unlike the use zone inputs, this box is a tab stop.
            TextBox budgetTb = new TextBox() 
            { 
                BorderThickness = S1StructureBudgetTb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1StructureBudgetTb.Width,
                Height = S1StructureBudgetTb.Height,
                IsTabStop = true,
                Background = Brushes.Transparent,
                VerticalContentAlignment = S1StructureBudgetTb.VerticalContentAlignment,
                Padding = S1StructureBudgetTb.Padding,
                Margin = S1StructureBudgetTb.Margin
            };
            // The budget is kept as text; no number format is applied.
            if (dtd != null) budgetTb.Text = dtd.Budget;
            Border budgetBorder = new Border()
            {
                Child = budgetTb,
                BorderThickness = S1StructureBudgetBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1StructureBudgetBorder.Width,
                Height = S1StructureBudgetBorder.Height,
                Margin = S1StructureBudgetBorder.Margin
            };
            budgetSP.Children.Add(budgetBorder);

            newStructureData.BudgetTb = budgetTb;
            newStructureData.BudgetBorder = budgetBorder;
            newStructureData.BudgetStack = budgetSP;

            rightSide.Children.Add(budgetSP);

            firstSection.Children.Add(rightSide);
            
            #endregion 

            // The two attribute columns form the first row of the tab.
            structureStackPanel.Children.Add(firstSection);

            #region Second Section
            //Begin SurfacingType StackPanel
            StackPanel surfc = new StackPanel() 
            { 
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 5),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };

            // Border thickness is forced to 0 instead of being copied, unlike the other labels.
            TextBox surfcLbl = new TextBox()
            {
                Text = "Surfacing Type",
                BorderThickness = new Thickness(0),
                FontWeight = S1SurfacingTypeLbl.FontWeight,
                Width = S1SurfacingTypeLbl.Width,
                Height = S1SurfacingTypeLbl.Height,
                IsTabStop = false,
                Background = S1SurfacingTypeLbl.Background,
                VerticalContentAlignment = S1SurfacingTypeLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1SurfacingTypeLbl.Padding,
                Margin = S1SurfacingTypeLbl.Margin
            };
            surfc.Children.Add(surfcLbl);

            // No SelectedIndex is given here, so it starts at the ComboBox default of no
            // selection.
            ComboBox surfcTypeCb = new ComboBox()
            {
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1SurfacingTypeCb.Width,
                Height = S1SurfacingTypeCb.Height,
                Margin = S1SurfacingTypeCb.Margin,
                HorizontalContentAlignment = S1SurfacingTypeCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1SurfacingTypeCb.VerticalContentAlignment
            };
            // Subscribed before the items are loaded and the value is preselected, so the
            // preselection below can raise SurfacingTypeCb_SelectionChanged.
            surfcTypeCb.SelectionChanged += new SelectionChangedEventHandler(SurfacingTypeCb_SelectionChanged);
            GetComboBoxItemsFromDatabase("SurfacingType", surfcTypeCb);
            if (dtd != null)
            {
                surfcTypeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.SurfacingType, surfcTypeCb);
            }
            // Wraps the surfacing type combo box, sized from S1SurfacingTypeBorder.
            Border surfcBorder = new Border()
            {
                Child = surfcTypeCb,
                BorderThickness = S1SurfacingTypeBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1SurfacingTypeBorder.Width,
                Height = S1SurfacingTypeBorder.Height,
                Margin = S1SurfacingTypeBorder.Margin
            };
            surfc.Children.Add(surfcBorder);

            // Starts Hidden, not Collapsed, so the row keeps its width while the depth controls
            // are invisible.
            TextBox surfcDepthLbl = new TextBox()
            {
                Text = "Surfacing Depth",
                BorderThickness = new Thickness(0),
                FontWeight = S1SurfacingDepthLbl.FontWeight,
                Width = S1SurfacingDepthLbl.Width,
                Height = S1SurfacingDepthLbl.Height,
                IsTabStop = false,
                Background = S1SurfacingDepthLbl.Background,
                VerticalContentAlignment = S1SurfacingDepthLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1SurfacingDepthLbl.Padding,
                Margin = S1SurfacingDepthLbl.Margin,
                Visibility = System.Windows.Visibility.Hidden
            };
            surfc.Children.Add(surfcDepthLbl);

            // Hidden together with its label until a dtd is given.
            ComboBox surfcDepthCb = new ComboBox()
            {
                BorderThickness = new Thickness(0),
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = S1SurfacingDepthCb.Width,
                Height = S1SurfacingDepthCb.Height,
                Margin = S1SurfacingDepthCb.Margin,
                HorizontalContentAlignment = S1SurfacingDepthCb.HorizontalContentAlignment,
                VerticalContentAlignment = S1SurfacingDepthCb.VerticalContentAlignment,
                Visibility = System.Windows.Visibility.Hidden
            };
            // The depth list depends on the surfacing type: exactly "Loose Fill" loads the
            // SurfacingDepthLF list; any other type, or no dtd, loads SurfacingDepth.
            if (dtd != null) 
            {
                if (dtd.SurfacingType == "Loose Fill") GetComboBoxItemsFromDatabase("SurfacingDepthLF", surfcDepthCb);
                else GetComboBoxItemsFromDatabase("SurfacingDepth", surfcDepthCb);
            }  
            else GetComboBoxItemsFromDatabase("SurfacingDepth", surfcDepthCb);
            // With a dtd, depth label and combo are shown whatever the surfacing type is, even
            // when the depth lookup finds nothing.
            if (dtd != null) 
            {
                surfcDepthCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.SurfacingDepth, surfcDepthCb);
                surfcDepthLbl.Visibility = System.Windows.Visibility.Visible;
                surfcDepthCb.Visibility = System.Windows.Visibility.Visible;
            }
            // Wraps the depth combo box, sized from S1SurfacingDepthBorder.
            Border surfcDepthBorder = new Border()
            {
                Child = surfcDepthCb,
                BorderThickness = S1SurfacingDepthBorder.BorderThickness,
                BorderBrush = transparentBrush,
                Width = S1SurfacingDepthBorder.Width,
                Height = S1SurfacingDepthBorder.Height,
                Margin = S1SurfacingDepthBorder.Margin
            };

            // Tag order is depth combo first, then depth label; code reading this list depends on
            // that order.
            surfcTypeCb.Tag = new List<object>() { surfcDepthCb, surfcDepthLbl};
            surfc.Children.Add(surfcDepthBorder);

            // Only the surfacing controls and borders are recorded; the surfacing row itself is
            // not stored.
            newStructureData.SurfacingTypeCb = surfcTypeCb;
            newStructureData.SurfacingTypeBorder = surfcBorder;
            newStructureData.SurfacingDepthCb = surfcDepthCb;
            newStructureData.SurfacingDepthBorder = surfcDepthBorder;
            //End Surfacing type stackPanel

            StackPanel colorNotesSP = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 0, 0, 5),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };
            // Color scheme and notes share one horizontal row.
            TextBox colorSchemeLbl = new TextBox()
            {
                Text = "Color Scheme",
                BorderThickness = S1ColorSchemeLbl.BorderThickness,
                FontWeight = S1ColorSchemeLbl.FontWeight,
                Width = S1ColorSchemeLbl.Width,
                Height = S1ColorSchemeLbl.Height,
                IsTabStop = false,
                Background = S1ColorSchemeLbl.Background,
                VerticalContentAlignment = S1ColorSchemeLbl.VerticalContentAlignment,
                IsHitTestVisible = false,
                Padding = S1ColorSchemeLbl.Padding
            };
            colorNotesSP.Children.Add(colorSchemeLbl);

            // Size and content alignment come from ColorSchemeCb rather than an S1 control.
            ComboBox colorSchemeCb = new ComboBox()
            {
                BorderThickness = ColorSchemeCb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = ColorSchemeCb.Width,
                Height = ColorSchemeCb.Height,
                Margin = ColorSchemeCb.Margin,
                HorizontalContentAlignment = ColorSchemeCb.HorizontalContentAlignment,
                VerticalContentAlignment = ColorSchemeCb.VerticalContentAlignment,
                SelectedIndex = -1
            };
            // Items come from the keys of ColorManager's scheme dictionary, not from the database,
            // so their order follows the dictionary's key order.
            foreach (var key in ColorManager.Instance.ColorSchemeDictionary.Keys)
            {
                ComboBoxItem cItem = new ComboBoxItem()
                {
                    Content = key
                };
                // Each key becomes the ComboBoxItem's content, which the lookup below matches
                // against dtd.ColorScheme.
                colorSchemeCb.Items.Add(cItem);
            }
            if (dtd != null) colorSchemeCb.SelectedIndex = Utilities.Utilities.GetComboBoxIndexForValue(dtd.ColorScheme, colorSchemeCb);

            // Fixed 144x30 size and a 2-unit border instead of copied values.
            Border colorSchemeBorder = new Border()
            {
                Child = colorSchemeCb,
                BorderThickness = new Thickness(2),
                BorderBrush = transparentBrush,
                Width = 144,
                Height = 30,
                Margin = new Thickness(5, 0, 0, 0)
            };
            colorNotesSP.Children.Add(colorSchemeBorder);
            
            // Notes label with wrapping text; its look is copied from S1CNotesLbl, but its
            // background is forced transparent.
            TextBox notesLbl = new TextBox()
            {
                Text = "Notes",
                BorderThickness = S1CNotesLbl.BorderThickness,
                FontWeight = S1CNotesLbl.FontWeight,
                Width = S1CNotesLbl.Width,
                Height = S1CNotesLbl.Height,
                IsTabStop = false,
                Background = Brushes.Transparent,
                VerticalContentAlignment = S1CNotesLbl.VerticalContentAlignment,
                TextWrapping = TextWrapping.Wrap,
                Padding = S1CNotesLbl.Padding,
                Margin = S1CNotesLbl.Margin
            };
            colorNotesSP.Children.Add(notesLbl);

            // With no dtd, notes start as an empty string.
            TextBox notesTb = new TextBox()
            {
                Text = dtd != null ? dtd.Notes : string.Empty,
                BorderThickness = NotesTb.BorderThickness,
                BorderBrush = Brushes.LightGray,
                FontWeight = FontWeights.Normal,
                Width = NotesTb.Width,
                Height = NotesTb.Height,
                IsTabStop = true,
                Background = Brushes.Transparent,
                VerticalContentAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                Padding = NotesTb.Padding,
                Margin = new Thickness(7, 0, 0, 0)
            };
            // The notes box is a tab stop and wraps long text inside the size copied from NotesTb.
            colorNotesSP.Children.Add(notesTb);

            // The color/notes row is stored as ColorStack; the notes box has no Border of its own.
            newStructureData.ColorSchemeCb = colorSchemeCb;
            newStructureData.ColorSchemeBorder = colorSchemeBorder;
            newStructureData.NotesTb = notesTb;
            newStructureData.ColorStack = colorNotesSP;

            // Surfacing comes above color/notes in the tab.
            structureStackPanel.Children.Add(surfc);
            structureStackPanel.Children.Add(colorNotesSP);
            #endregion

            // The header uses i directly, e.g. i = 2 gives "Structure 2"; the Tag gives later code
            // access to all of this tab's controls.
            TabItem structureTabItem = new TabItem()
            {
                Header = $"Structure {i}",
                Content = structureStackPanel,
                Tag = newStructureData
            };

            // Appended at the end, so tabs appear in the order this method is called.
            ManualEntryStructureTabControl.Items.Add(structureTabItem);

            // Attaching the handler only now means the initial system type selection made above
            // did not raise it; later user changes will.
            foreach (ComboBox postMaterial in postMaterials)
            {
                postMaterial.SelectionChanged += Cb_SelectionChanged;
            }
        }

        /// <summary>
        /// Acts only when the sender is a ComboBox whose Tag is a StackPanel, i.e. the system type
        /// box built above, and then passes that box and its post material row to
        /// TriggerSystemTypeChanges. Any other sender or Tag is ignored.
        /// </summary>
        private void Cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox && sender is ComboBox && (sender as ComboBox).Tag != null && (sender as ComboBox).Tag is StackPanel)
            {
                var comboBox = sender as ComboBox;
                var sP = comboBox.Tag as StackPanel;
                TriggerSystemTypeChanges(comboBox, sP);
            }
        }
    }
}

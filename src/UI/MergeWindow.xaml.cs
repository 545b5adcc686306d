/*
 * Shows the design tabs stored in a .kcd purchase file so the user can pick one tab or several,
 * and reports the choice through Selection, MergeList and FileName. The constructor first calls
 * Open, which reads the file into project data, one DesignTabInformation per DesignTab element and
 * a list of thumbnail bytes; it decrypts the file first when it doesn't start with an XML
 * declaration. PopulateDesignTabHeaderStack then builds one TabItem per header name and reads
 * those lists by the same position. The action buttons fill Selection from the tab selected in the
 * tab control, or fill MergeList from the header TextBlocks of the checked tabs or of every tab,
 * and then close the window. When the window closes with neither result filled, or when Cancel is
 * pressed, the file name and list are cleared and the owner window's WaitBorder is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using static GraphicsHelper.Converter;
using static PurchaseManager.Utilities.AES;
using PurchaseManager.Utilities;
using PurchaseManager.DataStructures;

namespace PurchaseManager.UI
{
    //-------------------------------------------------------------------------------------
    //  MergeWindow :Window
    //-------------------------------------------------------------------------------------
    public partial class MergeWindow : Window
    {
        //  Local properties
        private PurchaseManagerWindow _PurchaseManagerWindow = null;
        /// <summary>
        /// Copied from PDU.Instance.DebugBeep in every constructor. When true, the merge handlers
        /// beep at 800 Hz for 50 ms when their list comes out empty, instead of closing. The field
        /// is static, so every instance sees the value set by the most recently constructed window.
        /// </summary>
        private static bool _debugBeep;
        /// <summary>
        /// Single-tab result. It holds the header of the tab selected in the tab control (through
        /// ActionBtn) or the text of a clicked button. It stays empty when the user picks nothing,
        /// and Window_Closed uses that to tell a plain close from a choice.
        /// </summary>
        public string Selection { get => _Selection; set => _Selection = value; }
        private string _Selection = string.Empty;

        /// <summary>
        /// Multi-tab result: header texts in tab order, collected by ActionCheckedBtn_Click or
        /// MergeAll. Both of them clear the list first, so it never mixes entries from two clicks.
        /// </summary>
        public List<string> MergeList { get => _MergeList; set => _MergeList = value; }
        private List<string> _MergeList = new List<string>();
        
        /// <summary>
        /// Header of the tab currently selected, kept up to date by
        /// ContentTabControl_SelectionChanged. ActionBtn_Click does nothing while it is empty.
        /// </summary>
        private string _Tab = string.Empty;
        /// <summary>
        /// Thumbnail bytes, one entry for each DesignTab that has a ThumbnailImage with a ByteArray
        /// attribute. Open replaces the list on each load, and PopulateDesignTabHeaderStack reads
        /// it by tab position.
        /// </summary>
        public List<byte[]> _byteArrayList { get; set; }
        
        /// <summary>
        /// Name of the loaded file, as passed in and shown in FileNameLblTb. It is reset to empty
        /// on Cancel, or on any close where no selection was made.
        /// </summary>
        private string _FileName = string.Empty;
        public string FileName { get => _FileName; set => _FileName = value; }
        /// <summary>
        /// One entry per DesignTab element in the file, in document order, including the empty
        /// fallback entries for tabs that failed to parse. It is indexed by tab position both when
        /// the tabs are built and when the selected tab is tracked.
        /// </summary>
        private List<DesignTabInformation> _DesignTabData = new List<DesignTabInformation>();
        /// <summary>
        /// Project name, project number, company and sales contact read from the ProjectProperties
        /// element. They fill the labels above the tabs, and the design lock check compares against
        /// the name and number.
        /// </summary>
        private ProjectData _ProjectData = new ProjectData();
        /// <summary>
        /// ViewName attribute of a ThumbnailImage element. Each DesignTab that has one overwrites
        /// it, so after loading it holds the value from the last such tab.
        /// </summary>
        public string _viewName { get; set; } 
        /// <summary>
        /// designTabHeaders supplies the tab captions, which are paired by position with the
        /// entries Open reads. It must not hold more names than the file has DesignTab elements, or
        /// building the tabs throws when _DesignTabData runs out. command only selects the window
        /// wording and the loading path; an unknown command keeps the XAML defaults and behaves
        /// like the interactive case.
        /// </summary>
        public MergeWindow(PurchaseManagerWindow pmw, List<string> designTabHeaders, string filename, string command)
        {
            InitializeComponent();

            //  Get the design tab header names to use if needed
            _PurchaseManagerWindow = pmw;
            // The file name is shown as given, before any .kcd extension is appended by Open.
            FileNameLblTb.Text = filename;
            _FileName = filename;
            _debugBeep = PDU.Instance.DebugBeep;
            //  Set the window setting base on the incomming instructions
            switch (command.ToUpper())
            {
                // command is upper-cased before the switch, so "merge" and "Merge" both land here.
                case "MERGE":
                    Title = "Merge DesignTab(s)";
                    InstructionsLbl.Content = "Select DesignTab(s) to merge to your current project";
                    ActionBtn.Content = "Merge";
                    MergeCheckedBtn.Content = "Merge Checked";
                    MergeAllBtn.Content = "Merge All";
                    break;
                // Same controls as MERGE but with add wording; the action button is also narrowed
                // to 90.
                case "ADD_DESIGNTAB":
                    Title = "Add DesignTab(s)";
                    InstructionsLbl.Content = "Select DesignTab(s) to add to your purchase";
                    ActionBtn.Content = "Add";
                    ActionBtn.Width = 90;
                    MergeCheckedBtn.Content = "Add Checked";
                    MergeAllBtn.Content = "Add All";
                    break;
                // Full-purchase load: the constructor loads every tab, puts all of them in
                // MergeList and closes the window itself, without waiting for user input.
                case "ADDFULLKCD":
                    Title = "Open Purchase";
                    InstructionsLbl.Content = "DesignTab(s) loading...";
                    ActionBtn.Content = "Add";
                    MergeCheckedBtn.Content = "Add Checked";
                    MergeAllBtn.Content = "Add All";
                    break;
                default:
                    break;
            }
            // With an empty file name nothing is loaded, no tabs are created and the project
            // labels keep their XAML contents.
            if (filename != string.Empty)
            {
                if (command.ToUpper() == "ADDFULLKCD")
                {
                    // Open must run before PopulateDesignTabHeaderStack, because it fills
                    // _ProjectData, _DesignTabData and _byteArrayList, which the tabs are built
                    // from. MergeAll then copies every tab header into MergeList and closes the
                    // window when the list isn't empty; the Close call that follows covers the
                    // case where no tabs were created.
                    Open(filename);
                    PopulateDesignTabHeaderStack(designTabHeaders);
                    MergeAll();
                    Close();
                }
                else
                {
                    // Interactive path: the same loading steps run, but the window stays open so
                    // the user can select or check tabs.
                    Open(filename);
                    PopulateDesignTabHeaderStack(designTabHeaders);
                }
            }
        }
        //-------------------------------------------------------         
        //  PopulateDesignTabHeaderStack
        //-------------------------------------------------------     
        private void PopulateDesignTabHeaderStack(List<string> designTabHeaders)
        {
            // Each header becomes a TabItem whose caption is a StackPanel holding the header
            // TextBlock first and a CheckBox second; the checkbox handlers depend on that order.
            // The content shows up to six rows of fields from _DesignTabData[tabIndex] beside a
            // thumbnail from _byteArrayList[tabIndex]. Windows with seven or more headers are made
            // 561 high.
            ProjectNameLbl.Content = _ProjectData.ProjectName;
            ProjectNumLbl.Content = _ProjectData.ProjectNumber;
            RepNameLbl.Content = _ProjectData.CompanyName;
            ContactLbl.Content = _ProjectData.SalesContactName;

            // Only the Structure # label uses this variable; the other labels set a font size of
            // 12 directly.
            double fontSize = 12;

            //  Resize tab is too many headers
            if (designTabHeaders.Count > 6) Height = 561;

            // Advances once per header and is the shared index into _DesignTabData and
            // _byteArrayList, so tab n always reads entry n of both lists.
            int tabIndex = 0;

            //  Create a TabItem for each design tab
            foreach (string header in designTabHeaders)
            {
                //  Create this tabs header
                StackPanel headerStack = new StackPanel() { Orientation = Orientation.Horizontal, Height = 26 };
                // This is index 0 of headerStack. ActionCheckedBtn_Click and MergeAll read this
                // TextBlock's text as the tab's name when they fill MergeList.
                TextBlock contentfLabel = new TextBlock() { Text = header };
                headerStack.Children.Add(contentfLabel);
                // This is index 1 of headerStack. It starts unchecked, so Merge Checked finds
                // nothing until the user or Check All ticks it.
                CheckBox check = new CheckBox()
                {
                    IsChecked = false,
                    Margin = new Thickness(3, 3, 0, 0)
                };
                headerStack.Children.Add(check);
                // The background brush is built from a hex ARGB string by the statically imported
                // GetBrushFromHexString.
                TabItem tab = new TabItem() { Header = headerStack, Height = 26, Padding = new Thickness(5, 0, 5, 0), Background = GetBrushFromHexString("#FFE4E4E4") };

                //  Content panel per design tab
                StackPanel contentInfoStack = new StackPanel() { Orientation = Orientation.Horizontal, Width = 650, HorizontalAlignment = HorizontalAlignment.Left };
                // The content places two columns side by side: infoStack with the text rows, and
                // the bordered thumbnail, which is added last.
                tab.Content = contentInfoStack;

                StackPanel infoStack = new StackPanel() { Orientation = Orientation.Vertical, Margin = new Thickness(0, 5, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
                contentInfoStack.Children.Add(infoStack);

                //  Top Row of content
                StackPanel topStack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                infoStack.Children.Add(topStack);

                //  Structure number
                Label structNumLble = new Label()
                {
                    Content = "Structure #",
                    FontWeight = FontWeights.Bold,
                    FontSize = fontSize,
                    Width = 90,
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                // First row: structure number, then system type. Both values go in read-only
                // borderless TextBoxes, so the text can be selected but not edited.
                topStack.Children.Add(structNumLble);
                //  Structure number result
                TextBox structNumLblValue = new TextBox
                {
                    Text = _DesignTabData[tabIndex].StructureNumber,
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Width = 95,
                    Height = 26,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                topStack.Children.Add(structNumLblValue);

                //  System type
                Label systemTypeLbl = new Label()
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    Content = "System Type",
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    Width = 90,
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                topStack.Children.Add(systemTypeLbl);
                //  System type result
                TextBox systemType = new TextBox
                {
                    Text = _DesignTabData[tabIndex].SystemType,
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Width = 90,
                    Height = 26,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                // System type is shown only when ProductType is "STRUCTURE" in any case. For other
                // products the pair is Hidden rather than Collapsed, so it keeps its layout space
                // and the row width stays the same.
                if (_DesignTabData[tabIndex].ProductType.ToUpper() != "STRUCTURE") { systemTypeLbl.Visibility = Visibility.Hidden; systemType.Visibility = Visibility.Hidden; }
                topStack.Children.Add(systemType);

                //  Second Row of content
                if (!(_DesignTabData[tabIndex].ProductType.ToUpper().Contains("SITE")))
                {
                    // Second row: age range and mount type. It is built only when ProductType does
                    // not contain "SITE" in any case, so products of that kind show neither field.
                    StackPanel c2Stack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    infoStack.Children.Add(c2Stack);
                    //  Age range
                    Label ageLbl = new Label()
                    {
                        Content = "Age Range",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c2Stack.Children.Add(ageLbl);
                    //  Age range result
                    TextBox ageRange = new TextBox
                    {
                        Text = _DesignTabData[tabIndex].ConvertedAgeRange(),
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Width = 95,
                        Height = 26,
                        BorderThickness = new Thickness(0),
                        Background = Brushes.Transparent,
                        IsReadOnly = true,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c2Stack.Children.Add(ageRange);

                    //  Mounting Type
                    Label mountTypeLbl = new Label()
                    {
                        Content = "Mount Type",
                        Margin = new Thickness(5, 0, 0, 0),
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c2Stack.Children.Add(mountTypeLbl);
                    //  Mounting type
                    string mountType = "I/G";
                    switch (_DesignTabData[tabIndex].MountingType.ToUpper())
                    {
                        case "SURFACE_MOUNT":
                            mountType = "S/M";
                            break;
                        case "IN_GROUND":
                            mountType = "I/G";
                            break;
                        default:
                            break;
                    }
                    TextBox mounting = new TextBox
                    {
                        Text = mountType,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        BorderThickness = new Thickness(0),
                        Background = Brushes.Transparent,
                        IsReadOnly = true,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c2Stack.Children.Add(mounting);
                }

                //  Third Row of content
                StackPanel c3Stack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 5, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // Third row: use zone, shown in feet and then in metres.
                infoStack.Children.Add(c3Stack);
                //  Use Zone
                Label useZoneLbl = new Label()
                {
                    Content = "Use Zone",
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    Width = 90,
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                c3Stack.Children.Add(useZoneLbl);
                // Open stores the use zone as a rounded whole number plus " FT". Stripping the
                // suffix turns "30 FT" and "45 FT" into the text 30' x 45'.
                string useZoneWidth = _DesignTabData[tabIndex].UseZoneWidth.Replace(" FT", "");
                string useZoneLength = _DesignTabData[tabIndex].UseZoneLength.Replace(" FT", "");
                TextBox useZone = new TextBox
                {
                    Text = string.Format("{0}' x {1}' ", useZoneWidth, useZoneLength),
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Height = 26,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                c3Stack.Children.Add(useZone);
                // For the metric text, the part before the first space is parsed and multiplied by
                // 0.3048 metres per foot, then rounded to two places: 30 becomes 9.144, shown as
                // 9.14. A value that fails to parse, such as the empty string in fallback entries,
                // leaves 0, and 0 is not converted.
                double.TryParse(_DesignTabData[tabIndex].UseZoneWidth.Split(' ')[0].Trim(), out double width);
                if (width > 0) width = (Math.Round((width * 0.3048), 2));
                double.TryParse(_DesignTabData[tabIndex].UseZoneLength.Split(' ')[0].Trim(), out double height);
                if (height > 0) height = (Math.Round((height * 0.3048), 2));
                TextBox useZoneMeters = new TextBox
                {
                    Text = string.Format("({0}m x {1}m)", width, height),
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Height = 26,
                    BorderThickness = new Thickness(0),
                    Background = Brushes.Transparent,
                    IsReadOnly = true,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                c3Stack.Children.Add(useZoneMeters);
                // When both dimensions end up 0 (unparsable, or an empty fallback entry) the whole
                // row is collapsed, the feet text included, so no row of zeros is shown.
                if (width == 0 && height == 0) c3Stack.Visibility = Visibility.Collapsed;

                //  Fourth Row of content
                if (!(_DesignTabData[tabIndex].ProductType.ToUpper().Contains("SITE")))
                {
                    // Fourth row, also skipped for SITE products. It holds five short labels, EC,
                    // AC, RC, GC and GT, each followed by the matching raw attribute string:
                    // ElevatedCount, AccessibleCount, RampAccessibleCount, GroundCount and
                    // TypeCount.
                    StackPanel c4Stack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    infoStack.Children.Add(c4Stack);
                    //  ADACounts
                    Label adaLbl = new Label()
                    {
                        Content = "ADA Counts",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(adaLbl);

                    Label elevatedLbl = new Label()
                    {
                        Content = "EC",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(elevatedLbl);
                    Label elevated = new Label()
                    {
                        Content = _DesignTabData[tabIndex].ElevatedCount,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(elevated);

                    Label accessLbl = new Label()
                    {
                        Content = "AC",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(accessLbl);
                    Label access = new Label()
                    {
                        Content = _DesignTabData[tabIndex].AccessibleCount,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(access);

                    Label rampLbl = new Label()
                    {
                        Content = "RC",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(rampLbl);
                    Label ramp = new Label()
                    {
                        Content = _DesignTabData[tabIndex].RampAccessibleCount,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(ramp);

                    Label gcLbl = new Label()
                    {
                        Content = "GC",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(gcLbl);
                    Label gc = new Label()
                    {
                        Content = _DesignTabData[tabIndex].GroundCount,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(gc);


                    Label gtLbl = new Label()
                    {
                        Content = "GT",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Height = 26,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(gtLbl);
                    Label gt = new Label()
                    {
                        Content = _DesignTabData[tabIndex].TypeCount,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    c4Stack.Children.Add(gt);
                }
                //  Fiveth Row of content
                StackPanel c5Stack = new StackPanel()
                {
                    Orientation = Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                // Fifth row: lock state, whose text comes from the design lock check in Open.
                infoStack.Children.Add(c5Stack);
                //  Lock State
                Label lockstateLbl = new Label()
                {
                    Content = "Lock State",
                    FontWeight = FontWeights.Bold,
                    FontSize = 12,
                    Width = 90,
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                c5Stack.Children.Add(lockstateLbl);
                // Open gives a non-empty state to each entry it parses fully. The Unknown text
                // covers any entry whose LockState is null or empty, such as a fallback entry.
                string lockState = "Unknown";
                if (_DesignTabData[tabIndex].LockState != null && _DesignTabData[tabIndex].LockState != string.Empty) lockState = _DesignTabData[tabIndex].LockState;
                Label lockstateValueLbl = new Label()
                {
                    Content = lockState,
                    FontWeight = FontWeights.Normal,
                    FontSize = 12,
                    Width = 90,
                    Height = 26,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalContentAlignment = VerticalAlignment.Center
                };
                c5Stack.Children.Add(lockstateValueLbl);
                // Like system type, lock state is hidden but still takes its space for any
                // ProductType other than STRUCTURE.
                if (_DesignTabData[tabIndex].ProductType.ToUpper() != "STRUCTURE") { lockstateLbl.Visibility = Visibility.Hidden; lockstateValueLbl.Visibility = Visibility.Hidden; }


                if (true)
                {
                    // Sixth row: post material, visible only for STRUCTURE products.
                    StackPanel c6Stack = new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left
                    };
                    infoStack.Children.Add(c6Stack);
                    //  Post Material
                    Label postMaterialLbl = new Label()
                    {
                        Content = "Post Material",
                        FontWeight = FontWeights.Bold,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    // Steel is shown when PostMaterial is null or empty.
                    string postmaterial = "Steel";
                    if (_DesignTabData[tabIndex].PostMaterial != null && _DesignTabData[tabIndex].PostMaterial != string.Empty) postmaterial = _DesignTabData[tabIndex].PostMaterial;
                    Label postMaterialValueLbl = new Label()
                    {
                        Content = postmaterial,
                        FontWeight = FontWeights.Normal,
                        FontSize = 12,
                        Width = 90,
                        Height = 26,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };
                    if (_DesignTabData[tabIndex].ProductType.ToUpper() != "STRUCTURE") { postMaterialLbl.Visibility = Visibility.Hidden; postMaterialValueLbl.Visibility = Visibility.Hidden; }
                    c6Stack.Children.Add(postMaterialLbl);
                    c6Stack.Children.Add(postMaterialValueLbl);
                }

                // Fixed frame 197 high for the thumbnail. The image inside is 263 wide and may be
                // between 100 and 197 high.
                Border imageBorder = new Border()
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1),
                    Margin = new Thickness(10, 5, 0, 5),
                    Height = 197,
                    CornerRadius = new CornerRadius(4)
                };
                //  Image for side panel
                Image designTabImage = new Image
                {
                    Width = 263,
                    MinHeight = 100,
                    MaxHeight = 197,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // ByteToImage, imported statically, turns the tab's stored bytes into an image
                // source. Any exception is caught, including an index past the end of
                // _byteArrayList when fewer thumbnails than tabs were read. The tab then shows the
                // empty light-gray frame.
                try
                {
                    designTabImage.Source = ByteToImage(_byteArrayList[tabIndex]);
                    // High-quality scaling applies when the thumbnail is drawn at a size different
                    // from its pixel size.
                    RenderOptions.SetBitmapScalingMode(designTabImage, BitmapScalingMode.HighQuality);
                }
                catch
                {
                    imageBorder.BorderBrush = Brushes.LightGray;
                }
                imageBorder.Child = designTabImage;


                contentInfoStack.Children.Add(imageBorder);

                //  Add tab to tab container
                ContentTabControl.Items.Add(tab);


                // Kept in step with the foreach so that header n reads data entry n and thumbnail
                // n.
                tabIndex++;
            }
        }
        // ----------------------------------------------------------------------------------
        //  Open
        //
        //  Summary:
        //      Deserialize a .KCD file
        // ----------------------------------------------------------------------------------   
        private void Open(string filename)
        {
            // Loads a .kcd file, replacing the earlier contents of _ProjectData, _DesignTabData
            // and _byteArrayList. A name with no ".kcd" anywhere in it (any case) gets ".kcd"
            // appended, so "job" opens job.kcd while "job.KCD" is used as given.
            string f = filename;
            if (!filename.ToUpper().Contains(".KCD")) f = filename + ".kcd";
            XDocument xDoc = null;


            // Only the first line is inspected. lines[0].Substring(0, 5) needs a first line at
            // least five characters long, otherwise it throws out of the constructor.
            List<string> lines = ReadTxtListFromFile(f);
            string firstLineEncryptedStub = lines[0].Substring(0, 5);
            // A plain file starts with the XML declaration "<?xml" and is loaded directly.
            // Anything else is decrypted in memory with a salt that is itself decrypted from a
            // stored value, using Utilities.GALMELIN_Quavivan.Salt.
            if (firstLineEncryptedStub != "<?xml")
            {
                string salt = Security.Decrypt("oxSLgz6gIAGDhNgKq69LSA==", Utilities.GALMELIN_Quavivan.Salt);
                xDoc = DecryptKCDToMemory(f, salt);
            }
            else
            {
                xDoc = XDocument.Load(f);
            }
            // When xDoc is null nothing is reset, so the three lists and the project data keep
            // their earlier values.
            if (xDoc != null)
            {
                _byteArrayList = new List<byte[]>();
                _DesignTabData = new List<DesignTabInformation>();
                _ProjectData = new ProjectData();
                // Project name and number come from the attributes of the first ProjectProperties
                // element. Company name and sales contact come from DealerInformation children of
                // every ProjectProperties element, with later values overwriting earlier ones.
                var ProjectPropertiesNode = from element in xDoc.Root.Elements("ProjectProperties") select element;
                List<XElement> pPN = ProjectPropertiesNode.ToList();
                try
                {
                    // First() throws when there is no ProjectProperties element. The empty catch
                    // below swallows the exception, so the project fields keep the defaults of the
                    // new ProjectData and the DesignTab loop still runs.
                    foreach (var data in ProjectPropertiesNode.First().Attributes())
                    {
                        // Attributes are matched by local name, and any other attribute is
                        // ignored.
                        switch (data.Name.LocalName)
                        {
                            case "ProjectName":
                                _ProjectData.ProjectName = data.Value;
                                break;
                            case "ProjectNumber":
                                _ProjectData.ProjectNumber = data.Value;
                                break;
                            default:
                                break;
                        }
                    }
                    foreach (var node in pPN)
                    {
                        var DealerInformationNode = node.Elements("DealerInformation") ?? null;
                        // Attributes() on the element sequence gathers the attributes of every
                        // DealerInformation child. The match uses the full attribute name, which
                        // equals the plain name for attributes without a namespace.
                        var dIN = from data in DealerInformationNode.Attributes() select data;
                        foreach (var data in dIN)
                        {
                            switch (data.Name.ToString())
                            {
                                case "CompanyName":
                                    _ProjectData.CompanyName = data.Value;
                                    break;
                                case "SalesContactName":
                                    _ProjectData.SalesContactName = data.Value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch { }
                // DesignTab elements are read in document order, which is the order
                // PopulateDesignTabHeaderStack expects the headers in.
                var DesignTabNode = from element in xDoc.Root.Elements("DesignTab") select element;
                List<XElement> dTN = DesignTabNode.ToList();
                // Each DesignTab is read in its own try. A tab that throws (a missing Header
                // attribute, bad base64, or a non-numeric use zone) gets an empty entry instead, so
                // the list stays paired with the headers, and loading goes on with the next tab.
                foreach (var node in dTN)
                {
                    try
                    {
                        // The ViewName attribute goes to _viewName. The thumbnail is the
                        // base64-decoded value of the first attribute found on the ByteArray
                        // descendants. A tab without a ThumbnailImage element adds nothing to
                        // _byteArrayList.
                        var TIN = node.Elements("ThumbnailImage") ?? null;
                        if (TIN != null && TIN.Count() > 0)
                        {
                            foreach (var data in TIN.First().Attributes())
                            {
                                switch (data.Name.LocalName)
                                {
                                    case "ViewName":
                                        _viewName = data.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }

                            var BAD = from data in TIN.Descendants("ByteArray").Attributes() select data;
                            _byteArrayList.Add(Convert.FromBase64String(BAD.First().Value));
                        }
                        else
                        {
                            clearthumbnail();
                        }

                        //  Try to get the structure properties from the .kcd
                        var structPropertiesNode = node.Elements("StructureProperties") ?? null;
                        // All StructureProperties children feed one DesignTabInformation. A
                        // missing element simply yields no attributes, which leaves the properties
                        // at their defaults.
                        var sPD = from data in structPropertiesNode.Attributes() select data;
                        var dTD = new DesignTabInformation();

                        foreach (var data in sPD)
                        {
                            // Names are compared in full, so only attributes without a namespace
                            // match the cases below.
                            switch (data.Name.ToString())
                            {
                                case "AgeRange":
                                    dTD.AgeRange = data.Value;
                                    break;
                                // ModelNumber and StructureNumber both fill StructureNumber;
                                // whichever of them comes later among the attributes wins.
                                case "ModelNumber":
                                    dTD.StructureNumber = data.Value;
                                    break;
                                case "StructureNumber":
                                    dTD.StructureNumber = data.Value;
                                    break;
                                case "SystemType":
                                    dTD.SystemType = data.Value;
                                    break;
                                case "MountingType":
                                    dTD.MountingType = data.Value;
                                    break;
                                case "ProductType":
                                    dTD.ProductType = data.Value;
                                    break;
                                case "UseZoneLength":
                                    dTD.UseZoneLength = (Math.Round(Convert.ToDouble(data.Value), 0)).ToString() + " FT";
                                    break;
                                case "UseZoneWidth":
                                    dTD.UseZoneWidth = (Math.Round(Convert.ToDouble(data.Value), 0)).ToString() + " FT";
                                    break;
                                case "ElevatedCount":
                                    dTD.ElevatedCount = data.Value;
                                    break;
                                case "AccessibleCount":
                                    dTD.AccessibleCount = data.Value;
                                    break;
                                case "RampAccessibleCount":
                                    dTD.RampAccessibleCount = data.Value;
                                    break;
                                case "GroundCount":
                                    dTD.GroundCount = data.Value;
                                    break;
                                case "TypeCount":
                                    dTD.TypeCount = data.Value;
                                    break;
                                case "PostMaterial":
                                    dTD.PostMaterial = data.Value.ToString();
                                    break;
                                case "DTD_HW2_Count":
                                    dTD.DTD_HW2_Count = data.Value.ToString();
                                    break;
                                case "DTD_HW3_Count":
                                    dTD.DTD_HW3_Count = data.Value.ToString();
                                    break;
                                case "ETE_HW_Count":
                                    dTD.ETE_HW_Count = data.Value.ToString();
                                    break;
                                case "EHW":
                                    dTD.EHW = data.Value.ToString();
                                    break;
                                case "EHW_Override":
                                    dTD.EHW_Override = data.Value.ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        //  Set the already loaded values because they are unique to the design tab
                        dTD.StructureName = node.Attribute("Header").Value;
                        dTD.Header = node.Attribute("Header").Value;
                        // Starting state before the design lock is checked. It stays Unlocked when
                        // there is no usable DesignLock element, or when checking it throws.
                        dTD.LockState = "Unlocked";
                        // The entry is added before the lock check. The list holds a reference to
                        // dTD, so a LockState set below still reaches the stored entry.
                        _DesignTabData.Add(dTD);
                        try
                        {
                            // First() on an empty sequence throws, and the inner catch swallows
                            // it, so a tab without DesignLock keeps Unlocked and is still counted
                            // as loaded.
                            var designLockNode = node.Elements("DesignLock");
                            // The lock is considered only when the first DesignLock element has
                            // exactly two attributes and both are non-empty; otherwise the state
                            // stays Unlocked.
                            if (designLockNode.ToList().First().Attributes().Count() == 2)
                            {
                                List<XAttribute> attr = designLockNode.First().Attributes().ToList();
                                if (attr[0].Value != string.Empty && attr[1].Value != string.Empty)
                                {
                                    List<List<string>> traceCodes = new List<List<string>>();
                                    //  Start iniitialize
                                    traceCodes = new List<List<string>>
                                    {
                                        new List<string>(),
                                        new List<string>()
                                    };
                                    // Each attribute decrypts to a list of fields separated by ~.
                                    // The comparison below uses _ProjectData, which is why the
                                    // project properties are read before the tabs.
                                    traceCodes[0] = Security.Decrypt(attr[0].Value, "DESIGN_LOCK_KEY_PLACEHOLDER").Split('~').ToList();
                                    // Both lists need a non-empty field 0, and fields 1, 3 and 4
                                    // equal to this tab's structure number, project name and
                                    // project number; field 2 is not compared. If any check fails
                                    // the state becomes Expired. A list too short for a field that
                                    // is reached throws, leaving Unlocked.
                                    traceCodes[1] = Security.Decrypt(attr[1].Value, "DESIGN_LOCK_KEY_PLACEHOLDER").Split('~').ToList();

                                    //  Test the designlock  
                                    if (traceCodes[0][0] != string.Empty && traceCodes[0][1] == dTD.StructureNumber && traceCodes[0][3] == _ProjectData.ProjectName && traceCodes[0][4] == _ProjectData.ProjectNumber &&
                                        traceCodes[1][0] != string.Empty && traceCodes[1][1] == dTD.StructureNumber && traceCodes[1][3] == _ProjectData.ProjectName && traceCodes[1][4] == _ProjectData.ProjectNumber) dTD.LockState = "Locked";
                                    else dTD.LockState = "Expired";
                                }
                            }
                        }
                        catch { }
                    }
                    catch { _DesignTabData.Add(new DesignTabInformation() { UseZoneLength = string.Empty, UseZoneWidth = string.Empty }); }
                }
            }
        }
        //  clearthumbnail
        private void clearthumbnail()
        {
        }
        //-----------------------------------------------------------------------
        //  headerButtonClick
        //-----------------------------------------------------------------------
        private void headerButton_Click(object sender, RoutedEventArgs e)
        {
            // Any Button routed here sets Selection to its content text and closes the window;
            // other senders are ignored.
            if (sender is Button)
            {
                Selection = (sender as Button).Content.ToString();
                Close();
            }
        }
        //-----------------------------------------------------------------------
        //  CancelBtn_Click
        //-----------------------------------------------------------------------
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            //  Restablish process border
            _PurchaseManagerWindow.WaitBorder.Visibility = Visibility.Collapsed;
            // Clears the results so the file name and merge list read as empty after the window
            // closes; Selection is left as it was. Close also raises Window_Closed, which repeats
            // this reset when Selection is empty.
            _FileName = string.Empty;
            _MergeList = new List<string>();
            Close();
        }
        //-----------------------------------------------------------------------
        //  ActionBtn
        //-----------------------------------------------------------------------
        private void ActionBtn_Click(object sender, RoutedEventArgs e)
        {
            // _Tab holds the selected tab's header. When no selection has been recorded the click
            // does nothing and the window stays open.
            if (_Tab != string.Empty)
            {
                Selection = _Tab;
                Close();
            }
        }
        //-------------------------------------------------------------------------------------
        //  ActionCheckedBtn_Click
        //-------------------------------------------------------------------------------------
        private void ActionCheckedBtn_Click(object sender, RoutedEventArgs e)
        {
            // MergeList is rebuilt from scratch on every click, so boxes unticked since an earlier
            // click don't linger.
            MergeList.Clear();
            //  Add the checked design tab to the merge list
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem ti = tab as TabItem;
                    if (ti.Header is StackPanel)
                    {
                        StackPanel header = ti.Header as StackPanel;
                        foreach (var child in header.Children)
                        {
                            if (child is CheckBox)
                            {
                                CheckBox cb = child as CheckBox;
                                if (cb.IsChecked.GetValueOrDefault())
                                {
                                    // Reads the TextBlock at index 0 of the header, where
                                    // PopulateDesignTabHeaderStack places it, before the checkbox.
                                    string databaseDTStr = (header.Children[0] as TextBlock).Text;
                                    MergeList.Add(databaseDTStr);
                                }
                            }
                        }
                    }
                }
            }
            // With nothing checked the window stays open, with a short beep when debug beeping is
            // on, so the user can tick a tab. Otherwise the window closes with MergeList filled.
            if (MergeList.Count == 0)
            {
                if (_debugBeep) Console.Beep(800, 50);
                return;
            }
            else Close();
        }
        //-------------------------------------------------------------------------------------
        //  MergeAll
        //-------------------------------------------------------------------------------------
        private void MergeAll()
        {
            // Called by the Merge All button and by the constructor's ADDFULLKCD path.
            MergeList.Clear();

            //  Add every design tab to the merge list
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem ti = tab as TabItem;
                    if (ti.Header is StackPanel)
                    {
                        StackPanel header = ti.Header as StackPanel;
                        foreach (var child in header.Children)
                        {
                            // Each header built by PopulateDesignTabHeaderStack holds one
                            // CheckBox, so each tab adds its header text once, checked or not:
                            // three tabs give three entries in tab order.
                            if (child is CheckBox)
                            {
                                CheckBox cb = child as CheckBox;
                                string databaseDTStr = (header.Children[0] as TextBlock).Text;
                                MergeList.Add(databaseDTStr);
                            }
                        }
                    }
                }
            }
            // Empty only when no tabs exist, for example when no file was loaded; the window then
            // stays open.
            if (MergeList.Count == 0)
            {
                if (_debugBeep) Console.Beep(800, 50);
                return;
            }
            else Close();
        }
        //-------------------------------------------------------------------------------------
        //  ActionAllBtn_Click
        //-------------------------------------------------------------------------------------
        private void ActionAllBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same collection as the full-purchase load in the constructor, triggered here by the
            // button.
            MergeAll();
        }
        //-------------------------------------------------------------------------------------
        //  ContentTabControl_SelectionChanged
        //-------------------------------------------------------------------------------------
        private void ContentTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the selected index to the Header of the entry at the same position in
            // _DesignTabData. When the selection is cleared the index is -1 and the lookup throws;
            // the catch leaves _Tab at its previous value.
            if (sender is TabControl)
            {
                try
                {
                    TabControl tabControl = sender as TabControl;
                    _Tab = _DesignTabData[tabControl.SelectedIndex].Header;
                }
                catch { }
            }
        }
        //-------------------------------------------------------------------------------------
        //  CheckAllBtn_Click
        //-------------------------------------------------------------------------------------
        private void CheckAllBtn_Click(object sender, RoutedEventArgs e)
        {
            //  Collect the design tab check boxes
            List<CheckBox> checks = new List<CheckBox>();
            // The checkboxes are gathered in a first pass that walks the headers the same way the
            // merge handlers do, and are ticked in a second pass.
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem ti = tab as TabItem;
                    if (ti.Header is StackPanel)
                    {
                        StackPanel header = ti.Header as StackPanel;
                        foreach (var child in header.Children)
                        {
                            if (child is CheckBox)
                            {
                                CheckBox cb = child as CheckBox;
                                checks.Add(cb);
                            }
                        }
                    }
                }
            }
            // Once every box is ticked, Merge Checked collects every tab, giving the same list as
            // Merge All.
            foreach (var item in checks) item.IsChecked = true;
        }
        //-------------------------------------------------------------------------------------
        //  UnCheckAllBtn_Click
        //-------------------------------------------------------------------------------------
        private void UnCheckAllBtn_Click(object sender, RoutedEventArgs e)
        {
            //  Collect the design tab check boxes
            List<CheckBox> checks = new List<CheckBox>();
            // Same header walk as Check All; only the value set at the end differs.
            foreach (var tab in ContentTabControl.Items)
            {
                if (tab is TabItem)
                {
                    TabItem ti = tab as TabItem;
                    if (ti.Header is StackPanel)
                    {
                        StackPanel header = ti.Header as StackPanel;
                        foreach (var child in header.Children)
                        {
                            if (child is CheckBox)
                            {
                                CheckBox cb = child as CheckBox;
                                checks.Add(cb);
                            }
                        }
                    }
                }
            }
            // After this, Merge Checked finds nothing and beeps or stays open until a box is
            // ticked again.
            foreach (var item in checks) item.IsChecked = false;
        }
        //-------------------------------------------------------------------------------------
        //  Window_Closed
        //          -   This only happens if the user closes the window, no selection is made.
        //-------------------------------------------------------------------------------------
        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including the ones after a successful pick. The reset applies
            // only when neither Selection nor MergeList was filled, as after Cancel or after
            // closing from the title bar.
            if (Selection == string.Empty && MergeList.Count == 0)
            {
                _FileName = string.Empty;
                _MergeList = new List<string>();
                // Hides the owner window's WaitBorder, as CancelBtn_Click does.
                _PurchaseManagerWindow.WaitBorder.Visibility = Visibility.Collapsed;
            }
        }
    }




}

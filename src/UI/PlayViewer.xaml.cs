/*
 * Loads one design tab from XML and shows its components in a 3D viewport, with a colour side bar
 * and menu commands around it. The constructor stores the calling windows, the design tab
 * information and the save flag, then dims the controls through ReadyInterface and picks one of
 * two modes. With a non-empty BOM, file commands are hidden and reading the tab's XElement waits
 * until Window_ContentRendered; with only a filename, the file is opened straight away.
 * ReadDesignTabFromXElement resets the shared component and colour state, fills colour slot 0,
 * hands component parsing on, and restores the dimmed controls. Failures at each step are written
 * to the console and are not rethrown.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.IO.Compression;
using System.Reflection;
using System.Printing;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Diagnostics;

using PlayDesignerData.COLOR;
using PlayDesignerData.XML;
using PurchaseManager.DataStructures;
using GraphicsHelper;
using System.Diagnostics.Eventing.Reader;
using System.Security.RightsManagement;
using PlayDesignerData;

using Clipboard = System.Windows.Clipboard; // To Disambiguate from System.Windows.Forms.Clipboard

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PlayViewer.xaml
	/// </summary>
	public partial class PlayViewer : Window
	{
		/// <summary>
		/// In BOM mode, false hides the save and reload buttons and disables the colour toggle,
		/// while true relabels Exit to update Purchase Manager and shows ExitAndUpdateKCDBtn.
		/// </summary>
		bool _AllowSave = true;

		public string ErrorMessage { get; set; }
		MainWindow _MainWindow;

		private double _MaxHeight = SystemParameters.PrimaryScreenHeight;
		private double _MaxWidth = SystemParameters.PrimaryScreenWidth;
		double Full_Screen_Width = SystemParameters.VirtualScreenWidth;

		public Brush PVBackgroundColor
		{
			get => _PVBackgroundColor;
			set
			{
				_PVBackgroundColor = value;
			}
		}

		private string _BaseColorSheme = "---";

		private const double _zoomFactor3D = 0.85;

		/// <summary>
		/// Keyed by each entry's FileName attribute, so two log entries with the same FileName
		/// cannot both be stored.
		/// </summary>
		public Dictionary<string, ReplacementLogData> _ReplacementLogXML = new Dictionary<string, ReplacementLogData>();
		public Dictionary<string, ReplacementLogData> ReplacementLogXML
		{
			get => _ReplacementLogXML;
			set
			{
				_ReplacementLogXML = value;
			}
		}

		double BackgroundSliderValue = 0.0;
		double OpacityValue = 1.0;

		public string SupportPath
		{
			get => _SupportPath;
			set
			{
				_SupportPath = value;
			}
		}

		string _ActiveFilename = string.Empty;

		int _SelectedDesignTab = -1;

		bool _Update = false;
		public bool Update
		{
			get => _Update;
			set
			{
				_Update = value;
			}
		}
		string _filename = string.Empty;
		string _FullFilePath = string.Empty;

		public int HeightModifier = 0;

		string _DesignTabName = string.Empty;
		string _SystemType = string.Empty;

		Component3D _SelectedComponent = null;
		public Component3D SelectedComponent
		{
			get => _SelectedComponent;
			set
			{
				_SelectedComponent = value;
			}
		}

		/// <summary>
		/// All three channels are equal, so the default ground is a neutral light grey.
		/// </summary>
		Color _groundColor = Color.FromRgb(0xD3, 0xD3, 0xD3);
		public Color GroundColor
		{
			get => _groundColor;
			set
			{
				_groundColor = value;
			}
		}

		bool _LeftShiftButtonPressed = false;
		public bool LeftShiftButtonPressed
		{
			get => _LeftShiftButtonPressed;
			set
			{
				_LeftShiftButtonPressed = value;
			}
		}

		bool _CtrlButtonPressed = false;
		public bool CtrlButtonPressed
		{
			get => _CtrlButtonPressed;
			set
			{
				_CtrlButtonPressed = value;
			}
		}

		bool _AltButtonPressed = false;
		public bool AltButtonPressed
		{
			get => _AltButtonPressed;
			set
			{
				_AltButtonPressed = value;
			}
		}

		Dictionary<string, Expander> ExpandersToHide = new Dictionary<string, Expander>();

		bool _DrawLines = false;

		XDocument _KCDxDocument = null;
		public XDocument KCDxDocument
		{
			get => _KCDxDocument;
			set => _KCDxDocument = value;
		}

		/// <summary>
		/// Replaced by a one-element list holding the current tab each time
		/// ReadDesignTabFromXElement succeeds past its null check.
		/// </summary>
		List<XElement> _KCDxDesignTabList = new List<XElement>();
		public List<XElement> KCDxDesignTabList
		{
			get => _KCDxDesignTabList;
			set
			{
				_KCDxDesignTabList = value;
			}
		}

		public byte[] DesignTabThumbnailImage { get; set; }

		int selectedDesignTab = 0;
		public int SelectedDesignTab
		{
			get => selectedDesignTab;
			set
			{
				selectedDesignTab = value;
			}
		}


		double bias = 1.0;

		private Dictionary<string, string> _MissingPrefixes = new Dictionary<string, string>();
		public Dictionary<string, string> MissingPrefixes
		{
			get => _MissingPrefixes;
			set
			{
				_MissingPrefixes = value;
			}
		}

		int colorchangeNum = 0;

		/// <summary>
		/// Cleared at the start of every non-null ReadDesignTabFromXElement call, so it only holds
		/// the current tab's components.
		/// </summary>
		private Dictionary<string, List<Component3D>> _Component3DDictionary = new Dictionary<string, List<Component3D>>();
		public Dictionary<string, List<Component3D>> Component3DDictionary
		{
			get => _Component3DDictionary;
			set
			{
				_Component3DDictionary = value;
			}
		}

		bool _ReloadNeeded = false;
		/// <summary>
		/// One prefix-to-colour dictionary per design tab index; ReadDesignTabFromXElement rebuilds
		/// it with a single entry at index 0.
		/// </summary>
		private List<Dictionary<string, ColorableItem>> _DesignTabColorSchemeList = new List<Dictionary<string, ColorableItem>>();
		public List<Dictionary<string, ColorableItem>> DesignTabColorSchemeList
		{
			get => _DesignTabColorSchemeList;
			set
			{
				_DesignTabColorSchemeList = value;
			}
		}

		private List<Dictionary<string, Component2D>> _DesignTabComponentList = new List<Dictionary<string, Component2D>>();
		public List<Dictionary<string, Component2D>> DesignTabComponentList
		{
			get => _DesignTabComponentList;
			set
			{
				_DesignTabComponentList = value;
			}
		}

		List<DesignTabCounts> _DesignTabCountsList = new List<DesignTabCounts>();
		public List<DesignTabCounts> DesignTabCountsList
		{
			get => _DesignTabCountsList;
			set
			{
				_DesignTabCountsList = value;
			}
		}

		Dictionary<string, ColorableItem> _ColorableItem_Powdercoat = new Dictionary<string, ColorableItem>();
		public Dictionary<string, ColorableItem> ColorableItem_Powdercoat
		{
			get => _ColorableItem_Powdercoat;
			set
			{
				_ColorableItem_Powdercoat = value;
			}
		}

		Dictionary<string, ColorableItem> _ColorableItem_PlayTuff = new Dictionary<string, ColorableItem>();
		public Dictionary<string, ColorableItem> ColorableItem_PlayTuff
		{
			get => _ColorableItem_PlayTuff;
			set
			{
				_ColorableItem_PlayTuff = value;
			}
		}


		string _DesignTabHeader = string.Empty;

		private DesignTabInformation _DesignTabInfo = null;

		private PurchaseManagerWindow _PMW = null;
		bool _CapturePicker = false;
		Brush SelectedColorBrush = Converter.GetBrushFromHexString("#FF999999");

		/// <summary>
		/// With dti holding BOM lines, the tab is read later in Window_ContentRendered and filename
		/// only enables the open-in-designer button; with no BOM and a non-empty filename, the file
		/// is opened here and the filename stack is shown.
		/// </summary>
		public PlayViewer(MainWindow mw, PurchaseManagerWindow pmw, string filename, string designtabName, DesignTabInformation dti, bool allowSave)
		{
			InitializeComponent();
			_AllowSave = allowSave;

			// An exception here is only logged, so the window still opens in whatever state had
			// been reached, possibly with controls still dimmed.
			try
			{
				_MainWindow = mw;
				Console.WriteLine($"{_MainWindow.SupportPath}");
				_PMW = pmw;
				_DesignTabInfo = dti;

				_DesignTabName = designtabName;

				ReadyInterface();

				if ((_DesignTabInfo != null) && (_DesignTabInfo.BOM.Count > 0))
				{
					CloseCommand.Visibility = Visibility.Collapsed;
					RefreshCommand.Visibility = Visibility.Collapsed;
					OpenCommand.Visibility = Visibility.Collapsed;

					if (_AllowSave)
					{
						ExitCommand.Header = "Exit and Update Purchase Manager";
						OpenKCDBtn.Opacity = 0.3;
						OpenKCDBtn.IsEnabled = false;
					}
					else
					{
						ExitCommand.Header = "Exit";
						OpenKCDBtn.Visibility = Visibility.Collapsed;
						ReloadDesignTabFromKCDBtn.Visibility = Visibility.Collapsed;
						SaveKCDAsBtn.Visibility = Visibility.Collapsed;
						DesignTabInfoBtn.Margin = new Thickness(0);
						ToggleColorEasyBtn.Opacity = 0.3;
						ToggleColorEasyBtn.IsEnabled = false;
					}

					FilenameTb.Text = string.Empty;
					FilenameTb.ToolTip = null;

					DesignTabNmeTb.Text = string.Empty;
					KCDFilenameStack.Visibility = Visibility.Collapsed;

					// Only records the path; in this mode nothing is loaded from the file.
					if (filename != string.Empty)
                    {
						_FullFilePath = filename;
						OpenDesignTabInPDBtn.Visibility = Visibility.Visible;
					}

					if (_AllowSave)
						ExitAndUpdateKCDBtn.Visibility = Visibility.Visible;
					
					// Shown even when filename is empty, so this button is visible in every
					// BOM-mode window.
					OpenDesignTabInPDBtn.Visibility = Visibility.Visible;
				}
				else if (filename != string.Empty)
				{
					CloseCommand.Visibility = Visibility.Visible;
					RefreshCommand.Visibility = Visibility.Visible;
					OpenCommand.Visibility = Visibility.Visible;
					ExitCommand.Header = "Exit";


					// Opened before _FullFilePath is assigned, so that field still holds its
					// previous value while the file loads.
					OpenFileDialogWindow(filename, designtabName);
					KCDFilenameStack.Visibility = Visibility.Visible;

					_FullFilePath = filename;
					OpenDesignTabInPDBtn.Visibility = Visibility.Visible;
				}

			}
			catch (Exception ex)
			{
				Console.WriteLine($"DesignTabViewer\n{ex.Message}");
			}
		}

		/// <summary>
		/// Runs after the first render, so the window is already on screen before the BOM-mode tab
		/// is parsed.
		/// </summary>
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			if ((_DesignTabInfo != null) && (_DesignTabInfo.BOM.Count > 0))
			{
				// Invoke blocks until the dispatcher reaches ContextIdle, letting queued
				// higher-priority work such as layout finish before the heavy load runs.
				this.Dispatcher.Invoke(new Action(() =>
				{
					WaitTb.Text = "Loading...";
					WaitBorder.Visibility = Visibility.Visible;

					// False stops the reader from resetting the camera and colouring; both are
					// done here instead, with colouring first and camera fitting after all
					// geometry exists.
					ReadDesignTabFromXElement(_DesignTabInfo.DesignTabXElement, false);
					ColorModels();

					_quavivanViewport3D.ResetCamera();
					ResetCamera("SW");
					ZoomToExtents3D();

					WaitBorder.Visibility = Visibility.Collapsed;
					WaitTb.Text = "Please wait..";
				}), DispatcherPriority.ContextIdle);
			}
			else
			{
				// Without a BOM only the camera is fitted; no tab is read in this handler.
				_quavivanViewport3D.ResetCamera();
				ResetCamera("SW");
				ZoomToExtents3D();
			}
		}

		/// <summary>
		/// Dims and disables the options, close and refresh controls until
		/// ReadDesignTabFromXElement restores them; the border widening adds 200 per call, so two
		/// calls widen it by 400.
		/// </summary>
		private void ReadyInterface()
		{
			try
			{
				GetAssemblyVersion();

				OptionsStack.Opacity = 0.5;
				OptionsStack.IsHitTestVisible = false;

				CloseCommand.Opacity = 0.5;
				CloseCommand.IsHitTestVisible = false;

				RefreshCommand.Opacity = 0.5;
				RefreshCommand.IsHitTestVisible = false;

				ColorSideBar.Visibility = Visibility.Collapsed;

				PV_Border.Width += 200;
			}
			catch (Exception ex)
			{
				Console.WriteLine($"{nameof(ReadyInterface)}\n{ex.Message}");
			}
		}

		/// <summary>
		/// Reads the file version resource of the running assembly; on failure the version text is
		/// left as it was.
		/// </summary>
		private void GetAssemblyVersion()
		{
			try
			{
				Assembly assembly = Assembly.GetExecutingAssembly();
				FileVersionInfo finfo = FileVersionInfo.GetVersionInfo(assembly.Location);
				string version = finfo.FileVersion;

				AppVersionTb.Text = version;
			}
			catch (Exception ex)
			{
				Console.WriteLine($"{nameof(GetAssemblyVersion)}\n{ex.Message}");
			}
		}

		/// <summary>
		/// The path is SupportPath joined directly to the file name, so SupportPath must end with a
		/// separator. Load runs outside the try, so a malformed file throws to the caller, while a
		/// missing attribute or duplicate FileName stops the loop and keeps the entries added so
		/// far.
		/// </summary>
		public void GetReplacementLogFromXML()
		{
			if (File.Exists(SupportPath + $"ReplacementLog.xml"))
			{
				XDocument xmlDoc = XDocument.Load(SupportPath + $"ReplacementLog.xml");

				try
				{
					ReplacementLogXML.Clear();

					// Descendants also finds Component elements nested at any depth under the
					// first Components element.
					var xmlRplLog = from elem in xmlDoc.Root.Element("Components").Descendants("Component")
									select elem;

					foreach (XElement compxml in xmlRplLog)
					{
						ReplacementLogData rld = new ReplacementLogData()
						{
							Name = compxml.Attribute("Name").Value.ToString(),
							PartNumber = compxml.Attribute("PartNumber").Value.ToString(),
							Family = compxml.Attribute("Family").Value.ToString(),
							FileName = compxml.Attribute("FileName").Value.ToString(),
							NewFileName = compxml.Attribute("NewFileName").Value.ToString()
						};

						ReplacementLogXML.Add(rld.FileName, rld);
					}
				}
				catch
				{
					Console.WriteLine("Error reading ReplacementLog xml file");
				}
			}
			else
				ReplacementLogXML.Clear();
		}

		/// <summary>
		/// The component list is cleared before the null check, so a null tab empties it but leaves
		/// all other state and the dimmed controls untouched.
		/// </summary>
		public void ReadDesignTabFromXElement(XElement designtab, bool SetCamera)
		{
			DesignTabComponentList.Clear();

			try
			{
				if (designtab != null)
				{
					OpenCommand.IsEnabled = false;

					_Component3DDictionary.Clear();

					Dictionary<string, string> materialxdef = new Dictionary<string, string>();

					ActiveColorStack.Children.Clear();

					_KCDxDesignTabList = new List<XElement>
					{
						designtab
					};

					DesignTabColorSchemeList.Clear();
					DesignTabColorSchemeList.Add(new Dictionary<string, ColorableItem>());

					// The list was just cleared, so this always adds exactly one dictionary for
					// index 0.
					if (DesignTabComponentList.Count == 0)
						DesignTabComponentList.Add(new Dictionary<string, Component2D>());

					int dtNum = 0;
					int DTCntr = 0;

					IEnumerable<XElement> design_info = from elem in designtab.Elements()
														select elem;

					// The first child must carry a SystemType attribute and a second child must
					// exist; otherwise an exception skips everything below, including re-enabling
					// the controls.
					List<XElement> generalInfo = design_info.ToList();

					List<XAttribute> attList = generalInfo[0].Attributes().ToList();

					Dictionary<string, string> attValue = new Dictionary<string, string>();
					// Attribute names are unique within one element, so these Adds cannot collide.
					foreach (XAttribute att in attList)
					{
						attValue.Add(att.Name.ToString(), att.Value);
					}
					// Gives a placeholder for tabs saved without a DrawnBy attribute.
					if (!attValue.ContainsKey("DrawnBy"))
					{
						attValue.Add("DrawnBy", "---");
					}

					List<XAttribute> designInfoList = generalInfo[1].Attributes().ToList();

					_SystemType = attValue["SystemType"];

					// Takes the tab element's first attribute by position, whatever its name.
					string paintType = designtab.Attributes().First().Value.ToString();

					for (int i = 0; i < DTCntr; i++)
					{
						DesignTabColorSchemeList.Add(new Dictionary<string, ColorableItem>());
						DesignTabComponentList.Add(new Dictionary<string, Component2D>());
						DesignTabCountsList.Add(new DesignTabCounts());
					}

					//Gets the Colors used in the Design Tab

					IEnumerable<XElement> color_schemesettings = from colorsetting in designtab.Elements()
                                                                 where colorsetting.Name == "ColorScheme"
                                                                 select colorsetting;

                    // Walks the children of every ColorScheme element; the first attribute is the
                    // prefix and the last is the colour, so a child with attributes X and
                    // #FF112233 becomes prefix X with that hex value, and one with a single
                    // attribute uses it for both.
                    foreach (XElement xcs in color_schemesettings.Elements())
                    {
                        string p = xcs.Attributes().First().Value;
                        string hex = xcs.Attributes().Last().Value;

                        ColorableItem ci = new ColorableItem()
                        {
                            Prefix = p,
                            ColorValue = hex
                        };

                        // With a repeated prefix the first colour read is kept and later ones are
                        // dropped.
                        if (!DesignTabColorSchemeList[dtNum].ContainsKey(p))
                            DesignTabColorSchemeList[dtNum].Add(p, ci);
                    }

                    //Reads 2D info from XML
                    IEnumerable<XElement> comp2dlist = from comp2d in designtab.Elements()
                                                       where comp2d.Name == "Component2D"
                                                       select comp2d;

                    // Component parsing writes into slot dtNum, which is 0 here, and receives an
                    // empty material dictionary.
                    RollThroughComponent2DElements(dtNum, materialxdef);


                    // Callers that fit the camera themselves pass false, as Window_ContentRendered
                    // does.
                    if (SetCamera)
                    {
                        ResetCamera("SW");
                        ColorModels();
                    }

                    // Undoes ReadyInterface's dimming; reached only if every step above completed
                    // without throwing.
                    OptionsStack.Opacity = 1.0;
                    OptionsStack.IsHitTestVisible = true;

					CloseCommand.Opacity = 1.0;
					CloseCommand.IsHitTestVisible = true;

					RefreshCommand.Opacity = 1.0;
					RefreshCommand.IsHitTestVisible = true;


					DesignTabInfoBtn.Opacity = 1;
					DesignTabInfoBtn.IsHitTestVisible = true;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine($"{nameof(ReadDesignTabFromXElement)}\n{ex.Message}");
			}
		}
    }
}

using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using GraphicsHelper;
using PurchaseManager.DataStructures;
using Point = System.Windows.Point;
namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for PlayViewer.xaml
	/// </summary>
	public partial class PlayViewer : Window, System.Windows.Markup.IComponentConnector
	{
		private void ColorPickerImg_MouseMove( object sender, MouseEventArgs e )
		{
			Rectangle rectPositive = sender as Rectangle;

			Point mousePosInRectPositive = e.GetPosition( rectPositive );

			var image = new MemoryStream();
			BmpBitmapEncoder encoder = new BmpBitmapEncoder();
			ImageBrush rectPositiveImage = rectPositive.Fill as ImageBrush;
			BitmapSource sourceBitmapPostive = rectPositiveImage.ImageSource as BitmapSource;
			encoder.Frames.Add( BitmapFrame.Create( sourceBitmapPostive ) );
			encoder.Save( image );
			image.Flush();
			System.Drawing.Bitmap bitmapPostive = new System.Drawing.Bitmap( image );
			try
			{
				int ptx = Convert.ToInt32( mousePosInRectPositive.X );
				int pty = Convert.ToInt32( mousePosInRectPositive.Y );

				if( ptx < 0 )
				{
					ptx = 0;
				}
				else if( ptx >= rectPositive.Width )
				{
					ptx = Convert.ToInt32( Math.Round( rectPositive.Width, 0 ) - 1 );
				}

				if( pty < 0 )
				{
					pty = 0;
				}
				else if( pty >= rectPositive.Height )
				{
					pty = Convert.ToInt32( Math.Round( rectPositive.Height, 0 ) - 1 );
				}

			System.Drawing.Color pixelColorPositive = bitmapPostive.GetPixel( ptx, pty );

			SelectedColorBrush = new SolidColorBrush( System.Windows.Media.Color.FromRgb( pixelColorPositive.R, pixelColorPositive.G, pixelColorPositive.B ) );
			}
			catch
			{
			if( PDU.Instance.DebugBeep )
				Console.Beep();
			}
		}
		private Brush SelectedColorBrush;

		private void QuickHelpBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				QuickHelpWindow window = new QuickHelpWindow();
				window.ShowDialog();
			}
			catch(Exception err)
			{
				System.Console.WriteLine($"{"QuickHelpCommand_Click"}\n{err.Message}");
			}
		}
		public void UpdateColorMode()
		{
			try
			{
				if( _quavivanViewport3D != null )
				_quavivanViewport3D.ClearSelected();
				if(ActiveColorStack != null)
				{
					if(this.ColorBySchemeBtn.Opacity == 1f && ColorByMaterialBtn.Opacity != 1f)
					{
						ActiveColorStack.Visibility = Visibility.Collapsed;
						ColorSchemeStack.Visibility = Visibility.Visible;
						RefreshColorSwatchesBtn.Visibility = Visibility.Hidden;
						ClearOverridesBtn.Visibility = Visibility.Visible;
						ExpandAllBtn.Visibility = Visibility.Hidden;
						CollapseAllBtn.Visibility = Visibility.Hidden;
						if(this.ColorSchemeStack.Children.Count == 0)
						{
							this.ReadColorSchemesFromXML();
							this.PopulateSchemePanel(150d);
						}
					}
					else
					{
						ExpandAllBtn.Visibility = Visibility.Visible;
						CollapseAllBtn.Visibility = Visibility.Visible;
						RefreshColorSwatchesBtn.Visibility = Visibility.Visible;
						ClearOverridesBtn.Visibility = Visibility.Visible;
						ColorSchemeStack.Visibility = Visibility.Collapsed;
						ActiveColorStack.Visibility = Visibility.Visible;
					}
				}
			}
			catch(Exception err)
			{
				System.Console.WriteLine($"{"UpdateColorMode"}\n{err.Message}");
			}
		}
		private void ColorBySchemeBtn_Click(object sender, RoutedEventArgs e)
		{
			this.ColorBySchemeBtn.Opacity = 1f;
			ColorByMaterialBtn.Opacity = 0.5f;
			this.UpdateColorMode();
		}
		private void ColorBySchemeBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			Utilities.Speech.Say("Click on one of the many color schemes such as 'Blue Primary', or 'Nature', and PlayViewer will modify all of the colors in the 3D View to match the selected color scheme. PlayViewer will mark the selected scheme for easy reference in the color sidebar and also at the top of the screen.", 1);
		}
		private void ColorByMaterialBtn_Click(object sender, RoutedEventArgs e)
		{
			ColorBySchemeBtn.Opacity = 0.5f;
			this.ColorByMaterialBtn.Opacity = 1f;
			UpdateColorMode();
		}
		private void ColorByMaterialBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			Utilities.Speech.Say("The color sidebar lists all of the materials in the 3D View. Each material has an expander button, color swatch and name. Click on the color swatch to expand the color choices for the selected material. Select a color from the choices available by simply clicking on the color with the left mouse button.", 1);
		}

		private static string ApplicationDataLocal = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData );
		public static string DesktopPath = Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory ).ToString();
		public static string LocalApplicationDataPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ).ToString();
		public static string PlayDesignerPath = String.Format( "{0}{1}", LocalApplicationDataPath, @"\PlayDesigner\" );
		public static string SupportFolder = String.Format( "{0}{1}", PlayDesignerPath, @"SUPPORT\" );
		public static string LibraryPath = $"{SupportFolder}LIBRARY\\";
		private static System.Windows.Media.Brush _PVBackgroundColor = Converter.GetBrushFromHexString( "#FF999999" );
		private static string _SupportPath = PlayViewer.SupportFolder;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/PurchaseManager;component/ui/playviewer.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\ui\PlayViewer.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
#line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).SizeChanged += new System.Windows.SizeChangedEventHandler(this.Window_SizeChanged);
            
            #line default
            #line hidden
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).StateChanged += new System.EventHandler(this.Window_StateChanged);
            
            #line default
            #line hidden
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.Window_KeyDown);
            
            #line default
            #line hidden
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).KeyUp += new System.Windows.Input.KeyEventHandler(this.Window_KeyUp);
            
            #line default
            #line hidden
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.Window_MouseWheel);
            
            #line default
            #line hidden
            
            #line 50 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Window_MouseDown);
            
            #line default
            #line hidden
            
            #line 51 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).ContentRendered += new System.EventHandler(this.Window_ContentRendered);
            
            #line default
            #line hidden
            
            #line 51 "..\..\..\ui\PlayViewer.xaml"
            ((PurchaseManager.UI.PlayViewer)(target)).Closing += new System.ComponentModel.CancelEventHandler(this.Window_Closing);
            
            #line default
            #line hidden
            return;
            case 2:
            this.MainMenu = ((System.Windows.Controls.Menu)(target));
            return;
            case 3:
            this.OpenCommand = ((System.Windows.Controls.MenuItem)(target));
            
            #line 319 "..\..\..\ui\PlayViewer.xaml"
            this.OpenCommand.Click += new System.Windows.RoutedEventHandler(this.OpenCommand_Click);
            
            #line default
            #line hidden
            return;
            case 4:
            this.RefreshCommand = ((System.Windows.Controls.MenuItem)(target));
            
            #line 322 "..\..\..\ui\PlayViewer.xaml"
            this.RefreshCommand.Click += new System.Windows.RoutedEventHandler(this.ReloadDesignTabFromKCDBtn_Click);
            
            #line default
            #line hidden
            return;
            case 5:
            this.CloseCommand = ((System.Windows.Controls.MenuItem)(target));
            
            #line 326 "..\..\..\ui\PlayViewer.xaml"
            this.CloseCommand.Click += new System.Windows.RoutedEventHandler(this.CloseCommand_Click);
            
            #line default
            #line hidden
            return;
            case 6:
            this.ExitCommand = ((System.Windows.Controls.MenuItem)(target));
            
            #line 330 "..\..\..\ui\PlayViewer.xaml"
            this.ExitCommand.Click += new System.Windows.RoutedEventHandler(this.CloseButton_Click);
            
            #line default
            #line hidden
            return;
            case 7:
            this.CommandBtnGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 8:
            this.OpenKCDBtn = ((System.Windows.Controls.Button)(target));
            
            #line 338 "..\..\..\ui\PlayViewer.xaml"
            this.OpenKCDBtn.Click += new System.Windows.RoutedEventHandler(this.OpenCommand_Click);
            
            #line default
            #line hidden
            return;
            case 9:
            this.ReloadDesignTabFromKCDBtn = ((System.Windows.Controls.Button)(target));
            
            #line 342 "..\..\..\ui\PlayViewer.xaml"
            this.ReloadDesignTabFromKCDBtn.Click += new System.Windows.RoutedEventHandler(this.ReloadDesignTabFromKCDBtn_Click);
            
            #line default
            #line hidden
            return;
            case 10:
            this.SaveKCDAsBtn = ((System.Windows.Controls.Button)(target));
            
            #line 346 "..\..\..\ui\PlayViewer.xaml"
            this.SaveKCDAsBtn.Click += new System.Windows.RoutedEventHandler(this.SaveKCDAsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.DesignTabInfoBtn = ((System.Windows.Controls.Button)(target));
            
            #line 350 "..\..\..\ui\PlayViewer.xaml"
            this.DesignTabInfoBtn.Click += new System.Windows.RoutedEventHandler(this.DesignTabInfoBtn_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.ExitAndUpdateKCDBtn = ((System.Windows.Controls.Button)(target));
            
            #line 354 "..\..\..\ui\PlayViewer.xaml"
            this.ExitAndUpdateKCDBtn.Click += new System.Windows.RoutedEventHandler(this.ExitAndUpdateKCDBtn_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.KCDFilenameStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 14:
            this.FilenameLbl = ((System.Windows.Controls.TextBox)(target));
            return;
            case 15:
            this.FilenameTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 16:
            this.DesignTabLbl = ((System.Windows.Controls.TextBox)(target));
            return;
            case 17:
            this.DesignTabNmeTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 18:
            this.ViewerStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 19:
            this.ColorSideBar = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 20:
            this.ColorBySchemeBtn = ((System.Windows.Controls.Button)(target));
            
            #line 391 "..\..\..\ui\PlayViewer.xaml"
            this.ColorBySchemeBtn.Click += new System.Windows.RoutedEventHandler(this.ColorBySchemeBtn_Click);
            
            #line default
            #line hidden
            
            #line 393 "..\..\..\ui\PlayViewer.xaml"
            this.ColorBySchemeBtn.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ColorBySchemeBtn_MouseRightButtonDown);
            
            #line default
            #line hidden
            return;
            case 21:
            this.ColorByMaterialBtn = ((System.Windows.Controls.Button)(target));
            
            #line 395 "..\..\..\ui\PlayViewer.xaml"
            this.ColorByMaterialBtn.Click += new System.Windows.RoutedEventHandler(this.ColorByMaterialBtn_Click);
            
            #line default
            #line hidden
            
            #line 397 "..\..\..\ui\PlayViewer.xaml"
            this.ColorByMaterialBtn.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ColorByMaterialBtn_MouseRightButtonDown);
            
            #line default
            #line hidden
            return;
            case 22:
            this.ExpandAllBtn = ((System.Windows.Controls.Button)(target));
            
            #line 400 "..\..\..\ui\PlayViewer.xaml"
            this.ExpandAllBtn.Click += new System.Windows.RoutedEventHandler(this.ExpandAllBtn_Click);
            
            #line default
            #line hidden
            return;
            case 23:
            this.CollapseAllBtn = ((System.Windows.Controls.Button)(target));
            
            #line 404 "..\..\..\ui\PlayViewer.xaml"
            this.CollapseAllBtn.Click += new System.Windows.RoutedEventHandler(this.CollapseAllBtn_Click);
            
            #line default
            #line hidden
            return;
            case 24:
            this.RefreshColorSwatchesBtn = ((System.Windows.Controls.Button)(target));
            
            #line 407 "..\..\..\ui\PlayViewer.xaml"
            this.RefreshColorSwatchesBtn.Click += new System.Windows.RoutedEventHandler(this.RefreshColorSwatchesBtn_Click);
            
            #line default
            #line hidden
            return;
            case 25:
            this.ClearOverridesBtn = ((System.Windows.Controls.Button)(target));
            
            #line 414 "..\..\..\ui\PlayViewer.xaml"
            this.ClearOverridesBtn.Click += new System.Windows.RoutedEventHandler(this.ClearOverridesBtn_Click);
            
            #line default
            #line hidden
            return;
            case 26:
            this.ExportColorSchemeBtn = ((System.Windows.Controls.Button)(target));
            
            #line 420 "..\..\..\ui\PlayViewer.xaml"
            this.ExportColorSchemeBtn.Click += new System.Windows.RoutedEventHandler(this.ExportColorSchemeBtn_Click);
            
            #line default
            #line hidden
            return;
            case 27:
            this.ColorScroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 28:
            this.ColorSchemeStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 29:
            this.ActiveColorStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 30:
            this.SampleColorExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 31:
            this.Color01 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 573 "..\..\..\ui\PlayViewer.xaml"
            this.Color01.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 32:
            this.Color02 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 576 "..\..\..\ui\PlayViewer.xaml"
            this.Color02.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 33:
            this.Color03 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 579 "..\..\..\ui\PlayViewer.xaml"
            this.Color03.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 34:
            this.Color04 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 582 "..\..\..\ui\PlayViewer.xaml"
            this.Color04.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 35:
            this.Color05 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 585 "..\..\..\ui\PlayViewer.xaml"
            this.Color05.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 36:
            this.Color06 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 588 "..\..\..\ui\PlayViewer.xaml"
            this.Color06.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 37:
            this.Color07 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 591 "..\..\..\ui\PlayViewer.xaml"
            this.Color07.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 38:
            this.Color08 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 594 "..\..\..\ui\PlayViewer.xaml"
            this.Color08.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 39:
            this.Color09 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 597 "..\..\..\ui\PlayViewer.xaml"
            this.Color09.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 40:
            this.Color10 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 600 "..\..\..\ui\PlayViewer.xaml"
            this.Color10.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 41:
            this.Color11 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 603 "..\..\..\ui\PlayViewer.xaml"
            this.Color11.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 42:
            this.Color12 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 606 "..\..\..\ui\PlayViewer.xaml"
            this.Color12.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 43:
            this.Color13 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 609 "..\..\..\ui\PlayViewer.xaml"
            this.Color13.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 44:
            this.Color14 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 612 "..\..\..\ui\PlayViewer.xaml"
            this.Color14.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 45:
            this.Color15 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 615 "..\..\..\ui\PlayViewer.xaml"
            this.Color15.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 46:
            this.Color16 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 618 "..\..\..\ui\PlayViewer.xaml"
            this.Color16.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 47:
            this.Color17 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 621 "..\..\..\ui\PlayViewer.xaml"
            this.Color17.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 48:
            this.Color18 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 624 "..\..\..\ui\PlayViewer.xaml"
            this.Color18.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 49:
            this.Color19 = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 627 "..\..\..\ui\PlayViewer.xaml"
            this.Color19.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Color_MouseDown);
            
            #line default
            #line hidden
            return;
            case 50:
            this.PV_Border = ((System.Windows.Controls.Border)(target));
            return;
            case 51:
            this.viewport3DHostingGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 52:
            this._quavivanViewport3D = ((PurchaseManager.UI.QuavivanViewport3D)(target));
            return;
            case 53:
            this.PassthroughLabel = ((System.Windows.Controls.Label)(target));
            
            #line 682 "..\..\..\ui\PlayViewer.xaml"
            this.PassthroughLabel.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.PassthroughViewport_MouseDown);
            
            #line default
            #line hidden
            return;
            case 54:
            this.OptionsStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 55:
            this.ToggleColorEasyBtn = ((System.Windows.Controls.Button)(target));
            
            #line 742 "..\..\..\ui\PlayViewer.xaml"
            this.ToggleColorEasyBtn.Click += new System.Windows.RoutedEventHandler(this.ToggleColorsBtn_Click);
            
            #line default
            #line hidden
            return;
            case 56:
            this.ToggleOpacityBtn = ((System.Windows.Controls.Button)(target));
            return;
            case 57:
            this.ToggleOpacityEasyBtn = ((System.Windows.Controls.Button)(target));
            
            #line 750 "..\..\..\ui\PlayViewer.xaml"
            this.ToggleOpacityEasyBtn.Click += new System.Windows.RoutedEventHandler(this.ToggleOpacityBtn_Click);
            
            #line default
            #line hidden
            return;
            case 58:
            this.OpenDesignTabInPDBtn = ((System.Windows.Controls.Button)(target));
            
            #line 753 "..\..\..\ui\PlayViewer.xaml"
            this.OpenDesignTabInPDBtn.Click += new System.Windows.RoutedEventHandler(this.OpenDesignTabInPDBtn_Click);
            
            #line default
            #line hidden
            return;
            case 59:
            this.BackgroundEasyStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 60:
            this.BackgroundEasyLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 61:
            this.ColorPickerEasyImg = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 788 "..\..\..\ui\PlayViewer.xaml"
            this.ColorPickerEasyImg.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ColorPickerImg_MouseDown);
            
            #line default
            #line hidden
            
            #line 788 "..\..\..\ui\PlayViewer.xaml"
            this.ColorPickerEasyImg.MouseMove += new System.Windows.Input.MouseEventHandler(this.ColorPickerImg_MouseMove);
            
            #line default
            #line hidden
            return;
            case 62:
            this.EasyCameraControlStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 63:
            this.EasyRotateViewStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 64:
            this.EasyCameraUp = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 803 "..\..\..\ui\PlayViewer.xaml"
            this.EasyCameraUp.Click += new System.Windows.RoutedEventHandler(this.CameraRotate_Click);
            
            #line default
            #line hidden
            return;
            case 65:
            this.EasyCameraLeft = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 808 "..\..\..\ui\PlayViewer.xaml"
            this.EasyCameraLeft.Click += new System.Windows.RoutedEventHandler(this.CameraRotate_Click);
            
            #line default
            #line hidden
            return;
            case 66:
            this.EasyRotateDown = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 814 "..\..\..\ui\PlayViewer.xaml"
            this.EasyRotateDown.Click += new System.Windows.RoutedEventHandler(this.CameraRotate_Click);
            
            #line default
            #line hidden
            return;
            case 67:
            this.EasyCameraRight = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 819 "..\..\..\ui\PlayViewer.xaml"
            this.EasyCameraRight.Click += new System.Windows.RoutedEventHandler(this.CameraRotate_Click);
            
            #line default
            #line hidden
            return;
            case 68:
            this.EasyPanViewStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 69:
            this.EasyPanUp = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 826 "..\..\..\ui\PlayViewer.xaml"
            this.EasyPanUp.Click += new System.Windows.RoutedEventHandler(this.Pan_Click);
            
            #line default
            #line hidden
            return;
            case 70:
            this.EasyPanLeft = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 831 "..\..\..\ui\PlayViewer.xaml"
            this.EasyPanLeft.Click += new System.Windows.RoutedEventHandler(this.Pan_Click);
            
            #line default
            #line hidden
            return;
            case 71:
            this.EasyPanDown = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 836 "..\..\..\ui\PlayViewer.xaml"
            this.EasyPanDown.Click += new System.Windows.RoutedEventHandler(this.Pan_Click);
            
            #line default
            #line hidden
            return;
            case 72:
            this.EasyPanRight = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 841 "..\..\..\ui\PlayViewer.xaml"
            this.EasyPanRight.Click += new System.Windows.RoutedEventHandler(this.Pan_Click);
            
            #line default
            #line hidden
            return;
            case 73:
            this.EasyZoomInOutStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 74:
            this.EasyZoomInBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 847 "..\..\..\ui\PlayViewer.xaml"
            this.EasyZoomInBtn.Click += new System.Windows.RoutedEventHandler(this.ZoomBtn_Click);
            
            #line default
            #line hidden
            return;
            case 75:
            this.EasyZoomOutBtn = ((System.Windows.Controls.Primitives.RepeatButton)(target));
            
            #line 852 "..\..\..\ui\PlayViewer.xaml"
            this.EasyZoomOutBtn.Click += new System.Windows.RoutedEventHandler(this.ZoomBtn_Click);
            
            #line default
            #line hidden
            return;
            case 76:
            this.EasyResetCameraBtn = ((System.Windows.Controls.Button)(target));
            
            #line 858 "..\..\..\ui\PlayViewer.xaml"
            this.EasyResetCameraBtn.Click += new System.Windows.RoutedEventHandler(this.ZoomToFit_Click);
            
            #line default
            #line hidden
            return;
            case 77:
            this.NWBtn = ((System.Windows.Controls.Button)(target));
            
            #line 865 "..\..\..\ui\PlayViewer.xaml"
            this.NWBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 78:
            this.SWBtn = ((System.Windows.Controls.Button)(target));
            
            #line 869 "..\..\..\ui\PlayViewer.xaml"
            this.SWBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 79:
            this.NEBtn = ((System.Windows.Controls.Button)(target));
            
            #line 873 "..\..\..\ui\PlayViewer.xaml"
            this.NEBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 80:
            this.SEBtn = ((System.Windows.Controls.Button)(target));
            
            #line 877 "..\..\..\ui\PlayViewer.xaml"
            this.SEBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 81:
            this.TopBtn = ((System.Windows.Controls.Button)(target));
            
            #line 881 "..\..\..\ui\PlayViewer.xaml"
            this.TopBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 82:
            this.BottomBtn = ((System.Windows.Controls.Button)(target));
            
            #line 885 "..\..\..\ui\PlayViewer.xaml"
            this.BottomBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 83:
            this.FrontBtn = ((System.Windows.Controls.Button)(target));
            
            #line 889 "..\..\..\ui\PlayViewer.xaml"
            this.FrontBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 84:
            this.BackBtn = ((System.Windows.Controls.Button)(target));
            
            #line 893 "..\..\..\ui\PlayViewer.xaml"
            this.BackBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 85:
            this.LeftBtn = ((System.Windows.Controls.Button)(target));
            
            #line 897 "..\..\..\ui\PlayViewer.xaml"
            this.LeftBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 86:
            this.RightBtn = ((System.Windows.Controls.Button)(target));
            
            #line 901 "..\..\..\ui\PlayViewer.xaml"
            this.RightBtn.Click += new System.Windows.RoutedEventHandler(this.PresetView_Click);
            
            #line default
            #line hidden
            return;
            case 87:
            this.QuickHelpBtn = ((System.Windows.Controls.Button)(target));
            
            #line 904 "..\..\..\ui\PlayViewer.xaml"
            this.QuickHelpBtn.Click += new System.Windows.RoutedEventHandler(this.QuickHelpBtn_Click);
            
            #line default
            #line hidden
            return;
            case 88:
            this.CameraRotationTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 89:
            this.CameraAngleTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 90:
            this.CameraPositionTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 91:
            this.CameraDistanceTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 92:
            this.WindowSizeTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 93:
            this.View3dTxt = ((System.Windows.Controls.TextBox)(target));
            return;
            case 94:
            this.RectInfoStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 95:
            this.RectInfoTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 96:
            this.OverrideInfoStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 97:
            this.OverrideInfoTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 98:
            this.AppVersionTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 99:
            this.WaitBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 100:
            this.WaitVertStack = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 101:
            this.WaitTb = ((System.Windows.Controls.TextBox)(target));
            return;
            case 102:
            this.WaitScroller = ((System.Windows.Controls.ScrollViewer)(target));
            return;
            case 103:
            this.WaitScrollerContent = ((System.Windows.Controls.StackPanel)(target));
            return;
            }
            this._contentLoaded = true;
        }
	}
}

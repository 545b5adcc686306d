/*
 * Handles the viewer's color controls. Moving the mouse over a rectangle whose fill is an image
 * brush samples the pixel under the cursor into SelectedColorBrush. The scheme and material
 * buttons record the chosen mode in their own Opacity values, then call UpdateColorMode, which
 * reads those values to decide which panels and buttons to show. Right-clicking either button
 * speaks a help message. Static fields build the data folder paths from the local application data
 * directory.
 */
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
		/// <summary>
		/// GDI+ GetPixel cannot read a WPF BitmapSource, so the brush image is encoded as BMP into
		/// a memory stream and loaded back as a System.Drawing.Bitmap.
		/// </summary>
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
				// Convert.ToInt32 rounds to the nearest integer, with halves going to the even
				// value, so an X of 149.5 becomes 150 before clamping.
				int ptx = Convert.ToInt32( mousePosInRectPositive.X );
				int pty = Convert.ToInt32( mousePosInRectPositive.Y );

				// The cursor is clamped to the rectangle's bounds because the mouse can report
				// positions outside the element. The bounds come from the rectangle's Width and
				// Height, not from the bitmap's pixel size.
				if( ptx < 0 )
				{
					ptx = 0;
				}
				else if( ptx >= rectPositive.Width )
				{
					// For a Width of 150, any X of 150 or more is clamped to 149, the last valid
					// column.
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

			// GetPixel throws when a coordinate lies outside the bitmap. The catch below handles
			// that and any other failure.
			System.Drawing.Color pixelColorPositive = bitmapPostive.GetPixel( ptx, pty );

			// FromRgb ignores the sampled alpha, so the stored brush is always fully opaque.
			SelectedColorBrush = new SolidColorBrush( System.Windows.Media.Color.FromRgb( pixelColorPositive.R, pixelColorPositive.G, pixelColorPositive.B ) );
			}
			catch
			{
			// A failed sample leaves SelectedColorBrush unchanged and gives feedback only through
			// an optional debug beep.
			if( PDU.Instance.DebugBeep )
				Console.Beep();
			}
		}

		private void QuickHelpBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				QuickHelpWindow window = new QuickHelpWindow();
				// ShowDialog blocks this window until the help window closes.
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
				// Any 3D selection is cleared whenever the color mode is reapplied.
				if( _quavivanViewport3D != null )
				_quavivanViewport3D.ClearSelected();
				if(ActiveColorStack != null)
				{
					// Scheme mode applies only when the scheme button is fully opaque and the
					// material button is not. Any other combination shows the material view.
					if(this.ColorBySchemeBtn.Opacity == 1f && ColorByMaterialBtn.Opacity != 1f)
					{
						ActiveColorStack.Visibility = Visibility.Collapsed;
						ColorSchemeStack.Visibility = Visibility.Visible;
						RefreshColorSwatchesBtn.Visibility = Visibility.Hidden;
						ClearOverridesBtn.Visibility = Visibility.Visible;
						ExpandAllBtn.Visibility = Visibility.Hidden;
						CollapseAllBtn.Visibility = Visibility.Hidden;
						// The scheme panel is filled lazily. It reads the XML and builds its
						// entries only the first time it is shown while empty.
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
			// Opacity serves as the selection state that UpdateColorMode reads. 1 marks the active
			// mode and 0.5 the inactive one.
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
		/// <summary>
		/// Static fields are initialized in textual order, so each path builds on the one declared
		/// before it. The results are LocalApplicationData\PlayDesigner\, then SUPPORT\ under that
		/// folder, then LIBRARY\ under SUPPORT.
		/// </summary>
		public static string PlayDesignerPath = String.Format( "{0}{1}", LocalApplicationDataPath, @"\PlayDesigner\" );
		public static string SupportFolder = String.Format( "{0}{1}", PlayDesignerPath, @"SUPPORT\" );
		public static string LibraryPath = $"{SupportFolder}LIBRARY\\";
		private static System.Windows.Media.Brush _PVBackgroundColor = Converter.GetBrushFromHexString( "#FF999999" );
		/// <summary>
		/// This field is declared after SupportFolder, so it copies the already-built path.
		/// </summary>
		private static string _SupportPath = PlayViewer.SupportFolder;
	}
}

using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;


namespace PurchaseManager.Utilities
{
	/// <summary>WPF Extensions class</summary>
	public static class WpfExtensions
	{
		/// <summary>Gets the IWin32 Window for a WPF Window</summary>
		/// <param name="visual">The WPF window to retrieve the IWin32 for</param>
		/// <returns>An IWin32Window wrapping the window's handle</returns>
		public static System.Windows.Forms.IWin32Window GetIWin32Window(this Visual visual)
		{
			// Returns null when the visual is not connected to a window source, so call this only
			// after the window has been shown and has a handle.
			var source = PresentationSource.FromVisual(visual) as HwndSource;
			return new OldWindow(source.Handle);
		}

   /// <summary>
   /// Adapts a raw window handle so Windows Forms dialogs can take a WPF window as their owner.
   /// </summary>
   private class OldWindow : System.Windows.Forms.IWin32Window
		{
			private readonly System.IntPtr _handle;
			public OldWindow(System.IntPtr handle)
			{
				_handle = handle;
			}

			System.IntPtr System.Windows.Forms.IWin32Window.Handle => _handle;
		}
	}
}

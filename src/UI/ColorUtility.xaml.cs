/*
 * Builds script text for a read-only box. It loads ColorData.xml from the main window's support
 * path into the shared ColorManager and collects one RGB triple per color name, skipping the
 * Ground group. It then writes two functions: one maps each name to its color, the other maps each
 * color back to its name.
 */
using PlayDesignerData;
using PlayDesignerData.COLOR;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PurchaseManager.UI
{
	/// <summary>
	/// Interaction logic for ColorUtility.xaml
	/// </summary>
	public partial class ColorUtility : Window
	{
		private MainWindow _MainWindow;

		/// <summary>CTOR</summary>
		public ColorUtility(MainWindow mw)
		{
			InitializeComponent();
			this._MainWindow = mw;
			OutputTb.IsReadOnly = true;
			string fileName = _MainWindow.SupportPath + "ColorData.xml";
			PlayDesignerData.COLOR.ColorManager.Instance.ReadListFromXML(fileName,false);
			Dictionary<string, string> colorNames = new Dictionary<string, string>();
			foreach (KeyValuePair<string, Dictionary<string, MaterialColor>> keyValuePair in PlayDesignerData.COLOR.ColorManager.Instance.MaterialColorDictionary)
			{
				if (keyValuePair.Key == "Ground")
					continue;
				else
				{
					foreach (KeyValuePair<string, MaterialColor> keyValuePair2 in keyValuePair.Value)
					{
						string name = keyValuePair2.Value.Name;
						Color colorFromHexString = GraphicsHelper.Converter.GetColorFromHexString(keyValuePair2.Value.Value.ToString());
						// The color becomes space-separated channels, so red 255, green 128 and
						// blue 0 gives "255 128 0".
						string valueStr = string.Format("{0} {1} {2}", colorFromHexString.R, colorFromHexString.G, colorFromHexString.B);
						// The first color seen for a name wins, and later duplicates from other
						// groups are dropped, so each name appears once in both functions.
						if (!colorNames.ContainsKey(name)) colorNames.Add(name, valueStr);
					}
				}
			}

			string outputText = string.Format("  fn colorToWirecolorConvert colorToConvert =  --converts string colors to RGB\n  (\n  case colorToConvert of\n  \t(\n");
			foreach (KeyValuePair<string, string> keyValuePair3 in colorNames)
			{
				outputText += string.Format("  \t\t\"{0}\": color {1}\n", keyValuePair3.Key, keyValuePair3.Value);
			}
			outputText += string.Format("  \t)\n  ),\n  fn wirecolorToColorConvert wColor =\n  (\n  case wColor of\n  \t(\n");
			// The reverse mapping reuses the same entries, so two names that share one RGB value
			// produce two identical case keys.
			foreach (KeyValuePair<string, string> keyValuePair3 in colorNames)
			{
				outputText += string.Format("  \t\t(color {0}): \"{1}\"\n", keyValuePair3.Value, keyValuePair3.Key);
			}
			outputText += "  \t)\n  ),\n";
			OutputTb.Text = outputText;
		}


	}
}

/*
 * Holds the settings for custom text and a custom graphic: text, font family and size, WPF
 * horizontal justification, notes, graphic file name and template. Instances start as empty
 * left-aligned text in Arial at size 12, and each property only stores and returns its value. The
 * Tag property is static, so it is shared by all instances rather than stored per object.
 */
using System.Windows;

namespace PurchaseManager.DataStructures
{
	public class CustomData
	{
        /// <summary>
        /// Because Tag is static, a value set through any CustomData, or through the class itself,
        /// is seen by every other instance.
        /// </summary>
        public static object Tag { get; set; }
        public CustomData() { }
		#region Private Variables
		private string			_CustomText				= string.Empty;
		private string			_FontFamily				= "Arial";
		/// <summary>
		/// This is a plain double, and nothing here limits its range, so zero or negative sizes are
		/// stored as given.
		/// </summary>
		private double			_FontSize				= 12.0;
		private HorizontalAlignment	_Justification			= HorizontalAlignment.Left;
		private string			_Notes					= string.Empty;
		#region Graphic
		private string			_CustomGraphicFilename	= string.Empty;
        private string _Template = string.Empty;
		#endregion // Graphic
		#endregion // Private Variables

		public string CustomText
		{
			get
			{
				return _CustomText;
			}
			set
			{
				_CustomText = value;
			}
		}

		public string FontFamily
		{
			get
			{
				return _FontFamily;
			}
			set
			{
				_FontFamily = value;
			}
		}

		public double FontSize
		{
			get
			{
				return _FontSize;
			}
			set
			{
				_FontSize = value;
			}
		}

		public HorizontalAlignment Justification
		{
			get
			{
				return _Justification;
			}
			set
			{
				_Justification = value;
			}
		}

		public string Notes
		{
			get
			{
				return _Notes;
			}
			set
			{
				_Notes = value;
			}
		}

		#region Graphic

		public string CustomGraphicFilename
		{
			get
			{
				return _CustomGraphicFilename;
			}
			set
			{
				_CustomGraphicFilename = value;
			}
		}

        public string Template
        {
            get
            {
                return _Template;
            }
            set
            {
                _Template = value;
            }
        }
		#endregion // Graphic
	}
}

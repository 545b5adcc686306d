using System.Windows;
using System.Windows.Controls;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A toggle switch styled control.
    /// </summary>
    public class SliderSwitch : System.Windows.Controls.Primitives.ToggleButton
    {

        /// <summary>
        /// SwitchWidth and SwitchHeight are registered here but their CLR wrappers use private
        /// fields, so XAML bindings, styles and SetValue update the dependency property while the
        /// getters keep returning the field values.
        /// </summary>
        public static readonly DependencyProperty SwitchWidthProperty = DependencyProperty.Register("SwitchWidth", typeof(double), typeof(SliderSwitch), new PropertyMetadata(0D));
        public static readonly DependencyProperty SwitchHeightProperty = DependencyProperty.Register("SwitchHeight", typeof(double), typeof(SliderSwitch), new PropertyMetadata(0D));
        public static readonly DependencyProperty OnLabelProperty = DependencyProperty.Register("OnLabel", typeof(string), typeof(SliderSwitch), new PropertyMetadata(""));
        public static readonly DependencyProperty OffLabelProperty = DependencyProperty.Register("OffLabel", typeof(string), typeof(SliderSwitch), new PropertyMetadata(""));

        /// <summary>
        /// Defaults of 30 by 20 apply only through the CLR wrappers; the registered metadata
        /// default stays 0.
        /// </summary>
        private double _width = 30;
        private double _height = 20;

        public double SwitchWidth
        {
            get { return this._width; }
            set { this._width = value; }
        }
        public double SwitchHeight
        {
            get { return this._height; }
            set { this._height = value; }
        }
        /// <summary>
        /// OnLabel and OffLabel go through the property system, so they can be bound or styled and
        /// default to an empty string.
        /// </summary>
        public string OnLabel
        {
            get { return (string)GetValue(OnLabelProperty); }
            set { SetValue(OnLabelProperty, value); }
        }

        public string OffLabel
        {
            get { return (string)GetValue(OffLabelProperty); }
            set { SetValue(OffLabelProperty, value); }
        }
    }
}

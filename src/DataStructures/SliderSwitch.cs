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
        /// SwitchWidth and SwitchHeight are registered here and their CLR wrappers go through the
        /// property system, so XAML bindings, styles and SetValue are seen by the getters.
        /// </summary>
        public static readonly DependencyProperty SwitchWidthProperty = DependencyProperty.Register("SwitchWidth", typeof(double), typeof(SliderSwitch), new PropertyMetadata(30D));
        public static readonly DependencyProperty SwitchHeightProperty = DependencyProperty.Register("SwitchHeight", typeof(double), typeof(SliderSwitch), new PropertyMetadata(20D));
        public static readonly DependencyProperty OnLabelProperty = DependencyProperty.Register("OnLabel", typeof(string), typeof(SliderSwitch), new PropertyMetadata(""));
        public static readonly DependencyProperty OffLabelProperty = DependencyProperty.Register("OffLabel", typeof(string), typeof(SliderSwitch), new PropertyMetadata(""));

        /// <summary>
        /// Defaults of 30 by 20 are also the registered metadata defaults.
        /// </summary>
        private double _width = 30;
        private double _height = 20;

        public double SwitchWidth
        {
            get { return (double)GetValue(SwitchWidthProperty); }
            set { SetValue(SwitchWidthProperty, value); }
        }
        public double SwitchHeight
        {
            get { return (double)GetValue(SwitchHeightProperty); }
            set { SetValue(SwitchHeightProperty, value); }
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

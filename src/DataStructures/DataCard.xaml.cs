/*
 * A WPF user control with two dependency properties, BorderColor and CornerRadius. CornerRadius
 * has a change callback that copies each new value onto the CardBorder element from the markup.
 * BorderColor has no callback and is only stored and read through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Interaction logic for DataCard.xaml
    /// </summary>
    public partial class DataCard : UserControl
    {
        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register("BorderColor", typeof(Brush), typeof(DataCard));

        public static readonly DependencyProperty CornerRadiusProperty =
           DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(DataCard), new PropertyMetadata(new CornerRadius(0),OnCornerRadiusChanged));
        

        // Property wrappers for the dependency properties
        public Brush BorderColor
        {
            get { return (Brush)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public DataCard()
        {
            InitializeComponent();
        }

        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DataCard card)
            {
                card.CardBorder.CornerRadius = (CornerRadius)e.NewValue;
            }
        }
    }
}

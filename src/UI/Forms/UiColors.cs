using System.Windows.Media;

namespace PurchaseManager.UI.Forms
{
    /// <summary>
    /// Colours that the forms' views bind to (FreightCalculatorMounds.xaml).
    /// </summary>
    public static class UiColors
    {
        public static Brush LiteGrayBackground { get; } = Brushes.LightGray;
    }
}

/*
 * A sealed WPF element that adds no layout, rendering or state beyond FrameworkElement.
 */
using System.Windows;

namespace PurchaseManager.UI
{
    public sealed class BulletChrome : FrameworkElement
    {
        public BulletChrome()
        {
        }
    }
}

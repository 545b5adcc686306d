/*
 * Gives the form zoom controls and a flat style for its repeat buttons. The zoom-in and zoom-out
 * handlers step the shared _zoomLevel by 0.1 within the range 0.5 to 1.0, and only then call
 * UpdateZoom. UpdateZoom scales _hStack and refreshes _zoomLabel from that same value.
 * CreateButtonStyle builds its style entirely in code, with no XAML resource.
 */
using Microsoft.Win32;
using MySqlX.XDevAPI.Relational;
using MySqlX.XDevAPI.Common;
using PurchaseManager.DataStructures;
using PurchaseManager.Tables;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace PurchaseManager.UI.Forms
{
    public partial class ManagePromoCodes2
    {
        private static DistributorCompanyExt _Distributor = new DistributorCompanyExt();

        /// <summary>
        /// Both folder paths are static, so they are resolved once for the type, not per form
        /// instance.
        /// </summary>
        public static string DesktopPath = Environment.GetFolderPath(
        Environment.SpecialFolder.DesktopDirectory).ToString();

        public static string LocalApplicationDataPath = Environment.GetFolderPath(
        Environment.SpecialFolder.LocalApplicationData).ToString();

        /// <summary>
        /// Each call builds a new Style object, which can be applied to RepeatButton controls.
        /// </summary>
        private Style CreateButtonStyle()
        {
            // Base style shared by both States
            var style = new Style(typeof(RepeatButton));
            style.Setters.Add(new Setter(BackgroundProperty, Brushes.SkyBlue));
            style.Setters.Add(new Setter(BorderBrushProperty, Brushes.Transparent));
            style.Setters.Add(new Setter(BorderThicknessProperty, new Thickness(0)));

            // ControlTemplate to override default blue border + round corners
            var template = new ControlTemplate(typeof(RepeatButton));

            var border = new FrameworkElementFactory(typeof(Border));
            // The template binding lets the style setter and the hover trigger's Background reach
            // the rounded Border.
            border.SetValue(Border.BackgroundProperty,
                new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            border.SetValue(Border.BorderBrushProperty, Brushes.Transparent);
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));

            // The button's Content is shown through a read-only TextBox bound to Text, so Content
            // is expected to be text.
            var textBlock = new FrameworkElementFactory(typeof(TextBox));
            textBlock.SetValue(TextBox.TextProperty,
                new TemplateBindingExtension(ContentProperty));
            textBlock.SetValue(BackgroundProperty, Brushes.Transparent);
            textBlock.SetValue(BorderThicknessProperty, new Thickness(0));
            textBlock.SetValue(TextBox.TextWrappingProperty, TextWrapping.Wrap);
            textBlock.SetValue(HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            textBlock.SetValue(VerticalContentAlignmentProperty, VerticalAlignment.Center);
            textBlock.SetValue(TextBox.IsReadOnlyProperty, true);
            // Turning off hit testing lets clicks fall through to the RepeatButton, and IsTabStop
            // keeps keyboard focus off the inner box.
            textBlock.SetValue(IsHitTestVisibleProperty, false);
            textBlock.SetValue(IsTabStopProperty, false);

            border.AppendChild(textBlock);

            template.VisualTree = border;
            style.Setters.Add(new Setter(TemplateProperty, template));

            // Add hover trigger
            var hoverTrigger = new Trigger
            {
                Property = UIElement.IsMouseOverProperty,
                Value = true
            };
            hoverTrigger.Setters.Add(new Setter(BackgroundProperty,
                new SolidColorBrush(Color.FromArgb(255, 161, 243, 255)))); // custom hover color
            hoverTrigger.Setters.Add(new Setter(BorderBrushProperty, Brushes.Transparent));
            hoverTrigger.Setters.Add(new Setter(BorderThicknessProperty, new Thickness(0)));

            style.Triggers.Add(hoverTrigger);

            return style;
        }

        private void ZoomInBtn_Click(object sender, RoutedEventArgs e)
        {
            // At the upper limit the click does nothing, and the transform and label are left as
            // they are.
            if (_zoomLevel < 1.0)
            {
                _zoomLevel += 0.1;
                // The clamp catches a step past the limit; for example, 0.95 plus 0.1 gives 1.05,
                // which is set back to 1.0.
                if (_zoomLevel > 1.0) _zoomLevel = 1.0;
                UpdateZoom();
            }
        }

        private void ZoomOutBtn_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors zoom-in; for example, 0.55 minus 0.1 gives 0.45, which is clamped to
            // 0.5.
            if (_zoomLevel > 0.5)
            {
                _zoomLevel -= 0.1;
                if (_zoomLevel < 0.5) _zoomLevel = 0.5;
                UpdateZoom();
            }
        }

        private void UpdateZoom()
        {
            // A render transform changes only how _hStack is drawn, not the space its layout takes
            // up.
            var scale = new ScaleTransform(_zoomLevel, _zoomLevel);
            _hStack.RenderTransform = scale;
            // With the origin at (0,0), scaling shrinks the content toward the top-left corner.
            _hStack.RenderTransformOrigin = new Point(0.0, 0.0);
            // The cast truncates, so 0.75 shows as "75%".
            _zoomLabel.Content = string.Format("{0}%", (int)(_zoomLevel * 100.0));
        }
    }
}

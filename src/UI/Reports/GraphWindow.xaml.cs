/*
 * Shows purchase counts and amounts as two graph grids, each built by CreateGraphGrid from the
 * same two date-keyed dictionaries and placed in its own Viewbox, with the second one collapsed
 * until toggled on. Both builds receive the same ScaleTransform and TransformGroup, so the zoom
 * buttons change one shared scale. After each zoom, UpdateMonthLabelFontSizes resizes the labels
 * that each build collected into its own list. Scrolling moves only the first scroll viewer, and
 * the toggle button resizes the grid rows and the window to show or hide the second view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using GraphicsHelper;
using PurchaseManager.Utilities;
using static PurchaseManager.Utilities.Graphing;

namespace PurchaseManager.UI.Reports
{
    public partial class GraphWindow : Window
    {
        /// <summary>
        /// Shared by both graphs; the zoom handlers keep ScaleX and ScaleY equal and within the 0.5
        /// to 1 range.
        /// </summary>
        private readonly ScaleTransform _scaleTransform;
        private readonly TransformGroup _transformGroup;
        private readonly Dictionary<DateTime, int> _purchaseCounts;
        private readonly Dictionary<DateTime, double> _purchaseAmounts;
        /// <summary>
        /// Filled by the first CreateGraphGrid call and resized on every zoom; _monthLabels2 gets
        /// the labels from the second build.
        /// </summary>
        private readonly List<Label> _monthLabels;
        private readonly List<Label> _monthLabels2;

        /// <summary>
        /// Starts false to match the second view starting collapsed; each click of ToggleViewBtn
        /// flips it.
        /// </summary>
        private bool _isSecondViewEnabled = false;

        /// <summary>
        /// Pixels the first view moves per click of a scroll button.
        /// </summary>
        private int offsetAmount = 100;

        public GraphWindow(
            Dictionary<DateTime, int> purchaseCounts,
            Dictionary<DateTime, double> purchaseAmounts)
        {
            InitializeComponent();

            _purchaseCounts = purchaseCounts;
            _purchaseAmounts = purchaseAmounts;
            _monthLabels = new List<Label>();
            _monthLabels2 = new List<Label>();

            Brush line = Converter.GetBrushFromHexString("#FF666666");
            Brush line2 = Converter.GetBrushFromHexString("#FF666666");
            Brush red = Converter.GetBrushFromHexString("#FFFF0000");

            // A single scale instance is wrapped in the group, so later changes to _scaleTransform
            // reach whatever the group is applied to.
            _scaleTransform = new ScaleTransform(1, 1);
            _transformGroup = new TransformGroup();
            _transformGroup.Children.Add(_scaleTransform);

            EventHandler<DataPointClickEventArgs> dataPointClickHandler = OnDataPointClick;

            // Times both graph builds together; the result is only written to the console.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            GraphViewbox.Child = CreateGraphGrid(
                _purchaseCounts, _purchaseAmounts,
                line2, red, _transformGroup,
                _scaleTransform, _monthLabels,
                dataPointClickHandler, logTiming: false);

            GraphViewbox2.Child = CreateGraphGrid(
                _purchaseCounts, _purchaseAmounts,
                line2, red, _transformGroup,
                _scaleTransform, _monthLabels2,
                dataPointClickHandler, logTiming: false);
            stopwatch.Stop();
            // The value is rounded before the unit change, so 75.004 seconds becomes 75 and then
            // 1.25 minutes; anything up to 60 stays in seconds.
            double time = Math.Round(stopwatch.Elapsed.TotalSeconds, 2);
            string timeInQuestion = "seconds";
            if(time > 60)
            {
                time /= 60;
                timeInQuestion = "minutes";
            }

            Console.WriteLine($"{time} {timeInQuestion}\n");

            ZoomInBtn.Click += ZoomInBtn_Click;
            ZoomOutBtn.Click += ZoomOutBtn_Click;
            ScrollLeftBtn.Click += ScrollLeftBtn_Click;
            ScrollRightBtn.Click += ScrollRightBtn_Click;
            ToggleViewBtn.Click += ToggleViewBtn_Click;

            GraphScrollViewer.ScrollToRightEnd();
            GraphScrollViewer.ScrollToBottom();
            GraphScrollViewer2.ScrollToRightEnd();
            GraphScrollViewer2.ScrollToBottom();
        }

        private void OnDataPointClick(object sender, DataPointClickEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine($"Data point clicked: Date = {e.Date:yyyy-MM-dd}, Type = {e.Type}, Count = {e.Count}, Amount = {e.Amount:C}");
        }

        private void UpdateMonthLabelFontSizes()
        {
            double minFontSize = 12;
            // Dividing by the scale makes labels larger as the graph shrinks: at scale 0.5 they
            // get 24, and at scale 1 they get 12.
            double fontSize = minFontSize / _scaleTransform.ScaleX;

            foreach (Label monthLabel in _monthLabels)
            {
                monthLabel.FontSize = fontSize;
            }

            foreach (Label monthLabel in _monthLabels2)
            {
                monthLabel.FontSize = fontSize;
            }
        }

        /// <summary>
        /// Multiplies the scale by 1.1 and then clamps it to 0.5–1, so from 1 it stays at 1, and
        /// from 0.81 it becomes 0.891, shown as 89% because the int cast truncates.
        /// </summary>
        private void ZoomInBtn_Click(object sender, RoutedEventArgs e)
        {
            _scaleTransform.ScaleX *= 1.1;
            _scaleTransform.ScaleY *= 1.1;
            _scaleTransform.ScaleX = Math.Max((double)0.5, Math.Min(1, _scaleTransform.ScaleX));
            _scaleTransform.ScaleY = _scaleTransform.ScaleX;

            // The zoom centre is the middle of the first scroll viewer's visible area, even though
            // the second view shares this transform.
            _scaleTransform.CenterX = GraphScrollViewer.HorizontalOffset + (GraphScrollViewer.ViewportWidth / 2);
            _scaleTransform.CenterY = GraphScrollViewer.VerticalOffset + (GraphScrollViewer.ViewportHeight / 2);

            ZoomLabel.Content = string.Format("{0}%", (int)(_scaleTransform.ScaleX * 100));
            UpdateMonthLabelFontSizes();
        }

        /// <summary>
        /// Each click shrinks the scale by 0.9, so 1 becomes 0.9 (90%) and then 0.81 (81%); at 0.5
        /// the clamp raises 0.45 back to 0.5.
        /// </summary>
        private void ZoomOutBtn_Click(object sender, RoutedEventArgs e)
        {
            _scaleTransform.ScaleX *= 0.9;
            _scaleTransform.ScaleY *= 0.9;
            _scaleTransform.ScaleX = Math.Max((double)0.5, Math.Min(1, _scaleTransform.ScaleX));
            _scaleTransform.ScaleY = _scaleTransform.ScaleX;

            _scaleTransform.CenterX = GraphScrollViewer.HorizontalOffset + (GraphScrollViewer.ViewportWidth / 2);
            _scaleTransform.CenterY = GraphScrollViewer.VerticalOffset + (GraphScrollViewer.ViewportHeight / 2);

            ZoomLabel.Content = string.Format("{0}%", (int)(_scaleTransform.ScaleX * 100));
            UpdateMonthLabelFontSizes();
        }

        /// <summary>
        /// Moves the first view by offsetAmount; ScrollViewer keeps the offset within its
        /// scrollable range, so repeated clicks stop at the edge.
        /// </summary>
        private void ScrollLeftBtn_Click(object sender, RoutedEventArgs e)
        {
            GraphScrollViewer.ScrollToHorizontalOffset(GraphScrollViewer.HorizontalOffset - offsetAmount);
        }

        private void ScrollRightBtn_Click(object sender, RoutedEventArgs e)
        {
            GraphScrollViewer.ScrollToHorizontalOffset(GraphScrollViewer.HorizontalOffset + offsetAmount);
        }

        /// <summary>
        /// Showing the second view splits the space equally between two star rows with a 255
        /// minimum each and grows the window by 100. Hiding it sets the second row to zero height,
        /// gives the first a 460 minimum and shrinks the window by the same 100, so alternating
        /// clicks return to the starting height.
        /// </summary>
        private void ToggleViewBtn_Click(object sender, RoutedEventArgs e)
        {
            _isSecondViewEnabled = !_isSecondViewEnabled;

            if (_isSecondViewEnabled)
            {
                GraphScrollViewer2.Visibility = Visibility.Visible;
                ToggleViewBtn.Content = "Disable 2nd View";
                FirstRow.Height = new GridLength(1, GridUnitType.Star);
                SecondRow.Height = new GridLength(1, GridUnitType.Star);
                GraphScrollViewer2.MinHeight = 255;
                GraphScrollViewer.MinHeight = 255;
                Height += 100;
            }
            else
            {
                GraphScrollViewer2.Visibility = Visibility.Collapsed;
                ToggleViewBtn.Content = "Enable 2nd View";
                FirstRow.Height = new GridLength(1, GridUnitType.Star);
                SecondRow.Height = new GridLength(0);
                GraphScrollViewer.MinHeight = 460;
                GraphScrollViewer2.MinHeight = 0;
                Height -= 100;
            }
        }

    }
}

/*
 * Draws two monthly series, purchase counts and purchase amounts, as polylines on a WPF canvas,
 * with a clickable dot and a month label for each month. CreateGraphGrid merges and sorts the
 * months of both dictionaries and sizes the canvas from them. It scales each series to its own
 * maximum, then walks the months to add polyline points, dots and labels. AddDataPoint places each
 * dot and routes its click to the caller's handler. The caller's monthLabels list receives every
 * label created here.
 */
using GraphicsHelper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PurchaseManager.Utilities
{
    public static class Graphing
    {
        /// <summary>
        /// Each month gets a 60-pixel column, and its points sit at the column's centre.
        /// </summary>
        private const double _MonthWidth = 60;
        private const double _GraphHeight = 400;
        private const double _Margin = 40;
        private const double _PointSize = 8;

        /// <summary>
        /// Draws the monthly purchase counts (countBrush) and amounts (amountBrush) as two lines
        /// over the same months, each scaled to its own maximum. Every data point is a dot that
        /// raises dataPointClick with its date, series, count and amount. The month labels are
        /// added to monthLabels so the caller can resize them, and the canvas is scaled by the
        /// caller's transform group.
        /// </summary>
        public static Canvas CreateGraphGrid(
            Dictionary<DateTime, int> purchaseCounts,
            Dictionary<DateTime, double> purchaseAmounts,
            Brush countBrush, Brush amountBrush,
            TransformGroup transformGroup,
            ScaleTransform scaleTransform,
            List<Label> monthLabels,
            EventHandler<DataPointClickEventArgs> dataPointClick,
            bool logTiming)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            // The union keeps a month that appears in only one dictionary; its other series plots
            // as 0. Sorting makes the lines run left to right in time.
            List<DateTime> months = purchaseCounts.Keys.Union(purchaseAmounts.Keys).OrderBy(d => d).ToList();

            // Twelve months give a width of 12 * 60 + 2 * 40 = 800 and a height of 400 + 80 = 480.
            Canvas canvas = new Canvas()
            {
                Width = months.Count * _MonthWidth + _Margin * 2,
                Height = _GraphHeight + _Margin * 2,
                Background = Brushes.White,
                LayoutTransform = transformGroup
            };

            // Math.Max(1, ...) keeps the divisor at least 1, so empty or all-zero data plots on
            // the base line without dividing by zero. Each series reaches the full height at its
            // own maximum, so the two lines compare shapes, not values.
            int maxCount = purchaseCounts.Count > 0 ? Math.Max(1, purchaseCounts.Values.Max()) : 1;
            double maxAmount = purchaseAmounts.Count > 0 ? Math.Max(1, purchaseAmounts.Values.Max()) : 1;

            // Base line under the data.
            canvas.Children.Add(new Line() { X1 = _Margin, Y1 = _Margin + _GraphHeight, X2 = canvas.Width - _Margin, Y2 = _Margin + _GraphHeight, Stroke = Brushes.LightGray, StrokeThickness = 1 });

            Polyline countLine = new Polyline() { Stroke = countBrush, StrokeThickness = 2 };
            Polyline amountLine = new Polyline() { Stroke = amountBrush, StrokeThickness = 2 };
            // The polylines are added before the dots, so the dots are drawn on top of them.
            canvas.Children.Add(countLine);
            canvas.Children.Add(amountLine);

            for (int i = 0; i < months.Count; i++)
            {
                DateTime month = months[i];
                // A month missing from this dictionary counts as 0.
                int count = purchaseCounts.ContainsKey(month) ? purchaseCounts[month] : 0;
                double amount = purchaseAmounts.ContainsKey(month) ? purchaseAmounts[month] : 0;

                // For i = 2, x is 40 + 120 + 30 = 190.
                double x = _Margin + i * _MonthWidth + _MonthWidth / 2;
                // Y grows downward, so larger values plot higher; a count of 5 with a maximum of
                // 10 gives 40 + 400 - 200 = 240, and the maximum itself gives 40.
                double yCount = _Margin + _GraphHeight - (count / (double)maxCount) * _GraphHeight;
                double yAmount = _Margin + _GraphHeight - (amount / maxAmount) * _GraphHeight;

                countLine.Points.Add(new Point(x, yCount));
                amountLine.Points.Add(new Point(x, yAmount));

                AddDataPoint(canvas, x, yCount, countBrush, new DataPointClickEventArgs() { Date = month, Type = "Count", Count = count, Amount = amount }, dataPointClick);
                AddDataPoint(canvas, x, yAmount, amountBrush, new DataPointClickEventArgs() { Date = month, Type = "Amount", Count = count, Amount = amount }, dataPointClick);

                Label monthLabel = new Label() { Content = month.ToString("MMM yyyy"), FontSize = 12 };
                // The label starts at the left edge of its month's column.
                Canvas.SetLeft(monthLabel, x - _MonthWidth / 2);
                Canvas.SetTop(monthLabel, _Margin + _GraphHeight + 5);
                canvas.Children.Add(monthLabel);
                monthLabels.Add(monthLabel);
            }

            stopwatch.Stop();
            if (logTiming)
                Console.WriteLine($"CreateGraphGrid: {months.Count} months in {stopwatch.Elapsed.TotalSeconds} seconds");

            return canvas;
        }

        private static void AddDataPoint(Canvas canvas, double x, double y, Brush fill, DataPointClickEventArgs args, EventHandler<DataPointClickEventArgs> dataPointClick)
        {
            Ellipse point = new Ellipse()
            {
                Width = _PointSize,
                Height = _PointSize,
                Fill = fill,
                Cursor = Cursors.Hand,
                ToolTip = $"{args.Date:MMM yyyy}: {args.Count} purchases, {args.Amount:C}"
            };
            // Shifting by half the dot size centres the ellipse on (x, y).
            Canvas.SetLeft(point, x - _PointSize / 2);
            Canvas.SetTop(point, y - _PointSize / 2);

            // The lambda captures this dot's own args, so a click reports its own month and
            // series; a null handler makes the click do nothing.
            point.MouseLeftButtonDown += (sender, e) => dataPointClick?.Invoke(sender, args);

            canvas.Children.Add(point);
        }
    }
}

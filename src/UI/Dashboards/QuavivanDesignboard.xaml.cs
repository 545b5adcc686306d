/*
 * A window whose cards can be dragged with the mouse: mouse-down starts a drag and captures the
 * mouse, each move shifts the card by how far the pointer went since the previous event, and
 * mouse-up ends it. The three fields hold the drag state these handlers share.
 */
using PurchaseManager.DataStructures;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;

namespace PurchaseManager.UI.Dashboards
{
    /// <summary>
    /// Логика взаимодействия для QuavivanDesignboard.xaml
    /// </summary>
    public partial class QuavivanDesignboard : Window
    {
        private bool isDragging = false;
        private Point startPoint;
        private DataCard draggedItem;

        public QuavivanDesignboard()
        {
            InitializeComponent();
        }

        private void DataCard_MouseDown(object sender, MouseButtonEventArgs e)
        {
            isDragging = true;
            draggedItem = sender as DataCard;
            // Measured against CardGrid, the same element the move handlers use, so the deltas
            // compare like with like.
            startPoint = e.GetPosition(CardGrid);
            // Capture keeps move and up events coming to the card even after the pointer leaves
            // it.
            draggedItem.CaptureMouse();
        }

        private void DataCard_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging && draggedItem != null)
            {
                Point currentPoint = e.GetPosition(CardGrid);
                double deltaX = currentPoint.X - startPoint.X;
                double deltaY = currentPoint.Y - startPoint.Y;

                // Update the position of the dragged item
                FrameworkElement element = draggedItem;
                // Thickness is a struct, so the copy is edited and assigned back. Only the
                // dragged card's own margin changes, so the other cards stay in place.
                Thickness newMargin = element.Margin;
                newMargin.Left += deltaX;
                newMargin.Top += deltaY;
                element.Margin = newMargin;

                // Resetting makes each delta incremental; without it the whole distance since
                // mouse-down would be added again on every event.
                startPoint = currentPoint;
            }
        }

        private void DataCard_MouseMove2(object sender, MouseEventArgs e)
        {
            if (isDragging && draggedItem != null)
            {
                Point currentPoint = e.GetPosition(CardGrid);
                double deltaX = currentPoint.X - startPoint.X;
                double deltaY = currentPoint.Y - startPoint.Y;

                // Determine dominant direction (horizontal or vertical)
                bool isHorizontal = Math.Abs(deltaX) > Math.Abs(deltaY);

                // Only one axis moves per event; the smaller delta is lost, because startPoint is
                // still reset below.
                if (isHorizontal)
                {
                    double newLeft = Canvas.GetLeft(draggedItem) + deltaX;
                    // Clamps to 0 through grid width minus card width: with a grid of 800 and a
                    // card of 200, 650 becomes 600 and -30 becomes 0.
                    newLeft = Math.Max(0, Math.Min(CardGrid.ActualWidth - draggedItem.ActualWidth, newLeft));
                    Canvas.SetLeft(draggedItem, newLeft);
                }
                else
                {
                    double newTop = Canvas.GetTop(draggedItem) + deltaY;
                    newTop = Math.Max(0, Math.Min(CardGrid.ActualHeight - draggedItem.ActualHeight, newTop));
                    Canvas.SetTop(draggedItem, newTop);
                }

                startPoint = currentPoint;
            }
        }

        private void DataCard_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging && draggedItem != null)
            {
                // draggedItem still holds the card, but the move handlers ignore it until the next
                // mouse-down.
                isDragging = false;
                draggedItem.ReleaseMouseCapture();
            }
        }
    }
}

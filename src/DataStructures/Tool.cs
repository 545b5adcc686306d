using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// An abstract class which defines an interface for interactions with
    /// the drawing canvas for drawing a vector shape (polygon, line or ellipse).
    /// </summary>
    public abstract class Tool
    {
        /// <summary>
        /// Create a shape object of correct type and
        /// begin its interactive creation
        /// </summary>
        /// <param name="drawingCanvas">The drawing canvas.</param>
        /// <param name="e">An event data object</param>
        public abstract void OnMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e);
        /// <summary>
        /// Stretch and/or rotate the in-progress shape during its creation
        /// </summary>
        /// <param name="drawingCanvas">The drawing canvas.</param>
        /// <param name="e">An event data object</param>
        public abstract void OnMouseMove(Canvas drawingCanvas, MouseEventArgs e);
        /// <summary>
        /// Fix the in-progress shape during its creation
        /// </summary>
        /// <param name="drawingCanvas">The drawing canvas.</param>
        /// <param name="e">An event data object</param>
        public abstract void OnMouseUp(Canvas drawingCanvas, MouseButtonEventArgs e);
        /// <summary>
        /// Override event hook to make the currently selected tool
        /// handle the mouse-down and mouse-up events before all children do
        /// </summary>
        /// <param name="drawingCanvas">The drawing canvas.</param>
        /// <param name="e">An event data object</param>
        public abstract void PreviewMouseDown(Canvas drawingCanvas, MouseButtonEventArgs e);
        /// <summary>
        /// Set the cursor to be used while the tool is selected
        /// </summary>
        public abstract void SetCursor(Canvas drawingCanvas);
    }

    /// <summary>
    /// Wraps a drawn Path and reports its size rounded to whole units, as measured from the
    /// geometry bounds.
    /// </summary>
    public class UseZone
    {
        /// <summary>
        /// Set only by the constructor, so the zone always refers to the same Path object.
        /// </summary>
        public Path Path { get; private set; }

        public UseZone(Path path)
        {
            Path = path;
        }

        /// <summary>
        /// Bounds is the geometry's own box, so stroke thickness and any render transform are not
        /// included; a width of 120.4 reports 120 and 120.5 reports 120, since Math.Round rounds
        /// halves to even.
        /// </summary>
        public double Width
        {
            get
            {
                return Math.Round(Path.Data.Bounds.Width);
            }
        }
        /// <summary>
        /// Height follows the same rounding as Width, so 79.5 reports 80 and 78.5 reports 78.
        /// </summary>
        public double Height
        {
            get
            {
                return Math.Round(Path.Data.Bounds.Height);
            }
        }
    }
}

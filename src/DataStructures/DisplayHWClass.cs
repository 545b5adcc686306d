/*
 * Plain holders describing one display. DispBounds is a rectangle given as position and size.
 * DisplayHWClass groups a device name, full bounds, work-area bounds, DPI, a primary-screen flag
 * and a derived resolution. Callers set every value, and the only logic is in the Resolution
 * getter.
 */
using System.Windows;

namespace PurchaseManager.DataStructures
{
    public class DispBounds
    {
        private double _X = 0;
        public double X
        {
            get { return _X; }
            set { _X = value; }
        }
        private double _Y = 0;
        public double Y
        {
            get { return _Y; }
            set { _Y = value; }
        }
        private double _Width = 0;
        public double Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        private double _Height = 0;
        public double Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
    }

    public class DisplayHWClass
    {
        // Device Name
        private string _DeviceName = string.Empty;
        public string DeviceName
        {
            get { return _DeviceName; }
            set { _DeviceName = value; }
        }

        // Bounds
        private DispBounds _Bounds = new DispBounds();
        public DispBounds Bounds
        {
            get { return _Bounds; }
            set { _Bounds = value; }
        }

        // Work Area
        private DispBounds _WorkArea = new DispBounds();
        public DispBounds WorkArea
        {
            get { return _WorkArea; }
            set { _WorkArea = value; }
        }

        // DPI
        private double _DPI = 0;
        public double DPI
        {
            get { return _DPI; }
            set { _DPI = value; }
        }

        // Resolution
        private Point _Resolution = new Point();
        /// <summary>
        /// Read-only, and rebuilt from the Bounds width and height on each read, but only when DPI,
        /// width and height are all positive. Otherwise it returns the last computed point, or
        /// (0,0) if none has been computed yet. DPI only gates the update and does not scale the
        /// result: bounds of 1920×1080 at DPI 96 give (1920,1080).
        /// </summary>
        public Point Resolution
        {
            get
            {
                if (DPI > 0 && Bounds.Width > 0 && Bounds.Height > 0)
                {
                    _Resolution = new Point(Bounds.Width, Bounds.Height);
                }
                return _Resolution;
            }
        }
        private bool _PrimaryScreen = false;
        public bool PrimaryScreen
        {
            get { return _PrimaryScreen; }
            set { _PrimaryScreen = value; }
        }
    }
}

/*
 * Plain mutable record describing one attachment point, with no logic beyond giving each property
 * a default value.
 */
using System;
using System.Windows;

namespace PurchaseManager.DataStructures
{
public class AttachmentPoint
    {
        /// <summary>
        /// Every new instance gets its own random identifier, so two freshly created points never
        /// share an ID unless the setter overwrites it.
        /// </summary>
        private Guid _ID = Guid.NewGuid();
        public Guid ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// Auto-property without an initializer, so it stays Guid.Empty until assigned.
        /// </summary>
        public Guid DependentComponent
        {
            get; set;
        }

        /// <summary>
        /// Point and Vector are WPF structs, so the getters return copies; changing X on the
        /// returned value leaves the stored position untouched, and the whole value must be
        /// reassigned.
        /// </summary>
        private Point _Position = new Point(0, 0);
        public Point Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        private Vector _Vector = new Vector(0, 0);
        public Vector Vector
        {
            get { return _Vector; }
            set { _Vector = value; }
        }

        public int _Height = 0;
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        public double _Angle = 0;
        public double Angle
        {
            get { return _Angle; }
            set { _Angle = value; }
        }

        private int _Layer = 0;
        public int Layer
        {
            get { return _Layer; }
            set { _Layer = value; }
        }

        /// <summary>
        /// SystemType and Filename start as empty strings rather than null, while Type starts as
        /// "Standard".
        /// </summary>
        private string _SystemType = "";
        public string SystemType
        {
            get { return _SystemType; }
            set { _SystemType = value; }
        }

        private string _Type = "Standard";
        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private string _Filename = "";
        public string Filename
        {
            get { return _Filename; }
            set { _Filename = value; }
        }

        private bool _HasPosts = false;
        public bool HasPosts
        {
            get { return _HasPosts; }
            set { _HasPosts = value; }
        }
    }
}

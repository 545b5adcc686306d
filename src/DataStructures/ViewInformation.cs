/*
 * Describes one camera view by a Point3D target, a distance, a camera angle and a rotation angle,
 * plus render settings. It round-trips through XML with Save and Load, and Parse can also rebuild
 * it from a semicolon-joined string, marking the result as a fixed view. Only Name raises
 * PropertyChanged; the other properties change silently.
 */
using System;
using System.Xml.Linq;
using PurchaseManager.Interfaces;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Globalization;

namespace PurchaseManager.DataStructures {
    public class ViewInformation : INotifyPropertyChanged, IXmlSerializable {
        private string _name;
        public string Name {
            get { return _name; }
            set {
                // Skips the event when the value is unchanged, so assigning the same name again
                // does not notify listeners.
                if (value != _name) {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public bool Render {
            get { return _Render; }
            set { _Render = value; }
        }
        public string Resolution {
            get { return _Resolution; }
            set { _Resolution = value; }
        }
        public Point3D Target { get; set; }
        public double CameraDistance { get; set; }
        public double CameraAngle { get; set; }
        public double RotationAngle { get; set; }
        public bool IsFixedView { get; set; }

        private bool _Render = false;
        private string _Resolution = "3200x2400";

        public ViewInformation() { }
        public ViewInformation(string name, bool render, Point3D target, double cameraDistance, double cameraAngle, double rotationAngle) {
            // Writes the field directly, so constructing a view raises no PropertyChanged.
            _name = name;
            Render = render;
            Target = target;
            CameraDistance = cameraDistance;
            CameraAngle = cameraAngle;
            RotationAngle = rotationAngle;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public override string ToString() {
            // Fields are joined with ';' in the order Name, Target, distance, camera angle,
            // rotation angle, each formatted by its own ToString.
            return Name + ";" + Target.ToString() + ";" + CameraDistance.ToString() + ";" + CameraAngle.ToString() + ";" + RotationAngle.ToString();
        }
        public static ViewInformation Parse(string source) {
            ViewInformation view = new ViewInformation();

            // The source needs at least five ';'-separated parts, or the indexing below throws.
            // The doubles parse with the current culture.
            string[] values = source.Split(';');
            view.Name = values[0];
            view.CameraDistance = Double.Parse(values[2]);
            view.CameraAngle = Double.Parse(values[3]);
            view.RotationAngle = Double.Parse(values[4]);
            
            // Only views built from a string get this flag; Save does not write it and Load does
            // not set it.
            view.IsFixedView = true;

            return view;
        }

        public XElement Save() {
            return new XElement("AlternateView",
                new XElement("Name", Name),
                new XElement("Render", Render),
                new XElement("Resolution", Resolution),
                new XElement("Target", Target),
                new XElement("CameraDistance", CameraDistance),
                new XElement("CameraAngle", CameraAngle),
                new XElement("RotationAngle", RotationAngle)
                );
        }
        public void Load(XElement element) {
            // Any exception from a malformed value is swallowed. Values assigned before the
            // failing element stay in place, and the ones after it are not read.
            try {
                // Each child element is optional, so a missing one leaves the current value in
                // place. Name is set through the field, so loading raises no PropertyChanged.
                if (element.Element("Name") != null) _name = element.Element("Name").Value;
                if (element.Element("Render") != null) Render = Convert.ToBoolean(element.Element("Render").Value);
                if (element.Element("Resolution") != null) Resolution = element.Element("Resolution").Value;
                if (element.Element("Target") != null) Target = Point3D.Parse(element.Element("Target").Value);
                // The doubles parse with the invariant culture, matching the culture-independent
                // text that XElement writes for doubles in Save.
                if (element.Element("CameraDistance") != null) CameraDistance = Double.Parse(element.Element("CameraDistance").Value, CultureInfo.InvariantCulture);
                if (element.Element("CameraAngle") != null) CameraAngle = Double.Parse(element.Element("CameraAngle").Value, CultureInfo.InvariantCulture);
                if (element.Element("RotationAngle") != null) RotationAngle = Double.Parse(element.Element("RotationAngle").Value, CultureInfo.InvariantCulture);
            } catch (Exception e) {
            }
        }

        private void NotifyPropertyChanged(String property) {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot turn the call into a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}

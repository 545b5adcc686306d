using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Straight lines drawn in a 3D viewport: each two points of Lines make one segment, drawn as
    /// a square bar Thickness wide in model units, in one Color. Tag names what the lines are for
    /// ("BOUNDS", "TEMP", "CROSSHAIR").
    /// </summary>
    public class WireLines : ModelVisual3D
    {
        private Point3DCollection _Lines = new Point3DCollection();
        private Color _Color = Colors.Black;
        private double _Thickness = 1;

        public Point3DCollection Lines
        {
            get { return _Lines; }
            set { _Lines = value ?? new Point3DCollection(); Rebuild(); }
        }
        public Color Color
        {
            get { return _Color; }
            set { _Color = value; Rebuild(); }
        }
        public double Thickness
        {
            get { return _Thickness; }
            set { _Thickness = value; Rebuild(); }
        }
        public object Tag { get; set; }

        private void Rebuild()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            for (int i = 0; i + 1 < _Lines.Count; i += 2)
                AddSegment(mesh, _Lines[i], _Lines[i + 1]);

            SolidColorBrush brush = new SolidColorBrush(_Color);
            MaterialGroup material = new MaterialGroup();
            material.Children.Add(new DiffuseMaterial(brush));
            material.Children.Add(new EmissiveMaterial(brush));
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        private void AddSegment(MeshGeometry3D mesh, Point3D start, Point3D end)
        {
            Vector3D direction = end - start;
            if (direction.Length == 0) return;
            direction.Normalize();

            // Two directions across the segment: any axis not along it gives the first.
            Vector3D across = Vector3D.CrossProduct(direction, new Vector3D(0, 0, 1));
            if (across.Length < 1e-6) across = Vector3D.CrossProduct(direction, new Vector3D(0, 1, 0));
            across.Normalize();
            Vector3D up = Vector3D.CrossProduct(direction, across);
            across *= _Thickness / 2;
            up *= _Thickness / 2;

            int first = mesh.Positions.Count;
            Vector3D[] corners = { across + up, -across + up, -across - up, across - up };
            foreach (Vector3D corner in corners) mesh.Positions.Add(start + corner);
            foreach (Vector3D corner in corners) mesh.Positions.Add(end + corner);

            // The four long sides of the bar, two triangles each.
            for (int side = 0; side < 4; side++)
            {
                int a = first + side, b = first + (side + 1) % 4, c = a + 4, d = b + 4;
                mesh.TriangleIndices.Add(a); mesh.TriangleIndices.Add(b); mesh.TriangleIndices.Add(d);
                mesh.TriangleIndices.Add(a); mesh.TriangleIndices.Add(d); mesh.TriangleIndices.Add(c);
            }
        }
    }
}

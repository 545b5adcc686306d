using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

using PurchaseManager.DataStructures;
using PurchaseManager.UI;

namespace PurchaseManager.Controls
{
    /// <summary>
    /// A 3D Viewport class used to view 3D CPU, PCB, and components
    /// </summary>
    public class Custom3DViewport : Viewport3D
    {
        #region - DATA -
        /// <summary>
        /// Backing store for the Camera
        /// </summary>
        protected PerspectiveCamera _Camera;

        /// <summary>
        /// Overwritten with 4995 by ResetCamera during EndInit.
        /// </summary>
        protected double _currentCameraDist = 1000;
        protected const double _minCameraDist = 10; //10 mm
        protected const double _maxCameraDist = 10000; //10 m

        /// <summary>
        /// Backing store for the target of our scene
        /// </summary>
        protected Point3D _Target;

        /// <summary>
        /// list of lights in visual tree(AmbientLight + DirectionalLight)
        /// </summary>
        protected List<ModelVisual3D> _lightList = new List<ModelVisual3D>();

        /// <summary>
        /// List of components we have selected
        /// </summary>
        protected Dictionary<ModelVisual3D, WireLines> _selectedComponents = new Dictionary<ModelVisual3D, WireLines>();
        #endregion - End -

        /// <summary>
        /// The viewport's perspective camera
        /// </summary>
        public PerspectiveCamera Viewport3DPerspectiveCamera
        {
            get { return _Camera; }
            // Replaces the instance this class steers and the one the viewport shows.
            set { _Camera = value; this.Camera = value; }
        }

        private AmbientLight _AmbientViewportLight = new AmbientLight();
        /// <summary>
        /// The viewport's ambient light
        /// </summary>
        public AmbientLight AmbientViewportLight
        {
            get { return _AmbientViewportLight; }
            // The light placed in the scene is the one held at EndInit. Assigning a new one later
            // does not replace it there.
            set { _AmbientViewportLight = value; }
        }

        private DirectionalLight _DirectionalViewportLight = new DirectionalLight(Colors.White, new Vector3D(1.0, 1.0, 1.0));
        /// <summary>
        /// The viewport's directional light
        /// </summary>
        public DirectionalLight DirectionalViewportLight
        {
            get { return _DirectionalViewportLight; }
            set { _DirectionalViewportLight = value; }
        }

        /// <summary>
        /// A list of the currently selected components
        /// </summary>
        public IEnumerable<ModelVisual3D> SelectedComponents
        {
            get
            {
                // A live query over the dictionary. Enumerating it while the selection changes
                // throws InvalidOperationException.
                return _selectedComponents.Select(sc => sc.Key);
            }
        }

        /// <summary>
        /// How far the camera is from the target
        /// </summary>
        public double CameraDistance
        {
            get
            {
                return _currentCameraDist;
            }
            set
            {
                // Values outside 10..10000 are ignored silently, leaving the camera where it is.
                if (value < _minCameraDist || value > _maxCameraDist)
                    return;

                // Backs off from the target along the current view. Example: a target at the
                // origin, a look of (0, -1, -1) and value 100 give a position of about (0, 70.7,
                // 70.7).
                Vector3D camVector = -_Camera.LookDirection;
                camVector.Normalize();
                camVector *= value;
                _Camera.Position = Target + camVector;
                _currentCameraDist = value;

            }
        }

        /// <summary>
        /// How high the camera is above the world plane (in degrees)
        /// </summary>
        public double CameraAngle
        {
            get
            {
                // Returns early because the angle to a zero-length vector is undefined.
                if (_Camera.Position == Target)
                    return 90.0;

                // This is the elevation above the ground plane. Example: a camera straight above
                // gives 90; one level with the target gives 0.
                return 90.0 - Vector3D.AngleBetween(_Camera.Position - Target, new Vector3D(0.0, 1.0, 0.0));
            }
            set
            {
                // Spherical placement around the target, with the azimuth taken from RotationAngle
                // before the camera moves. Example: value 45 with a rotation of 0 gives a
                // direction of about (0.707, 0.707, 0).
                Vector3D cameraPosition = new Vector3D(Math.Cos(value * Math.PI / 180.0) * Math.Cos(RotationAngle * Math.PI / 180.0), Math.Sin(value * Math.PI / 180.0), Math.Cos(value * Math.PI / 180.0) * Math.Sin(RotationAngle * Math.PI / 180.0));
                cameraPosition.Normalize();
                _Camera.Position = Target + cameraPosition * CameraDistance;
                _Camera.LookDirection = -cameraPosition;

                UpdateLights();
            }
        }

        /// <summary>
        /// Where the camera is aimed (x,y,z)
        /// </summary>
        public Point3D Target
        {
            get { return _Target; }
            set
            {
                _Target = value;

                // The look direction is left at its raw length. Only the aim changes; the camera
                // position stays put unless the clamp below moves it.
                Vector3D LookDirection = value - _Camera.Position;

                _Camera.LookDirection = LookDirection;

                // If the new target is farther than the maximum distance, the camera is pulled
                // toward it by the excess. Example: a length of 12000 gives scale 2000, so the
                // camera ends up 10000 from the target.
                if (LookDirection.Length > _maxCameraDist)
                {
                    double scale = LookDirection.Length - _maxCameraDist;

                    LookDirection.Normalize();
                    LookDirection *= scale;

                    _Camera.Position = _Camera.Position + LookDirection;
                }
                UpdateLights();
            }
        }

        /// <summary>
        /// Center point of all the visible components in the scene(x,y,z)
        /// </summary>
        public Point3D Center
        {
            get
            {
                Rect3D bounds = Rect3D.Empty;

                // Every ModelVisual3D counts, including ground planes and boxes. Lights have empty
                // bounds and leave the union unchanged.
                foreach (var child in Children)
                {
                    if (child is ModelVisual3D)
                    {
                        var castChild = child as ModelVisual3D;
                        var tmpBounds = TransformBounds(castChild.Content.Bounds, castChild.Transform.Value);

                        bounds = Rect3D.Union(bounds, tmpBounds);
                    }
                }

                //Nothing in the scene has bounds, so use the origin
                if (bounds == Rect3D.Empty)
                {
                    return new Point3D();
                }

                // The middle of the combined box. Example: X from -50 with a size of 100 gives a
                // center X of 0.
                return new Point3D(bounds.X + (bounds.SizeX / 2.0), bounds.Y + (bounds.SizeY / 2.0), bounds.Z + (bounds.SizeZ / 2.0));
            }
        }

        /// <summary>
        /// How much we rotate the camera around the world plane (in degrees)
        /// </summary>
        public double RotationAngle
        {
            get
            {
                double theta = 0;

                if (_Camera.Position == Target)
                    //camera is on both axis so it does not matter what the rotation angle is
                    return 90.0f;
                else
                {
                    Vector3D cameraPositionOld = _Camera.Position - Target;
                    // Projected onto the ground plane and measured from +X. A negative Z flips the
                    // sign, so the result lies between -180 and 180.
                    cameraPositionOld.Y = 0;
                    theta = Vector3D.AngleBetween(cameraPositionOld, new Vector3D(1, 0, 0));
                    if (cameraPositionOld.Z < 0)
                        theta = theta * (-1.0);
                    return theta;
                }
            }
            set
            {
                // Shifts negative input into 0..360. The sine and cosine are unchanged by this.
                if (value < 0.0)
                    value += 360.0;

                // Reads CameraAngle and CameraDistance before the camera moves, so the current
                // elevation and distance are kept.
                Vector3D cameraPosition = new Vector3D(Math.Cos(CameraAngle * Math.PI / 180.0) * Math.Cos(value * Math.PI / 180.0), Math.Sin(CameraAngle * Math.PI / 180.0), Math.Cos(CameraAngle * Math.PI / 180.0) * Math.Sin(value * Math.PI / 180.0));
                Vector3D lookDirection = cameraPosition;

                cameraPosition *= CameraDistance;
                lookDirection.Negate();

                _Camera.Position = Target + cameraPosition;
                _Camera.LookDirection = lookDirection;

                UpdateLights();
            }
        }

        /// <summary>
        /// How far back the camera is allowed to look away from the target
        /// </summary>
        public double MaximumCameraDistance
        {
            get
            {
                return _maxCameraDist;
            }
        }

        /// <summary>
        /// How close in the camera is allowed to look towards the target
        /// </summary>
        public double MinimumCameraDistance
        {
            get
            {
                return _minCameraDist;
            }
        }

        /// <summary>
        /// Extents of the viewport minus the ground plane
        /// </summary>
        public Rect3D Extents
        {
            get
            {
                Rect3D bounds = Rect3D.Empty;
                foreach (Visual3D child in Children)
                {
                    // Ground planes are skipped, but selection boxes and helper lines still count
                    // toward the extents.
                    if (child is ModelVisual3D && !(child is GroundPlane))
                    {

                        ModelVisual3D castChild = child as ModelVisual3D;
                        bounds.Union(TransformBounds(castChild.Content.Bounds, castChild.Transform.Value));
                    }
                }
                return bounds;
            }
        }

        /// <summary>
        /// Extents of the viewport including the ground plane
        /// </summary>
        public Rect3D ExtentsWithGround
        {
            get
            {
                Rect3D bounds = Rect3D.Empty;
                foreach (Visual3D child in Children)
                {
                    if (child is ModelVisual3D)
                    {
                        ModelVisual3D castChild = child as ModelVisual3D;
                        bounds.Union(TransformBounds(castChild.Content.Bounds, castChild.Transform.Value));
                    }
                }
                return bounds;
            }
        }

        /// <summary>
        /// This event is for when components in the viewport are selected
        /// </summary>
        public event ComponentSelectedEventHandler ComponentSelected;

        /// <summary>
        /// This event is for when components in the viewport are deselected
        /// </summary>
        public event ComponentDeselectedEventHandler ComponentDeselected;

        /// <summary>
        /// Lets outside code send a mouse event through the same selection logic.
        /// </summary>
        public void MouseDown(MouseButtonEventArgs e)
        {
            OnMouseDown(e);
        }

        protected void InvokeComponentSelected(ModelVisual3D modelVisual3D)
        {
            // Exceptions thrown by listeners are swallowed, so a failing handler cannot interrupt
            // a selection change.
            var evt = ComponentSelected;
            try
            {
                if (evt != null)
                {
                    evt(this, modelVisual3D);
                }
            }
            catch
            {

            }
        }

        protected void InvokeComponentDeselected(ModelVisual3D modelVisual3D)
        {
            try
            {
                var evt = ComponentDeselected;
                if (evt != null)
                {
                    evt(this, modelVisual3D);
                }
            }
            catch
            {

            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            // A null result means the background was hit.
            HitTestResult result = VisualTreeHelper.HitTest(this, p);

            // Only a single click adds a box. A plain double click clears the selection below and
            // selects nothing.
            bool singleClick = e.ClickCount == 1;

            //we need to hold the LCtrl in order to select multiple component groups
            bool selectAsGroup = ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0);

            //right mouse down on the background resets the selection

            if (e.RightButton == MouseButtonState.Pressed && result == null)
            {
                if (!selectAsGroup)
                    ClearSelected();
            }
            else if (e.RightButton == MouseButtonState.Pressed && result.VisualHit is ModelVisual3D)
            {
                ModelVisual3D modelVisual3D = result.VisualHit as ModelVisual3D;
                //tell the listeners which component is being right clicked
                var handler = ComponentSelected;
                if (handler != null)
                {
                    handler(this, modelVisual3D);
                }
            }

            if (result == null)
            {
                //if there was no hit detection, deselect everything UNLESS we are holding Ctrl (to select multiple components at once)
                if (!selectAsGroup)
                {
                    ClearSelected();
                }
            }
            else if (result.VisualHit is ModelVisual3D)
            {
                ModelVisual3D modelVisual3D = result.VisualHit as ModelVisual3D;
                if (modelVisual3D is GroundPlane)
                {
                    //if we hit the groundplane, only deselect
                    if (!selectAsGroup)
                        ClearSelected();
                }
                else if (modelVisual3D is WireLines)
                {
                    //its a border, do nothing ( rarely get here)
                }
                else // Normal component does have the WireLines
                {
                    //the object we hit is not a wire lines or groundplane, so this is a component: if we are not holding down Ctrl...
                    if (!selectAsGroup)
                        ClearSelected(); // DeSelect all AND remove the Bounding Box

                    //check if we have already selected it
                    if (_selectedComponents.ContainsKey(modelVisual3D))
                    {
                        // Without Ctrl the selection was just cleared, so a plain click on a
                        // selected component lands in the else branch and is selected again. With
                        // Ctrl it is toggled off.
                        if (selectAsGroup) // Ctrl and click on an already selected component results in De-Selecting it
                        {
                            UnboxModel(modelVisual3D);
                            InvokeComponentDeselected(modelVisual3D); // raise Event
                        }
                    }
                    else
                    {
                        //not selected yet: on a single click show the colored bounding box around it
                        if (singleClick)
                        {
                            Color color = Colors.DeepSkyBlue; // default selection color
                            // Red takes priority over orange. Any other component, or any
                            // ModelVisual3D that is not a Component3D, keeps the default color.
                            if (result.VisualHit is Component3D)
                            {
                                Component3D c3d = modelVisual3D as Component3D;
                                PurchaseManager.DataStructures.Component2D c2d = c3d.Component2D;
                                // Only the exact string "Yes" counts as obsolete.
                                if (c2d.Obsolete == "Yes")
                                    color = Colors.Red; //  component obsolete
                                else if (c2d.Revision.Contains("("))
                                    color = Colors.Orange; // replaced/different revision is on the board  10000509 (A)
                            }

                            BoxModel(modelVisual3D, color);
                            InvokeComponentSelected(modelVisual3D); // raise event
                        }
                    }
                }
            }
            // The base handler runs last, so routed MouseDown handlers already see the updated
            // selection.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Remove the solid box around the model
        /// </summary>
        /// <param name="modelVisual3D">3D model to `unbox`</param>
        protected void UnboxModel(ModelVisual3D modelVisual3D)
        {
            // The model must already be selected, otherwise the indexer throws
            // KeyNotFoundException.
            WireLines wl = _selectedComponents[modelVisual3D];

            Children.Remove(wl);
            _selectedComponents.Remove(modelVisual3D);
        }

        /// <summary>
        /// Put a solid box around the selected model
        /// </summary>
        /// <param name="modelVisual3D">3D model to `box`</param>
        protected void BoxModel(ModelVisual3D modelVisual3D, Color color)
        {
            WireLines wireLines = CreateBox(TransformBounds(modelVisual3D.Content.Bounds, modelVisual3D.Transform.Value), 2, color);
            // Add throws on a duplicate key, so callers check ContainsKey first. The box is built
            // from world-space bounds, taken through the model's own transform.
            _selectedComponents.Add(modelVisual3D, wireLines);
            Children.Add(wireLines);
        }

        /// <summary>
        /// Draw a colored solid or wireframe box around the bounds
        /// </summary>
        /// <param name="bounds">bounds of the box</param>
        public void DrawBounds(Rect3D bounds, Color color)
        {
            int thickness = 2;
            // A transparent color is drawn with zero thickness.
            if (color == Colors.Transparent)
                thickness = 0;

            WireLines wireLines = CreateBox(bounds, thickness, color);
            // The BOUNDS tag lets DeleteTempLines find this box. ClearSelected also removes it,
            // since it removes every WireLines.
            wireLines.Tag = "BOUNDS";
            Children.Add(wireLines);
        }

        /// <summary>
        /// End the initialization for the viewport
        /// </summary>
        public override void EndInit()
        {
            // The camera must exist before ResetCamera runs, because ResetCamera reads and writes
            // it.
            if (_Camera == null)
            {
                _Camera = new PerspectiveCamera();
                _Camera.UpDirection = new Vector3D(0, 1, 0);
                _Camera.FieldOfView = 45;
                // The far plane is ten times the maximum camera distance, so the scene is not clipped
                // even at full zoom-out.
                _Camera.NearPlaneDistance = 5;
                _Camera.FarPlaneDistance = 100000;
            }
            // No lights exist yet, so the light update inside ResetCamera does nothing. The
            // explicit UpdateLights below aims the directional light.
            ResetCamera();
            this.Camera = _Camera;

            //ambient light
            AddLight(AmbientViewportLight);
            //directional light
            AddLight(DirectionalViewportLight);
            UpdateLights();
            base.EndInit();
        }

        /// <summary>
        /// Adds a light to the viewport
        /// </summary>
        /// <param name="light">light you want to add</param>
        public void AddLight(Light light)
        {
            ModelVisual3D modelVisual3D = new ModelVisual3D();
            modelVisual3D.Content = light;

            // Order matters: UpdateLights expects the directional light at index 1 of this list.
            _lightList.Add(modelVisual3D);

            this.Children.Add(modelVisual3D);
        }

        /// <summary>
        /// Check to see if we need to update the lights for the scene
        /// </summary>
        private void UpdateLights()
        {
            // Runs only when exactly the ambient and the directional light are present. Each
            // update points the light along the camera's view, so the faces toward the camera are
            // lit.
            if (_lightList.Count == 2)
            {
                ModelVisual3D visual = _lightList[1];
                DirectionalLight light = visual.Content as DirectionalLight;

                light.Direction = _Camera.LookDirection;
            }
        }

        /// <summary>
        /// Remove all components in the viewport except for lights
        /// </summary>
        public void ClearScene()
        {
            // Iterates backwards so RemoveAt does not skip the next child. Visuals whose content
            // is a Light are kept; ground planes, boxes and helper lines are removed.
            for (int i = this.Children.Count - 1; i >= 0; i--)
            {
                if (this.Children[i] is ModelVisual3D)
                {
                    ModelVisual3D visual = this.Children[i] as ModelVisual3D;
                    if (visual.Content is Light)
                        continue;
                }
                this.Children.RemoveAt(i);
            }
            _selectedComponents.Clear();
        }

        /// <summary>
        /// Deselect all components and remove every box from the viewport
        /// </summary>
        public void ClearSelected()
        {
            // Deselect events are raised while the dictionary still holds every entry.
            foreach (var sc in _selectedComponents)
            {
                InvokeComponentDeselected(sc.Key);
            }
            _selectedComponents.Clear();

            // Removes every WireLines child, not just selection boxes: crosshairs, TEMP lines and
            // BOUNDS boxes go too.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is WireLines)
                {
                    // Stepping i back keeps the index on the element that moved into the removed
                    // slot.
                    Children.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Rotates camera around the up direction <b>rotationDegree</b> amount
        /// </summary>
        /// <param name="rotationDegrees">amount viewport is rotating in degrees</param>
        public void RotateCameraByDegrees(double rotationDegrees)
        {
            double rotationAngle = rotationDegrees * Math.PI / 180.0;

            Vector3D targetToCameraPosition = _Camera.Position - Target;
            // Rotates the target-to-camera vector about the Y axis, which keeps the distance and
            // the height. Example: 90° turns (1, 0, 0) into (0, 0, -1).
            Vector3D newTargetToCameraPosition = new Vector3D((targetToCameraPosition.X * Math.Cos(rotationAngle)) + (targetToCameraPosition.Z * Math.Sin(rotationAngle)), targetToCameraPosition.Y,
                (targetToCameraPosition.Z * Math.Cos(rotationAngle)) - (targetToCameraPosition.X * Math.Sin(rotationAngle)));

            RotateTransform3D rotation = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), rotationDegrees));

            //check to see if we have a directional light
            if (_lightList.Count == 2)
            {
                ModelVisual3D visual = _lightList[1];
                DirectionalLight light = visual.Content as DirectionalLight;

                // When both lights are present, the UpdateLights call at the end resets this
                // direction to the new look direction anyway.
                light.Direction = rotation.Transform(light.Direction);
            }

            _Camera.Position = Point3D.Add(Target, newTargetToCameraPosition);
            newTargetToCameraPosition.Negate();
            _Camera.LookDirection = newTargetToCameraPosition;

            UpdateLights();
        }

        /// <summary>
        /// Move in viewport along a parallel plane in the direction it is facing in the relation to the world in 
        /// <b>offset</b> amound
        /// </summary>
        /// <param name="offset">amount viewport is displaced in mm</param>
        public void PanCameraHorizontal(double offset, Color color)
        {
            Vector3D pan = _Camera.LookDirection;
            pan.Y = 0;
            // The look direction is flattened onto the ground, then crossed with up to get the
            // sideways direction. Example: a look of (0, -1, -1) gives (1, 0, 0).
            pan = Vector3D.CrossProduct(pan, new Vector3D(0, 1, 0));
            pan.Normalize();
            pan *= offset;

            // Only the target moves. The camera turns to face it and is not moved unless it would
            // end up beyond the maximum distance.
            this.Target += pan;
            // Helper lines are redrawn only when some were already showing. A transparent color
            // skips the crosshairs but still adds a zero-thickness BOUNDS box.
            if (DeleteTempLines())
            {
                if (color != Colors.Transparent) // for the trending board highlight color
                    DrawTargetCrosshairs();
                DrawBounds(Extents, color); // for the highlight bounding box color (black for boards)
            }
        }

        /// <summary>
        /// Move onto a parallel plane to the world in <b>offset</b> amount
        /// </summary>
        /// <param name="offset">amount viewport is displaced in mm</param>
        public void PanCameraVertical(double offset, Color color)
        {
            // Straight up the world Y axis. A negative offset moves down.
            Vector3D pan = new Vector3D(0, 1, 0);
            pan *= offset;

            this.Target += pan;
            if (DeleteTempLines())
            {
                if (color != Colors.Transparent) // for the trending board highlight color
                    DrawTargetCrosshairs();
                DrawBounds(Extents, color); // for the highlight bounding box color (black for boards)
            }
        }

        /// <summary>
        /// Remove all temporary lines
        /// </summary>
        /// <returns>true if any lines were deleted</returns>
        public bool DeleteTempLines()
        {
            List<WireLines> wireLinesList = new List<WireLines>();

            foreach (Visual3D v in Children)
            {
                if (v is WireLines && (v as WireLines).Tag != null &&
                    ((((v as WireLines).Tag.ToString() == "TEMP") || ((v as WireLines).Tag.ToString() == "CROSSHAIR" || ((v as WireLines).Tag.ToString() == "BOUNDS")))))
                    wireLinesList.Add(v as WireLines);
            }
            // Lines are collected first and removed afterwards, because removing children while
            // enumerating them throws. Selection boxes have no tag and are left alone.
            bool anyDeleted = wireLinesList.Count > 0;
            foreach (WireLines w in wireLinesList)
                Children.Remove(w);

            return anyDeleted;
        }

        /// <summary>
        /// Draws red crosshair lines through the target
        /// </summary>
        public void DrawTargetCrosshairs()
        {
            // Each crosshair arm reaches _minCameraDist on either side of the target, giving
            // 20-unit lines along X and Z.
            Point3D tmpTarget = new Point3D(Target.X, Target.Y, Target.Z);

            Point3DCollection p3cLLUR = new Point3DCollection() {
                new Point3D(tmpTarget.X - _minCameraDist, tmpTarget.Y, tmpTarget.Z),
                new Point3D(tmpTarget.X + _minCameraDist, tmpTarget.Y, tmpTarget.Z)
            };

            WireLines tempLL = new WireLines() { Lines = p3cLLUR, Color = Colors.Red, Thickness = 1.5, Tag = "CROSSHAIR" };

            Children.Add(tempLL);

            Point3DCollection p3cLRUL = new Point3DCollection() {
                new Point3D(tmpTarget.X, tmpTarget.Y, tmpTarget.Z - _minCameraDist),
                new Point3D(tmpTarget.X, tmpTarget.Y, tmpTarget.Z + _minCameraDist)
            };

            WireLines tempUR = new WireLines() { Lines = p3cLRUL, Color = Colors.Red, Thickness = 1.5, Tag = "CROSSHAIR" };

            Children.Add(tempUR);
        }

        /// <summary>
        /// Draws temporary lines for a rectangle around a center point
        /// </summary>
        /// <param name="CC">center point of the rectangle</param>
        /// <param name="bounds">size of the rectangle</param>
        public void DrawBounds2DRect(Point3D CC, Rect bounds)
        {
            // These are half sizes, and the corners below halve them again, so each side comes out
            // half as long as bounds. Example: a width of 100 draws an edge of 50 centered on CC.
            double szx = bounds.Width / 2;
            double szy = bounds.Height / 2;

            // rotated ninety degrees around the up direction about the center
            RotateTransform3D rt = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 90), CC);

            // The four edges lie in the plane Z = CC.Z. The shared transform then turns them 90°
            // about the vertical axis through CC. Each edge gets its own color, and all are tagged
            // TEMP.
            Point3DCollection p3cLL = new Point3DCollection() {
                new Point3D(CC.X - (szx/2), CC.Y - (szy/2), CC.Z),
                new Point3D(CC.X + (szx/2), CC.Y - (szy/2), CC.Z)
            };
            WireLines LL = new WireLines() { Lines = p3cLL, Color = Colors.Green, Thickness = 1.5, Tag = "TEMP" };
            LL.Transform = rt;
            Children.Add(LL);

            Point3DCollection p3cLR = new Point3DCollection() {
                new Point3D(CC.X + (szx/2), CC.Y - (szy/2), CC.Z),
                new Point3D(CC.X + (szx/2), CC.Y + (szy/2), CC.Z)
            };
            WireLines LR = new WireLines() { Lines = p3cLR, Color = Colors.Cyan, Thickness = 1.5, Tag = "TEMP" };
            LR.Transform = rt;
            Children.Add(LR);

            Point3DCollection p3cUR = new Point3DCollection() {
                new Point3D(CC.X - (szx/2), CC.Y + (szy/2), CC.Z),
                new Point3D(CC.X + (szx/2), CC.Y + (szy/2), CC.Z)
            };
            WireLines UR = new WireLines() { Lines = p3cUR, Color = Colors.Violet, Thickness = 1.5, Tag = "TEMP" };
            UR.Transform = rt;
            Children.Add(UR);

            Point3DCollection p3cUL = new Point3DCollection() {
                new Point3D(CC.X - (szx/2), CC.Y + (szy/2), CC.Z),
                new Point3D(CC.X - (szx/2), CC.Y - (szy/2), CC.Z)
            };
            WireLines UL = new WireLines() { Lines = p3cUL, Color = Colors.Orange, Thickness = 1.5, Tag = "TEMP" };
            UL.Transform = rt;
            Children.Add(UL);
        }

        /// <summary>
        /// Adjust the viewport so it is pointing at the center of the scene.
        /// </summary>
        public void PanCameraCenter()
        {
            // Re-centers only in X and Z; the target's height is kept.
            Target = new Point3D(Center.X, Target.Y, Center.Z);
        }

        /// <summary>
        /// Resets the camera to the default position
        /// </summary>
        public void ResetCamera()
        {
            _currentCameraDist = 4995.0;
            // Places the camera 4995 from the center at 45° elevation on the +Z side, about 3532
            // up and 3532 out.
            _Camera.Position = Center + new Vector3D(0, _currentCameraDist * Math.Sin(Math.PI / 4.0), _currentCameraDist * Math.Cos(Math.PI / 4.0));
            _Camera.LookDirection = new Vector3D(0, -_currentCameraDist * Math.Sin(Math.PI / 4.0), -_currentCameraDist * Math.Cos(Math.PI / 4.0));

            UpdateLights();

            // Set last so the look direction is recomputed from the final camera position.
            Target = Center;
        }

        /// <summary>
        /// Removes all ground planes from the viewport
        /// </summary>
        public void ClearGroundPlane()
        {
            ClearGroundPlanes();
        }

        /// <summary>
        /// Iterates backwards so RemoveAt does not skip adjacent ground planes.
        /// </summary>
        public void ClearGroundPlanes()
        {
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (Children[i] is GroundPlane)
                {
                    Children.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Adds a plane to the viewport to represent the ground. The width and length will be the LL and UR (+ <b>offset</b>).
        /// </summary>
        /// <param name="ll">Lower Left point</param>
        /// <param name="ur">Upper Right point</param>
        /// <param name="offset">size padding of the ground (in mm)</param>
        /// <param name="color">color of ground</param>
        public void AddGroundPlane(Point3D ll, Point3D ur, double offset, Color color)
        {
            // Checked before padding, so a negative offset can still flip the corners.
            if (ll.X > ur.X || ll.Z > ur.Z)
            {
                throw new ArgumentException("Lower left point must be less than upper right point");
            }
            // Pads each side by offset. Example: ll (0, 0) and ur (100, 50) in X and Z with offset
            // 10 give a plane 120 by 70.
            ll.X = ll.X - offset;
            ll.Z = ll.Z - offset;

            ur.X = ur.X + offset;
            ur.Z = ur.Z + offset;

            GroundPlane gp = new GroundPlane();

            GeometryModel3D xy1 = new GeometryModel3D();
            MeshGeometry3D mymesh1 = new MeshGeometry3D();
            // The Y values of ll and ur are ignored; the plane always lies at Y = 0.
            mymesh1.Positions.Add(new Point3D(ll.X, 0, ll.Z));
            mymesh1.Positions.Add(new Point3D(ur.X, 0, ll.Z));
            mymesh1.Positions.Add(new Point3D(ll.X, 0, ur.Z));
            mymesh1.Positions.Add(new Point3D(ur.X, 0, ur.Z));
            mymesh1.Normals.Add(new Vector3D(0, 1, 0));
            mymesh1.Normals.Add(new Vector3D(0, 1, 0));
            mymesh1.Normals.Add(new Vector3D(0, 1, 0));
            mymesh1.Normals.Add(new Vector3D(0, 1, 0));
            mymesh1.TextureCoordinates.Add(new Point(0, 1));
            mymesh1.TextureCoordinates.Add(new Point(1, 1));
            mymesh1.TextureCoordinates.Add(new Point(0, 0));
            mymesh1.TextureCoordinates.Add(new Point(1, 0));
            // The winding 0-2-1 and 1-2-3 makes the front face point up (+Y), so the plane is
            // visible from above.
            mymesh1.TriangleIndices.Add(0);
            mymesh1.TriangleIndices.Add(2);
            mymesh1.TriangleIndices.Add(1);
            mymesh1.TriangleIndices.Add(1);
            mymesh1.TriangleIndices.Add(2);
            mymesh1.TriangleIndices.Add(3);
            xy1.Geometry = mymesh1;

            xy1.Material = new DiffuseMaterial(new SolidColorBrush(color));

            gp.Content = xy1;

            Children.Add(gp);
        }

        /// <summary>
        /// Adds a plane to the viewport to represent the ground. The width and length will be the LL and UR (+ <b>offset</b>).
        /// </summary>
        /// <param name="path">path to the file with the texture</param>
        /// <param name="ll">Lower Left point</param>
        /// <param name="ur">Upper Right point</param>
        /// <param name="offset">size padding of the ground (in mm)</param>
        /// <param name="color">color of ground</param>
        /// <param name="textureName">name of the file which holds the texture</param>
        public void AddTexturedGroundPlane(String path, Point3D ll, Point3D ur, double offset, Color color, String textureName)
        {
            // path is joined by plain concatenation, so it must end with a separator. The Uri
            // below is absolute, so path must be rooted as well.
            var textureFile = path + @"IMAGES\" + textureName;
            // Any exception in here, including the ArgumentException below, ends in the same
            // message box, and nothing is added.
            try
            {
                if (ll.X > ur.X || ll.Z > ur.Z)
                {
                    throw new ArgumentException("Lower left point must be less than upper right point");
                }
                ll.X = ll.X - offset;
                ll.Z = ll.Z - offset;

                ur.X = ur.X + offset;
                ur.Z = ur.Z + offset;

                // same plane as in AddGroundPlane
                GroundPlane gp = new GroundPlane();

                GeometryModel3D xyPlane = new GeometryModel3D();
                MeshGeometry3D myPlane = new MeshGeometry3D();
                myPlane.Positions.Add(new Point3D(ll.X, 0, ll.Z));
                myPlane.Positions.Add(new Point3D(ur.X, 0, ll.Z));
                myPlane.Positions.Add(new Point3D(ll.X, 0, ur.Z));
                myPlane.Positions.Add(new Point3D(ur.X, 0, ur.Z));
                myPlane.Normals.Add(new Vector3D(0, 1, 0));
                myPlane.Normals.Add(new Vector3D(0, 1, 0));
                myPlane.Normals.Add(new Vector3D(0, 1, 0));
                myPlane.Normals.Add(new Vector3D(0, 1, 0));
                myPlane.TextureCoordinates.Add(new Point(0, 1));
                myPlane.TextureCoordinates.Add(new Point(1, 1));
                myPlane.TextureCoordinates.Add(new Point(0, 0));
                myPlane.TextureCoordinates.Add(new Point(1, 0));
                myPlane.TriangleIndices.Add(0);
                myPlane.TriangleIndices.Add(2);
                myPlane.TriangleIndices.Add(1);
                myPlane.TriangleIndices.Add(1);
                myPlane.TriangleIndices.Add(2);
                myPlane.TriangleIndices.Add(3);
                xyPlane.Geometry = myPlane;

                double w = xyPlane.Bounds.SizeX;
                double h = xyPlane.Bounds.SizeZ;

                // Define the 3d Material
                DiffuseMaterial matPlane = new DiffuseMaterial();

                // Create the ImageBrush from the texture file
                ImageBrush bi = new ImageBrush();
                var pcbBottomImage = path + @"IMAGES\" + textureName;
                // If the file is missing, a message is shown and the plane is still added, but
                // without a material.
                if (System.IO.File.Exists(pcbBottomImage))
                {
                    bi.ImageSource = new BitmapImage(new Uri(pcbBottomImage, UriKind.Absolute));
                    bi.TileMode = TileMode.Tile;
                    int dpi = 100;
                    // RelativeToBoundingBox with a tile size of 1/(w/100) repeats the image once
                    // every 100 units. Example: w = 500 gives 0.2, so five tiles across.
                    bi.Viewport = new Rect(0, 0, 1.0 / (w / dpi), 1.0 / (h / dpi));
                    bi.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                    matPlane.Brush = bi;
                    xyPlane.Material = matPlane;
                }
                else
                    MessageBox.Show("TexturePath Invalid:" + pcbBottomImage);

                gp.Content = xyPlane;

                Children.Add(gp);
            }
            catch
            {
                MessageBox.Show("TexturePath Invalid:" + textureFile);
            }
        }

        /// <summary>
        /// Creates a binding box with the specified properties
        /// </summary>
        /// <param name="bounds">bounds of the box</param>
        /// <param name="thickness">thickness of the wire lines</param>
        /// <param name="color">color of the box</param>
        /// <returns>returns the constructed box</returns>
        private static WireLines CreateBox(Rect3D bounds, int thickness, Color BoxColor)
        {
            // Twelve edges stored as 24 points, read in pairs. Every bottom corner is raised to at
            // least Y = 0.01, so a part whose bounds reach below 0 gets its box base drawn just
            // above the ground plane at Y = 0. Example: bounds.Y = -2 draws the base at 0.01. The
            // top edges are not clamped.
            Point3DCollection p3c = new Point3DCollection();
            #region - BOTTOM -

            //LL->LR
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));

            //LR->UR
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));

            //UR->UL
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));

            //UL->LL
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));
            #endregion - BOTTOM -

            #region - TOP -

            //LL->LR
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));

            //LR->UR
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            //UR->UL
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            //UL->LL
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));
            #endregion - TOP -

            #region - CONNECTING THE TWO  -

            //LL
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z));
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z));

            //LR
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z));

            //UR
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X + bounds.SizeX, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            //UL
            p3c.Add(new Point3D(bounds.X, Math.Max(0.01, bounds.Y), bounds.Z + bounds.SizeZ));
            p3c.Add(new Point3D(bounds.X, bounds.Y + bounds.SizeY, bounds.Z + bounds.SizeZ));

            #endregion - CONNECTING THE TWO  -
            WireLines wireLines = new WireLines();
            wireLines.Lines = p3c;
            wireLines.Color = BoxColor;
            wireLines.Thickness = thickness;
            return wireLines;
        }

        /// <summary>
        /// Transforms the bounds given the matrix.
        /// </summary>
        /// <param name="bounds">bounds you want to transform</param>
        /// <param name="transform">transform matrix to move around the viewport</param>
        /// <returns>new transformd bounds</returns>
        protected static Rect3D TransformBounds(Rect3D bounds, Matrix3D transform)
        {
            // An empty input passes through unchanged, so callers can union it without changing
            // the running bounds.
            if (bounds == Rect3D.Empty)
                return bounds;
            else
            {
                double x1 = bounds.X;
                double y1 = bounds.Y;
                double z1 = bounds.Z;
                double x2 = bounds.X + bounds.SizeX;
                double y2 = bounds.Y + bounds.SizeY;
                double z2 = bounds.Z + bounds.SizeZ;

                // Transforms all eight corners and keeps their min and max, so the result still
                // encloses a rotated box. Example: X 0..10 and Z 0..2 turned 90° about Y becomes X
                // 0..2 and Z -10..0.
                Point3D[] points = new Point3D[8]
                {
            new Point3D(x1, y1, z1), new Point3D(x1, y1, z2), new Point3D(x1, y2, z1), new Point3D(x1, y2, z2),
            new Point3D(x2, y1, z1), new Point3D(x2, y1, z2), new Point3D(x2, y2, z1), new Point3D(x2, y2, z2)
                };

                // Matrix3D.Transform overwrites the array elements in place, so from here on the
                // points hold world coordinates.
                transform.Transform(points);

                Point3D p = points[0];
                x1 = x2 = p.X;
                y1 = y2 = p.Y;
                z1 = z2 = p.Z;

                for (int i = 1; i < points.Length; i++)
                {
                    p = points[i];
                    x1 = Math.Min(x1, p.X);
                    y1 = Math.Min(y1, p.Y);
                    z1 = Math.Min(z1, p.Z);
                    x2 = Math.Max(x2, p.X);
                    y2 = Math.Max(y2, p.Y);
                    z2 = Math.Max(z2, p.Z);
                }

                return new Rect3D(x1, y1, z1, x2 - x1, y2 - y1, z2 - z1);
            }
        }

        /// <summary>
        /// 3D geometry creation class for circle round mesh creation
        /// </summary>
        private abstract class RoundMesh3D
        {
            /// <summary>
            /// Defaults: 10 separators and radius 20.
            /// </summary>
            protected int n = 10;
            protected int r = 20;
            protected Point3DCollection points;
            protected Int32Collection triangleIndices;

            #region Public Property

            /// <summary>
            /// Radius
            /// </summary>
            public virtual int Radius
            {
                get { return r; }
                set
                {
                    // Setting Radius or Separators rebuilds the mesh. Until one of them is set,
                    // Points and TriangleIndices are null, because construction does not compute
                    // anything.
                    r = value;
                    CalculateGeometry();
                }
            }

            /// <summary>
            /// Number of separator
            /// </summary>
            public virtual int Separators
            {
                get { return n; }
                set
                {
                    n = value;
                    CalculateGeometry();
                }
            }

            /// <summary>
            /// Methods of creating meshes refer to the object ( Positions )
            /// </summary>
            public Point3DCollection Points
            {
                get { return points; }
            }

            /// <summary>
            /// Mesh refer the object index stored camera ( TriangleIndices )
            /// </summary>
            public Int32Collection TriangleIndices
            {
                get { return triangleIndices; }
            }

            #endregion
            protected abstract void CalculateGeometry();
        }

        /// <summary>
        /// Disc to create a 3D geometry meshes
        /// </summary>
        private class DiscGeometry3D : RoundMesh3D
        {


            protected override void CalculateGeometry()
            {
                // 4(n + 1) steps of π/2/(n + 1) each make one full turn. Example: n = 10 gives 44
                // rim points about 2.05° apart, plus the center at index 0.
                int alpCount = n * 4 + 4;
                points = new Point3DCollection(alpCount + 1);
                triangleIndices = new Int32Collection((alpCount + 1) * 3);

                points.Add(new Point3D(0, 0, 0));
                for (int i = 0; i < alpCount; i++)
                {
                    double alpha = Math.PI / 2 / (n + 1) * i;
                    points.Add(new Point3D(r * Math.Cos(alpha), 0, -1 * r * Math.Sin(alpha)));

                    triangleIndices.Add(0);
                    triangleIndices.Add(i + 1);
                    // The last triangle closes the fan back to the first rim point, index 1.
                    triangleIndices.Add((i == alpCount - 1) ? 1 : i + 2);
                }
            }

        }

        /// <summary>
        /// Sphere geometry to create meshes
        /// </summary>
        private class SphereGeometry3D : RoundMesh3D
        {

            protected override void CalculateGeometry()
            {
                // One step is a quarter turn split into n + 1 parts. The rings run from j = -n to
                // n, so latitudes stop one step short of each pole. Example: n = 10 gives 21 rings
                // of 44 points at about 8.2° apart.
                double rad = Math.PI / 2 / (n + 1);
                int alpCount = n * 4 + 4;
                points = new Point3DCollection();
                triangleIndices = new Int32Collection();
                for (int j = -n; j <= n; j++)
                {
                    double xy = r * Math.Cos(rad * j);
                    double z = r * Math.Sin(rad * j);
                    for (int i = 0; i <= alpCount - 1; i++)
                    {
                        double x = xy * Math.Sin(rad * i) * -1;
                        double y = xy * Math.Cos(rad * i);
                        points.Add(new Point3D(y, z, x));
                    }
                }

                // The poles are appended after all rings: the top pole at index alpCount * (2n +
                // 1) and the bottom pole right after it. The cap loops below depend on this order.
                points.Add(new Point3D(0, r, 0));
                points.Add(new Point3D(0, -1 * r, 0));

                // Joins ring i to ring i + 1 with two triangles per segment. The modulo wraps the
                // last segment back to point 0 of each ring.
                for (int i = 0; i < 2 * n; i++)
                {
                    for (int j = 0; j < alpCount; j++)
                    {
                        triangleIndices.Add(i * alpCount + j);
                        triangleIndices.Add(i * alpCount + j + alpCount);
                        triangleIndices.Add(i * alpCount + (j + 1) % alpCount + alpCount);

                        triangleIndices.Add(i * alpCount + (j + 1) % alpCount + alpCount);
                        triangleIndices.Add(i * alpCount + (j + 1) % alpCount);
                        triangleIndices.Add(i * alpCount + j);
                    }
                }

                // Top cap: the highest ring (j = n) is fanned to the top pole.
                for (int i = 0; i < alpCount; i++)
                {
                    triangleIndices.Add(((2 * n)) * alpCount + i);
                    triangleIndices.Add(((2 * n)) * alpCount + (i + 1) % alpCount);
                    triangleIndices.Add(alpCount * (2 * n + 1));
                }

                // Bottom cap: ring 0 (j = -n, the lowest) is fanned to the bottom pole.
                for (int i = 0; i < alpCount; i++)
                {
                    triangleIndices.Add((i));
                    triangleIndices.Add((i + 1) % alpCount);
                    triangleIndices.Add(alpCount * (2 * n + 1) + 1);
                }
            }
        }


    }
}

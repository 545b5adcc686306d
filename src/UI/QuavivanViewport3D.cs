using PurchaseManager.Controls;
using PurchaseManager.DataStructures;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Input;

namespace PurchaseManager.UI
{
    public class QuavivanViewport3D : Custom3DViewport
    {
        private string _ViewName = string.Empty;
        public string ViewName
        {
            get { return _ViewName; }
            set { _ViewName = value; }
        }

        #region public methods

        /// <summary>
        /// Removes a previously loaded component and reloads it with an altered transform
        /// </summary>
        /// <param name="component3D">component object in 3d environment currently in viewport</param>
        /// <param name="id">id of the new component as it is loaded into the viewport</param>
        /// <param name="fileName">File name of the model</param>
        /// <param name="transformationMatrix">The altered transform matrix</param>
        /// <returns>the new component3D, which takes the place of the one passed in</returns>
        public Component3D Refresh3DComponent(Component3D component3D, Guid id, string fileName, Matrix3D transformationMatrix)
        {
            // The old visual is removed before loading, so if reading or parsing the file fails
            // the component is left out of the viewport.
            DeleteComponent3D(component3D);

            using (StreamReader stream = new StreamReader(fileName))
            {
                string xaml = stream.ReadToEnd();

                // remove the dynamic resource code
                xaml = xaml.Replace("DynamicResource", "StaticResource");

                stream.Close();

                // The model file must have a Viewport3D root whose first child is a ModelVisual3D;
                // anything else throws an invalid cast or index error that is not caught here.
                Viewport3D modelObject = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xaml);

                ModelVisual3D obj = (ModelVisual3D)modelObject.Children[0];

                // The parsed viewport is registered with the mesh manager under its file name
                // before its content is moved onto the component.
                MeshManager.Instance.AddMesh(fileName, modelObject);

                // A fresh component replaces the argument and is returned for the caller to use
                // from now on. It keeps the removed one's 2D component and starts unselected.
                component3D = new Component3D(id) { Component2D = component3D?.Component2D };

                component3D.Content = obj.Content;
                component3D.FileName = fileName;
                component3D.Transform = new MatrixTransform3D(transformationMatrix);
                // Only MeshGeometry3D resources are copied into the geometry map, keyed by their
                // resource key; other resources are skipped. A non-string key throws.
                foreach (DictionaryEntry de in modelObject.Resources)
                {
                    if (de.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)de.Value, (string)de.Key);
                    }
                }
                Children.Add(component3D);
            }

            return component3D;
        }

        /// <summary>
        /// Loads a component 3D into the viewport without box modeling
        /// </summary>
        /// <param name="id">id of the new component to be loaded in</param>
        /// <param name="fileName">file name of the model to be loaded</param>
        /// <param name="transformationMatrix">the transform matrix of the 3d object to be loaded in</param>
        /// <returns>an empty Rect3D</returns>
        public Rect3D LoadRect3DComponent(Guid id, string fileName, Matrix3D transformationMatrix)
        {
            Rect3D rect = Rect3D.Empty;

            using (StreamReader stream = new StreamReader(fileName))
            {
                string xaml = stream.ReadToEnd();

                // remove the dynamic resource code
                xaml = xaml.Replace("DynamicResource", "StaticResource");

                stream.Close();

                Viewport3D modelObject = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xaml);

                ModelVisual3D obj = (ModelVisual3D)modelObject.Children[0];

                MeshManager.Instance.AddMesh(fileName, modelObject);

                Component3D component3D = new Component3D(id);
                component3D.Content = obj.Content;
                component3D.FileName = fileName;
                component3D.Transform = new MatrixTransform3D(transformationMatrix);
                foreach (DictionaryEntry de in modelObject.Resources)
                {
                    if (de.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)de.Value, (string)de.Key);
                    }
                }
                Children.Add(component3D);
            }
            // Always Rect3D.Empty; the bounds of the loaded model are not computed.
            return rect;
        }

        /// <summary>
        /// Loads a component 3d into the viewport
        /// </summary>
        /// <param name="comp2d">the type of component to be loaded in</param>
        /// <param name="fileName">the file name of the model to be loaded in</param>
        /// <param name="transformationMatrix">the transformation matrix of the model to be loaded in</param>
        /// <returns>a component3D item</returns>
        public Component3D Load3DComponent(Component2D comp2d, string fileName, Matrix3D transformationMatrix)
        {
            // The component takes the 2D component's ID, linking the two views for lookups such as
            // ExtentsOfComponents.
            Component3D component3D = new Component3D(comp2d.ID);
            Rect3D rect = Rect3D.Empty;

            using (StreamReader stream = new StreamReader(fileName))
            {
                string xaml = stream.ReadToEnd();

                // remove the dynamic resource code
                xaml = xaml.Replace("DynamicResource", "StaticResource");

                stream.Close();

                Viewport3D modelObject = (Viewport3D)System.Windows.Markup.XamlReader.Parse(xaml);

                ModelVisual3D obj = (ModelVisual3D)modelObject.Children[0];

                MeshManager.Instance.AddMesh(fileName, modelObject);

                component3D.Content = obj.Content;
                component3D.FileName = fileName;
                component3D.Transform = new MatrixTransform3D(transformationMatrix);
                component3D.Component2D = comp2d;
                foreach (DictionaryEntry de in modelObject.Resources)
                {
                    if (de.Value is MeshGeometry3D)
                    {
                        component3D.Geometry.Add((MeshGeometry3D)de.Value, (string)de.Key);
                    }
                }
                Children.Add(component3D);
            }
            return component3D;
        }

        /// <summary>
        /// Gets the extents of a collection of 2D components
        /// </summary>
        /// <param name="components">list of component 2d guids to be checked</param>
        /// <returns>rect3d of the bounds of the components</returns>
        public Rect3D ExtentsOfComponents(List<Guid> components)
        {
            Rect3D rect = Rect3D.Empty;
            foreach (Visual3D visual3D in this.Children)
            {
                if (visual3D is Component3D)
                {
                    Component3D component3D = visual3D as Component3D;
                    // List.Contains makes this a linear search per child; duplicate IDs in the
                    // list have no effect on the result.
                    if (components.Contains(component3D.ID))
                    {
                        rect.Union(TransformBounds(component3D.Content.Bounds, component3D.Transform.Value));
                    }
                }
            }
            return rect;
        }

        /// <summary>
        /// Updates the transform matrix of a component3d 
        /// </summary>
        /// <param name="component3D">the component to be updated</param>
        /// <param name="transformationMatrix">the updated transform matrix to be applied</param>
        public void UpdateComponent(Component3D component3D, Matrix3D transformationMatrix)
        {
            component3D.Transform = new MatrixTransform3D(transformationMatrix);

            // A selected component's outline is built from its transform, so it is removed and
            // rebuilt to follow the new position.
            if (_selectedComponents.ContainsKey(component3D))
            {
                this.UnboxModel(component3D);

                this.BoxModel(component3D);
            }
        }

        public void DeleteComponent3D(Component3D component3D)
        {
            if (component3D == null) return;
            // The outline must be removed while the component is still tracked in the selection
            // map, otherwise it would stay in the scene.
            if (_selectedComponents.ContainsKey(component3D))
            {
                this.UnboxModel(component3D);

                _selectedComponents.Remove(component3D);
            }
            Children.Remove(component3D);
        }

        public new void UnboxModel(ModelVisual3D modelVisual3D)
        {
            base.UnboxModel(modelVisual3D);
        }

        /// <summary>
        /// Selection outlines default to deep sky blue.
        /// </summary>
        public void BoxModel(ModelVisual3D modelVisual3D)
        {
            this.BoxModel(modelVisual3D, System.Windows.Media.Colors.DeepSkyBlue);
        }

        #endregion

        #region properties
        public int CollarCount { get; set; }
        #endregion

        /// <summary>
        /// Every ground plane child is coloured; a plane whose content is not a GeometryModel3D
        /// throws and is skipped by the catch.
        /// </summary>
        public void ColorGroundPlane(Color color)
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is GroundPlane)
                {
                    try
                    {
                        GroundPlane groundPlane = this.Children[i] as GroundPlane;

                        (groundPlane.Content as GeometryModel3D).Material = new DiffuseMaterial(new SolidColorBrush(color));
                    }
                    catch (Exception) { }
                }
            }
        }
        public void TextureGroundPlane(string TexturePath, string textureName)
        {
            string fileName = string.Empty;
            // Every ground plane is textured, and a missing file shows one message box per plane.
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i] is GroundPlane)
                {
                    try
                    {
                        GroundPlane groundPlane = this.Children[i] as GroundPlane;

                        double width = groundPlane.Content.Bounds.SizeX;
                        double depth = groundPlane.Content.Bounds.SizeZ;
                        var material = new DiffuseMaterial();
                        var brush = new ImageBrush();
                        // The texture name is used as a format string, so braces in it make
                        // String.Format throw, which the surrounding catch swallows and leaves the
                        // material unchanged.
                        fileName = TexturePath + String.Format(textureName);

                        if (File.Exists(fileName))
                        {
                            // An absolute URI is required, so TexturePath must be a rooted path; a
                            // relative path throws here and is silently ignored by the catch.
                            brush.ImageSource = new BitmapImage(new Uri(fileName, UriKind.Absolute));
                            brush.TileMode = TileMode.Tile;
                            //1 divided by = the number you want the image to appear
                            int _imageTile = 100;
                            // Each tile spans 100 scene units: with a 500-wide, 300-deep plane the
                            // viewport is 0.2 by 0.333 of the bounding box, so the image repeats 5
                            // times across and 3 times deep. A zero width or depth gives an
                            // infinite viewport size.
                            brush.Viewport = new Rect(0, 0, 1d / (width / _imageTile), 1d / (depth / _imageTile)); 
                            brush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox;
                            material.Brush = brush;
                            (groundPlane.Content as GeometryModel3D).Material = material;
                        }
                        else MessageBox.Show(string.Format("Path Error: {0}", fileName));

                    }
                    catch (Exception) { }
                }
            }
        }
    }
}

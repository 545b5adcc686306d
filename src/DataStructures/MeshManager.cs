using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// Keeps the meshes of each loaded model file, keyed by file name and then by the mesh's
    /// resource key, so a file read again replaces what was kept for it.
    /// </summary>
    public class MeshManager
    {
        private static readonly MeshManager _Instance = new MeshManager();
        private readonly Dictionary<string, Dictionary<string, MeshGeometry3D>> _Meshes = new Dictionary<string, Dictionary<string, MeshGeometry3D>>();

        private MeshManager()
        {
        }

        public static MeshManager Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Takes every MeshGeometry3D resource of the parsed model viewport.
        /// </summary>
        public void AddMesh(string fileName, Viewport3D viewport)
        {
            Dictionary<string, MeshGeometry3D> meshes = new Dictionary<string, MeshGeometry3D>();
            foreach (DictionaryEntry de in viewport.Resources)
            {
                if (de.Value is MeshGeometry3D)
                    meshes[de.Key.ToString()] = (MeshGeometry3D)de.Value;
            }
            _Meshes[fileName] = meshes;
        }
    }
}

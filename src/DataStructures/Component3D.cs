/*
 * Extends WPF's ModelVisual3D with bookkeeping for one 3D component: an ID, file name and path,
 * family, a link to a Component2D, a vertical offset, a mirror flag, and lists of mesh names and
 * prefixes. Geometry maps each MeshGeometry3D to a string, and ColorOverrides maps a prefix to a
 * string that HasOverrideForPrefix looks up. The constructor sets the ID and creates Geometry.
 * Dispose only empties Geometry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Renci.SshNet;

namespace PurchaseManager.DataStructures
{
    public class Component3D : ModelVisual3D, IDisposable
    {
        private Dictionary<string, string> _ColorOverrides = new Dictionary<string, string>();
        public Dictionary<string, string> ColorOverrides
        {
            get { return _ColorOverrides; }
            set { _ColorOverrides = value; }
        }

        /// <summary>
        /// Exact key match with the default ordinal, case-sensitive comparer, so "AB" does not
        /// match "ab". A null prefix throws ArgumentNullException.
        /// </summary>
        public bool HasOverrideForPrefix(string prefix)
        {
            return ColorOverrides.ContainsKey(prefix);
        }


        public Guid ID { get; set; }
        public string FileName { get; set; }

        private double _YOffset = 0;
        private bool _mirrored = false;
        public Dictionary<MeshGeometry3D, string> Geometry { get; set; }
        public double YOffset
        {
            get { return _YOffset; }
            set { _YOffset = value; }
        }
        public bool Mirrored
        {
            get { return _mirrored; }
            set { _mirrored = value; }
        }

        /// <summary>
        /// Starts null, unlike the Component2D in Component2DCount, so callers must check it before
        /// use.
        /// </summary>
        private Component2D _comp2d = null;
        public Component2D Component2D
        {
            get { return _comp2d; }
            set { _comp2d = value; }
        }
        public string FullPath { get; set; }
        private string _Family = string.Empty;

        public string Family
        {
            get { return _Family; }
            set { _Family = value; }
        }
        private List<string> _MeshList = new List<string>();

        public List<string> MeshList
        {
            get { return _MeshList; }
            set { _MeshList = value; }
        }
        private List<string> _PrefixList = new List<string>();

        public List<string> PrefixList
        {
            get { return _PrefixList; }
            set { _PrefixList = value; }
        }

        public Component3D(Guid id)
        {
            ID = id;
            Geometry = new Dictionary<MeshGeometry3D, string>();
        }
        public void Dispose()
        {
            // Removes the dictionary entries only. Throws if Geometry was set to null.
            Geometry.Clear();
        }
    }
}

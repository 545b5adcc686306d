using System;

namespace PurchaseManager.DataStructures
{
    /// <summary>
    /// A post of a component, by ID, with the height offset it stands at.
    /// </summary>
    public class PostInformation
    {
        private Guid _PostID = Guid.Empty;
        public Guid PostID { get { return _PostID; } set { _PostID = value; } }

        private double _HeightOffset = 0;
        public double HeightOffset { get { return _HeightOffset; } set { _HeightOffset = value; } }
    }
}

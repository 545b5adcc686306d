/*
 * Records one mount part with its part number, description, system type and two separate counts,
 * and tracks in Dependents which components need it. Description and part number default to
 * "None", SystemType to "R5", Quantity to 0 and Qty to 1.
 */
using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures {
    public class SurfaceMountType {
        public string PartNumber {
            get { return _PartNumber; }
            set { _PartNumber = value; }
        }

        public string Description {
            get { return _Description; }
            set { _Description = value; }
        }

        public string SystemType {
            get { return _SystemType; }
            set { _SystemType = value; }
        }

        public int Quantity {
            get { return _Quantity; }
            set { _Quantity = value; }
        }

        public double Qty {
            get { return _Qty; }
            set { _Qty = value; }
        }

        /// <summary>
        /// The components (ID, name) that need this mount.
        /// </summary>
        public Dictionary<Guid, string> Dependents {
            get { return _Dependents; }
            set { _Dependents = value; }
        }

        private string _PartNumber = "None";
        private string _Description = "None";
        private string _SystemType = "R5";
        private int _Quantity = 0;
        private double _Qty = 1;
        /// <summary>
        /// Keyed by component Guid, so each component appears at most once. Dictionary.Add with an
        /// ID that is already present throws, while assigning through the indexer overwrites the
        /// stored name.
        /// </summary>
        private Dictionary<Guid, string> _Dependents = new Dictionary<Guid, string>();
    }
}

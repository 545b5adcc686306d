/*
 * Holds a count, an amount, a date, a description and X as settable properties. All start at zero
 * or empty except Date, which stays DateTime.MinValue until set.
 */
using System;

namespace PurchaseManager.Utilities
{
    public class PRRequestData
    {
        private int _Count = 0;
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        private double _Amount = 0.00;
        public double Amount
        {
            get { return _Amount; }
            set { _Amount = value; }
        }

        public DateTime Date { get; set; }

        private string _Desc = String.Empty;
        public string Desc
        {
            get { return _Desc; }
            set { _Desc = value; }
        }

        private int _X = 0;
        public int X
        {
            get { return _X; }
            set { _X = value; }
        }

    }
}

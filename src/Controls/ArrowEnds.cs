/*
 * Bit flags for arrow ends; Begin equals Start, and Both combines Start and End.
 */
using System;

namespace PurchaseManager.Controls
{
    [Flags]
    public enum ArrowEnds
    {
        None = 0,
        Start = 0x1,
        Begin = 0x1,
        End = 0x2,
        Both = 0x3
    }
}

using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class Independent_SubData
    {
    }
}

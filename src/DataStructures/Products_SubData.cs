using System;
using System.Collections.Generic;

namespace PurchaseManager.DataStructures
{
    public class Products_SubData
    {
    }
}

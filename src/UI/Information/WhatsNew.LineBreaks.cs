/*
 * Holds shared newline strings of one and two line feeds for the partial WhatsNew class.
 */
using System;
using System.Windows;

namespace PurchaseManager.UI.Information
{
	public partial class WhatsNew
    {
        static string SingleBreak = string.Format("\n", Array.Empty<object>());
        static string DoubleBreak = string.Format("\n\n", Array.Empty<object>());
    }
}

/*
 * Sets the EHW attribute on the first StructureProperties element, at any depth, whose
 * StructureNumber matches, changing the passed tree in place.
 */
using Microsoft.Win32;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.IO;
using MimeKit.Text;
using MimeKit.Utils;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Renci.SshNet;
using Renci.SshNet.Common;
using System;
using System.Data.Common;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace PurchaseManager.UI
{
    public partial class PurchaseManagerWindow : Window
    {
        private static XElement ModifyEHWAttributeValue(XElement xe, string structureNumber, string newEHWValue)
        {


            // Only the first match is edited, so later elements with the same structure number
            // stay unchanged; elements without StructureNumber are skipped through the
            // null-conditional.
            var structurePropertiesElement = xe.Descendants("StructureProperties")
                                                .FirstOrDefault(elem => elem.Attribute("StructureNumber")?.Value == structureNumber);

            if (structurePropertiesElement != null)
            {
                var ehwAttribute = structurePropertiesElement.Attribute("EHW");
                // A match that has no EHW attribute returns null without any console message.
                if (ehwAttribute != null)
                {
                    // Modify the value of the attribute
                    ehwAttribute.Value = newEHWValue;
                    // Returns the input instance itself, so callers holding xe already see the
                    // change.
                    return xe;
                }
            }
            else
            {
                Console.WriteLine($"StructureProperties with StructureNumber '{structureNumber}' not found.");
            }
            // Return the modified XElement or null if the target element is not found
            return null;
        }
    }
}

/*
 * Reads the total physical memory in bytes from WMI's Win32_ComputerSystem and returns it as whole
 * gigabytes, using the first instance whose value parses. A WMI error is written to the console,
 * and 0 is returned.
 */
using System;
using System.Management;

namespace PurchaseManager.Utilities
{
   /// <summary>
   /// メモリの装着量.
   /// </summary>
   public class GetMemory
   {
      /// <summary>
      ///  TotalPhysicalMemory からメモリサイズを取得する.
      /// WMIから得たバイト数をGB単位に変換する.
      /// </summary>
      public static uint DisplayTotalRam()
      {
         UInt32 gb = 0;
         try
         {
            ManagementObjectSearcher moSearch = new ManagementObjectSearcher("root\\CIMV2", "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
            foreach (ManagementObject item in moSearch.Get())
            {
               double tpm;
               if (Double.TryParse (Convert.ToString (item["TotalPhysicalMemory"]), out tpm))
               {
                  // Convert.ToUInt32 rounds instead of truncating: 17,045,651,456 bytes is about
                  // 15.87 GB and returns 16.
                  gb = Convert.ToUInt32 (tpm / (1024 * 1024 * 1024));
                  return gb;
               }
            }

         }
         catch (ManagementException e)
         {
            Console.WriteLine(e.Message);
         }
         return gb;
      }
   }
}

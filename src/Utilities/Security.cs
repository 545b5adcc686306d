/*
 * String extension methods that AES-encrypt text to Base64 and turn that Base64 back into text.
 * Both methods derive the key with PBKDF2 from a fixed built-in passphrase and the caller's salt,
 * and both use those same key bytes as the IV. Decryption therefore succeeds only with the salt
 * and ByteKey that were used to encrypt. Any failure returns an empty string instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PurchaseManager.Utilities
{
   public static class Security
   {
      static readonly byte[] IVa = Encoding.UTF8.GetBytes("PASSPHRASE_PLACEHOLDER");

      /// <summary>
      /// Shared static state: changing it affects every later call. It must stay 16, because the IV
      /// is assigned these same bytes and AES accepts only a 16-byte IV, so any other size makes
      /// both methods return empty.
      /// </summary>
      private static int byteKey = 16;

      public static int ByteKey
      {
         get { return byteKey; }
         set { byteKey = value; }
      }

      public static string Encrypt(this string text, string salt)
      {
         try
         {
            using (Aes aes = new AesManaged())
            {
               string ssalt = Encoding.UTF8.GetString(IVa, 0, IVa.Length);
               var initVectorBytes = Encoding.UTF8.GetBytes(salt);
               // Rfc2898DeriveBytes requires a salt of at least 8 bytes; a shorter salt throws
               // here and Encrypt returns empty.
               var key = new Rfc2898DeriveBytes(ssalt, initVectorBytes);
               aes.Key = key.GetBytes(byteKey);
               aes.IV = aes.Key;

               using (MemoryStream ms = new MemoryStream())
               {
                  using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                  {
                     byte[] bytes = Encoding.UTF8.GetBytes(text);
                     cs.Write(bytes, 0, bytes.Length);
                     // Padding is added here, so even empty text encrypts to one 16-byte block,
                     // which becomes 24 Base64 characters.
                     cs.FlushFinalBlock();
                  }
                  // ToArray still returns the bytes even after disposing the CryptoStream has
                  // closed the MemoryStream.
                  byte[] encrypted = ms.ToArray();
                  string value = Convert.ToBase64String(encrypted);
                  return value;
               }
            }
         }
         catch
         {
            // Null text, a short salt and an unusable ByteKey all end here as an empty string.
            return string.Empty;
         }
      }

      public static string Decrypt(this string text, string salt)
      {
         try
         {
            // Empty input returns empty without decrypting; null passes this check, then fails in
            // FromBase64String and reaches the catch.
            if (text != string.Empty)
            {
               using (Aes aes = new AesManaged())
               {
                  string ssalt = Encoding.UTF8.GetString(IVa, 0, IVa.Length);
                  var initVectorBytes = Encoding.UTF8.GetBytes(salt);
                  var key = new Rfc2898DeriveBytes(ssalt, initVectorBytes);
                  aes.Key = key.GetBytes(byteKey);
                  aes.IV = aes.Key;
                  using (MemoryStream ms = new MemoryStream())
                  {
                     using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                     {
                        byte[] bytes = Convert.FromBase64String(text);
                        cs.Write(bytes, 0, bytes.Length);
                        // The final block is decrypted and its padding removed only when the using
                        // block disposes the CryptoStream, which happens before ms.ToArray reads
                        // the result.
                        cs.Flush();
                     }
                     byte[] encrypted = ms.ToArray();
                     string value = Encoding.UTF8.GetString(encrypted, 0, encrypted.Length);
                     return value;
                  }
               }
            }
            return string.Empty;
         }
         catch
         {
            // Invalid Base64, or a salt or key that differs from the one used to encrypt, usually
            // raises a padding error and yields empty.
            return string.Empty;
         }
      }

   }
}

/*
 * Encrypts and decrypts files with Rijndael by copying one byte at a time between a file stream
 * and a CryptoStream, and can parse decrypted XML straight from memory. The four string-keyed
 * methods turn the string into both key and IV, and report failure with a message box plus a
 * return value instead of throwing. CreateStream instead derives key and IV from a password and a
 * salt read from the front of the file. The file also finds and kills processes that have a given
 * file loaded as a module.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace PurchaseManager.Utilities
{
    public class AES
    {
        
        /// <summary>
        /// Returns true once the whole input has gone through the encryptor. On any exception it
        /// shows the message and returns false, so callers must check the result.
        /// </summary>
        public static bool EncryptFile(string inputFile, string outputFile, string salt)
        {
            try
            {

                UnicodeEncoding UE = new UnicodeEncoding();
                // UnicodeEncoding gives two bytes per character, and these bytes serve as both key
                // and IV. With the default 128-bit block the IV must be 16 bytes, so only an
                // 8-character string such as "abcdefgh" gets past CreateEncryptor.
                byte[] key = UE.GetBytes(salt);

                string cryptFile = outputFile;
                FileStream fsCrypt = new FileStream(cryptFile, FileMode.Create);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                CryptoStream cs = new CryptoStream(fsCrypt,
                    RMCrypto.CreateEncryptor(key, key),
                    CryptoStreamMode.Write);

                FileStream fsIn = new FileStream(inputFile, FileMode.Open);

                int data;
                while ((data = fsIn.ReadByte()) != -1)
                    cs.WriteByte((byte)data);



                fsIn.Close();
                // Closing the CryptoStream writes the final padded block into fsCrypt, so it has
                // to happen while fsCrypt is still open.
                cs.Close();
                fsCrypt.Close();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "Encryption Failed");
                return false;
            }
        }

        /// <summary>
        /// Undoes EncryptFile and needs the same string, because it rebuilds key and IV the same
        /// way. A wrong string usually fails at the last block's padding, after part of the output
        /// has already been written.
        /// </summary>
        public static bool DecryptFile(string inputFile, string outputFile, string salt)
        {
            try
            {
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = UE.GetBytes(salt);

                FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                CryptoStream cs = new CryptoStream(fsCrypt,
                    RMCrypto.CreateDecryptor(key, key),
                    CryptoStreamMode.Read);

                FileStream fsOut = new FileStream(outputFile, FileMode.Create);

                int data;
                while ((data = cs.ReadByte()) != -1)
                    fsOut.WriteByte((byte)data);

                fsOut.Close();
                cs.Close();
                fsCrypt.Close();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "Decryption Failed");
                return false;
            }

        }

        
        /// <summary>
        /// Decrypts like DecryptFile, but into a fixed temp.kcd in the local application data Temp
        /// folder, which each call overwrites, and returns that path. On failure it returns the
        /// literal "ERROR", so callers must test for it before using the path.
        /// </summary>
        public static string DecryptKCD(string filename, string salt)
        {

            try { 
                UnicodeEncoding uE = new UnicodeEncoding();
                byte[] key = uE.GetBytes(salt);
                FileStream fsCrypt = new FileStream(filename, FileMode.Open);

                RijndaelManaged rMCrypto = new RijndaelManaged();

                CryptoStream cs = new CryptoStream(fsCrypt, rMCrypto.CreateDecryptor(key, key), CryptoStreamMode.Read);

                string tempDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+ @"\Temp\";
                string outputFile = tempDir + "temp.kcd";
                FileStream fsOut = new FileStream(outputFile, FileMode.Create);

                int data;
                while ((data = cs.ReadByte()) != -1)
                    fsOut.WriteByte((byte)data);

                fsOut.Close();
                cs.Close();
                fsCrypt.Close();

                return outputFile;

            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "Decryption Failed");
                return "ERROR";
            }


        }

        /// <summary>
        /// Kills each matched process and waits up to 10 seconds for it to end. A process still
        /// running after that wait is passed over and the loop continues.
        /// </summary>
        public void KillProcessesAssociatedToFile(string file)
        {
            GetProcessesAssociatedToFile(file)
                .ForEach(x => {
                    x.Kill();
                    x.WaitForExit(10000);
                });
        }

        /// <summary>
        /// Matches a process when any loaded module's file name equals the given path ignoring
        /// case. C:\Tools\a.dll matches c:\tools\A.DLL, but a relative path matches nothing.
        /// </summary>
        public static List<Process> GetProcessesAssociatedToFile(string file)
        {
            Process[] processes = Process.GetProcesses();
            List<Process> results = processes
                .Where(x => !x.HasExited && x.Modules.Cast<ProcessModule>().ToList().Exists(y => y.FileName.ToLowerInvariant() == file.ToLowerInvariant()))
                .ToList();

            return results;
        }

        
        /// <summary>
        /// Decrypts the same way as DecryptKCD, but into memory, and parses the result as XML. It
        /// returns null after a message box on any failure, malformed XML included.
        /// </summary>
        public static XDocument DecryptKCDToMemory(string filename, string salt)
        {
            try
            {
                UnicodeEncoding uE = new UnicodeEncoding();
                byte[] key = uE.GetBytes(salt);
                FileStream fsCrypt = new FileStream(filename, FileMode.Open);

                RijndaelManaged rMCrypto = new RijndaelManaged();

                CryptoStream cs = new CryptoStream(fsCrypt, rMCrypto.CreateDecryptor(key, key), CryptoStreamMode.Read);

                MemoryStream cachingFile = new MemoryStream();

                int data;
                while ((data = cs.ReadByte()) != -1)
                    cachingFile.WriteByte((byte)data);

                cs.Close();
                fsCrypt.Close();

                // The buffer sits at its end after the writes, so without this rewind
                // XDocument.Load would find no content.
                cachingFile.Position = 0;

                return XDocument.Load(cachingFile);

            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0}", ex.Message), "Decryption Failed");
                return null;
            }
        }

        
        /// <summary>
        /// Expects the first 32 bytes of the file to be the salt. The returned stream owns the file
        /// handle and decrypts what follows the salt, so the caller must close it.
        /// </summary>
        public CryptoStream CreateStream(string inputFile, string password)
        {
            //Getting salted hash of password New Method////
            byte[] passwordData = UTF8Encoding.UTF8.GetBytes(password);
            byte[] salt = new byte[32];
            //Read the original salt from the encrypted file
            FileStream fsrIn = new FileStream(inputFile, FileMode.Open);
            fsrIn.Read(salt, 0, salt.Length);
            RijndaelManaged RMCrypto = new RijndaelManaged();
            RMCrypto.KeySize = 256;//Size in bits.
            RMCrypto.BlockSize = 128; //16 bytes * 8 bits = 128 bits.
            // The Key is drawn first and the IV from the next derived bytes, so swapping the two
            // calls would break decryption.
            var V = new Rfc2898DeriveBytes(passwordData, salt, 50000);
            RMCrypto.Key = V.GetBytes(RMCrypto.KeySize / 8); //Key size in bytes (32) = (KeySize (bits) / 8)
            RMCrypto.IV = V.GetBytes(RMCrypto.BlockSize / 8); //IV size in bytes (16) = (BlockSize (bits) / 8)
            RMCrypto.Padding = PaddingMode.PKCS7; //Default
            RMCrypto.Mode = CipherMode.CFB;

            //Decrypt File
            return new CryptoStream(fsrIn, RMCrypto.CreateDecryptor(), CryptoStreamMode.Read);
        }

        /// <summary>
        /// Returns one entry per line with the line breaks stripped; an empty file gives an empty
        /// list.
        /// </summary>
        public static List<string> ReadTxtListFromFile(string filepath)
        {
            return System.IO.File.ReadAllLines(filepath).ToList();
        }



    }
}

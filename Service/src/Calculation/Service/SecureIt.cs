/*
 * Turns strings into Base64 text with DES and back, using a key and IV fixed in the code, and
 * converts between plain strings and SecureString. EncryptString and DecryptString must hold
 * identical constants, since a value reads back only with the same key and IV.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Calculation.Service
{
   /// <summary>
   /// Класс для шифрования строк
   /// The same class stands in Setup (Setup.SecureIt); this is the copy that is built.
   /// </summary>
   public class SecureIt
   {
      /// <summary>
      /// Шифрует строку
      /// </summary>
      public static string EncryptString(string inputString)
      {
         // Null and empty both give an empty result, so an empty string is never encrypted.
         if (inputString == null || inputString == string.Empty) return string.Empty;
         MemoryStream memStream = null;
         try
         {
            byte[] bytesKey = new byte[0];
            byte[] bytesIV = { 0x0C, 0x15, 0x2B, 0x11, 0x39, 0x23, 0x43, 0x1B };
            string key = "KEY_HERE";
            // DES takes a 64-bit key, so the key string must encode to exactly eight UTF-8 bytes
            // or CreateEncryptor throws; the IV must match the eight-byte DES block.
            bytesKey = Encoding.UTF8.GetBytes(key);

            byte[] bytes = Encoding.UTF8.GetBytes(inputString);
            DESCryptoServiceProvider csp = new DESCryptoServiceProvider();
            memStream = new MemoryStream();
            ICryptoTransform encryptor = csp.CreateEncryptor(bytesKey, bytesIV);

            CryptoStream cStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);
            cStream.Write(bytes, 0, bytes.Length);
            // FlushFinalBlock adds PKCS7 padding of 1 to 8 bytes: 5 input bytes become 8 (12
            // Base64 characters), 8 bytes become 16 (24 characters).
            cStream.FlushFinalBlock();
         }

         catch (Exception e)
         {
            throw e;
         }
         return Convert.ToBase64String(memStream.ToArray());
      }
      /// <summary>
      /// Расшифровывает строку
      /// </summary>
      public static string DecryptString(string inputString)
      {
         // Null or empty input comes back unchanged, so null stays null here while EncryptString
         // turns it into an empty string.
         if (inputString != null && inputString != string.Empty)
         {
            MemoryStream memStream = null;
            try
            {
               byte[] bytesKey = new byte[0];
               byte[] bytesIV = { 0x0C, 0x15, 0x2B, 0x11, 0x39, 0x23, 0x43, 0x1B };
               string key = "KEY_HERE";
               bytesKey = Encoding.UTF8.GetBytes(key);

               byte[] bytes = new byte[inputString.Length];
               // Text that is not valid Base64 throws FormatException here; bytes made with
               // another key or IV fail on padding in FlushFinalBlock.
               bytes = Convert.FromBase64String(inputString);

               DESCryptoServiceProvider csp = new DESCryptoServiceProvider();
               memStream = new MemoryStream();
               ICryptoTransform decryptor = csp.CreateDecryptor(bytesKey, bytesIV);

               CryptoStream cStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Write);
               cStream.Write(bytes, 0, bytes.Length);
               cStream.FlushFinalBlock();

            }

            catch (Exception e)
            {
               throw e;
            }
            var r = Encoding.UTF8;
            return r.GetString(memStream.ToArray());
         }
         return inputString;
      }
      /// <summary>
      /// Преобразует строку в секьюрную строку
      /// </summary>
      public static SecureString ToSecureString(string input)
      {
         var secure = new SecureString();
         foreach (char c in input)
         {
            secure.AppendChar(c);
         }

         // After this any AppendChar throws; a null input already throws in the loop.
         secure.MakeReadOnly();
         return secure;
      }
      /// <summary>
      /// Вычисляет секьюрную строку в насекьюрную
      /// </summary>
      public static string ToInsecureString(SecureString input)
      {
         string returnValue = string.Empty;
         // The BSTR is unmanaged; ZeroFreeBSTR in finally clears and frees it even if the read
         // throws.
         IntPtr ptr = Marshal.SecureStringToBSTR(input);
         try
         {
            returnValue = Marshal.PtrToStringBSTR(ptr);
         }

         finally
         {
            Marshal.ZeroFreeBSTR(ptr);
         }
         return returnValue;
      }
   }
}

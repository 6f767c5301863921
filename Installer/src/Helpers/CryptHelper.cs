/*
 * Reads the saved user-data files: Base64 text decrypted with TripleDES (ECB, PKCS7) under the
 * MD5 hash of the key text, giving UTF-8 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Installer.Helpers
{
    public static class CryptHelper
    {
        public static string Decrypt(string cipherText, string key)
        {
            var cipherBytes = Convert.FromBase64String(cipherText);

            using (var md5 = MD5.Create())
            using (var tripleDes = new TripleDESCryptoServiceProvider
            {
                Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key)),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            using (var decryptor = tripleDes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }
    }
}

/* SKELETON */
using System;
namespace Installer.Helpers
{
    public static class CryptHelper
    {
        public static string Decrypt(string cipherText, string key) => throw new NotImplementedException();
    }
}

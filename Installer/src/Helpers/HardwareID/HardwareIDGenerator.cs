/*
 * The base of the hardware-id generators: each version hashes its own set of machine facts into
 * the client id (MD5, hex).
 */
using System.Security.Cryptography;
using System.Text;

namespace Installer.Helpers.HardwareID
{
    public abstract class HardwareIDGenerator
    {
        public abstract string GetHardwareID();

        /// <summary>
        /// MD5 (lower-case hex) of the facts joined together
        /// </summary>
        protected static string Hash(params string[] facts)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(SettingsHelper.Aggregate(facts, "|")));
                var hex = new StringBuilder();
                foreach (var b in hash)
                {
                    hex.Append(b.ToString("x2"));
                }

                return hex.ToString();
            }
        }
    }
}

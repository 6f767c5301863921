/*
 * The saved user data: a User.bin encrypted as the installed application writes it picks the
 * hardware-id method it names, so the client id differs from the installer's latest one.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Installer.DataModels;
using Installer.Helpers;
using Installer.Helpers.HardwareID;
using Xunit;

namespace Installer.Tests
{
    public class UserDataTests
    {
        /// <summary>
        /// Called by TestEnvironment before anything reads SettingsHelper.Instance (loaded once per
        /// process): writes a User.bin naming method 2, loads the settings, removes the file again.
        /// </summary>
        internal static void LoadSavedUserData()
        {
            string folder = ApplicationHelper.Data.AppDataFolderPath;
            bool isNewFolder = !Directory.Exists(folder);
            string path = Path.Combine(folder, "User.bin");
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, Encrypt("<UserData><Email>user@example.com</Email><HwIdGenerationMethod>2</HwIdGenerationMethod></UserData>"));
            try
            {
                _ = SettingsHelper.Instance;
            }
            finally
            {
                File.Delete(path);
                if (isNewFolder)
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void SavedMethodGivesTheClientId()
        {
            TestEnvironment.Init();

            Assert.IsType<HardwareIDGeneratorV2>(SettingsHelper.Instance.UserHwIdGenerationMethod);
            Assert.NotEqual(ApplicationHelper.Data.InstallerClientId, ApplicationHelper.Data.ClientId);
        }

        [Fact]
        public void EmptyXmlKeepsThePresetValue()
        {
            var generator = new HardwareIDGeneratorV3();
            var userData = new UserData { HardwareIDGenerator = generator };

            EncodingHelper.FromXmlString(ref userData, string.Empty);

            Assert.Same(generator, userData.HardwareIDGenerator);
        }

        private static string Encrypt(string text)
        {
            using (var md5 = MD5.Create())
            using (var tripleDes = new TripleDESCryptoServiceProvider
            {
                Key = md5.ComputeHash(Encoding.UTF8.GetBytes("<USER_DATA_ENCRYPTION_KEY>")),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            })
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(tripleDes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }
    }
}

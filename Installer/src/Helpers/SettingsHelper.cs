/*
 * Loads the user's saved activation data (email, activation code, hash and hardware-id generator)
 * once, through a lazily created singleton. On first access Init picks a source. For one bundle id
 * it reads User.bin with a second key and data type; otherwise it tries the older UserSettings.xml
 * or User.dat files first and reads User.bin only when they give nothing. Each reader decrypts
 * with CryptHelper, fills an object from XML with EncodingHelper and maps it to UserData. Any
 * failure leaves the data unloaded, and then the latest hardware-id generator is reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Installer.DataModels;
using Installer.Helpers.HardwareID;

namespace Installer.Helpers
{
    /// <summary>
    /// Settings helper, it helps to <strong>Read, Write and Remove</strong> user settings
    /// </summary>
    public class SettingsHelper
    {
        #region Singleton

        /// <summary>
        /// Guards creation in Instance; the null check is repeated inside the lock so two threads
        /// cannot both construct an instance.
        /// </summary>
        private static readonly Object syncRoot = new Object();

        private static volatile SettingsHelper _instance;

        #endregion

        // For the old settings
        const string UserDataFileNameVersion0_UserSettingsUnencrypted = "UserSettings.xml";
        const string UserDataFileNameVersion1_UserSettingsEncrypted = "User.dat";
        // The latest
        const string UserDataFileNameVersion2_UserDataHwIdGenerationMethodEncrypted = "User.bin";

        /// <summary>
        /// Set in Init to User.bin in the app data folder; LoadUserData and GetAirUserData both
        /// read this same file.
        /// </summary>
        string _userDataFilePath;
        /// <summary>
        /// True only when some source produced data; it decides what UserHwIdGenerationMethod
        /// returns.
        /// </summary>
        bool _isUserDataLoaded;

        readonly UserData _userData;
        /// <summary>
        /// Passed to CryptHelper.Decrypt for User.dat in GetOldUserData and for User.bin in
        /// LoadUserData.
        /// </summary>
        readonly string _md5HashKey = "<USER_DATA_ENCRYPTION_KEY>"; // at least 32 characters long

        /// <summary>
        /// Used only by GetAirUserData, which reads User.bin in the other bundle's format.
        /// </summary>
        readonly string _md5AirHashKey = "<AIR_USER_DATA_ENCRYPTION_KEY>";

        SettingsHelper()
        {
            _userData = new UserData();
        }

        /// <summary>
        /// Gets the <see cref="SettingsHelper"/> singleton instance
        /// </summary>
        public static SettingsHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                        {
                            var instance = new SettingsHelper();
                            // Init runs once, inside the lock, before the instance is published.
                            instance.Init();
                            _instance = instance;
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// When nothing was loaded, a new V3 generator is created on every read instead of a cached
        /// one.
        /// </summary>
        public HardwareIDGenerator UserHwIdGenerationMethod => (_isUserDataLoaded) ? _userData.HardwareIDGenerator : GetLatestHwIdGenerationMethod();

        /// <summary>
        /// Formats a character enumerable items to a string with a given separator
        /// </summary>
        /// <param name="stringList">Enumerable list</param>
        /// <param name="separator">Separator</param>
        /// <returns></returns>
        public static string Aggregate(IEnumerable<string> stringList, string separator = "")
        {
            var separatedString = new StringBuilder();

            if (stringList == null)
            {
                return string.Empty;
            }

            // Turned into an array once, so a lazy sequence is enumerated only a single time.
            var enumerable = stringList as string[] ?? stringList.ToArray();

            if (enumerable.Length == 0)
            {
                return string.Empty;
            }

            // The separator follows every item but the last, e.g. {"a","b","c"} with "-" gives
            // "a-b-c", and a single item is returned alone.
            for (var i = 0; i < enumerable.Length - 1; i++)
            {
                separatedString.Append(enumerable[i]).Append(separator);
            }

            separatedString.Append(enumerable[enumerable.Length - 1]);

            return separatedString.ToString();
        }

        /// <summary>
        /// Decrypt and load the settings data
        /// </summary>
        private bool LoadUserData(UserData userData)
        {
            // Is there any settings data
            if (!File.Exists(_userDataFilePath))
            {
                return false;
            }

            try
            {
                // Load encrypted data
                var encryptedUserDataString = File.ReadAllText(_userDataFilePath);
                var decryptedUserDataString = CryptHelper.Decrypt(encryptedUserDataString, _md5HashKey);
                var tempUserData = new UserData();
                // An empty decryption result presets the latest generator, so the loaded data
                // still ends up with one.
                if (string.IsNullOrEmpty(decryptedUserDataString))
                {
                    tempUserData.HardwareIDGenerator = GetLatestHwIdGenerationMethod();
                }
                EncodingHelper.FromXmlString(ref tempUserData, decryptedUserDataString);

                // Set user data
                tempUserData.CopyTo(userData);
                // When the XML supplied no generator, the stored method number picks V1, V2 or V3,
                // and any other number falls back to the latest.
                if (userData.HardwareIDGenerator == null)
                {
                    switch (tempUserData.HwIdGenerationMethod)
                    {
                        case (int)HardwareIDGeneratorV1.Version.One:
                            userData.HardwareIDGenerator = new HardwareIDGeneratorV1();
                            break;
                        case (int)HardwareIDGeneratorV2.Version.Two:
                            userData.HardwareIDGenerator = new HardwareIDGeneratorV2();
                            break;
                        case (int)HardwareIDGeneratorV3.Version.Three:
                            userData.HardwareIDGenerator = new HardwareIDGeneratorV3();
                            break;
                        default:
                            userData.HardwareIDGenerator = GetLatestHwIdGenerationMethod();
                            break;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any read, decrypt or parse error is reported as no data.
                return false;
            }
        }

        /// <summary>
        /// Gets the old settings
        /// </summary>
        /// <returns></returns>
        private UserData GetOldUserData()
        {
            var userSettingsFilePath = Path.Combine(ApplicationHelper.Data.AppDataFolderPath, UserDataFileNameVersion0_UserSettingsUnencrypted);
            var userSettingsEncryptedFilePath = Path.Combine(ApplicationHelper.Data.AppDataFolderPath, UserDataFileNameVersion1_UserSettingsEncrypted);
            // When User.dat exists it wins over UserSettings.xml; only User.dat is decrypted,
            // while the XML file is parsed as read.
            var useEncrypted = File.Exists(userSettingsEncryptedFilePath);

            if (!File.Exists(userSettingsFilePath) && !useEncrypted)
            {
                return null;
            }

            var path = useEncrypted ? userSettingsEncryptedFilePath : userSettingsFilePath;

            try
            {
                var rawData = File.ReadAllText(path);
                if (useEncrypted)
                {
                    rawData = CryptHelper.Decrypt(rawData, _md5HashKey);
                }

                var userSettings = new UserSettings();
                EncodingHelper.FromXmlString(ref userSettings, rawData);

                return GetUserData(userSettings);
            }
            catch (Exception)
            { }

            // Errors are swallowed so that Init falls through to its next source.
            return null;
        }

        /// <summary>
        /// Gets the user data created by the Air Magic application
        /// </summary>
        /// <returns></returns>
        private UserData GetAirUserData()
        {
            if (!File.Exists(_userDataFilePath))
            {
                return null;
            }

            try
            {
                // Load encrypted data
                var encryptedUserDataString = File.ReadAllText(_userDataFilePath);
                // Reads the same file as LoadUserData, but with a different key and data type.
                var decryptedUserDataString = CryptHelper.Decrypt(encryptedUserDataString, _md5AirHashKey);
                var airUserData = new PhotolemurUserData();
                EncodingHelper.FromXmlString(ref airUserData, decryptedUserDataString);

                return GetUserData(airUserData);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an instance of the HWID generator with the latest HWID generation method
        /// </summary>
        /// <returns>An instance of the HWID generator</returns>
        public HardwareIDGenerator GetLatestHwIdGenerationMethod() => new HardwareIDGeneratorV3();

        /// <summary>
        /// Initializes the fields, and decrypts the settings if there is already saved settings
        /// </summary>
        private void Init()
        {
            // Set the save file path for the settings
            _userDataFilePath = Path.Combine(ApplicationHelper.Data.AppDataFolderPath, UserDataFileNameVersion2_UserDataHwIdGenerationMethodEncrypted);

            // Read settings from old versions
            var isAirMagic = ApplicationHelper.Data.Custom.BundleId == Enums.BundleIdEnum.AirMagic;
            // Only one older source is tried, chosen by bundle id.
            var oldUserData = isAirMagic ? GetAirUserData() : GetOldUserData();
            // Try to get data from the new version and use it only if there is no old data
            if (oldUserData != null)
            {
                oldUserData.CopyTo(_userData);
                _isUserDataLoaded = true;
            }
            else
            {
                // That bundle gets no second attempt, so its data stays unloaded when
                // GetAirUserData returned null.
                _isUserDataLoaded = !isAirMagic && LoadUserData(_userData);
            }
        }

        /// <summary>
        /// Map old data to the new one
        /// </summary>
        /// <param name="userSettings"></param>
        /// <returns></returns>
        private UserData GetUserData(UserSettings userSettings)
        {
            // Old settings carry no method number, so IsExtended alone chooses V2 over V1.
            return new UserData
            {
                Email = userSettings.Email,
                ActivationCode = userSettings.ActivationCode,
                Hash = userSettings.Hash,
                HardwareIDGenerator = userSettings.IsExtended ? new HardwareIDGeneratorV2() : new HardwareIDGeneratorV1()
            };
        }

        private UserData GetUserData(PhotolemurUserData airUserData)
        {
            var userData = new UserData();
            userData.Email = airUserData.Email;
            // The source's Code field becomes ActivationCode.
            userData.ActivationCode = airUserData.Code;
            userData.Hash = airUserData.Hash;

            switch (airUserData.HwIdGenerationMethod)
            {
                case (int)HardwareIDGeneratorV1.Version.One:
                    userData.HardwareIDGenerator = new HardwareIDGeneratorV1();
                    break;
                case (int)HardwareIDGeneratorV2.Version.Two:
                    userData.HardwareIDGenerator = new HardwareIDGeneratorV2();
                    break;
                case (int)HardwareIDGeneratorV3.Version.Three:
                    userData.HardwareIDGenerator = new HardwareIDGeneratorV3();
                    break;
                // Unknown method numbers map to V3, the same generator
                // GetLatestHwIdGenerationMethod returns.
                default:
                    userData.HardwareIDGenerator = new HardwareIDGeneratorV3();
                    break;
            }

            return userData;
        }
    }
}

/*
 * Uninstall entries of older installs and their UFH\ARP values, which RegistryHelper deletes after
 * it writes or removes the current entry.
 */
using System.Collections.Generic;

namespace Installer.DataModels
{
    public class RegistryLegacyDataModel
    {
        public List<string> UninstallSubKeyNameList { get; } = new List<string>();
        public List<string> UfhArpValueNameList { get; } = new List<string>();

        public bool IsInstalled => UninstallSubKeyNameList.Count > 0;
    }
}

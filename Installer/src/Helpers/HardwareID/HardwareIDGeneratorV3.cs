/*
 * The latest hardware-id method: the extended method's facts plus the user's domain and the
 * system folder.
 */
using System;

namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV3 : HardwareIDGenerator
    {
        public enum Version { Three = 3 }

        public override string GetHardwareID() => Hash(Environment.MachineName, Environment.ProcessorCount.ToString(),
            Environment.UserName, Environment.Is64BitOperatingSystem.ToString(), Environment.UserDomainName, Environment.SystemDirectory);
    }
}

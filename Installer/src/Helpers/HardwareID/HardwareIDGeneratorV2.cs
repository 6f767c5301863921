/*
 * The extended hardware-id method: the first method's facts plus the user name and the OS bitness.
 */
using System;

namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV2 : HardwareIDGenerator
    {
        public enum Version { Two = 2 }

        public override string GetHardwareID() => Hash(Environment.MachineName, Environment.ProcessorCount.ToString(),
            Environment.UserName, Environment.Is64BitOperatingSystem.ToString());
    }
}

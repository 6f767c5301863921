/*
 * The first hardware-id method: the machine name and processor count.
 */
using System;

namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV1 : HardwareIDGenerator
    {
        public enum Version { One = 1 }

        public override string GetHardwareID() => Hash(Environment.MachineName, Environment.ProcessorCount.ToString());
    }
}

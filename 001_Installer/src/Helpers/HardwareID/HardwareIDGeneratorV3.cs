/* SKELETON */
using System;
namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV3 : HardwareIDGenerator
    {
        public enum Version { Three = 3 }
        public override string GetHardwareID() => throw new NotImplementedException();
    }
}

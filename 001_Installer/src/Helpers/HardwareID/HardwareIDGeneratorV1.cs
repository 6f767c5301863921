/* SKELETON */
using System;
namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV1 : HardwareIDGenerator
    {
        public enum Version { One = 1 }
        public override string GetHardwareID() => throw new NotImplementedException();
    }
}

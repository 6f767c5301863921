/* SKELETON */
using System;
namespace Installer.Helpers.HardwareID
{
    public class HardwareIDGeneratorV2 : HardwareIDGenerator
    {
        public enum Version { Two = 2 }
        public override string GetHardwareID() => throw new NotImplementedException();
    }
}

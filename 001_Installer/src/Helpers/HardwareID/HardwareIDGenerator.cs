/* SKELETON */
namespace Installer.Helpers.HardwareID
{
    public abstract class HardwareIDGenerator
    {
        public abstract string GetHardwareID();
    }
}

/* SKELETON */
namespace Installer.Interfaces
{
    public interface IPlugin
    {
        string Name { get; }
    }
}

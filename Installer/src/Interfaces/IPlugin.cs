/*
 * A plugin the installer can add to a host application, as PluginService lists it.
 */
namespace Installer.Interfaces
{
    public interface IPlugin
    {
        /// <summary>
        /// The host application it is made for, e.g. the zxp file name without extension
        /// </summary>
        string Name { get; }
    }
}

/*
 * Lists, installs and uninstalls the plugins that ship with the application.
 */
using System.Collections.Generic;

namespace Installer.Interfaces
{
    public interface IPluginService
    {
        IEnumerable<IPlugin> GetPluginCollection();
        void InstallPlugins(string appExePath);
        void UninstallPlugins(string appExePath);
    }
}

/* SKELETON */
using System;
using System.Collections.Generic;
using Installer.Interfaces;
namespace Installer.Plugins
{
    public class PluginService : IPluginService
    {
        public PluginService(string manufacturerName, string appName) => throw new NotImplementedException();
        public IEnumerable<IPlugin> GetPluginCollection() => throw new NotImplementedException();
        public void InstallPlugins(string appExePath) => throw new NotImplementedException();
        public void UninstallPlugins(string appExePath) => throw new NotImplementedException();
    }
}

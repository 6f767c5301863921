/*
 * What the install-info server says about the application to install: its version (GetVersion),
 * the .NET Framework version it needs, where the installer's own info lives and the URLs of the
 * Framework, Redistributables and Data zips.
 */
using System;

namespace Installer.Interfaces
{
    public interface IAppInstallInfo : IVersionedDataUrl
    {
        string InstallerInfoUrl { get; }

        string FrameworkUrl { get; }

        string RedistributablesUrl { get; }

        string DataUrl { get; }

        Version GetFrameworkVersion();
    }
}

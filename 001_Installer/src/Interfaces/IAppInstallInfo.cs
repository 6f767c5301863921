/* SKELETON */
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

/* SKELETON */
using System;
namespace Installer.Interfaces
{
    public interface IVersionedDataUrl
    {
        string Url { get; }
        Version GetVersion();
        bool IsValid();
    }
}

/*
 * A versioned file on the install-info server: its version, whether the description is complete,
 * and the URL of the file.
 */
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

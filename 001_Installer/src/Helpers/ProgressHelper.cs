/* SKELETON */
using System;
using Installer.DataModels;
namespace Installer.Helpers
{
    public static class ProgressHelper
    {
        public static int GetTotalProgress(ExternalFileInfo file, int percents) => throw new NotImplementedException();
    }
}

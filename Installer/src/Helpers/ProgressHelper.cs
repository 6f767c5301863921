/*
 * Turns the download or extraction percents of the current file into one 0-100 figure for the
 * whole install. Each zip owns a share (Framework and Redistributables 10 each, Data 80), the
 * first half of it for the download and the second for the extraction.
 */
using Installer.DataModels;
using Installer.Enums;

namespace Installer.Helpers
{
    public static class ProgressHelper
    {
        public static int GetTotalProgress(ExternalFileInfo file, int percents)
        {
            int start;
            int share;

            switch (file.Id)
            {
                case ExternalFilesEnum.Framework:
                    start = 0;
                    share = 10;
                    break;
                case ExternalFilesEnum.Redistributables:
                    start = 10;
                    share = 10;
                    break;
                case ExternalFilesEnum.Data:
                    start = 20;
                    share = 80;
                    break;
                default:
                    return 0;
            }

            return start + share * ((file.IsDownloaded ? 100 : 0) + percents) / 200;
        }
    }
}

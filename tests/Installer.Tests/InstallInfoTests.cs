/*
 * The install-info side of the install: reading AppInstallInfo.xml from a file or the local HTTP
 * server, the file sequence and its sources, the total progress and the size check.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own GUID-named temp folder,
    /// created in the constructor and deleted with its contents by Dispose.
    /// </summary>
    public class InstallInfoTests : IDisposable
    {
        /// <summary>
        /// The one placeholder, {0}, is the DataUrl, so the same template gives a complete document
        /// with "Data.zip" and an invalid one with an empty value.
        /// </summary>
        private const string AppInfoXml = "<AppInstallInfo><Version>3.1.0</Version><FrameworkVersion>4.7.2</FrameworkVersion>"
            + "<InstallerInfoUrl>InstallerInfo.xml</InstallerInfoUrl><FrameworkUrl>Framework.zip</FrameworkUrl>"
            + "<RedistributablesUrl>Redistributables.zip</RedistributablesUrl><DataUrl>{0}</DataUrl></AppInstallInfo>";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "InstallInfoTests_" + Guid.NewGuid().ToString("N"));

        public InstallInfoTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FetchInstallInfo()
        {
            string path = Path.Combine(_folder, "AppInstallInfo.xml");
            File.WriteAllText(path, string.Format(AppInfoXml, "Data.zip"));

            using (var server = new LocalServer())
            {
                server.Files["/AppInstallInfo.xml"] = Encoding.UTF8.GetBytes(string.Format(AppInfoXml, "Data.zip"));
                server.Files["/InstallerInfo.xml"] = Encoding.UTF8.GetBytes("<InstallerInfo><Version>1.0.5</Version><Url>http://x/Installer.exe</Url></InstallerInfo>");

                // The same checks run on the copy read from a file and on the copy fetched over
                // HTTP, so GetXmlData must accept both a local path and a URL.
                foreach (var info in new[] { WebHelper.GetXmlData<AppInstallInfo>(path), WebHelper.GetXmlData<AppInstallInfo>(server.BaseUrl + "AppInstallInfo.xml") })
                {
                    Assert.True(info.IsValid());
                    Assert.Equal(new Version(3, 1, 0), info.GetVersion());
                    Assert.Equal(new Version(4, 7, 2), info.GetFrameworkVersion());
                    Assert.Equal("Redistributables.zip", info.RedistributablesUrl);
                    Assert.Equal("Data.zip", info.DataUrl);
                }

                var installerInfo = WebHelper.GetXmlData<InstallerInfo>(server.BaseUrl + "InstallerInfo.xml");
                Assert.True(installerInfo.IsValid());
                Assert.Equal(new Version(1, 0, 5), installerInfo.GetVersion());
                Assert.Equal("http://x/Installer.exe", installerInfo.Url);

                // A missing document over HTTP throws a WebException with ProtocolError status,
                // coming from the server's 404, whereas a missing local file below gives null
                // instead.
                var ex = Assert.Throws<WebException>(() => WebHelper.GetXmlData<AppInstallInfo>(server.BaseUrl + "missing.xml"));
                Assert.Equal(WebExceptionStatus.ProtocolError, ex.Status);
            }

            // The embedded installer ships file names, made paths in the export folder
            var local = WebHelper.GetXmlData<AppInstallInfo>(path);
            // Each relative url is joined to the folder, so "Data.zip" becomes <folder>/Data.zip
            // and "InstallerInfo.xml" becomes <folder>/InstallerInfo.xml.
            local.AppendFolderPathToAllUrls(_folder);
            Assert.Equal(Path.Combine(_folder, "InstallerInfo.xml"), local.InstallerInfoUrl);
            Assert.Equal(Path.Combine(_folder, "Data.zip"), local.DataUrl);

            Assert.Null(WebHelper.GetXmlData<AppInstallInfo>(Path.Combine(_folder, "missing.xml")));

            // Rewriting the file with an empty DataUrl makes IsValid false, and an InstallerInfo
            // whose Version is "x" is expected to be invalid too.
            File.WriteAllText(path, string.Format(AppInfoXml, ""));
            Assert.False(WebHelper.GetXmlData<AppInstallInfo>(path).IsValid());
            Assert.False(new InstallerInfo { Version = "x", Url = "u" }.IsValid());

            // The test host carries no embedded Data zip: not an embedded installer
            Assert.False(ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out _));
        }

        [Fact]
        public void FileSequence()
        {
            // The chain starts at None, runs Framework, Redistributables, Data and ends at None
            // again; the Installer file is not part of it.
            var order = new[] { ExternalFilesEnum.None, ExternalFilesEnum.Framework, ExternalFilesEnum.Redistributables, ExternalFilesEnum.Data, ExternalFilesEnum.None };
            for (int i = 0; i < order.Length - 1; i++)
            {
                Assert.Equal(order[i + 1], ExternalFileInfo.GetNextFileId(order[i]));
            }

            // Each id maps to a fixed file name inside the given folder.
            Assert.Equal(Path.Combine(_folder, "Installer.exe"), ExternalFileInfo.GetFilePath(_folder, ExternalFilesEnum.Installer));
            Assert.Equal(Path.Combine(_folder, "Framework.zip"), ExternalFileInfo.GetFilePath(_folder, ExternalFilesEnum.Framework));
            Assert.Equal(Path.Combine(_folder, "Redistributables.zip"), ExternalFileInfo.GetFilePath(_folder, ExternalFilesEnum.Redistributables));
            Assert.Equal(Path.Combine(_folder, "Data.zip"), ExternalFileInfo.GetFilePath(_folder, ExternalFilesEnum.Data));

            var appInfo = new AppInstallInfo { FrameworkUrl = "f", RedistributablesUrl = "r", DataUrl = "d" };
            var installerInfo = new InstallerInfo { Url = "i" };
            string temp = Path.Combine(_folder, "temp");
            string install = Path.Combine(_folder, "app");
            string uninstaller = Path.Combine(_folder, "setup");

            // The local function builds one file entry; for a repair it passes null app info, so
            // the sources can only come from the uninstaller folder.
            ExternalFileInfo Info(ExternalFilesEnum id, bool isRepair = false) => new ExternalFileInfo(id, isRepair ? null : appInfo, installerInfo, temp, install, uninstaller, isRepair);

            // Outside a repair each source is the matching url: the installer info's for Installer
            // and the app info's for the other three.
            Assert.Equal(new[] { "i", "f", "r", "d" }, new[] { ExternalFilesEnum.Installer, ExternalFilesEnum.Framework, ExternalFilesEnum.Redistributables, ExternalFilesEnum.Data }.Select(id => Info(id).SourceUrl));
            // In a repair the zips are taken from the uninstaller folder, and None has no source
            // at all.
            Assert.Equal(Path.Combine(uninstaller, "Data.zip"), Info(ExternalFilesEnum.Data, true).SourceUrl);
            Assert.Equal(Path.Combine(uninstaller, "Redistributables.zip"), Info(ExternalFilesEnum.Redistributables, true).SourceUrl);
            Assert.Null(Info(ExternalFilesEnum.None, true).SourceUrl);

            var data = Info(ExternalFilesEnum.Data);
            // Downloads go to the temp folder, and Data extracts straight into the install folder;
            // the Installer file is not extracted.
            Assert.Equal(Path.Combine(temp, "Data.zip"), data.DownloadFilePath);
            Assert.Equal(install, data.ExtractFolderPath);
            Assert.False(Info(ExternalFilesEnum.Installer).IsExtractable);

            var redist = Info(ExternalFilesEnum.Redistributables);
            Assert.True(redist.IsExtractable);
            // Redistributables extract somewhere under the temp folder, not into the app folder.
            Assert.StartsWith(temp, redist.ExtractFolderPath);
            Directory.CreateDirectory(redist.ExtractFolderPath);
            Directory.CreateDirectory(install);
            // The same three names go into both folders, written out of name order and with one
            // non-exe file among them.
            foreach (string name in new[] { "vc_b.exe", "readme.txt", "vc_a.exe" })
            {
                File.WriteAllText(Path.Combine(redist.ExtractFolderPath, name), "");
                File.WriteAllText(Path.Combine(install, name), "");
            }

            redist.InitFilesToInstall();
            data.InitFilesToInstall();
            // Redistributables list only the .exe files, in name order, while Data lists none
            // although its extract folder holds the same files.
            Assert.Equal(new[] { "vc_a.exe", "vc_b.exe" }, redist.FilesToInstall.Select(Path.GetFileName));
            Assert.Empty(data.FilesToInstall);
        }

        [Fact]
        public void TotalProgressRisesToHundred()
        {
            // last keeps the end of the previous phase, so each phase must begin where or after
            // the one before it ended.
            int last = 0;
            foreach (var id in new[] { ExternalFilesEnum.Framework, ExternalFilesEnum.Redistributables, ExternalFilesEnum.Data })
            {
                // Installer info is null as only Framework, Redistributables and Data are stepped
                // through here.
                var file = new ExternalFileInfo(id, new AppInstallInfo(), null, _folder, _folder, _folder, false);
                // Each file has two phases, before and after IsDownloaded is set, giving six
                // phases in all.
                foreach (bool downloaded in new[] { false, true })
                {
                    file.IsDownloaded = downloaded;
                    int start = ProgressHelper.GetTotalProgress(file, 0);
                    int end = ProgressHelper.GetTotalProgress(file, 100);
                    // A phase starts no lower than the previous end and strictly below its own
                    // end, and its midpoint falls between the two, so the total never goes back.
                    Assert.InRange(start, last, end - 1);
                    Assert.InRange(ProgressHelper.GetTotalProgress(file, 50), start, end);
                    last = end;
                }
            }

            // The last phase of the last file ends at exactly 100.
            Assert.Equal(100, last);
        }

        [Fact]
        public void SizeCheck()
        {
            string path = Path.Combine(_folder, "Data.zip");
            // The local file and the served one differ in size, 1234 against 4321 bytes, so each
            // check shows which source was measured.
            File.WriteAllBytes(path, new byte[1234]);

            using (var server = new LocalServer())
            {
                server.Files["/Data.zip"] = new byte[4321];

                // Over HTTP the length comes from the server's ContentLength64, and success leaves
                // the exception null.
                Assert.True(WebHelper.TryGetContentLengthFromUrl(server.BaseUrl + "Data.zip", out long length, out var ex));
                Assert.Equal(4321, length);
                Assert.Null(ex);

                // Failure reports false and hands out the exception; a 404 gives a WebException.
                Assert.False(WebHelper.TryGetContentLengthFromUrl(server.BaseUrl + "missing.zip", out _, out ex));
                Assert.IsType<WebException>(ex);
            }

            // A local path is measured from the file itself, and a missing one reports
            // FileNotFoundException.
            Assert.True(WebHelper.TryGetContentLengthFromUrl(path, out long localLength, out _));
            Assert.Equal(1234, localLength);

            Assert.False(WebHelper.TryGetContentLengthFromUrl(Path.Combine(_folder, "missing.zip"), out _, out var missingEx));
            Assert.IsType<FileNotFoundException>(missingEx);
        }
    }
}

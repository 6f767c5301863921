/*
 * Drives the installer window: it picks the first view, loads the install manifests, and runs the
 * chosen install, update, repair or uninstall action. Install work is a chain of callbacks.
 * ProcessCurrentFile looks at the current external file and starts one step: download or export,
 * extract, or run a dependency. Each helper's completion event then calls ProcessCurrentFile again
 * until the file id becomes None and EndInstall writes the registry. Init must run first, because
 * it sets the registry data that almost every later method reads. Start or ExecuteInstallAction
 * must then load the manifests and set the install action before the size and file chain are used.
 * Any failure goes through OnFatalError, which sets IsError and moves the window to the complete
 * view.
 */
using Installer.DataModels;
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces;
using Installer.Interfaces.Views;
using Installer.Localizer;
using Installer.Plugins;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using MessageBox = Installer.Helpers.MessageBox;

namespace Installer.Models
{
    /// <summary>
    /// Holds the installer's whole state. The registry snapshot, both manifests, the file in
    /// progress and its helpers are shared as fields across the callback chain, so only one action
    /// can run at a time.
    /// </summary>
    public class InstallerModel
    {
        /// <summary>
        /// True when the process was started in repair mode or the user picked Repair. It is read
        /// live, so it only reflects a user choice once ExecuteInstallAction has stored the action.
        /// </summary>
        private bool _isRepair => ApplicationHelper.Startup.IsRepair || _installAction == InstallActionEnum.Repair;

        /// <summary>
        /// Stays -1 until InitRequiredSize succeeds. A positive value makes later calls return at
        /// once, and CheckFreeSpace fails while the value is not positive.
        /// </summary>
        public long RequiredSize { get; private set; } = -1;
        /// <summary>
        /// Once set by OnFatalError it is never cleared. It suppresses the reboot prompt and
        /// success analytics, stops OnLoaded from calling Start, and makes
        /// CanRunInstalledApplication false.
        /// </summary>
        public bool IsError { get; private set; }

        public event Action<InstallActionEnum> InstallActionChanged;
        public event Action<FrameworkElement> CurrentViewChanged;

        private IAppInstallInfo _appInstallInfo;
        private IVersionedDataUrl _installerInfo;
        private RegistryDataModel _registryData;

        private IPluginService _pluginService;

        public Version InstalledVersion { get; private set; }
        public Version VersionToInstall { get; private set; }

        private IView _currentView;

        public Version DefaultLegacyAppVersion => new Version("0.0.0.1");

        /// <summary>
        /// Set by ExecuteInstallAction. Until then it holds the enum default, which the completion
        /// analytics and _isRepair read as is.
        /// </summary>
        private InstallActionEnum _installAction;
        /// <summary>
        /// The file the callback chain is working on. The download, extract and dependency
        /// callbacks all change this one instance.
        /// </summary>
        private ExternalFileInfo _currentFile;

        private DownloadHelper _downloader;
        private ZipHelper _extractor;
        private DependencyHelper _dependencyInstaller;

        /// <summary>
        /// Becomes true once the Data file finishes downloading or exporting, and stays true after
        /// that.
        /// </summary>
        private bool _isDataDownloaded;
        /// <summary>
        /// Sticky OR of every dependency installer's reboot flag. NavigateToComplete reads it to
        /// decide whether to ask for a restart.
        /// </summary>
        private bool _isRebootForced;

        public event Action VersionToInstallDetermined;

        /// <summary>
        /// A public delegate field, not an event. It receives overall progress from ProgressHelper
        /// for every file except the installer itself.
        /// </summary>
        public Action<int> ProgressChanged;

        /// <summary>
        /// Creates the plugin service on first call, but only when plugins are enabled in settings.
        /// Otherwise the service stays null and an empty list is returned.
        /// </summary>
        public IEnumerable<IPlugin> GetPlugins()
        {
            ReinitPluginService();

            return _pluginService?.GetPluginCollection() ?? new List<IPlugin>();
        }

        /// <summary>
        /// Reads from the registry snapshot, so it needs Init to have run InitRegistryData first;
        /// before that _registryData is null.
        /// </summary>
        public string GetInstallFolderPath()
        {
            return _registryData.InstallFolderPath;
        }

        /// <summary>
        /// Changes only the in-memory snapshot. The path reaches the registry when EndInstall calls
        /// RegistryHelper.Write.
        /// </summary>
        public void SetInstallFolderPath(string path)
        {
            _registryData.InstallFolderPath = path;
        }

        /// <summary>
        /// Init installation required size with framework, redist, data sizes
        /// <returns>True if init was successful</returns>
        /// </summary>
        public bool InitRequiredSize()
        {
            // Caches the result: after one successful computation, repeated calls skip all size
            // lookups.
            if (RequiredSize > 0)
            {
                return true;
            }

            // frameworkLength starts at 0 so the framework adds nothing when it is already
            // installed and its size lookup is skipped.
            long frameworkLength = 0;
            long redistLength;
            long dataLength;

            // The framework check reads the required version from the app manifest, or from the
            // registry in repair mode or when no manifest is loaded.
            bool isNetFrameworkMissing = !IsNecessaryNetFrameworkInstalled();

            // An embedded installer measures its bundled zip resources. Any resource whose length
            // can't be read makes the method return false with RequiredSize left at -1.
            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                if (isNetFrameworkMissing && !ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.FrameworkZipResourceName, out frameworkLength))
                {
                    return false;
                }

                if (!ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.RedistributablesZipResourceName, out redistLength))
                {
                    return false;
                }

                if (!ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out dataLength))
                {
                    return false;
                }
            }
            else
            {
                // A web installer needs the app manifest to build URLs, except in repair mode,
                // where ExternalFileInfo is given the uninstaller folder path.
                if (_appInstallInfo == null && !_isRepair)
                {
                    return false;
                }

                // The flag is true unless this is an update run, matching the call in
                // ExecuteInstallAction, so URLs are set up the same way whichever path reaches
                // here first.
                UrlHelper.Init(!ApplicationHelper.Startup.IsUpdate && !(_installAction == InstallActionEnum.Update));

                // The framework size is only fetched when the framework is missing. A failed fetch
                // has already been reported inside TryGetExternalFileLength, so this method just
                // returns false.
                if (isNetFrameworkMissing && !TryGetExternalFileLength(ExternalFilesEnum.Framework, out frameworkLength))
                {
                    return false;
                }

                if (!TryGetExternalFileLength(ExternalFilesEnum.Redistributables, out redistLength))
                {
                    return false;
                }

                if (!TryGetExternalFileLength(ExternalFilesEnum.Data, out dataLength))
                {
                    return false;
                }
            }

            // The lengths are scaled to leave room for the archive plus its extracted content.
            // Redistributables are scaled by 3, data by 4.5, and the framework by 3 only when it
            // is missing (its length is 0 otherwise).
            double extractCoef = 3;

            double downloadCoef = isNetFrameworkMissing ? 3 : 1;

            var framework = (long)(frameworkLength * downloadCoef);
            var redist = (long)(redistLength * extractCoef);
            var data = (long)(dataLength * 4.5);

            // Example: framework missing at 100 MB gives 300, redist at 20 MB gives 60, data at
            // 200 MB gives 900, so RequiredSize is 1260 MB. With the framework present the total
            // is 960 MB.
            RequiredSize = framework + redist + data;

            return true;
        }

        private bool TryGetExternalFileLength(ExternalFilesEnum externalFile, out long length)
        {
            // The URL depends on the repair flag. In repair mode the source may resolve under the
            // uninstaller folder instead of the manifest URLs.
            var fileUrl = ExternalFileInfo.GetSourceUrl(externalFile, _appInstallInfo, _installerInfo
                , ApplicationHelper.Data.UninstallerFolderPath
                , _isRepair);

            Exception ex;
            // On failure the length is left to WebHelper, and false is returned whichever branch
            // below runs.
            if (!WebHelper.TryGetContentLengthFromUrl(fileUrl, out length, out ex))
            {
                string errorString = $"Error while getting size [{fileUrl}] : [{LogHelper.ExceptionMessage(ex)}].";
                // A non-embedded repair relaunches with /update and exits. Otherwise the error is
                // only shown and made fatal when the manifests are needed, meaning a fresh install
                // or an update; in other modes false is returned quietly.
                if (!OnRepairError(errorString) && IsInstallInfoNecessary())
                {
                    HandleWebError(ex);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// A new helper is created for each file. The model's handlers are subscribed so that
        /// finishing a download re-enters the file chain.
        /// </summary>
        private DownloadHelper GetDownloader(string url, string filePath)
        {
            DownloadHelper downloader = new DownloadHelper(url, filePath);

            downloader.ProgressChanged += OnDownloadProgressChanged;
            downloader.DownloadCompleted += OnDownloadCompleted;
            downloader.DownloadError += OnDownloadError;

            return downloader;
        }

        /// <summary>
        /// Same pattern as GetDownloader: the extract completion handler marks the file as
        /// extracted and continues the chain.
        /// </summary>
        private ZipHelper GetExtractor(string zipFile, string folderPath)
        {
            ZipHelper extractor = new ZipHelper(zipFile, folderPath);

            extractor.ProgressChanged += OnExtractProgressChanged;
            extractor.ExtractCompleted += OnExtractCompleted;
            extractor.ExtractError += OnExtractError;

            return extractor;
        }

        /// <summary>
        /// isRedist tells DependencyHelper whether the path comes from the Redistributables
        /// archive. Its completion handler pops the first pending file and continues.
        /// </summary>
        private DependencyHelper GetDependencyInstaller(string path, bool isRedist)
        {
            DependencyHelper dependencyInstaller = new DependencyHelper(path, isRedist);

            dependencyInstaller.InstallCompleted += OnDependencyInstallCompleted;
            dependencyInstaller.InstallError += OnDependencyInstallError;

            return dependencyInstaller;
        }

        /// <summary>
        /// Entry point. It logs the command line, makes sure the process runs from the temp folder,
        /// loads the registry snapshot, picks the first view and shows the main window.
        /// </summary>
        public void Init()
        {
            LogHelper.Debug(Environment.CommandLine + Environment.NewLine
                + ApplicationHelper.Data.InstallerVersion);

            // When not already running from the temp folder, the installer asks ProcessHelper to
            // copy itself there and run the copy. Repair and uninstall runs use the plain file
            // name; other runs prefix it with the application name.
            if (!ProcessHelper.IsRunFromTemp(ApplicationHelper.Data.TempFolderPath))
            {
                string fileName = ApplicationHelper.Startup.IsRepair || ApplicationHelper.Startup.IsUninstall
                    ? "Installer.exe"
                    : ApplicationHelper.Data.Custom.ApplicationName + "_" + "Installer.exe";

                // If the copy-and-run call reports failure, the window is still shown so the user
                // sees the complete view that OnFatalError navigated to. On success, execution
                // falls through to the normal startup below.
                if (!ProcessHelper.RunCopyFromTemp(ApplicationHelper.Data.TempFolderPath, fileName))
                {
                    OnFatalError("Can not RunCopyFromTemp");

                    ShowWindow();

                    return;
                }
            }

            // The registry must be read before NavigateToFirstView, because the first view depends
            // on InstalledVersion.
            InitRegistryData();
            NavigateToFirstView();

            ShowWindow();
        }

        /// <summary>
        /// Called once the window has loaded. Start is not called from here while the license view
        /// is current or after an error has been flagged.
        /// </summary>
        public void OnLoaded()
        {
            if (!(_currentView is ILicenseView) && !IsError)
            {
                Start();
            }
        }

        /// <summary>
        /// Loads the manifests, then either self-updates the installer, runs the action given on
        /// the command line, or shows the select view so the user can choose.
        /// </summary>
        public void Start()
        {
            try
            {
                InitInstallInfo();
            }
            catch (Exception ex)
            {
                // When the manifests are not needed, for example when a version is installed and
                // this is not an update run, a load failure is ignored and startup goes on without
                // them.
                if (IsInstallInfoNecessary())
                {
                    HandleWebError(ex);

                    return;
                }
            }

            Navigate<IProgressView>();

            // The self-update check comes before the command-line actions. If it applies, the new
            // installer is downloaded and launched, and this process never reaches the actions
            // below.
            if (IsUpdateInstallerNecessary())
            {
                UpdateInstaller();

                return;
            }

            if (ApplicationHelper.Startup.IsUpdate)
            {
                ExecuteInstallAction(InstallActionEnum.Update);

                return;
            }

            if (ApplicationHelper.Startup.IsRepair)
            {
                ExecuteInstallAction(InstallActionEnum.Repair);

                return;
            }

            if (ApplicationHelper.Startup.IsUninstall)
            {
                ExecuteInstallAction(InstallActionEnum.Uninstall);

                return;
            }

            Navigate<ISelectView>();
        }

        /// <summary>
        /// True for a first install (no installed version and no modify, repair or uninstall
        /// switch) and for every update run. Only in those cases does a manifest or size failure
        /// stop the installer.
        /// </summary>
        private bool IsInstallInfoNecessary()
        {
            return (InstalledVersion == null 
                   && !ApplicationHelper.Startup.IsModify 
                   && !ApplicationHelper.Startup.IsRepair 
                   && !ApplicationHelper.Startup.IsUninstall) || ApplicationHelper.Startup.IsUpdate;
        }

        /// <summary>
        /// A WebException gets a message box: ProtocolError gets the server message and other
        /// statuses get the connection message. Other exceptions get no box. The fatal path is
        /// skipped while the license view is current, so the user can still read and accept it.
        /// </summary>
        private void HandleWebError(Exception ex)
        {
            if (ex is WebException webEx)
            {
                string warningMessage = webEx.Status == WebExceptionStatus.ProtocolError ? "Failed connect to server. Try again later." : "Please check your internet connection and try again.";

                string connectionWarningHeader = "We're having trouble connecting.";

                MessageBox.Show(warningMessage.Translate(), connectionWarningHeader.Translate(), MessageBoxButton.OK);
            }

            if (!(_currentView is ILicenseView))
            {
                OnFatalError(ex?.ExceptionMessage());
            }
        }

        /// <summary>
        /// Reads the saved install state for this manufacturer and application and overwrites its
        /// extensions with the current configuration.
        /// </summary>
        private void InitRegistryData()
        {
            _registryData = RegistryHelper.GetRegistryDataModel(ApplicationHelper.Data.Custom.ManufacturerName,
                ApplicationHelper.Data.Custom.ApplicationName);
            _registryData.Extensions = ApplicationHelper.Data.Custom.Extensions;

            // A registered install gives its own version. Only a legacy install gives
            // DefaultLegacyAppVersion, so later version comparisons treat it as older than any
            // real release. Null means nothing is installed.
            InstalledVersion = _registryData.IsInstalled ? _registryData.InstalledVersion  
                                                         : _registryData.Legacy.IsInstalled ? DefaultLegacyAppVersion : null;
        }

        /// <summary>
        /// Does nothing if the current view is already of type T, so OnNavigateTo isn't called
        /// twice. Otherwise it resolves a new view on the UI thread, because callers include
        /// download and extract callbacks.
        /// </summary>
        public void Navigate<T>() where T : IView
        {
            if (_currentView is T)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                _currentView = IoCContainer.Instance.Resolve<T>();

                ((_currentView as FrameworkElement)?.DataContext as INavigateAware)?.OnNavigateTo();

                CurrentViewChanged?.Invoke(_currentView as FrameworkElement);
            });
        }

        /// <summary>
        /// Lazily creates the plugin service only when plugins are enabled, and keeps an existing
        /// instance.
        /// </summary>
        private void ReinitPluginService()
        {
            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                _pluginService = _pluginService ?? new PluginService(ApplicationHelper.Data.Custom.ManufacturerName,
                    ApplicationHelper.Data.Custom.ApplicationName);
            }
        }

        /// <summary>
        /// Resolves the main view from the container and shows it as a dialog. Init calls it last.
        /// </summary>
        private void ShowWindow()
        {
            IoCContainer.Instance.Resolve<IMainView>().ShowDialog();
        }

        /// <summary>
        /// Shows the license view only for a fresh install that isn't the relaunch after a
        /// self-update. Every other case, including a legacy install, starts on the progress view.
        /// </summary>
        private void NavigateToFirstView()
        {
            if (InstalledVersion == null && !ApplicationHelper.Startup.IsSelfUpdated)
            {
                Navigate<ILicenseView>();
            }
            else
            {
                Navigate<IProgressView>();
            }
        }

        /// <summary>
        /// Loads the app manifest and the installer manifest. It throws when a required one is
        /// missing or invalid, and finally records VersionToInstall and raises
        /// VersionToInstallDetermined.
        /// </summary>
        private void InitInstallInfo()
        {
            // Web installs look for a cached manifest under the user's application data folder, in
            // a Setup subfolder named after the application.
            string defaultDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationHelper.Data.Custom.ApplicationName, "Setup");

            string dataFolderPath = ApplicationHelper.Data.IsEmbeddedInstaller ? ApplicationHelper.Data.TempFolderPath : defaultDataFolderPath;

            string appInstallInfoPath = Path.Combine(dataFolderPath, "AppInstallInfo.xml");

            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                // An embedded installer writes its bundled text resources into the temp folder
                // first, so the local AppInstallInfo.xml read below can find them.
                ResourceHelper.ExportEmbeddedTextResources(dataFolderPath);
            }

            _appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(appInstallInfoPath);

            // The local copy is tried first. The remote URL, or its local-URL variant under
            // /localurls, is only fetched when the local file is missing or invalid.
            if (_appInstallInfo == null || !_appInstallInfo.IsValid())
            {
                string appInfoUrl = ApplicationHelper.Startup.IsLocalUrls ? UrlHelper.Urls.Installer.AppInstallInfoLocal : UrlHelper.Urls.Installer.AppInstallInfo;
                _appInstallInfo = WebHelper.GetXmlData<AppInstallInfo>(appInfoUrl);
            }

            if (_appInstallInfo == null || !_appInstallInfo.IsValid())
            {
                throw new Exception(_appInstallInfo == null ? "AppInstallInfo is null! " : "AppInstallInfo is not valid! ");
            }

            // Embedded URLs are rewritten against the temp folder so later downloads resolve to
            // the exported resources.
            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                ((AppInstallInfo)_appInstallInfo).AppendFolderPathToAllUrls(dataFolderPath);
            }

            string installerInfoUrl = ApplicationHelper.Data.IsEmbeddedInstaller ? Path.Combine(dataFolderPath, "InstallerInfo.xml") 
                                                                                 : _appInstallInfo.InstallerInfoUrl;
            _installerInfo = WebHelper.GetXmlData<InstallerInfo>(installerInfoUrl);

            // A missing or invalid installer manifest is fatal only for web installs. An embedded
            // installer logs it and continues, and IsUpdateInstallerNecessary then returns false
            // when the manifest is null.
            if (_installerInfo == null || !_installerInfo.IsValid())
            {
                string errorString = _installerInfo == null ? "InstallerInfo is null! " : "InstallerInfo is not valid! ";

                LogHelper.Error(errorString);

                if (!ApplicationHelper.Data.IsEmbeddedInstaller)
                {
                    throw new Exception(errorString);
                }
            }

            if (ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                ((InstallerInfo)_installerInfo)?.AppendFolderPathToAllUrls(dataFolderPath);
            }

            VersionToInstall = _appInstallInfo.GetVersion();

            VersionToInstallDetermined?.Invoke();
        }

        /// <summary>
        /// Points the chain at the Installer file. ProcessCurrentFile downloads it, and the
        /// download callback comes back to the Installer branch, which launches the new copy.
        /// </summary>
        private void UpdateInstaller()
        {
            InitFile(ExternalFilesEnum.Installer);
            ProcessCurrentFile();
        }

        /// <summary>
        /// Self-update runs only when all of these hold: a web installer, not already self-updated,
        /// not repair or uninstall, an app update available, an installer manifest present, and a
        /// running installer version below the manifest's. Example: installed 1.0, available 1.2,
        /// running installer 3.0, manifest says 3.1 gives true.
        /// </summary>
        private bool IsUpdateInstallerNecessary()
        {
            bool isUpdateAvailable = (InstalledVersion == null || (VersionToInstall > InstalledVersion));

            return !(ApplicationHelper.Data.IsEmbeddedInstaller ||
                     ApplicationHelper.Startup.IsSelfUpdated || ApplicationHelper.Startup.IsRepair ||
                     ApplicationHelper.Startup.IsUninstall || !isUpdateAvailable || _installerInfo == null ||
                     ApplicationHelper.Data.InstallerVersion >= _installerInfo.GetVersion());
        }

        /// <summary>
        /// Sets the chosen action, tells listeners, switches to the progress view and starts the
        /// work for that action.
        /// </summary>
        public void ExecuteInstallAction(InstallActionEnum installAction)
        {
            // A running copy of the application blocks every action: the user is warned and
            // nothing changes.
            if (ProcessHelper.IsWow64ApplicationStarted(ApplicationHelper.Data.Custom.ApplicationName))
            {
                MessageBox.Show("Please close <AppName>".Translate().ReplaceAppName(), "Warning!".Translate());

                return;
            }

            SendCidInfo();
            SendStartupAnalyticsEvent();

            _installAction = installAction;
            InstallActionChanged?.Invoke(_installAction);

            UrlHelper.Init(!ApplicationHelper.Startup.IsUpdate && !(_installAction == InstallActionEnum.Update));

            Navigate<IProgressView>();

            switch (_installAction)
            {
                case InstallActionEnum.Install:
                case InstallActionEnum.Update:
                {
                    BeginInstall();

                    break;
                }
                case InstallActionEnum.Repair:
                {
                    // Repair and uninstall first try to hand off to the installer copy kept in the
                    // uninstaller folder. Only when there is no hand-off does this process do the
                    // work itself.
                    if (!TryRunUninstaller("/repair"))
                    {
                        BeginInstall();
                    }

                    break;
                }
                case InstallActionEnum.Uninstall:
                {
                    if (!TryRunUninstaller("/uninstall"))
                    {
                        // Uninstall is async but not awaited here, so this method returns once the
                        // background directory removal has started.
                        Uninstall();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Sizes the install, checks disk space, then starts the file chain from the first file
        /// after None. If sizing fails, the error was already handled where it happened.
        /// </summary>
        private void BeginInstall()
        {
            if (InitRequiredSize())
            {
                if (CheckFreeSpace())
                {
                    InitNextFile(ExternalFilesEnum.None);
                    ProcessCurrentFile();
                }
                else
                {
                    string installWarningHeader = "We're having trouble installing <AppName>.".Translate().ReplaceAppName();
                    MessageBox.Show("There isn't enough storage space available to install <AppName>.".Translate().ReplaceAppName(), installWarningHeader);
                    OnFatalError("Not enough disk space.");
                }
            }
        }

        /// <summary>
        /// Passing None gets the first file of the sequence. GetNextFileId decides the order, and
        /// reaching None again ends the install.
        /// </summary>
        private void InitNextFile(ExternalFilesEnum currentFileId)
        {
            ExternalFilesEnum nextFileId = ExternalFileInfo.GetNextFileId(currentFileId);
            
            InitFile(nextFileId);
        }

        /// <summary>
        /// Builds the state for one file from both manifests and the temp, install and uninstaller
        /// folders. The repair flag changes where the source is taken from.
        /// </summary>
        private void InitFile(ExternalFilesEnum fileId)
        {
            _currentFile = new ExternalFileInfo(fileId, _appInstallInfo, _installerInfo, ApplicationHelper.Data.TempFolderPath, _registryData.InstallFolderPath, ApplicationHelper.Data.UninstallerFolderPath, _isRepair);
        }

        /// <summary>
        /// One step of the install state machine. Each branch either finishes, starts one async
        /// step whose callback calls back in here, or moves on to the next file. The order of the
        /// checks is the order of the steps for a file.
        /// </summary>
        private void ProcessCurrentFile()
        {
            if (_currentFile.Id == ExternalFilesEnum.None)
            {
                EndInstall();

                return;
            }

            // A file not yet downloaded is fetched, except the framework when the required version
            // is already installed; that case falls through to the skip further down.
            if (!_currentFile.IsDownloaded && (_currentFile.Id != ExternalFilesEnum.Framework || !IsNecessaryNetFrameworkInstalled()))
            {
                if (ApplicationHelper.Data.IsEmbeddedInstaller)
                {
                    // Embedded files are exported in place of a download. The shared
                    // download-completed handler is then called directly, so both paths continue
                    // the same way.
                    _currentFile.IsDownloaded =
                        ResourceHelper.ExportEmbeddedResource(_currentFile.Id, ApplicationHelper.Data.TempFolderPath);
                    if (!_currentFile.IsDownloaded)
                    {
                        OnFatalError($"Can not export [{_currentFile.Id}].");

                        return;
                    }
                    OnDownloadCompleted();

                    return;
                }

                // Any leftover file at the download path is removed before a fresh download
                // starts.
                if (File.Exists(_currentFile.DownloadFilePath))
                {
                    File.Delete(_currentFile.DownloadFilePath);
                }

                _downloader = GetDownloader(_currentFile.SourceUrl, _currentFile.DownloadFilePath);
                _downloader.StartDownload();

                return;
            }

            // Reached only after the new installer is downloaded. It is copied next to the temp
            // data, unblocked, and started with /selfupdated plus any /update and /localurls
            // switches, and the current process exits.
            if (_currentFile.Id == ExternalFilesEnum.Installer)
            {
                string updatedInstallerFileName = ApplicationHelper.Data.Custom.ApplicationName + "_New_" + "Installer.exe";
                string updatedInstallerFilePath = Path.Combine(ApplicationHelper.Data.TempFolderPath, updatedInstallerFileName);

                File.Copy(_currentFile.DownloadFilePath, updatedInstallerFilePath, true);
                FileSystemHelper.UnblockFile(updatedInstallerFilePath);

                var args = new List<string> { "/selfupdated" };

                if (ApplicationHelper.Startup.IsUpdate)
                {
                    args.Add("/update");
                }

                if (ApplicationHelper.Startup.IsLocalUrls)
                {
                    args.Add("/localurls");
                }

                string argsString = ProcessHelper.GetArgsString(args);
                ProcessHelper.RunProcessExitCurrent(updatedInstallerFilePath, true, argsString);

                return;
            }

            // An already installed framework is skipped without download, extraction or install.
            if (_currentFile.Id == ExternalFilesEnum.Framework && IsNecessaryNetFrameworkInstalled())
            {
                InitNextFile(_currentFile.Id);
                ProcessCurrentFile();

                return;
            }   

            // Extractable files are unpacked once. The extract callback sets IsExtracted and fills
            // FilesToInstall.
            if (_currentFile.IsExtractable && !_currentFile.IsExtracted)
            {
                _extractor = GetExtractor(_currentFile.DownloadFilePath, _currentFile.ExtractFolderPath);
                _extractor.StartExtract(true);

                return;
            }

            // Runs pending dependency installers one at a time, always the first in the list.
            // OnDependencyInstallCompleted removes that entry before coming back here.
            if (_currentFile.FilesToInstall.Count > 0)
            {
                _dependencyInstaller = GetDependencyInstaller(_currentFile.FilesToInstall.FirstOrDefault(), _currentFile.Id == ExternalFilesEnum.Redistributables);
                _dependencyInstaller.Install();

                return;
            }

            // Nothing is left for this file, so the chain moves on to the next one.
            InitNextFile(_currentFile.Id);
            ProcessCurrentFile();
        }

        /// <summary>
        /// The required framework version comes from the registry in repair mode or without a
        /// manifest, and otherwise from the app manifest.
        /// </summary>
        private bool IsNecessaryNetFrameworkInstalled()
        {
            Version frameworkVersion = _isRepair || _appInstallInfo == null ? _registryData.FrameworkVersion : _appInstallInfo.GetFrameworkVersion();

            return RegistryHelper.IsNetFrameworkInstalled(frameworkVersion);
        }

        /// <summary>
        /// NavigateToComplete is reached both on success and from OnFatalError. The reboot prompt
        /// only appears on success after some dependency asked for a restart.
        /// </summary>
        private void NavigateToComplete()
        {
            Navigate<ICompleteView>();

            SendOperationCompletedAnalyticsEvent();

            if (!IsError && _isRebootForced)
            {

                string header = "New components have been installed.".Translate();
                
                MessageBox.Show("Please restart your computer to finish the installation.".Translate(), header);
            }
        }

        /// <summary>
        /// Runs once after every file is done. The archives are copied out of temp before the temp
        /// folder is deleted, and the registry is written before plugins and shortcuts use the
        /// installed exe path.
        /// </summary>
        private void EndInstall()
        {
            CopyInstallerFilesToUninstallerFolder();

            FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);

            UpdateRegistryDataWithCurrentState();
            RegistryHelper.Write(_registryData);

            string appExePath = _registryData.GetInstalledExePath();

            // A plugin failure doesn't stop the install: it is logged and the user is asked to
            // install plugins by hand.
            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                ReinitPluginService();

                try
                {
                    _pluginService.InstallPlugins(appExePath);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Plugin install error " + ex.Message);
                    MessageBox.Show("Something went wrong during installing plugins. Please, install them manually".Translate());
                }
            }

            FileSystemHelper.CreateShortcuts(ApplicationHelper.Data.Custom.ApplicationName, appExePath);

            NavigateToComplete();
        }

        /// <summary>
        /// Keeps the archives and this installer in the uninstaller folder so TryRunUninstaller and
        /// repair runs can use them later. The framework archive is copied only if it was
        /// downloaded. One try block covers every copy, so the first failure is logged and the
        /// remaining copies are skipped.
        /// </summary>
        private void CopyInstallerFilesToUninstallerFolder()
        {
            try
            {
                string frameworkTempPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Framework);
                string frameworkPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Framework);
                if (File.Exists(frameworkTempPath))
                {
                    File.Copy(frameworkTempPath, frameworkPath, true);
                }

                string redistTempPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Redistributables);
                string redistPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Redistributables);
                File.Copy(redistTempPath, redistPath, true);

                string dataTempPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.TempFolderPath, ExternalFilesEnum.Data);
                string dataPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Data);
                File.Copy(dataTempPath, dataPath, true);

                string installerPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath, ExternalFilesEnum.Installer);
                File.Copy(ApplicationHelper.Data.InstallerRunningPath, installerPath, true);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ExceptionMessage());
            }
        }

        /// <summary>
        /// Removes the uninstaller, temp and install folders on a worker thread, then continues on
        /// the awaiting context to clear the registry, plugins and shortcuts. It finishes on the
        /// complete view.
        /// </summary>
        private async Task Uninstall()
        {
            await Task.Run(() =>
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.UninstallerFolderPath);
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
                FileSystemHelper.RemoveDirectory(_registryData.InstallFolderPath);
            });

            RegistryHelper.Remove(_registryData);

            if (ApplicationHelper.Data.Settings.IsPlugin)
            {
                ReinitPluginService();

                try
                {
                    // The exe path comes from the in-memory registry snapshot, which is still
                    // filled after RegistryHelper.Remove.
                    string appExePath = _registryData.GetInstalledExePath();
                    _pluginService.UninstallPlugins(appExePath);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("Plugin uninstall error " + ex.Message);
                }
            }


            FileSystemHelper.RemoveShortcuts(ApplicationHelper.Data.Custom.ApplicationName);

            NavigateToComplete();
        }

        /// <summary>
        /// Hands off to the installer copy in the uninstaller folder when that copy exists and the
        /// registry records a different installer version. It passes the same key, plus /localurls
        /// when set, and exits this process. Example: running 2.1, registry 2.0, copy present gives
        /// true. No recorded version gives false.
        /// </summary>
        private bool TryRunUninstaller(string commandlineKey)
        {
            string installerPath = ExternalFileInfo.GetFilePath(ApplicationHelper.Data.UninstallerFolderPath,
                ExternalFilesEnum.Installer);

            Version currentInstallerVersion = ApplicationHelper.Data.InstallerVersion;
            Version oldInstallVersion = _registryData.InstallerVersion;
            bool shouldRepairByOldVersion = oldInstallVersion != null && (currentInstallerVersion != oldInstallVersion) && File.Exists(installerPath);

            if (shouldRepairByOldVersion)
            {
                string argsKey = ApplicationHelper.Startup.IsLocalUrls ? ProcessHelper.GetArgsString(new[] { commandlineKey, "/localurls" }) : commandlineKey;
                ProcessHelper.RunProcessExitCurrent(installerPath, true, argsKey);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Refreshes the snapshot before it is written. The installed version is read from the exe
        /// file, or 0.0 if it has none, and the estimated size is the install folder plus the
        /// uninstaller folder.
        /// </summary>
        private void UpdateRegistryDataWithCurrentState()
        {
            string appExePath = _registryData.GetInstalledExePath();

            _registryData.InstalledVersion = (FileSystemHelper.GetFileVersion(appExePath) ?? new Version());

            // Repair keeps the stored framework version; other actions take it from the app
            // manifest.
            Version frameworkVersion = ApplicationHelper.Startup.IsRepair || _installAction == InstallActionEnum.Repair
                ? _registryData.FrameworkVersion
                : _appInstallInfo.GetFrameworkVersion();
            _registryData.FrameworkVersion = frameworkVersion;
            _registryData.InstallerVersion = ApplicationHelper.Data.InstallerVersion;
            _registryData.IsEmbeddedInstaller = ApplicationHelper.Data.IsEmbeddedInstaller;
            _registryData.UninstallerFolderPath = ApplicationHelper.Data.UninstallerFolderPath;
            _registryData.Extensions = ApplicationHelper.Data.Custom.Extensions;
            _registryData.HelpLink = UrlHelper.Urls.Registry.HelpLink;
            _registryData.URLInfoAbout = UrlHelper.Urls.Registry.InfoAbout;
            _registryData.URLUpdateInfo = UrlHelper.Urls.Registry.UpdateInfo;
            long installFolderSize = FileSystemHelper.GetDirectorySize(_registryData.InstallFolderPath);
            long uninstallerFolderSize = FileSystemHelper.GetDirectorySize(_registryData.UninstallerFolderPath);
            _registryData.EstimatedSize = installFolderSize + uninstallerFolderSize;
        }

        /// <summary>
        /// Stops whichever step is in progress: extraction once the current file is downloaded,
        /// otherwise the download. It then deletes the temp folder. The canceled flags make the
        /// completion handlers stop the chain.
        /// </summary>
        public void CancelProgress()
        {
            if (_currentFile != null)
            {
                if (_currentFile.IsDownloaded)
                {
                    _extractor?.StopExtract();
                }
                else
                {
                    _downloader?.StopDownload();
                }
            }

            FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);
        }

        /// <summary>
        /// Both the temp drive and the install drive need more free space than RequiredSize, and
        /// the size must have been computed. Example: 1260 MB required, 5 GB free on temp, 1 GB
        /// free on the install drive gives false.
        /// </summary>
        private bool CheckFreeSpace()
        {
            bool isTempEnoughSpace = FileSystemHelper.GetDriveFreeSpace(ApplicationHelper.Data.TempFolderPath)
                                     > RequiredSize;
            bool isInstallFolderEnoughSpace = FileSystemHelper.GetDriveFreeSpace(_registryData.InstallFolderPath)
                                              > RequiredSize;

            return RequiredSize > 0 && isTempEnoughSpace && isInstallFolderEnoughSpace;
        }

        /// <summary>
        /// False after an uninstall or any fatal error.
        /// </summary>
        public bool CanRunInstalledApplication()
        {
            return _installAction != InstallActionEnum.Uninstall && !IsError;
        }

        public async Task TryRunInstalledApplication()
        {
            if (CanRunInstalledApplication())
            {
                RunInstalledApplication();

                await SendInstalledAppLaunchedAnalyticsEvent();
            }
        }

        private void RunInstalledApplication() => ProcessHelper.RunProcessNoAdmin(_registryData.GetInstalledExePath());

        /// <summary>
        /// On the complete view the app closes at once. Elsewhere the user must confirm, and the
        /// cancel event is awaited before shutdown. Running work is only canceled while the
        /// progress view is shown.
        /// </summary>
        public async Task Exit()
        {
            if (_currentView is ICompleteView)
            {
                Application.Current.Shutdown();

                return;
            }

            bool isConfirmed = ProcessHelper.AskExitConfirmation();

            if (isConfirmed)
            {
                await SendCanceledAnalyticsEvent();

                if (_currentView is IProgressView)
                {
                    CancelProgress();
                }

                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Sent on a worker thread and not awaited, so the action starts without waiting for
        /// analytics.
        /// </summary>
        private void SendStartupAnalyticsEvent()
        {
            Task.Run(() =>
            {
                AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallerStarted, VersionToInstall);
            });
        }

        /// <summary>
        /// Only reports when the installer's client id differs from the current one.
        /// </summary>
        private void SendCidInfo()
        {
            if (ApplicationHelper.Data.InstallerClientId != ApplicationHelper.Data.ClientId)
            {
                AnalyticsHelper.SendEvent(AnalyticsEventsEnum.CidUpdate, VersionToInstall);
            }
        }

        private async Task SendCanceledAnalyticsEvent()
        {
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstallationCanceled, VersionToInstall);
        }

        private async Task SendInstalledAppLaunchedAnalyticsEvent()
        {
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstalledAppLaunched, VersionToInstall);
        }

        public async Task SendEmailEnteredAnalyticsEvent(string email)
        {
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.EmailEntered, VersionToInstall, email);
        }

        /// <summary>
        /// Sends nothing after an error. Each action maps to its own success event, and an action
        /// outside the four cases stays None and is not sent.
        /// </summary>
        private void SendOperationCompletedAnalyticsEvent()
        {
            if (IsError)
            {
                return;
            }

            AnalyticsEventsEnum analyticsEvent = AnalyticsEventsEnum.None;

            switch (_installAction)
            {
                case InstallActionEnum.Install:
                {
                    analyticsEvent = AnalyticsEventsEnum.InstalSuccess;
                } break;
                case InstallActionEnum.Update:
                {
                    analyticsEvent = AnalyticsEventsEnum.UpdateSuccess;
                    break;
                }
                case InstallActionEnum.Repair:
                {
                    analyticsEvent = AnalyticsEventsEnum.RepairSuccess;
                    break;
                }
                case InstallActionEnum.Uninstall:
                {
                    analyticsEvent = AnalyticsEventsEnum.UninstallSuccess;
                    break;
                }
            }

            if (analyticsEvent != AnalyticsEventsEnum.None)
            {
                AnalyticsHelper.SendEvent(analyticsEvent, VersionToInstall);
            }
        }

        /// <summary>
        /// Shared by real downloads and embedded exports. A canceled downloader wipes temp and ends
        /// the chain; otherwise the file is marked downloaded and the state machine goes on to
        /// extraction or install.
        /// </summary>
        private void OnDownloadCompleted()
        {
            if (_downloader != null && _downloader.IsCanceled)
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);

                return;
            }

            _isDataDownloaded = _isDataDownloaded || (_currentFile.Id == ExternalFilesEnum.Data);

            _currentFile.IsDownloaded = true;

            ProcessCurrentFile();
        }

        /// <summary>
        /// Only non-embedded repair runs recover: the error is logged and this executable is
        /// relaunched with /update, which exits the current process. True tells callers to skip
        /// their own error handling.
        /// </summary>
        private bool OnRepairError(string errorString)
        {
            if (!_isRepair || ApplicationHelper.Data.IsEmbeddedInstaller)
            {
                return false;
            }

            LogHelper.Error(errorString);

            string startupFilePath = ProcessHelper.GetCurrentProcessPath();
            ProcessHelper.RunProcessExitCurrent(startupFilePath, true, "/update");

            return true;
        }

        private void OnDownloadError(Exception ex)
        {
            string errorString = $"Error while downloading [{_downloader.SourceUrl}] : [{LogHelper.ExceptionMessage(ex)}].";

            if (OnRepairError(errorString))
            {
                return;
            }

            string warningMessage = string.Empty;

            // DNS, timeout and connect failures offer a retry that restarts the same downloader.
            // Declining ends in a fatal error with no message box.
            if (ex is WebException webEx)
            {
                if (webEx.Status == WebExceptionStatus.NameResolutionFailure
                    || webEx.Status == WebExceptionStatus.Timeout
                    || webEx.Status == WebExceptionStatus.ConnectFailure)
                {
                    if (ProcessHelper.AskTryAgainConfirmation())
                    {
                        _downloader.StartDownload();
                        return;
                    }

                    OnFatalError(errorString);
                    return;
                }

                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    warningMessage = "Failed connect to server. Try again later.".Translate();
                }
            }

            // ProtocolError gets the server message; any other failure gets the connection message
            // before the fatal error.
            if (string.IsNullOrEmpty(warningMessage))
            {
                warningMessage = "Please check your internet connection and try again.".Translate();
            }

            string connectionWarningHeader = "We're having trouble connecting.".Translate();

            MessageBox.Show(warningMessage, connectionWarningHeader);
            OnFatalError(errorString);
        }

        /// <summary>
        /// Installer self-update downloads report no progress, so the bar only tracks the
        /// application's own files.
        /// </summary>
        private void OnDownloadProgressChanged(int percents)
        {
            if (_currentFile.Id != ExternalFilesEnum.Installer)
            {
                int progress = ProgressHelper.GetTotalProgress(_currentFile, percents);
                ProgressChanged?.Invoke(progress);
            }
        }

        /// <summary>
        /// A canceled extraction wipes temp and ends the chain. Otherwise the file's install list
        /// is built from the extracted content before the chain continues.
        /// </summary>
        private void OnExtractCompleted()
        {
            if (_extractor.IsCanceled)
            {
                FileSystemHelper.RemoveDirectory(ApplicationHelper.Data.TempFolderPath);

                return;
            }

            _currentFile.IsExtracted = true;
            _currentFile.InitFilesToInstall();

            ProcessCurrentFile();
        }

        /// <summary>
        /// Outside repair recovery, an extraction failure ends the install.
        /// </summary>
        private void OnExtractError(Exception ex)
        {
            string errorString = $"Error while extracting [{_extractor.SourceFile}] : [{LogHelper.ExceptionMessage(ex)}].";

            if (!OnRepairError(errorString))
            {
                OnFatalError(errorString);
            }
        }

        private void OnExtractProgressChanged(int percents)
        {
            if (_currentFile.Id != ExternalFilesEnum.Installer)
            {
                int progress = ProgressHelper.GetTotalProgress(_currentFile, percents);
                ProgressChanged?.Invoke(progress);
            }
        }

        /// <summary>
        /// Removes the entry just installed, which is always the first one, and keeps any earlier
        /// reboot request.
        /// </summary>
        private void OnDependencyInstallCompleted()
        {
            _currentFile.FilesToInstall.RemoveAt(0);
            _isRebootForced = _isRebootForced || _dependencyInstaller.IsRebootForced;
            ProcessCurrentFile();
        }

        /// <summary>
        /// The failing path is taken from the helper so the log names the exact dependency.
        /// </summary>
        private void OnDependencyInstallError(Exception ex)
        {
            string errorString = $"Error while installing [{_dependencyInstaller.Path}] : [{LogHelper.ExceptionMessage(ex)}].";

            if (!OnRepairError(errorString))
            {
                OnFatalError(errorString);
            }
        }

        /// <summary>
        /// Sets IsError first, so NavigateToComplete skips the reboot prompt and success analytics.
        /// The cancel event is awaited before the progress is stopped and temp deleted. Callers
        /// mostly don't await it, so they return when it reaches that await.
        /// </summary>
        public async Task OnFatalError(string logMessage)
        {
            IsError = true;

            LogHelper.Error(logMessage);

            await SendCanceledAnalyticsEvent();

            CancelProgress();

            NavigateToComplete();
        }
    }
}

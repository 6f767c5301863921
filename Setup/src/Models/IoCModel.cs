/*
 * Builds the Unity container that the installer takes its settings, addresses and views from.
 * GetIoCContainer runs three registration steps in a fixed order: installer data first, because
 * the address and view steps both resolve the settings object registered there, then the address
 * pack, then the views. Every registration is a ready-made instance, so each resolve returns that
 * same object. All view models receive one shared InstallerModel instance.
 */
using System.Globalization;
using System.Threading;

using Unity;

using Installer.Enums;
using Installer.DataModels;
using Installer.Models;
using Installer.ViewModels;
using Installer.Interfaces.Views;
using Luminar3_Setup.Views;

namespace Luminar3_Setup.Models
{
    internal static class IoCModel
    {
        internal static IUnityContainer GetIoCContainer()
        {
            var container = new UnityContainer();

            // Must stay first: RegisterUrls and RegisterViews both resolve
            // InstallerSettingsDataModel, and only this call registers it.
            RegisterInstallerData(container);
            RegisterUrls(container);
            // Runs last, because it can switch the thread culture before the translator and the
            // views are created.
            RegisterViews(container);

            return container;
        }


        private static void RegisterInstallerData(IUnityContainer container)
        {
            // IsChinese is the edition switch. Below, it picks the bundle id, the address pack and
            // the UI culture.
            InstallerSettingsDataModel settingsDataModel = new InstallerSettingsDataModel
            {
                IsEmail = true,
                IsPlugin = false,
                IsChinese = false,
                IsBetaTest = false
            };
            // Registered as an instance, so later Resolve calls get this very object with these
            // flag values.
            container.RegisterInstance(settingsDataModel);

            // BundleId follows IsChinese: with the false value set above it is Russia_3_Win, and
            // true would give Russia_3_OSX. Extensions lists the two file types passed on to the
            // installer.
            InstallerCustomDataModel customDataModel = new InstallerCustomDataModel
            {
                ApplicationName = "Luminar 3",
                ManufacturerName = "Evderia",
                BundleId = settingsDataModel.IsChinese ? BundleIdEnum.Russia_3_OSX : BundleIdEnum.Russia_3_Win,
                Extensions = new[] { ".lmnr", ".mplumpack" }
            };
            container.RegisterInstance(customDataModel);
        }

        private static void RegisterUrls(IUnityContainer container)
        {
            // Reads the settings instance registered earlier, so the edition chosen here matches
            // the one in RegisterInstallerData.
            var settings = container.Resolve<InstallerSettingsDataModel>();

            // Default pack: where install info is fetched (remote and local build server), the
            // analytics endpoints, and the links written for registry entries.
            var urlsDataModel = new UrlPack
            {
                Installer = new UrlPack.UrlInstaller
                {
                    AppInstallInfo = @"http://install-info.example/",
                    AppInstallInfoLocal = @"http://local-build.example:81/Win_Luminar_3/Luminar2018/AppInstallInfo.xml"
                },

                // Analytics
                Analytics = new UrlPack.UrlAnalytics
                {
                    EmailEvent = @"https://stats-api.example/app/trial/save-email",
                    InstallerEvents = @"https://stats-api.example/app/installer/cid-update",
                    StatisticsEvents = @"https://stats-api.example/app/events"
                },
                Registry = new UrlPack.UrlRegistry
                {
                    HelpLink = @"https://vendor.example/",
                    InfoAbout = @"https://vendor.example/support",
                    UpdateInfo = @"https://vendor.example/"
                }
            };

            // Pack for the Chinese edition; only the two install-info addresses differ, while the
            // analytics and registry links match the default pack.
            var urlsChinaDataModel = new UrlPack
            {
                Installer = new UrlPack.UrlInstaller
                {
                    AppInstallInfo = @"http://install-info-cn.example",
                    AppInstallInfoLocal = @"http://local-build.example:81/VersionInfo.xml"
                },

                // Analytics
                Analytics = new UrlPack.UrlAnalytics
                {
                    EmailEvent = @"https://stats-api.example/app/trial/save-email",
                    InstallerEvents = @"https://stats-api.example/app/installer/cid-update",
                    StatisticsEvents = @"https://stats-api.example/app/events"
                },
                Registry = new UrlPack.UrlRegistry
                {
                    HelpLink = @"https://vendor.example/",
                    InfoAbout = @"https://vendor.example/support",
                    UpdateInfo = @"https://vendor.example/"
                }
            };

            // Only one pack is registered, so consumers resolve UrlPack without checking the
            // edition; with IsChinese false this is urlsDataModel.
            var urls = settings.IsChinese ? urlsChinaDataModel : urlsDataModel;
            container.RegisterInstance(urls);
        }

        private static void RegisterViews(IUnityContainer container)
        {
            var settings = container.Resolve<InstallerSettingsDataModel>();
            // Set before the translator is initialised and the views are built, so both run under
            // zh-Hans when IsChinese is true.
            if (settings.IsChinese)
                Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-Hans");

            Installer.Localizer.Translator.Instance.InitTranslateConverter();

            // One InstallerModel instance is registered and passed to every view model below, so
            // the pages all share its state.
            var installerModel = new InstallerModel();
            container.RegisterInstance(installerModel);

            #region Views
            // The main window is wired by hand: its view model's OnLoaded handler is attached to
            // Loaded before the window is registered as IMainView.
            MainView mainView = new MainView();
            var mainViewModel = new MainViewModel(installerModel);
            mainView.DataContext = mainViewModel;
            mainView.Loaded += mainViewModel.OnLoaded;
            container.RegisterInstance(typeof(IMainView), mainView);

            // The message box is registered without a DataContext.
            container.RegisterInstance(typeof(ICustomMessageBoxView), new CustomMessageBoxView());

            // Each page is created once, given a view model over the shared installerModel, and
            // registered under its interface.
            container.RegisterInstance(typeof(ILicenseView), new LicenseView
            {
                DataContext = new LicenseViewModel(installerModel)
            });

            container.RegisterInstance(typeof(ISelectView), new SelectView
            {
                DataContext = new SelectViewModel(installerModel)
            });

            container.RegisterInstance(typeof(IProgressView), new ProgressView
            {
                DataContext = new ProgressViewModel(installerModel)
            });

            container.RegisterInstance(typeof(ICompleteView), new CompleteView
            {
                DataContext = new CompleteViewModel(installerModel)
            });
            #endregion
        }
    }
}

/*
 * Fills IoCContainer once for the whole test run, as the setup app's IoCModel does, with lower-case
 * names (Mono's registry lower-cases key names). Tests run one at a time: the installer's helpers
 * keep static state.
 */
using Installer;
using Installer.DataModels;
using Installer.Enums;
using Unity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Installer.Tests
{
    internal static class TestEnvironment
    {
        public const string ManufacturerName = "testmaker";
        public const string ApplicationName = "testapp";

        public static readonly UrlPack Urls = new UrlPack
        {
            Installer = new UrlPack.UrlInstaller(),
            Analytics = new UrlPack.UrlAnalytics(),
            Registry = new UrlPack.UrlRegistry()
        };

        static TestEnvironment()
        {
            var container = new UnityContainer();
            container.RegisterInstance(new InstallerSettingsDataModel { IsEmail = true });
            container.RegisterInstance(new InstallerCustomDataModel
            {
                ApplicationName = ApplicationName,
                ManufacturerName = ManufacturerName,
                BundleId = BundleIdEnum.Russia_3_Win,
                Extensions = new[] { ".testext" }
            });
            container.RegisterInstance(Urls);
            IoCContainer.Init(container);
            // The saved user data must be in place before SettingsHelper.Instance is first read.
            UserDataTests.LoadSavedUserData();
        }

        /// <summary>
        /// Call first in a test that reaches the container
        /// </summary>
        public static void Init()
        {
        }
    }
}

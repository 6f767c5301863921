/*
 * Holds the one Unity container of the running setup app. The app fills it at start and hands it
 * over through Init; the installer's helpers and models resolve their settings, addresses and
 * views from Instance.
 */
using Unity;

namespace Installer
{
    public static class IoCContainer
    {
        public static IUnityContainer Instance { get; private set; }

        public static void Init(IUnityContainer container)
        {
            Instance = container;
        }
    }
}

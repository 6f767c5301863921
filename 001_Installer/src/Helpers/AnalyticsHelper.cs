/* SKELETON */
using System;
using System.Threading.Tasks;
using Installer.Enums;
namespace Installer.Helpers
{
    public static class AnalyticsHelper
    {
        public static Task SendEvent(AnalyticsEventsEnum analyticsEvent, Version version, string email = null) => throw new NotImplementedException();
    }
}

/*
 * Reports installer events to the statistics server: each event is posted as JSON to the address
 * of its kind (the e-mail event, the client-id update or the general statistics). The OS name is
 * left out when the fast urls are in use. A failed post is logged and ignored.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Installer.Enums;

namespace Installer.Helpers
{
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Posts the event; never throws
        /// </summary>
        public static async Task SendEvent(AnalyticsEventsEnum analyticsEvent, Version version, string email = null)
        {
            try
            {
                var urls = UrlHelper.Urls.Analytics;
                string url = analyticsEvent == AnalyticsEventsEnum.EmailEntered ? urls.EmailEvent
                    : analyticsEvent == AnalyticsEventsEnum.CidUpdate ? urls.InstallerEvents
                    : urls.StatisticsEvents;

                var body = new Dictionary<string, object>
                {
                    ["event"] = analyticsEvent.ToString(),
                    ["app"] = ApplicationHelper.Data.Custom.ApplicationName,
                    ["version"] = version?.ToString(),
                    ["installerVersion"] = ApplicationHelper.Data.InstallerVersion?.ToString(),
                    ["cid"] = ApplicationHelper.Data.ClientId
                };
                if (analyticsEvent == AnalyticsEventsEnum.CidUpdate)
                {
                    body["installerCid"] = ApplicationHelper.Data.InstallerClientId;
                }
                if (!string.IsNullOrEmpty(email))
                {
                    body["email"] = email;
                }
                if (!UrlHelper.IsFastUrls)
                {
                    body["os"] = Environment.OSVersion.VersionString;
                }

                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    await client.UploadStringTaskAsync(url, new JavaScriptSerializer().Serialize(body));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error($"Analytics event {analyticsEvent} was not sent: {ex.ExceptionMessage()}");
            }
        }
    }
}

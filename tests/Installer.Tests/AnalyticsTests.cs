/*
 * Analytics events reach the statistics server: each kind at its own address with the client
 * ids and the e-mail, the OS name only without the fast urls, and a server that is down is no error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Installer.Enums;
using Installer.Helpers;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Each test calls TestEnvironment.Init and then points the analytics addresses at a
    /// LocalServer through SetUrls, so no request leaves the machine.
    /// </summary>
    public class AnalyticsTests
    {
        private const string Email = "user@example.com";

        [Fact]
        public async Task EventsArePostedToTheirAddresses()
        {
            TestEnvironment.Init();
            var version = new Version(3, 1, 0);
            using (var server = new LocalServer())
            {
                SetUrls(server.BaseUrl);
                await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstalSuccess, version);
                await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.EmailEntered, version, Email);
                await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.CidUpdate, version);
                // The fast url set is on for exactly one send; the finally turns it off again even
                // if that send throws, so later tests start from the normal set.
                UrlHelper.Init(true);
                try
                {
                    await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.EmailEntered, version, Email);
                }
                finally
                {
                    UrlHelper.Init(false);
                }

                // Posts come out of the server's queue in arrival order, and each body is parsed
                // as a JSON object into a dictionary; the four sends are awaited one after
                // another, so the paths must follow the call order.
                var posts = server.Posts.Select(p => (p.Key, Body: new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(p.Value))).ToArray();
                // Both EmailEntered events go to /email, the second one sent while the fast urls
                // were on.
                Assert.Equal(new[] { "/stats", "/email", "/cid", "/email" }, posts.Select(p => p.Key));

                var success = posts[0].Body;
                Assert.Equal("InstalSuccess", success["event"]);
                Assert.Equal("3.1.0", success["version"]);
                Assert.Equal(ApplicationHelper.Data.ClientId, success["cid"]);
                // The first event, sent without the fast urls, carries the OS name; only its
                // presence is checked, not its value.
                Assert.True(success.ContainsKey("os"));

                Assert.Equal(Email, posts[1].Body["email"]);
                Assert.Equal(ApplicationHelper.Data.InstallerClientId, posts[2].Body["installerCid"]);
                Assert.Equal(Email, posts[3].Body["email"]);
                // Only the event sent with the fast urls lacks the os key.
                Assert.False(posts[3].Body.ContainsKey("os"));
            }
        }

        [Fact]
        public async Task ServerDownIsNoError()
        {
            TestEnvironment.Init();
            string baseUrl;
            using (var server = new LocalServer())
            {
                // The server is disposed right away, so the send below goes to a port that no
                // longer answers.
                baseUrl = server.BaseUrl;
            }
            SetUrls(baseUrl);

            // The test passes as long as this await completes without throwing.
            await AnalyticsHelper.SendEvent(AnalyticsEventsEnum.InstalSuccess, new Version(3, 1, 0));
        }

        private static void SetUrls(string baseUrl)
        {
            var analytics = TestEnvironment.Urls.Analytics;
            analytics.StatisticsEvents = baseUrl + "stats";
            analytics.EmailEvent = baseUrl + "email";
            analytics.InstallerEvents = baseUrl + "cid";
        }
    }
}

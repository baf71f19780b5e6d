/*
 * Drives the Twitter and Tencent sharing classes through login, posting, cancelling, restoring a
 * saved session and logging out against SharingNetworksStandIn, a local HTTP server that records
 * each post it accepts. The constructor points every login and API address in PelleVexSettings and
 * Twitterizer.OAuthUtility at that server, resetting these static settings for each test. Browser
 * plays the login window by fetching pages without following redirects, Document hands fetched
 * HTML to the sharing code shaped as an HTML document, Create builds a network object from a token
 * path without its window-taking constructor, and Monitor turns progress and error callbacks into
 * events a test can wait on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Ixtelin.Sharing.UI;
using Ixtelin.Sharing.UI.Wpf;
using SharingNetworks;
using Xunit;

namespace Program.Tests.Sharing
{
    public class SharingTests : IDisposable
    {
        /// <summary>
        /// The keys passed here are the same ckey, csecret and tkey set in PelleVexSettings below.
        /// </summary>
        private readonly SharingNetworksStandIn _Net = new SharingNetworksStandIn("ckey", "csecret", "tkey", "alice");
        /// <summary>
        /// A fresh folder per test for token files and pictures, deleted in Dispose.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "sharing_" + Guid.NewGuid().ToString("N"));

        public SharingTests()
        {
            Directory.CreateDirectory(_Dir);
            // The settings are static, so each test re-aims them at its own server's base address,
            // with the paths appended directly to it.
            string a = _Net.BaseAddress;
            PelleVexSettings.TwitterKey = "ckey";
            PelleVexSettings.TwitterSecret = "csecret";
            PelleVexSettings.TwitterAuthenticateAddressPrefix = a + "oauth/authorize?oauth_token=";
            PelleVexSettings.TwitterAuthenticateAddress = a + "oauth/authenticate";
            PelleVexSettings.TwitterAuthorizeAddress = a + "oauth/authorize";
            PelleVexSettings.TwitterApiAddress = a + "1.1/{0}.json";
            Twitterizer.OAuthUtility.RequestTokenAddress = a + "oauth/request_token";
            Twitterizer.OAuthUtility.AccessTokenAddress = a + "oauth/access_token";
            PelleVexSettings.TencentKey = "tkey";
            PelleVexSettings.TencentAuthorizeAddress = a + "cgi-bin/oauth2/authorize";
            PelleVexSettings.TencentApiAddress = a + "api/{0}";
        }

        public void Dispose()
        {
            _Net.Dispose();
            Directory.Delete(_Dir, true);
        }

        // The login window as the share host sees it: pages are fetched, a redirect is a navigation, a page is a load.
        private class Browser : IRzShareBrowser
        {
            public IRzShareHost Host;
            public string Html;
            public bool Closed;
            /// <summary>
            /// Redirects are not followed, so each Location header can be handed to the host as a
            /// navigation, which is how login tokens reach it.
            /// </summary>
            private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

            public void Navigate(string url)
            {
                // Blocks on the request, so a whole login runs to its end inside
                // OpenAuthenticateSite.
                HttpResponseMessage response = s_Client.GetAsync(url).Result;
                // A redirect is reported only as a navigation to its target, with no load
                // completed and Html unchanged; going on from there is up to the host.
                if (response.Headers.Location != null) { Host.OnPageNavigated(this, response.Headers.Location); return; }
                Html = response.Content.ReadAsStringAsync().Result;
                // A page is reported as navigated first and loaded second, with its HTML already
                // stored for GetDocument.
                Host.OnPageNavigated(this, new Uri(url));
                Host.OnPageLoadCompleted(this, url);
            }
            /// <summary>
            /// Null until a page has been fetched.
            /// </summary>
            public object GetDocument() { return Html == null ? null : Document.Of(Html); }
            public void CloseBrowser() { Closed = true; }
        }

        // The page as mshtml.IHTMLDocument2 (body.innerHTML); 008 embeds the interop types, so they are reached by name.
        public class Document : DispatchProxy
        {
            private object _Result;

            /// <summary>
            /// Every member called on the proxy returns the same stored value, whatever the member.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) { return _Result; }

            /// <summary>
            /// Builds two proxies: any member of the document returns the body proxy and any member
            /// of the body returns the HTML string, so reading body.innerHTML yields the page.
            /// </summary>
            public static object Of(string html)
            {
                Assembly sharing = typeof(RzTwitter).Assembly;
                object body = DispatchProxy.Create(sharing.GetType("mshtml.IHTMLElement"), typeof(Document));
                ((Document)body)._Result = html;
                object doc = DispatchProxy.Create(sharing.GetType("mshtml.IHTMLDocument2"), typeof(Document));
                ((Document)doc)._Result = body;
                return doc;
            }
        }

        private class Monitor : IRzShareProgressMonitor
        {
            public readonly List<double> Progress = new List<double>();
            public string Error;
            public bool CancelOnFirstProgress;
            public ICancellableTask Task;
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim(), Done = new ManualResetEventSlim();

            public void TriggerOnProgress(RzPostProgress progress)
            {
                // On the first report, wait up to 5 s for Started, which the test sets after Post
                // has returned and Task is assigned, so Cancel is not called on a null Task.
                if (Progress.Count == 0 && CancelOnFirstProgress) { Started.Wait(5000); Task.Cancel(); }
                Progress.Add(progress.Progress);
                // Done is set at 100 or on error, so a waiting test wakes on success or failure.
                if (progress.Progress == 100) { Done.Set(); }
            }
            public void TriggerOnError(string error) { Error = error; Done.Set(); }
        }

        // What the constructor (Window host, string tokenpath) does, without the host window: a method with a
        // Window parameter is not compiled here (the JIT loads PresentationFramework for it, which Linux lacks).
        private static T Create<T>(string tokenpath) where T : RzShareBase
        {
            // No constructor or field initializer runs, so every field not set below stays at its
            // default.
            T network = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            const BindingFlags Member = BindingFlags.Instance | BindingFlags.NonPublic;
            // The private fields are found by name; renaming one makes GetField return null and
            // this line throw.
            typeof(RzShareBase).GetField("_State", Member).SetValue(network, RzSharingStates.Disconnected);
            typeof(RzShareBase).GetField("_TokenPath", Member).SetValue(network, tokenpath);
            // A saved token is loaded and processed as the constructor would;
            // SavedSessionIsRestoredAndUsed shows this alone brings the state to Connected.
            if (File.Exists(tokenpath))
            {
                typeof(RzShareBase).GetField("_TokenFile", Member).SetValue(network, TokenFile.Load(tokenpath));
                typeof(T).GetMethod("ProcessLocalToken", Member).Invoke(network, null);
            }
            return network;
        }

        private string Picture(int size)
        {
            string path = Path.Combine(_Dir, "shot.png");
            // Byte i holds i modulo 256; every call overwrites the same file.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)i).ToArray());
            return path;
        }

        private RzShareBase LogIn(RzShareBase network, Browser browser)
        {
            // Host is set first because the navigation started by OpenAuthenticateSite reports
            // back to it.
            browser.Host = network;
            network.OpenAuthenticateSite(browser);
            return network;
        }

        [Fact]
        public void TwitterPinLoginConnects()
        {
            var twitter = Create<RzTwitter>(Path.Combine(_Dir, "twitter.token"));
            int changes = 0;
            twitter.OnConnectionStateChanged += (s, e) => changes++;
            var browser = new Browser();
            LogIn(twitter, browser);
            Assert.Equal(RzSharingStates.Connected, twitter.State);
            // One state change for the whole PIN login, after which the login window is closed.
            Assert.Equal(1, changes);
            Assert.True(browser.Closed);
        }

        [Fact]
        public void TwitterPageWithoutPinStaysDisconnected()
        {
            var twitter = Create<RzTwitter>(Path.Combine(_Dir, "twitter.token"));
            var browser = new Browser { Host = twitter, Html = "<div>Sign in</div>" };
            // Given a page with no PIN, the login neither connects nor closes the browser.
            twitter.OnPageLoadCompleted(browser, PelleVexSettings.TwitterAuthorizeAddress);
            Assert.Equal(RzSharingStates.Disconnected, twitter.State);
            Assert.False(browser.Closed);
        }

        [Fact]
        public void TwitterPostSendsPictureAndText()
        {
            RzShareBase twitter = LogIn(Create<RzTwitter>(Path.Combine(_Dir, "twitter.token")), new Browser());
            string picture = Picture(100000);
            var monitor = new Monitor();
            Assert.NotNull(twitter.Post(picture, "My heatmap", monitor));
            Assert.True(monitor.Done.Wait(10000));
            Assert.Null(monitor.Error);
            Assert.Equal(100, monitor.Progress.Last());
            ReceivedPost post = Assert.Single(_Net.Posts);
            Assert.Equal("Twitter", post.Network);
            Assert.Equal("My heatmap", post.Text);
            Assert.Equal(File.ReadAllBytes(picture), post.Picture);
        }

        [Fact]
        public void CancelledPostIsNotSent()
        {
            RzShareBase twitter = LogIn(Create<RzTwitter>(Path.Combine(_Dir, "twitter.token")), new Browser());
            // Cancels from inside the first progress callback; the error must name the
            // cancellation and the server must record nothing.
            var monitor = new Monitor { CancelOnFirstProgress = true };
            monitor.Task = twitter.Post(Picture(200000), "never", monitor);
            monitor.Started.Set();
            Assert.True(monitor.Done.Wait(10000));
            Assert.Contains("cancelled", monitor.Error);
            Assert.Empty(_Net.Posts);
        }

        [Fact]
        public void TencentLoginTakesTokensFromRedirect()
        {
            var tencent = Create<RzTencent>(Path.Combine(_Dir, "tencent.token"));
            var browser = new Browser();
            // The tokens come in a redirect, seen through OnPageNavigated rather than a loaded
            // page.
            LogIn(tencent, browser);
            Assert.Equal(RzSharingStates.Connected, tencent.State);
            Assert.True(browser.Closed);
        }

        [Fact]
        public void TencentPostSendsPictureAndText()
        {
            RzShareBase tencent = LogIn(Create<RzTencent>(Path.Combine(_Dir, "tencent.token")), new Browser());
            string picture = Picture(5000);
            var monitor = new Monitor();
            // Non-ASCII text, checked to arrive unchanged.
            tencent.Post(picture, "你好", monitor);
            Assert.True(monitor.Done.Wait(10000));
            Assert.Null(monitor.Error);
            ReceivedPost post = Assert.Single(_Net.Posts);
            Assert.Equal("Tencent", post.Network);
            Assert.Equal("你好", post.Text);
            Assert.Equal(File.ReadAllBytes(picture), post.Picture);
        }

        [Fact]
        public void SavedSessionIsRestoredAndUsed()
        {
            // Token pairs issued by the server and saved before the objects are built, so Create
            // connects them without any login.
            string[] twitterSession = _Net.IssueAccessToken(), tencentSession = _Net.IssueAccessToken();
            TokenFile.Save(new TokenFile { AccessToken = twitterSession[0], AccessTokenSecret = twitterSession[1] }, Path.Combine(_Dir, "twitter.token"));
            // Tencent's second value is stored in Others1, not AccessTokenSecret.
            TokenFile.Save(new TokenFile { AccessToken = tencentSession[0], Others1 = tencentSession[1], Others2 = "key" }, Path.Combine(_Dir, "tencent.token"));
            RzShareBase twitter = Create<RzTwitter>(Path.Combine(_Dir, "twitter.token"));
            RzShareBase tencent = Create<RzTencent>(Path.Combine(_Dir, "tencent.token"));
            Assert.Equal(RzSharingStates.Connected, twitter.State);
            Assert.Equal(RzSharingStates.Connected, tencent.State);
            var m1 = new Monitor();
            var m2 = new Monitor();
            twitter.Post(Picture(10), "restored", m1);
            Assert.True(m1.Done.Wait(10000));
            tencent.Post(Picture(10), "restored", m2);
            Assert.True(m2.Done.Wait(10000));
            // The posts are awaited one after the other, so their order on the server is fixed.
            Assert.Equal(new[] { "Twitter", "Tencent" }, _Net.Posts.Select(p => p.Network));
        }

        [Fact]
        public void RefusedPostReportsError()
        {
            // Tokens the server never issued: the file still loads and connects, and the refusal
            // surfaces only on posting, as an error naming 401.
            TokenFile.Save(new TokenFile { AccessToken = "stale", AccessTokenSecret = "stale" }, Path.Combine(_Dir, "twitter.token"));
            RzShareBase twitter = Create<RzTwitter>(Path.Combine(_Dir, "twitter.token"));
            var monitor = new Monitor();
            twitter.Post(Picture(10), "x", monitor);
            Assert.True(monitor.Done.Wait(10000));
            Assert.Contains("401", monitor.Error);
            Assert.Empty(_Net.Posts);
        }

        [Fact]
        public void LogOutRemovesTokenFileAndDisconnects()
        {
            string path = Path.Combine(_Dir, "twitter.token");
            TokenFile.Save(new TokenFile { AccessToken = "a", AccessTokenSecret = "b" }, path);
            RzShareBase twitter = Create<RzTwitter>(path);
            int changes = 0;
            twitter.OnConnectionStateChanged += (s, e) => changes++;
            // Disconnect raises one state change, removes the token file, and makes Post return
            // null instead of a task.
            twitter.Disconnect();
            Assert.Equal(RzSharingStates.Disconnected, twitter.State);
            Assert.Equal(1, changes);
            Assert.False(File.Exists(path));
            Assert.Null(twitter.Post(Picture(10), "x", new Monitor()));
        }
    }
}

/*
 * Exercises RigMgr and RigWrapper against IGLHost, a static in-process host whose windows, game
 * state, monitor DPI and page loads the tests drive directly and then read back through
 * IGLHost.Find. Each test gets a fresh instance: the constructor clears the host and takes the
 * manager, and Dispose releases it, so no window or game state carries over between tests. Tests
 * create a container through GetRig or GetRig2, act on it or on the host, and compare the window's
 * recorded geometry, flags and raised events with fixed numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Program.Tests.RigWrapper
{
    using ObvaNo;

    public class RigWrapperTests : IDisposable
    {
        /// <summary>
        /// Used by every test of the instance and disposed after each test, since xUnit builds a
        /// new instance per test.
        /// </summary>
        private readonly RigMgr _Mgr;

        public RigWrapperTests()
        {
            // IGLHost is static, so it is cleared before the manager is taken; without this,
            // windows and in-game state from an earlier test would still be seen.
            IGLHost.Reset();
            _Mgr = RigMgr.GetRigMgr();
        }

        public void Dispose()
        {
            _Mgr.Dispose();
        }

        [Fact]
        public void ManagerStartsOverlay()
        {
            // Checked before InitGameCatcher, so DPI awareness is already set by the time the
            // constructor has finished.
            Assert.True(IGLHost.DpiAware);
            Assert.True(_Mgr.InitGameCatcher());
            Assert.True(IGLHost.GameCatcherStarted);
        }

        [Fact]
        public void OverlayStateFollowsGame()
        {
            // Outside a game the overlay input mode cannot be switched on and no game window is
            // reported.
            Assert.False(_Mgr.GetInGameState());
            Assert.False(_Mgr.SetOverlayInputMode(true));
            Assert.Equal(IntPtr.Zero, _Mgr.GetInGameWindow());

            // Entering a 2560x1440 game makes the same calls succeed, and the reported game window
            // is the one the host created.
            IGLHost.EnterGame(2560, 1440);
            Assert.True(_Mgr.GetInGameState());
            Assert.True(_Mgr.SetOverlayInputMode(true));
            Assert.True(_Mgr.GetOverlayInputMode());
            Assert.Equal(IGLHost.GameWindow, _Mgr.GetInGameWindow());
        }

        [Fact]
        public void CreateContainerOpensWindowForUrl()
        {
            RigWrapper rig = _Mgr.GetRig();
            IntPtr hWnd = rig.CreateContainer("https://example.com/page");
            Assert.Equal(hWnd, rig.GetWindowHandle());
            Assert.Equal("https://example.com/page", IGLHost.Find(hWnd).Url);
            Assert.False(IGLHost.Find(hWnd).TaskBar);
            // Registration succeeds only once per container; the second call returns false.
            Assert.True(rig.RegisterContainer());
            Assert.False(rig.RegisterContainer());
            Assert.True(IGLHost.Find(hWnd).Registered);
        }

        [Fact]
        public void CreateContainerWithZoomScalesToMonitor()
        {
            // Set before the window is created; the scaling below is derived from it.
            IGLHost.MonitorDpi = 144;
            RigWrapper rig = _Mgr.GetRig2();
            var loading = new List<bool>();
            rig.LoadingStateChangedEvent += (h, isLoading, back, forward) => loading.Add(isLoading);
            // The last argument decides the taskbar entry. Before any page loads, the 800x600
            // window is only centred, not scaled: (1920 - 800) / 2 = 560.
            IntPtr hWnd = rig.CreateContainerWithZoom("https://example.com/", 0, 0, 800, 600, 0, true);
            IGLWindow w = IGLHost.Find(hWnd);
            Assert.Equal(new[] { 560, 220, 800, 600 }, new[] { w.X, w.Y, w.Width, w.Height });
            Assert.True(w.TaskBar);

            // Scaling happens on page load: 800 x 1.47 = 1176, 600 x 1.47 = 882, and X re-centres
            // to (1920 - 1176) / 2 = 372.
            IGLHost.LoadPage(hWnd, 200);
            // 144 dpi is 1.5, reduced to fit 1280 logical pixels in 98% of 1920: 1.47
            Assert.Equal(new[] { 372, 79, 1176, 882 }, new[] { w.X, w.Y, w.Width, w.Height });
            // The host stores zoom as a power of 1.2, so the factor 1.47 becomes log base 1.2 of
            // 1.47.
            Assert.Equal(Math.Log(1.47, 1.2), w.ZoomLevel, 6);
            int x = 0, y = 0, cx = 0, cy = 0;
            double zoom = 0;
            // GetWindowPos reports the logical size and the factor, not the scaled pixel size the
            // host holds.
            rig.GetWindowPos(ref x, ref y, ref cx, ref cy, ref zoom);
            Assert.Equal(new[] { 800, 600 }, new[] { cx, cy });
            Assert.Equal(1.47, zoom);
            // One load cycle: loading goes on, then off.
            Assert.Equal(new[] { true, false }, loading);
        }

        [Fact]
        public void WindowIsManaged()
        {
            RigWrapper rig = _Mgr.GetRig();
            IntPtr hWnd = rig.CreateContainer("https://example.com/");
            IGLWindow w = IGLHost.Find(hWnd);

            Assert.True(rig.HideWindow());
            Assert.False(rig.IsWindowVisible());
            Assert.True(rig.ShowWindow());
            Assert.True(rig.IsWindowVisible());
            Assert.True(rig.SetAlpha(128));
            Assert.Equal(128, w.Alpha);

            rig.SetWindowPos(10, 20, 300, 200, 0);
            Assert.Equal(new[] { 10, 20, 300, 200 }, new[] { w.X, w.Y, w.Width, w.Height });
            // SetWindowMinMax clamps the current size at once: 300x200 grows to the 400x250
            // minimum.
            rig.SetWindowMinMax(400, 250, 800, 600);
            Assert.Equal(new[] { 400, 250 }, new[] { w.Width, w.Height });
            // Later moves are clamped too: width 1000 is cut to the 800 maximum and height 100
            // raised to 250.
            rig.SetWindowPos(10, 20, 1000, 100, 0);
            Assert.Equal(new[] { 800, 250 }, new[] { w.Width, w.Height });

            rig.MaximiseWindow();
            Assert.Equal(3, w.ShowCmd);
            Assert.Equal(1920, w.Width);
            // Restoring returns to the clamped 800 width, not the 1920 of the maximised window.
            rig.RestoreWindow();
            Assert.Equal(1, w.ShowCmd);
            Assert.Equal(800, w.Width);
            rig.MinimiseWindow();
            Assert.Equal(2, w.ShowCmd);

            // Both calls land in the same per-window attribute table, keyed by IGL_WIN_ATTRIBUTE.
            rig.SetNoActivateInGame(true);
            rig.SetWindowAttribute(1, true);
            Assert.True(w.Attributes[IGL_WIN_ATTRIBUTE.IGL_WIN_ATTR_NOACTIVATE_INGAME]);
            Assert.True(w.Attributes[(IGL_WIN_ATTRIBUTE)1]);
            Assert.True(rig.EnableBorders(false));
            Assert.False(w.Borders);

            // A uniquely named file, removed in finally whether or not the asserts pass.
            string icon = Path.Combine(Path.GetTempPath(), "rig_" + Guid.NewGuid().ToString("N") + ".ico");
            File.WriteAllBytes(icon, new byte[] { 0, 0, 1, 0 });
            try
            {
                rig.SetWindowIcon(icon);
                // The same file is loaded twice, at 32x32 for the large icon and at 16x16 for the
                // small one.
                Assert.Equal(icon + "|32x32", IGLHost.IconPath(w.Icon));
                Assert.Equal(icon + "|16x16", IGLHost.IconPath(w.SmallIcon));
            }
            finally
            {
                File.Delete(icon);
            }
        }

        [Fact]
        public void MinimiseInGameHidesWindow()
        {
            RigWrapper rig = _Mgr.GetRig2();
            IntPtr hWnd = rig.CreateContainerWithZoom("https://example.com/", 0, 0, 800, 600, 0, false);
            IGLHost.EnterGame(1920, 1080);
            Assert.False(IGLHost.Find(hWnd).TaskBar);
            // In game, minimising hides the window instead, and ShowCmd keeps its value of 1.
            rig.MinimiseWindow();
            Assert.False(IGLHost.Find(hWnd).Visible);
            Assert.Equal(1, IGLHost.Find(hWnd).ShowCmd);
        }

        [Fact]
        public void HotKeyIsRegisteredAndUnregistered()
        {
            RigWrapper rig = _Mgr.GetRig();
            rig.CreateContainer("https://example.com/");
            // Registered under id 7 with modifier 2 and key 0x41; PressHotKey returns whether a
            // registration matches that pair, and unregistering needs only the id.
            Assert.True(rig.RegisterHotKey(7, 2, 0x41));
            Assert.True(IGLHost.PressHotKey(2, 0x41));
            Assert.True(rig.UnregisterHotKey(7));
            Assert.False(IGLHost.PressHotKey(2, 0x41));
        }

        [Fact]
        public void BrowserAndWindowEventsReachEvents()
        {
            RigWrapper rig = _Mgr.GetRig();
            IntPtr hWnd = rig.CreateContainer("https://example.com/");
            var seen = new List<string>();
            // Every handler records into one list, so the final assert also checks the order in
            // which events are raised.
            rig.OnLoadStartEvent += h => seen.Add("start " + (h == hWnd));
            rig.OnLoadEndEvent += h => seen.Add("end");
            rig.LoadingStateChangedEvent += (h, loading, b, f) => seen.Add("loading " + loading);
            rig.OnLoadErrorEvent += (h, code) => seen.Add("error " + code);
            rig.InGameStateChangedEvent += (h, inGame) => seen.Add("ingame " + inGame);
            rig.OIMStateChangedEvent += (h, on) => seen.Add("oim " + on);
            rig.KeyPressedEvent += (h, msg, vk) => seen.Add("key " + vk);
            rig.WindowResizeEvent += (h, x, y, cx, cy) => seen.Add("resize " + cx + "x" + cy);
            rig.WindowDestroyedEvent += h => seen.Add("destroyed " + (h == hWnd));

            IGLHost.LoadPage(hWnd, 200);
            // A failed load after a successful one raises only the error event, with its code.
            IGLHost.FailLoad(hWnd, -105, "NAME_NOT_RESOLVED");
            IGLHost.EnterGame(1920, 1080);
            _Mgr.SetOverlayInputMode(true);
            // The handler receives the key as 65, which is 0x41.
            IGLHost.PressKey(hWnd, 0x100, 0x41);
            rig.SetWindowPos(0, 0, 640, 480, 0);
            // Disposing the wrapper destroys its window: the destroyed event carries the same
            // handle and the host no longer finds it.
            rig.Dispose();

            Assert.Equal(new[] { "loading True", "start True", "end", "loading False", "error -105", "ingame True", "oim True",
                "key 65", "resize 640x480", "destroyed True" }, seen);
            Assert.Null(IGLHost.Find(hWnd));
        }

        [Fact]
        public void PopupsOpenOnlyHttpAddresses()
        {
            // the program the shell opens an address with (xdg-open here) writes down the addresses it is given
            string dir = Path.Combine(Path.GetTempPath(), "rig_" + Guid.NewGuid().ToString("N"));
            string opener = Path.Combine(dir, "xdg-open"), opened = Path.Combine(dir, "opened.txt");
            Directory.CreateDirectory(dir);
            File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            // The script must be executable for the shell to run it.
            File.SetUnixFileMode(opener, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            string path = Environment.GetEnvironmentVariable("PATH");
            // PATH is replaced, not extended, so the only xdg-open found is the recording script;
            // PATH is process-wide, hence the restore in finally.
            Environment.SetEnvironmentVariable("PATH", dir);
            try
            {
                RigWrapper rig = _Mgr.GetRig();
                IntPtr hWnd = rig.CreateContainer("https://example.com/");
                foreach (string url in new[] { "file:///etc/passwd", "javascript:alert(1)", "https://example.com/help", "http://example.com/" })
                {
                    // RequestPopup returns true for all four addresses, including those never
                    // opened.
                    Assert.True(IGLHost.RequestPopup(hWnd, url));
                }
                // Opening happens asynchronously: poll every 50 ms, at most 100 times (5 s), until
                // the file holds two lines.
                for (int i = 0; i < 100 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 2); i++) { Thread.Sleep(50); }
                // Only the http and https addresses reach the opener; sorting makes the check
                // independent of arrival order.
                Assert.Equal(new[] { "http://example.com/", "https://example.com/help" }, File.ReadAllLines(opened).OrderBy(l => l));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(dir, true);
            }
        }
    }
}

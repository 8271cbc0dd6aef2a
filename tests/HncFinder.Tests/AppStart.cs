using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HncFinder.Tests
{
    // Starts the program's engines as HncFinderAppMain does before its window, with the user's
    // settings and data folders moved to a temporary folder.
    internal static class AppStart
    {
        private static bool started;

        public static HncFinderApp Start()
        {
            if (!started)
            {
                string home = Path.Combine(Path.GetTempPath(), "HncFinder.Tests." + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
                HncFinderApp.Instance.FrameEngine.Init("hoffice", "100", "HncFinder", null, null, HncFinderApp.Instance.ParentAppCultureName, null);
                started = true;
            }
            return HncFinderApp.Instance;
        }
    }

    public class StartTests
    {
        [Fact]
        public void Start_SameVersion_EngineStartsWithUserFolderAndStrings()
        {
            HncFinderApp app = AppStart.Start();
            HncFinderApp.RecentManager.SetFinderAppVersion(typeof(HncFinderApp).Assembly.GetName().Version.ToString());

            Assert.True(app.InitNativeInstance());
            Assert.True(Directory.Exists(app.FinderManagerProxy.GetUserDataFolder()));
            Assert.Equal("Document Finder", HncFinderApp.StringManager.GetString("IDS_AppName"));
        }
    }
}

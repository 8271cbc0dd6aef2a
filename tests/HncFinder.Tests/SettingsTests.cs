using System.Collections.Generic;
using Xunit;

namespace HncFinder.Tests
{
    // The settings the program saves and reads back, through HncFinderApp.RecentManager; a new
    // HncFinderRecentManager reads them as the next start of the program would.
    public class SettingsTests
    {
        private readonly HncFinderRecentManager recent;

        public SettingsTests()
        {
            AppStart.Start();
            recent = HncFinderApp.RecentManager;
        }

        [Fact]
        public void IndexedFolders_MostRecentFirst_RepeatMovesToFront_DeleteDropsIt()
        {
            recent.AddIndexedFolderDir("/a/");
            recent.AddIndexedFolderDir("/b/");
            recent.AddIndexedFolderDir("/c/");
            recent.AddIndexedFolderDir("/a/");
            Assert.Equal(new[] { "/a/", "/c/", "/b/" }, new HncFinderRecentManager().GetIndexedFolderDirList());

            recent.DeleteIndexedFolderDir("/c/");
            recent.DeleteIndexedFolderDir("/a/");
            recent.DeleteIndexedFolderDir("/b/");
            Assert.Null(recent.GetIndexedFolderDirList());
        }

        [Fact]
        public void SearchKeywords_NullLeavesThem_EmptyClearsThem()
        {
            recent.SetSearchKeywordList(new List<string> { "budget", "plan" });
            recent.SetSearchKeywordList(null);
            Assert.Equal(new[] { "budget", "plan" }, new HncFinderRecentManager().GetSearchKeywordList());

            recent.SetSearchKeywordList(new List<string>());
            Assert.Null(recent.GetSearchKeywordList());
        }

        [Fact]
        public void ColumnVisibility_DefaultsForNewTab_SavedListComesBack_WrongLengthIgnored()
        {
            Assert.Equal(new[] { "true", "false", "false", "true", "false", "true" }, recent.GetHeaderVisibilityList((int)TabType.FileTab));

            List<string> saved = new List<string> { "True", "True", "False", "False", "True", "True" };
            recent.SetHeaderVisibilityList((int)TabType.FileTab, saved);
            recent.SetHeaderVisibilityList((int)TabType.FileTab, new List<string> { "False" });
            Assert.Equal(saved, new HncFinderRecentManager().GetHeaderVisibilityList((int)TabType.FileTab));
            Assert.Equal("true", recent.GetHeaderVisibilityList((int)TabType.DocTab)[0]);
        }

        [Fact]
        public void AppVersion_OnlyTheLastIsKept_EmptyIsIgnored()
        {
            recent.SetFinderAppVersion("1.0.0.0");
            recent.SetFinderAppVersion("2.0.0.0");
            recent.SetFinderAppVersion("");
            Assert.Equal("2.0.0.0", new HncFinderRecentManager().GetFinderAppVersion());
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using AppModule;
using Xunit;

namespace HncFinder.Tests
{
    // The engine as the program joins it, HncFinderApp.Instance.FinderManagerProxy, on folders
    // made in a temporary folder; no window gets the messages (hwnd zero).
    public class EngineTests : IDisposable
    {
        private readonly HncFinderManagerProxy engine;
        private readonly List<string> folders = new List<string>();

        public EngineTests()
        {
            engine = AppStart.Start().FinderManagerProxy;
            engine.CheckUserFolder();
            engine.FlushForReIndex();
        }

        public void Dispose()
        {
            foreach (string folder in folders)
            {
                engine.DeletePath(folder);
                Directory.Delete(folder, true);
            }
            engine.FlushForReIndex();
        }

        // A new folder to index, with trailing separator as AddDirDlgActor adds it, holding files
        // name -> text.
        private string MakeFolder(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), "HncFinder.Tests." + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i += 2)
                File.WriteAllText(Path.Combine(folder, files[i]), files[i + 1]);
            folders.Add(folder);
            engine.AddPath(folder);
            return folder;
        }

        private void Index()
        {
            engine.Index(IntPtr.Zero);
            Assert.True(SpinWait.SpinUntil(() => !engine.IsIndexingState(), 60000));
            engine.CloseIndexHandle();
        }

        private List<string> Names(TabType tab, List<string> paths = null)
        {
            List<string> names = new List<string>();
            List<string> unused = new List<string>();
            engine.GetResultList((int)tab, names, unused, unused, unused, unused, paths ?? unused, unused, new List<IntPtr>());
            return names;
        }

        [Fact]
        public void Search_FillsEachTab_AndPreviewsTheDocument()
        {
            string folder = MakeFolder("report.txt", "The BUDGET plan", "budget.bin", "x", "other.txt", "nothing here");
            Directory.CreateDirectory(Path.Combine(folder, "budget-2026"));
            Index();

            engine.Search("budget", (int)TabType.TotalTab, IntPtr.Zero);

            Assert.True(engine.IsResultThreadStateOn());
            List<string> paths = new List<string>();
            Assert.Equal(new[] { "budget-2026", "budget.bin", "report.txt" }, Names(TabType.TotalTab, paths).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Contains(folder + "report.txt", paths);
            Assert.Equal(new[] { "report.txt" }, Names(TabType.DocTab));
            Assert.Equal(new[] { "budget.bin" }, Names(TabType.FileTab));
            Assert.Equal(new[] { "budget-2026" }, Names(TabType.FolderTab));
            Assert.Equal("The BUDGET plan", engine.GetPreviewData((int)TabType.DocTab, 0));
            Assert.Null(engine.GetPreviewData((int)TabType.DocTab, 1));
        }

        [Fact]
        public void ZippedDocument_TextOfItsParagraphs_AndAuthor()
        {
            string folder = MakeFolder();
            using (ZipArchive zip = ZipFile.Open(folder + "notes.docx", ZipArchiveMode.Create))
            {
                using (StreamWriter part = new StreamWriter(zip.CreateEntry("word/document.xml").Open()))
                    part.Write("<w:document xmlns:w='w'><w:body><w:p><w:r><w:t>Quar</w:t></w:r><w:r><w:t>terly</w:t></w:r></w:p><w:p><w:r><w:t>sales</w:t></w:r></w:p></w:body></w:document>");
                using (StreamWriter part = new StreamWriter(zip.CreateEntry("docProps/core.xml").Open()))
                    part.Write("<cp:coreProperties xmlns:cp='cp' xmlns:dc='http://purl.org/dc/elements/1.1/'><dc:creator>Kim</dc:creator></cp:coreProperties>");
            }
            Index();

            engine.Search("quarterly", (int)TabType.TotalTab, IntPtr.Zero);

            List<string> authors = new List<string>();
            List<string> unused = new List<string>();
            engine.GetResultList((int)TabType.DocTab, unused, unused, unused, authors, unused, unused, unused, new List<IntPtr>());
            Assert.Equal(new[] { "Kim" }, authors);
            Assert.Equal("Quarterly\nsales", engine.GetPreviewData((int)TabType.DocTab, 0));
        }

        [Fact]
        public void IndexRules_IndexedFolders_DeletePath_FlushForReIndex_LibraryPath()
        {
            string first = MakeFolder("alpha.txt", "");
            Assert.False(engine.CheckIndexFolder());
            Index();
            Assert.True(engine.CheckIndexFolder());

            string second = MakeFolder("alpha2.txt", "");
            Assert.False(engine.CheckIndexFolder());
            Index();
            engine.DeletePath(first);
            engine.Search("alpha", (int)TabType.TotalTab, IntPtr.Zero);
            Assert.Equal(new[] { "alpha2.txt" }, Names(TabType.TotalTab));
            Assert.True(engine.CheckIndexFolder());

            Assert.True(engine.FlushForReIndex());
            Assert.False(engine.CheckIndexFolder());
            engine.Search("alpha", (int)TabType.TotalTab, IntPtr.Zero);
            Assert.Empty(Names(TabType.TotalTab));

            string library = second + "Music.library-ms";
            Directory.CreateDirectory(library);
            Assert.False(engine.IsLibraryPath(second));
            Assert.True(engine.IsLibraryPath(library));
            Assert.True(engine.IsLibraryPath(second + "missing"));
        }

        [Fact]
        public void Indexing_PauseResumeStop_StoppedFolderIsNotIndexed()
        {
            string[] files = Enumerable.Range(0, 400).SelectMany(i => new[] { "file" + i + ".txt", "text" }).ToArray();
            MakeFolder(files);
            Assert.Equal(-1, engine.ResumeIndexing());

            engine.Index(IntPtr.Zero);
            Assert.Equal(0, engine.ResumeIndexing());
            Assert.True(engine.SuspendIndexing());
            Thread.Sleep(50);
            Assert.True(engine.IsIndexingState());
            Assert.Equal(1, engine.ResumeIndexing());
            Assert.True(engine.SuspendIndexing());
            engine.StopIndexing();

            Assert.False(engine.IsIndexingState());
            Assert.Equal(-1, engine.ResumeIndexing());
            Assert.False(engine.CheckIndexFolder());
        }

        [Fact]
        public void SavedIndex_ComesBackAtNextStart_UnreadableIndexIsReported()
        {
            string folder = MakeFolder("saved.txt", "kept text");
            Index();
            engine.Close();

            HncFinderManagerProxy restarted = new HncFinderManagerProxy(null);
            Assert.True(restarted.InitIndexSearch());
            restarted.AddPath(folder);
            Assert.True(restarted.CheckIndexFolder());
            restarted.Search("kept", (int)TabType.TotalTab, IntPtr.Zero);
            Assert.Equal("kept text", restarted.GetPreviewData((int)TabType.TotalTab, 0));

            File.WriteAllText(Path.Combine(engine.GetUserDataFolder(), "Index.dat"), "not an index");
            Assert.False(restarted.InitIndexSearch());
            Assert.False(restarted.CheckIndexFolder());
        }
    }
}

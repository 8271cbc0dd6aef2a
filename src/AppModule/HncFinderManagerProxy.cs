/*
 * The finder's engine. It keeps the folders to index, walks them on a background thread into an
 * index of their files and subfolders (with each document's text and author), saves that index in
 * the user's data folder, searches it for a keyword and hands out each result tab's rows. Progress
 * goes to the progress dialog, and search counts to the frame, as posted window messages, so the
 * indexing thread never waits on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;

using HncFinder;
using HncFinder.Dlg;

namespace AppModule
{
    public class HncFinderManagerProxy : IDisposable
    {
        #region Messages
        private const int WM_INDEXING_PROGRESS = 1124;
        private const int WM_INDEX_STATUS_SET_DIRECTORY = 1125;
        private const int WM_INDEX_STATUS_COMPLETE = 1126;
        private const int WM_INDEX_STATUS_SET_PHASE = 1127;
        private const int WM_SEARCH_RESULT = 1128;
        #endregion

        #region Formats
        private static readonly string[] DocumentExtensions = { ".hwp", ".hwpx", ".doc", ".docx", ".xls", ".xlsx", ".cell", ".ppt", ".pptx", ".show", ".odt", ".pdf", ".txt" };
        private static readonly string[] ZippedXmlExtensions = { ".docx", ".xlsx", ".pptx", ".hwpx", ".odt" };

        // The parts of a zipped XML document that hold its text: docx, xlsx, pptx, hwpx, odt.
        private static readonly string[] TextParts = { "word/document.xml", "xl/sharedStrings.xml", "ppt/slides/slide", "Contents/section", "content.xml" };

        // Elements that hold one paragraph or one cell's text.
        private static readonly string[] Paragraphs = { "p", "si" };

        private static readonly XNamespace DublinCore = "http://purl.org/dc/elements/1.1/";
        #endregion

        #region Entry
        private class Entry
        {
            public string FullPath;
            public bool IsFolder;
            public long Size;
            public DateTime WriteTime;
            public string Author = "";
            public string Text = "";

            public string Name
            {
                get { return Path.GetFileName(FullPath); }
            }

            public string Extension
            {
                get { return IsFolder ? "" : Path.GetExtension(FullPath).ToLowerInvariant(); }
            }

            public bool IsDocument
            {
                get { return DocumentExtensions.Contains(Extension); }
            }
        }
        #endregion

        #region Instance Field
        private static readonly string AppName = typeof(HncFinderManagerProxy).Assembly.GetName().Name;

        private readonly object sync = new object();
        private readonly List<string> folders = new List<string>();
        private readonly HashSet<string> indexedFolders = new HashSet<string>();
        private readonly List<Entry> entries = new List<Entry>();
        private readonly List<Entry>[] results = new List<Entry>[4];
        private readonly List<IntPtr> postedPaths = new List<IntPtr>();
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private Thread indexThread;
        private volatile bool stopping;
        private bool suspended;
        private bool searching;
        #endregion

        public HncFinderManagerProxy(HncOfficeModule.IOfficeFrameworkSiteCli site)
        {
        }

        #region Folders
        public string GetCommonFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public string GetCommonDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppName);
        }

        public string GetTempFolder()
        {
            return Path.GetTempPath();
        }

        // The index lives here.
        public string GetUserDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
        }

        public string GetSharedDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName);
        }

        public string GetWorkFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public string GetHncFinderVersion()
        {
            return typeof(HncFinderManagerProxy).Assembly.GetName().Version.ToString();
        }

        private string IndexFile
        {
            get { return Path.Combine(GetUserDataFolder(), "Index.dat"); }
        }
        #endregion

        #region Life cycle
        public bool InitIndexerManager()
        {
            return true;
        }

        public bool CheckUserFolder()
        {
            try
            {
                Directory.CreateDirectory(GetUserDataFolder());
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return Directory.Exists(GetUserDataFolder());
        }

        // Loads the saved index: true when there is none yet or it loaded.
        public bool InitIndexSearch()
        {
            if (!File.Exists(IndexFile))
                return true;

            lock (sync)
            {
                indexedFolders.Clear();
                entries.Clear();
                try
                {
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(IndexFile)))
                    {
                        for (int i = reader.ReadInt32(); i > 0; i--)
                            indexedFolders.Add(reader.ReadString());
                        for (int i = reader.ReadInt32(); i > 0; i--)
                            entries.Add(new Entry { FullPath = reader.ReadString(), IsFolder = reader.ReadBoolean(), Size = reader.ReadInt64(), WriteTime = DateTime.FromBinary(reader.ReadInt64()), Author = reader.ReadString(), Text = reader.ReadString() });
                    }
                    return true;
                }
                catch (Exception)
                {
                    indexedFolders.Clear();
                    entries.Clear();
                    return false;
                }
            }
        }

        public void FlushIndexSearch()
        {
            FlushForReIndex();
        }

        // Empties the index and deletes its file.
        public bool FlushForReIndex()
        {
            lock (sync)
            {
                indexedFolders.Clear();
                entries.Clear();
                try
                {
                    if (File.Exists(IndexFile))
                        File.Delete(IndexFile);
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            Save();
        }

        public void Dispose()
        {
            StopIndexing();
            FreePostedPaths();
            running.Close();
        }

        private void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(GetUserDataFolder());
                using (BinaryWriter writer = new BinaryWriter(File.Create(IndexFile)))
                {
                    writer.Write(indexedFolders.Count);
                    foreach (string folder in indexedFolders)
                        writer.Write(folder);
                    writer.Write(entries.Count);
                    foreach (Entry entry in entries)
                    {
                        writer.Write(entry.FullPath);
                        writer.Write(entry.IsFolder);
                        writer.Write(entry.Size);
                        writer.Write(entry.WriteTime.ToBinary());
                        writer.Write(entry.Author);
                        writer.Write(entry.Text);
                    }
                }
            }
        }
        #endregion

        #region Folders to index
        public void AddPath(string path)
        {
            lock (sync)
                folders.Add(path);
        }

        // Also drops the folder's entries from the index.
        public void DeletePath(string path)
        {
            lock (sync)
            {
                folders.Remove(path);
                indexedFolders.Remove(path);
                entries.RemoveAll(entry => entry.FullPath.StartsWith(path, StringComparison.Ordinal));
            }
        }

        // A library rather than a folder on disk.
        public bool IsLibraryPath(string path)
        {
            return path.TrimEnd(Path.DirectorySeparatorChar).EndsWith(".library-ms", StringComparison.OrdinalIgnoreCase) || !Directory.Exists(path);
        }

        // True when every folder to index has been indexed.
        public bool CheckIndexFolder()
        {
            lock (sync)
                return folders.All(indexedFolders.Contains);
        }
        #endregion

        #region Indexing
        public void Index(IntPtr hwnd)
        {
            CloseIndexHandle();

            List<string> roots;
            lock (sync)
                roots = new List<string>(folders);

            stopping = false;
            suspended = false;
            running.Set();
            indexThread = new Thread(() => IndexFolders(roots, hwnd));
            indexThread.IsBackground = true;
            indexThread.Start();
        }

        // True when indexing was paused.
        public bool SuspendIndexing()
        {
            if (!IsIndexingState())
                return false;

            suspended = true;
            running.Reset();
            return true;
        }

        public int ResumeIndexing()
        {
            if (!IsIndexingState())
                return (int)HncFinderProgressDlg.ResumeResult.NotResumed;
            if (!suspended)
                return (int)HncFinderProgressDlg.ResumeResult.NoNeedResume;

            suspended = false;
            running.Set();
            return (int)HncFinderProgressDlg.ResumeResult.SuccessResume;
        }

        public void StopIndexing()
        {
            stopping = true;
            running.Set();
            if (indexThread != null)
                indexThread.Join();
        }

        public void StopIndexThread()
        {
            StopIndexing();
        }

        public bool IsIndexingState()
        {
            return indexThread != null && indexThread.IsAlive;
        }

        // Releases the finished thread. Every message it posted has been handled once 1126 has,
        // so the paths those messages point at are freed too.
        public void CloseIndexHandle()
        {
            if (indexThread != null)
            {
                indexThread.Join();
                indexThread = null;
            }
            FreePostedPaths();
        }

        private void IndexFolders(List<string> roots, IntPtr hwnd)
        {
            List<List<FileSystemInfo>> items = roots.Select(root => Walk(new DirectoryInfo(root), new List<FileSystemInfo>())).ToList();

            Post(hwnd, WM_INDEX_STATUS_SET_PHASE, 0, items.Sum(list => list.Count));
            Post(hwnd, WM_INDEX_STATUS_SET_PHASE, 2, 0);
            Post(hwnd, WM_INDEX_STATUS_SET_PHASE, 1, 0);

            int done = 0;
            for (int i = 0; i < roots.Count && !stopping; i++)
            {
                List<Entry> found = new List<Entry>();
                string folder = null;
                foreach (FileSystemInfo item in items[i])
                {
                    running.WaitOne();
                    if (stopping)
                        break;

                    string parent = Path.GetDirectoryName(item.FullName);
                    if (parent != folder)
                    {
                        folder = parent;
                        PostPath(hwnd, folder);
                    }
                    found.Add(Read(item));
                    done++;
                    Post(hwnd, WM_INDEXING_PROGRESS, found.Count * 100 / items[i].Count, done);
                }

                // A folder whose indexing was stopped keeps its old entries and is not indexed.
                if (stopping)
                    break;

                lock (sync)
                {
                    entries.RemoveAll(entry => entry.FullPath.StartsWith(roots[i], StringComparison.Ordinal));
                    entries.AddRange(found);
                    indexedFolders.Add(roots[i]);
                }
            }

            Save();

            if (!stopping)
            {
                Post(hwnd, WM_INDEX_STATUS_SET_PHASE, 3, 0);
                Post(hwnd, WM_INDEX_STATUS_COMPLETE, 0, 0);
            }
        }

        // Every file and subfolder below folder; unreadable subfolders are skipped.
        private static List<FileSystemInfo> Walk(DirectoryInfo folder, List<FileSystemInfo> items)
        {
            FileSystemInfo[] children;
            try
            {
                children = folder.GetFileSystemInfos();
            }
            catch (IOException)
            {
                return items;
            }
            catch (UnauthorizedAccessException)
            {
                return items;
            }

            foreach (FileSystemInfo child in children)
            {
                items.Add(child);
                if (child is DirectoryInfo)
                    Walk((DirectoryInfo)child, items);
            }
            return items;
        }

        private static Entry Read(FileSystemInfo item)
        {
            Entry entry = new Entry { FullPath = item.FullName, IsFolder = item is DirectoryInfo, WriteTime = item.LastWriteTime };
            FileInfo file = item as FileInfo;
            if (file == null)
                return entry;

            entry.Size = file.Length;
            try
            {
                if (entry.Extension == ".txt")
                    entry.Text = File.ReadAllText(file.FullName);
                else if (ZippedXmlExtensions.Contains(entry.Extension))
                    ReadZippedXml(entry);
            }
            catch (Exception)
            {
                // A document that can't be read is found by its name alone.
            }
            return entry;
        }

        // The text of the document's text parts without tags, a line for each paragraph, and the
        // author from docProps/core.xml.
        private static void ReadZippedXml(Entry entry)
        {
            StringBuilder text = new StringBuilder();
            using (ZipArchive archive = ZipFile.OpenRead(entry.FullPath))
            {
                foreach (ZipArchiveEntry part in archive.Entries)
                {
                    bool isCore = part.FullName == "docProps/core.xml";
                    if (!isCore && !TextParts.Any(name => part.FullName.StartsWith(name, StringComparison.Ordinal)))
                        continue;

                    XDocument xml;
                    using (Stream stream = part.Open())
                        xml = XDocument.Load(stream);

                    if (isCore)
                    {
                        entry.Author = (string)xml.Root.Element(DublinCore + "creator") ?? "";
                        continue;
                    }

                    XElement last = null;
                    foreach (XText node in xml.DescendantNodes().OfType<XText>())
                    {
                        XElement paragraph = node.Ancestors().FirstOrDefault(e => Paragraphs.Contains(e.Name.LocalName));
                        if (paragraph != last && text.Length > 0)
                            text.Append('\n');
                        last = paragraph;
                        text.Append(node.Value);
                    }
                }
            }
            entry.Text = text.ToString();
        }
        #endregion

        #region Search
        // Fills every tab's results and posts each tab's count, the total tab last.
        public void Search(string pattern, int tab, IntPtr hwnd)
        {
            Func<string, bool> holds = text => text.IndexOf(pattern, StringComparison.CurrentCultureIgnoreCase) >= 0;
            lock (sync)
            {
                results[(int)TabType.DocTab] = entries.Where(entry => entry.IsDocument && (holds(entry.Name) || holds(entry.Text))).ToList();
                results[(int)TabType.FileTab] = entries.Where(entry => !entry.IsFolder && holds(entry.Name)).ToList();
                results[(int)TabType.FolderTab] = entries.Where(entry => entry.IsFolder && holds(entry.Name)).ToList();
                results[(int)TabType.TotalTab] = entries.Where(entry => holds(entry.Name) || (entry.IsDocument && holds(entry.Text))).ToList();
            }
            searching = true;

            Post(hwnd, WM_SEARCH_RESULT, results[(int)TabType.DocTab].Count, (int)TabType.DocTab);
            Post(hwnd, WM_SEARCH_RESULT, results[(int)TabType.FileTab].Count, (int)TabType.FileTab);
            Post(hwnd, WM_SEARCH_RESULT, results[(int)TabType.FolderTab].Count, (int)TabType.FolderTab);
            Post(hwnd, WM_SEARCH_RESULT, results[(int)TabType.TotalTab].Count, (int)TabType.TotalTab);
        }

        public bool IsResultThreadStateOn()
        {
            return searching;
        }

        public void CloseSearchHandle()
        {
            searching = false;
        }

        // One row per result of the tab.
        public void GetResultList(int tab, List<string> names, List<string> sizes, List<string> formats, List<string> authors, List<string> dirs, List<string> filePaths, List<string> writeTimes, List<IntPtr> icons)
        {
            if (results[tab] == null)
                return;

            foreach (Entry entry in results[tab])
            {
                names.Add(entry.Name);
                sizes.Add(entry.IsFolder ? "" : FormatSize(entry.Size));
                formats.Add(entry.Extension.TrimStart('.').ToUpperInvariant());
                authors.Add(entry.Author);
                dirs.Add(Path.GetDirectoryName(entry.FullPath));
                filePaths.Add(entry.FullPath);
                writeTimes.Add(entry.WriteTime.ToString("yyyy-MM-dd HH:mm"));
                icons.Add(entry.IsFolder ? IntPtr.Zero : GetIcon(entry.FullPath));
            }
        }

        // The text of the tab's row, or null when there is no such row.
        public string GetPreviewData(int tab, int row)
        {
            List<Entry> list = results[tab];
            if (list == null || row < 0 || row >= list.Count)
                return null;
            return list[row].Text;
        }

        private static string FormatSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = size;
            int unit = 0;
            for (; value >= 1024 && unit < units.Length - 1; unit++)
                value /= 1024;
            return value.ToString(unit == 0 ? "0" : "0.#") + " " + units[unit];
        }

        // An HBITMAP of the file's associated icon, for the caller to release.
        private static IntPtr GetIcon(string path)
        {
            if (!File.Exists(path))
                return IntPtr.Zero;

            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            using (Bitmap bitmap = icon.ToBitmap())
                return bitmap.GetHbitmap();
        }
        #endregion

        #region Shell
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        private const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;
        private const int SW_SHOW = 5;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO info);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        // The shell's properties dialog for the path.
        public void ShowProperties(string path, IntPtr hwnd)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            info.cbSize = Marshal.SizeOf(info);
            info.fMask = SEE_MASK_INVOKEIDLIST;
            info.hwnd = hwnd;
            info.lpVerb = "properties";
            info.lpFile = path;
            info.nShow = SW_SHOW;
            ShellExecuteEx(ref info);
        }

        private static void Post(IntPtr hwnd, int msg, int wParam, int lParam)
        {
            if (hwnd != IntPtr.Zero)
                PostMessage(hwnd, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        // The path stays allocated until CloseIndexHandle, after its message has been handled.
        private void PostPath(IntPtr hwnd, string path)
        {
            if (hwnd == IntPtr.Zero)
                return;

            IntPtr text = Marshal.StringToHGlobalUni(path);
            lock (postedPaths)
                postedPaths.Add(text);
            PostMessage(hwnd, WM_INDEX_STATUS_SET_DIRECTORY, text, IntPtr.Zero);
        }

        private void FreePostedPaths()
        {
            lock (postedPaths)
            {
                foreach (IntPtr text in postedPaths)
                    Marshal.FreeHGlobal(text);
                postedPaths.Clear();
            }
        }
        #endregion
    }
}

/*
 * Runs the finder as one app object that reads its launch switches, builds the frame engine,
 * starts the indexer and shows the search window. Instance creates the object and calls Init,
 * which builds the frame engine and the indexer proxy. The static manager accessors all go through
 * Instance, so they depend on that step. InitNativeInstance then prepares the indexer and checks
 * the saved app version, CreateFrame builds and shows the window, and ExitNativeInstance disposes
 * the proxy. The parent application, its culture and its window handle are parsed lazily from
 * command line arguments 1, 2 and 3, where argument 0 is the program path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

using System.Reflection; 

using Hnc.Frame;
using Hnc.Controls;
using Hnc.Controls.Widgets;
using Hnc.Controls.Views;
using Hnc.Controls.Manager;

namespace HncFinder
{
    class HncFinderApp
    {
        /// <summary>
        /// Kind of calling application, chosen from the first command line switch; None also marks
        /// the cached field as not yet resolved.
        /// </summary>
        public enum ParentApp
        {
            Hwp,
            Cell,
            Show,
            Word,
            None
        };

        private ParentApp parentApplication = ParentApp.None;
        /// <summary>
        /// Cached lazily. None doubles as the not-yet-read marker, so an unknown or absent switch
        /// makes every access parse the command line again.
        /// </summary>
        public ParentApp ParentApplication
        {
            get
            {
                if (parentApplication == ParentApp.None)
                {
                    parentApplication = GetParentApp();
                }
                return parentApplication;
            }
        }

        private string parentAppCultureName;
        /// <summary>
        /// Resolved from the command line on first use; a null result is not cached, so it is
        /// looked up again on the next access.
        /// </summary>
        public string ParentAppCultureName
        {
            get
            {
                if (string.IsNullOrEmpty(parentAppCultureName))
                {
                    parentAppCultureName = GetParentAppCultureName();
                }
                return parentAppCultureName;
            }
        }

        private IntPtr parentAppHandle = IntPtr.Zero;
        /// <summary>
        /// Zero means not resolved, so a missing argument is retried on every access; CreateFrame
        /// uses this handle as the frame's owner.
        /// </summary>
        public IntPtr ParentAppHandle
        {
            get
            {
                if (parentAppHandle == IntPtr.Zero)
                {
                    parentAppHandle = GetParentAppHandle();
                }
                return parentAppHandle;
            }
        }
        // Manager Handler
        public AppModule.HncFinderManagerProxy FinderManagerProxy
        {
            get;
            private set;
        }

        #region Instance
        private static HncFinderApp s_Instance;
        /// <summary>
        /// Created on first access. Init runs after the field is assigned, so the frame engine and
        /// the indexer proxy exist before any caller gets the object.
        /// </summary>
        public static HncFinderApp Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new HncFinderApp();
                    s_Instance.Init();
                }
                return s_Instance;
            }
        }
        #endregion Instance

        #region Data

        public FrameEngine FrameEngine
        {
            get;
            private set;
        }
        public FrameWindow FrameWindow
        {
            get;
            private set;
        }
        public HncFinderView View
        {
            get;
            private set;
        }

        #region Manager
        /// <summary>
        /// These static accessors all reach through Instance.FrameEngine, so the first use of any
        /// of them triggers construction and Init.
        /// </summary>
        public static CommandManager CommandManager
        {
            get
            {
                return Instance.FrameEngine.CommandManager;
            }
        }
        public static ActorManager ActorManager
        {
            get
            {
                return Instance.FrameEngine.ControlEngine.ActorManager;
            }
        }
        public static FrameManager FrameManager
        {
            get
            {
                return Instance.FrameEngine.FrameManager;
            }
        }
        public static Engine ControlEngine
        {
            get
            {
                return Instance.FrameEngine.ControlEngine;
            }
        }
        public static SkinManager SkinManager
        {
            get
            {
                return Instance.FrameEngine.ControlEngine.SkinManager;
            }
        }
        public static StringManager StringManager
        {
            get
            {
                return Instance.FrameEngine.ControlEngine.StringManager;
            }
        }
        public static ContextMenuManager ContextMenuManager
        {
            get
            {
                return Instance.FrameEngine.ControlEngine.ContextMenuManager;
            }
        }
        public static HncFinderRecentManager RecentManager
        {
            get
            {
                // Cast with as, so a recent manager of a different type gives null here.
                return Instance.FrameEngine.ControlEngine.RecentManager as HncFinderRecentManager;
            }
        }
        #endregion Manager

        private bool useShortCut = true;
        /// <summary>
        /// Read on every key press: false passes ShortCutMode.Disable to shortcut processing.
        /// </summary>
        public bool UseShortCut
        {
            get
            {
                return useShortCut;
            }
            set
            {
                useShortCut = value;
            }
        }

        #endregion Data

        /// <summary>
        /// Order matters: the frame is created with the close handler, owned by the parent window
        /// and wired to key, closing and window message events. It is given the view before it is
        /// shown, and the view's Update(-1) runs only after the window is visible.
        /// </summary>
        public void CreateFrame()
        {
            FrameWindow = FrameManager.CreateFrame(new FrameEventHandler(frame_Closed), false, true);

            FrameWindow.SetOwnerFromHandle(ParentAppHandle);

            FrameWindow.Loaded += new FrameEventHandler(frame_Loaded);

            FrameWindow.KeyDown += new System.Windows.Input.KeyEventHandler(frame_KeyDown);
            FrameWindow.Closing += new System.ComponentModel.CancelEventHandler(frame_Closing);
            FrameWindow.WindowMessageProc += new WindowMessageProcHandler(frame_WindowMessageProc);

            View = new HncFinderView(FrameEngine.ControlEngine);
            FrameWindow.View = View.GetNativeImpl();
            FrameWindow.AppendMnemonicItem(View.ViewPanel);
            FrameWindow.ShowToolBoxTab("IDC_DefaultToolBox");

            FrameWindow.Show();

            View.Update(-1);
        }

        /// <summary>
        /// The version check runs only when InitIndexer succeeds; the return value tells the caller
        /// whether the indexer could start.
        /// </summary>
        public bool InitNativeInstance()
        {
            bool ret = InitIndexer();
            if (ret == true)
            {
                CheckIndexedFolder();
            }
            return ret;
        }

        public void ExitNativeInstance()
        {
            if (FinderManagerProxy != null)
                FinderManagerProxy.Dispose();
        }

        private void frame_Loaded(FrameWindow frame)
        {
        }

        /// <summary>
        /// Marks the key as handled only when the current frame found a shortcut for it.
        /// </summary>
        void frame_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Shortcut 실행
            e.Handled = FrameManager.CurrentFrame.ProcessShortCut(e, UseShortCut ? ShortCutMode.Current : ShortCutMode.Disable, true) != null;
        }

        /// <summary>
        /// While indexing runs, asks with a Yes/Cancel warning. A return value of 7 cancels the
        /// close; any other answer stops the index thread before the window closes.
        /// </summary>
        private void frame_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (FinderManagerProxy.IsIndexingState())
            {
                uint ret = ControlEngine.Framework.WarningMessageUsingKey("IDS_ExitIndexing", "IDS_AppName", Hnc.Controls.Manager.Framework.CancelableMsgBoxButtons.YesCancel);
                if (ret == 7)
                {
                    e.Cancel = true;
                    return;
                }
                else
                {
                    FinderManagerProxy.StopIndexThread();
                }
            }
        }

        /// <summary>
        /// Header visibility is saved and the proxy closed before the search keywords are stored.
        /// Combo items are written in their order, skipping null data and empty strings, and
        /// nothing is saved when the combo is not found.
        /// </summary>
        private void frame_Closed(FrameWindow frame)
        {
            View.SetHeaderVisibility();
            FinderManagerProxy.Close();

            // Save Search Keyword
            Combo combo = View.Find("IDC_SearchCombo") as Combo;
            if (combo != null)
            {
                List<string> keywordList = new List<string>();
                for (int i = 0; i < combo.ItemsCount; i++)
                {
                    Data data = combo.GetItemAt(i) as Data;
                    if (data != null)
                    {
                        string keyword = data.ToString();
                        if (!string.IsNullOrEmpty(keyword))
                            keywordList.Add(keyword);
                    }
                }
                RecentManager.SetSearchKeywordList(keywordList);
            }
        }

        /// <summary>
        /// Only message 1128 is handled, with wParam carrying a result count and lParam a tab
        /// index. A tab index of 0 closes the search handle and, for a count of zero or less, warns
        /// that there are no results. The status bar changes only when lParam equals the current
        /// tab; for example a count of 12345 is formatted with group separators as 12,345 under an
        /// English culture. Every message returns zero.
        /// </summary>
        private IntPtr frame_WindowMessageProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            string strStatus = string.Empty;
            switch (msg)
            {
                case 1128: // fake message (exit tab)
                {
                    if (lParam.ToInt32() == 0)
                    {
                        FinderManagerProxy.CloseSearchHandle();
                        if (wParam.ToInt32() <= 0)
                            ControlEngine.Framework.WarningMessageUsingKey("IDS_NoResult", "");
                    }
                    if ((int)View.CurTab == lParam.ToInt32())
                    {
                        string countResult = string.Format("{0:n0}", wParam.ToInt32());
                        strStatus = string.Format(StringManager.GetString("IDS_StatusComplete"), countResult);

                        View.UpdateStatus(strStatus);
                    }
                    handled = true;
                    break;
                }
            }
            return IntPtr.Zero;
        }

        public void RunIndex()
        {
        }

        private HncFinderApp()
        {

        }

        /// <summary>
        /// Builds the frame engine first because the indexer proxy and the edit extension both take
        /// parts of its control engine.
        /// </summary>
        void Init()
        {
            FrameEngine = new HncFinderFrameEngine();

            FinderManagerProxy = new AppModule.HncFinderManagerProxy(FrameEngine.ControlEngine.Framework as HncOfficeModule.IOfficeFrameworkSiteCli);

            #region Start Edit Extension
            //////////////////////////////////////////////
            // Edit Extension
            // GetEditExt
            EditExt editExt = EditExt.Instance;
            Hnc.Office.Dlg.OfficeEditExtSite editExtSite = new Hnc.Office.Dlg.OfficeEditExtSite(FrameEngine.ControlEngine);
            editExt.Start(FrameEngine.ControlEngine, editExtSite);
            #endregion // Start Edit Extension
        }

        /// <summary>
        /// Runs three steps in order: indexer manager, user folder check, index search. A failure
        /// in either of the first two shows a message and returns false. A failure of the third
        /// only warns, and the method still returns true.
        /// </summary>
        bool InitIndexer()
        {
            bool ret = Instance.FinderManagerProxy.InitIndexerManager();
            if (ret == false)
            {
                ControlEngine.Framework.WarningMessageUsingKey("IDS_ErrNoSystemDll");
                return ret;
            }

            ret = Instance.FinderManagerProxy.CheckUserFolder();
            if (ret == false)
            {
                ControlEngine.Framework.ErrorMessageUsingKey("IDS_ErrCheckFolder");
                return ret;
            }

            ret = Instance.FinderManagerProxy.InitIndexSearch();
            if (ret == false)
            {
                ControlEngine.Framework.WarningMessageUsingKey("IDS_ErrIndexSearch");
            }

            return true;
        }

        void CheckIndexedFolder()
        {
            Version crntVersion = Assembly.GetExecutingAssembly().GetName().Version;

            string savedVersion = RecentManager.GetFinderAppVersion();
            if (string.IsNullOrEmpty(savedVersion))
            {
                savedVersion = "0.0.0.0";
            }
            Version prevVersion = new Version(savedVersion);
            if (crntVersion != prevVersion)
            {
                ControlEngine.Framework.WarningMessageUsingKey("IDS_NeedUpdateIndexing");
                Instance.FinderManagerProxy.FlushIndexSearch();
                RecentManager.SetFinderAppVersion(crntVersion.ToString());
            }
        }

        /// <summary>
        /// Reads the third argument, drops its first character and accepts only ko-KR; any other
        /// value maps to en-US. For example /ko-KR gives ko-KR and /ja-JP gives en-US. Fewer than
        /// three arguments, or a value shorter than two characters, gives null.
        /// </summary>
        string GetParentAppCultureName()
        {
            string[] cmdParams = Environment.GetCommandLineArgs();
            if (cmdParams.Length < 3)
                return null;

            string pString = cmdParams[2];
            if (string.IsNullOrEmpty(pString) || pString.Length < 2)
                return null;

            pString = pString.Substring(1);

            // Language Check (현재 두개만 지원)
            if (pString != "ko-KR")
                pString = "en-US";

            return pString;
        }

        /// <summary>
        /// Matches the second argument exactly and case-sensitively against four switches; anything
        /// else, or a missing argument, gives None.
        /// </summary>
        ParentApp GetParentApp()
        {
            ParentApp app = ParentApp.None;
            string[] cmdParams = Environment.GetCommandLineArgs();
            if (cmdParams.Length < 2)
                return app;

            string pString = cmdParams[1];
            if (string.IsNullOrEmpty(pString))
                return app;

            if (pString.Equals("/IsCalledHwp"))
            {
                app = ParentApp.Hwp;
            }
            else if (pString.Equals("/IsCalledCell"))
            {
                app = ParentApp.Cell;
            }
            else if (pString.Equals("/IsCalledShow"))
            {
                app = ParentApp.Show;
            }
            else if (pString.Equals("/IsCalledWord"))
            {
                app = ParentApp.Word;
            }

            return app;
        }

        /// <summary>
        /// Reads the fourth argument, drops its first character and parses the rest as a decimal
        /// int, so /1234 gives handle 1234. Non-numeric text, or a value outside the int range,
        /// makes int.Parse throw.
        /// </summary>
        IntPtr GetParentAppHandle()
        {
            string[] cmdParams = Environment.GetCommandLineArgs();
            if (cmdParams.Length < 4)
                return IntPtr.Zero;

            string pString = cmdParams[3];
            if (string.IsNullOrEmpty(pString) || pString.Length < 2)
                return IntPtr.Zero;

            pString = pString.Substring(1);

            IntPtr handle = (IntPtr)int.Parse(pString);

            return handle;
        }
    }
}

using System;
using Hnc.Controls;
using Hnc.Controls.Views;
using Hnc.Controls.Widgets;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Hnc.Controls.Native;

namespace HncFinder.Dlg
{
    internal class HncFinderProgressDlg : Dialog
    {
        #region enum ResumeResult
        public enum ResumeResult
        {
            NotResumed = -1,
            NoNeedResume = 0,
            SuccessResume = 1
        }
        #endregion

        #region Indexer messages
        private const int WM_INDEXING_PROGRESS = 1124;
        private const int WM_INDEX_STATUS_SET_DIRECTORY = 1125;
        private const int WM_INDEX_STATUS_COMPLETE = 1126;
        private const int WM_INDEX_STATUS_SET_PHASE = 1127;
        #endregion

        #region ChangeToIndexing
        public event Action ChangeToIndexing;
        #endregion

        #region ChangeToIndexingFinished
        public event Action ChangeToIndexingFinished;
        #endregion
        
        #region ShowSearchData
        public event Action ShowSearchData;
        #endregion

        #region Instance Field
        bool isCompleted;
        bool isSuspended;
        DialogImpl impl;

        // Controls
        Label filePathLabel;
        Label statusLabel;
        Progress curProgress;
        Progress totalProgress;
        Label curProgLabel;
        Label totalProgLabel;
        Label helpLabel;
        DialogButton pauseButton;
        DialogButton closeButton;
        #endregion

        public HncFinderProgressDlg(Engine engine)
            : base(engine, "hncfinder_progress_dlg.xml")
        {
        }

        #region Dispose
        private bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                UnregisterEvent();
            }

            base.Dispose(disposing);
            disposed = true;
        }

        private void UnregisterEvent()
        {
            this.ChangeToIndexing = null;
            this.ChangeToIndexingFinished = null;
            this.ShowSearchData = null;
        }
        #endregion // Dispose

        #region OnInitDialog
        protected override void OnInitDialog()
        {
            base.OnInitDialog();

            // initialize controls
            filePathLabel = Find("IDC_FilePathLabel", true) as Label;
            statusLabel = Find("IDC_StatusLabel", true) as Label;
            curProgress = Find("IDC_CurProgress", true) as Progress;
            totalProgress = Find("IDC_TotalProgress", true) as Progress;
            curProgLabel = Find("IDC_CurProgLabel", true) as Label;
            totalProgLabel = Find("IDC_TotalProgLabel", true) as Label;
            helpLabel = Find("IDC_HelpLabel", true) as Label;
            pauseButton = Find("IDC_Pause", true) as DialogButton;
            pauseButton.Commanding += new EventHandler(pauseButton_Commanding);
            closeButton = Find("IDC_Cancel", true) as DialogButton;

            // send misc messages to indexer
            ChangeToIndexing();

            // close event handler
            this.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
            
            GetImpl().SourceInitialized += new EventHandler(HncFinderProgressDlg_SourceInitialized);
        }

        #endregion // OnInitDialog

        #region OnClosed
        protected override void OnClosed()
        {
            if (!isCompleted)
                HncFinderApp.Instance.FinderManagerProxy.StopIndexing();

            // send misc messages to view
            ChangeToIndexingFinished();
        }
        #endregion // OnClosed

         #region OnClosing
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!isSuspended && !isCompleted)
            {
                ToSuspendedState();
                e.Cancel = true;
            }
        }
        #endregion // OnClosing

        #region HncFinderProgressDlg_SourceInitialized
        void HncFinderProgressDlg_SourceInitialized(object sender, EventArgs e)
        {
            System.Windows.Interop.HwndSource source = System.Windows.Interop.HwndSource.FromHwnd(GetHandle());
            source.AddHook(new HwndSourceHook(WindowProc));


            HncFinderApp.Instance.FinderManagerProxy.Index(GetHandle());
        }
        #endregion // HncFinderProgressDlg_SourceInitialized

        #region pauseButton_Commanding
        void pauseButton_Commanding(object sender, EventArgs e)
        {
            if (isSuspended)
            {
                pauseButton.Caption = HncFinderApp.StringManager.GetString("IDS_StopIndexing", ContainerType.Dialog);                
                closeButton.IsEnabled = false;
                helpLabel.Caption = HncFinderApp.StringManager.GetString("IDS_ProgressStopButton");

                int hr = HncFinderApp.Instance.FinderManagerProxy.ResumeIndexing();
                if (hr == (int)ResumeResult.SuccessResume)
                    isSuspended = false;
                else if (hr == (int)ResumeResult.NoNeedResume )
                    HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_ErrNoNeedResume");
                else if (hr == (int)ResumeResult.NotResumed )
                    HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_ErrNotResumed");
            }
            else
                ToSuspendedState();
        }
        #endregion //pauseButton_Commanding
        
        #region ToSuspendedState
        void ToSuspendedState()
        {
            pauseButton.Caption = HncFinderApp.StringManager.GetString("IDS_ReIndexing");
            closeButton.IsEnabled = true;
            helpLabel.Caption = HncFinderApp.StringManager.GetString("IDS_ProgressResumeButton");

            isSuspended = HncFinderApp.Instance.FinderManagerProxy.SuspendIndexing();
            if (!isSuspended)
                HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_ErrNotSuspended");
        }
        #endregion // ToSuspendedState

        // C의 CWnd 메시지 후킹에 해당된다.
        #region WindowProc
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_INDEX_STATUS_COMPLETE:
                    HncFinderApp.Instance.FinderManagerProxy.CloseIndexHandle();            // 색인이 완료된 후 Handle Close
                    ShowSearchData();
                    isCompleted = true;
                    handled = true;
                    Close();
                    break;
                case WM_INDEX_STATUS_SET_PHASE:
                    if (wParam.ToInt32() == 0 && 0 < lParam.ToInt32()) // phase number, total count
                    {
                        curProgress.Max = 100;
                        totalProgress.Max = lParam.ToInt32();
                        curProgLabel.Caption = "0%";
                        totalProgLabel.Caption = "0%";
                        handled = true;
                    }
                    else if (wParam.ToInt32() == 2 && lParam.ToInt32() == 0) // phase number, 0
                    {
                        statusLabel.Caption = HncFinderApp.StringManager.GetString("IDS_ProgressReadyIndexing", ContainerType.Dialog);
                        handled = true;
                    }
                    else if (wParam.ToInt32() == 3 && lParam.ToInt32() == 0) // phase number, 0
                    {
                        statusLabel.Caption = "";
                        handled = true;
                    }
                    else if (wParam.ToInt32() == 1 && lParam.ToInt32() == 0) // phase number, 0
                    {
                        statusLabel.Caption = HncFinderApp.StringManager.GetString("IDS_ProgressIndexing", ContainerType.Dialog);
                        handled = true;
                    }

                    break;
                case WM_INDEXING_PROGRESS:
                    if (0 <= lParam.ToInt32() && 0 <= wParam.ToInt32())
                    {
                        curProgress.Cur = wParam.ToInt32();
                        totalProgress.Cur = lParam.ToInt32();
                        curProgLabel.Caption = wParam.ToInt32().ToString() + "%";
                        totalProgLabel.Caption = ((int)((double)lParam.ToInt32() / totalProgress.Max * 100)).ToString() + "%";
                        handled = true;
                    }
                    break;
                case WM_INDEX_STATUS_SET_DIRECTORY:
                    if (lParam.ToInt32() == 0)
                    {
                        filePathLabel.Caption = Marshal.PtrToStringUni(wParam);
                        handled = true;
                    }
                    break;
            }

            return IntPtr.Zero;
        }
        #endregion // WindowProc

        #region GetImpl
        private DialogImpl GetImpl()
        {
            if (impl == null)
                impl = GetNativeImpl() as DialogImpl;
            return impl;
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hnc.Controls;
using Hnc.Controls.Views;
using Hnc.Controls.Widgets;
using Hnc.Controls.Commands;
using Hnc.Controls.Manager;
using HncFinder.Dlg;

#region AddDir headers
using System.Windows;
using System.IO;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using Microsoft.VisualBasic.FileIO;
using Hnc.Controls.Panels;
#endregion

#region ChangeToSearch headers
using System.Data;
#endregion

namespace HncFinder.Actor
{
	internal class HncFinderActor : IActor
	{
		protected static bool isInit;

		static HncFinderActor()
		{
			isInit = Init();
		}

		static bool Init()
		{
			isInit = true;

			return true;
		}

		public bool Run(RunEventArgs args)
		{
			if (!isInit)
				return false;

			return OnRun(args);
		}

		protected virtual bool OnRun(RunEventArgs args)
		{
			return true;
		}
		
		public void Dispose()
		{
			
		}
	}

    #region IndexingActor
    internal class IndexingActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.Index(false);
            return true;
        }
    }
    #endregion

    #region ReIndexingActor
    internal class ReIndexingActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            List folderList = HncFinderApp.Instance.View.Find("IDC_FolderList", true) as List;
            if (folderList == null)
                return false;

            if (folderList.ItemsCount == 0)
            {
                HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_NotExistFolder");
                return false;
            }

            if ( HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_ResumeIndexing", "IDS_AppName", 4) == 7)
                return false;

            ITextEditable previewEdit = HncFinderApp.Instance.View.Find("IDC_PreviewEdit", true) as ITextEditable;
            ListView totalListView = HncFinderApp.Instance.View.Find("IDC_TotalListView", true) as ListView;
            ListView docListView = HncFinderApp.Instance.View.Find("IDC_DocListView", true) as ListView;
            ListView fileListView = HncFinderApp.Instance.View.Find("IDC_FileListView", true) as ListView;
            ListView folderListView = HncFinderApp.Instance.View.Find("IDC_FolderListView", true) as ListView;
            if (previewEdit == null || totalListView == null || docListView == null || fileListView == null || folderListView == null)
                return false;

            previewEdit.Text = "";
            totalListView.Clear();
            docListView.Clear();
            fileListView.Clear();
            folderListView.Clear();

            HncFinderApp.Instance.View.IsSearched = false;
            HncFinderApp.Instance.View.ShowProgressDlg(true);

            return true;
        }
    }
    #endregion

    #region SearchActor
    internal class BaseSearchActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            List folderList = HncFinderApp.Instance.View.Find("IDC_FolderList", true) as List;
            if (folderList == null)
                return false;

            if (folderList.ItemsCount == 0)
            {
                if (HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_NeedSearchFolder", "IDS_AppName", 4) == 6)
                {
                    if (args.Sender == null)
                        return false;
                    else
                        HncFinderApp.ActorManager.Run("AddDirDlg");
                }
                else
                    return false;
            }
            
            HncFinderApp.Instance.View.IsSearching = true;
            if (!HncFinderApp.Instance.FinderManagerProxy.CheckIndexFolder())
            {
                if (HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_NeedIndexingFolder", "IDS_AppName", 4) == 6)
                {
                    HncFinderApp.Instance.View.Index(true);
                    return true;
                }
            }
            
            HncFinderApp.Instance.View.ShowSearchData();
            return true;
        }
    }

    internal class SearchActor : BaseSearchActor
    {
    }

    internal class SearchKeywordActor : BaseSearchActor
    {
    }
    #endregion

    #region AddDirDlgActor
    internal class AddDirDlgActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            dlg.Description = HncFinderApp.StringManager.GetString("IDS_FolderDlg");


            string initPath = String.Empty;
            List folderList = HncFinderApp.Instance.View.Find("IDC_FolderList", true) as List;
            if (folderList != null && folderList.ItemsCount != 0)
            {
                Data data = (Data)folderList.GetItemAt(folderList.ItemsCount - 1);
                if (data != null)
                    initPath = data.ToString();
            }
            
            dlg.SelectedPath = initPath;

            if (dlg.ShowDialog() != DialogResult.OK)
                return false;

            string selectedPath = dlg.SelectedPath;

            //trailing char 정리.
            if (selectedPath.LastIndexOf(Path.DirectorySeparatorChar) != selectedPath.Length - 1)
                selectedPath += Path.DirectorySeparatorChar;

            // add 하려고 하는 폴더가 List에 이미 등록되어있는지 확인
            List<int> deletedChilds = new List<int>();
            for (int i = 0; i < folderList.ItemsCount; i++)
            {
                Data data = (Data)folderList.GetItemAt(i);
                if (data != null)
                {
                    string pathInList = data.ToString();

                    // 중복된 폴더
                    if (pathInList.Equals(selectedPath))
                    {
                        HncFinderApp.ControlEngine.Framework.InfoMessageUsingKey("IDS_ChooseOtherFolder");
                        return false;
                    }

                    // 새로 add하고자 하는 폴더안에 기존 폴더가 포함되어 있는지 확인
                    if (selectedPath.Contains(pathInList))
                    {
                        if (HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_IncludedParentFolder", "IDS_AppName", 4) == 6)
                        {
                            folderList.RemoveItemAt(i);
                            HncFinderApp.Instance.FinderManagerProxy.DeletePath(pathInList);
                            HncFinderApp.RecentManager.DeleteIndexedFolderDir(pathInList);
                        }
                        else
                            return false;
                    }

                    // 기존 폴더안에 새로 add하고자 하는 폴더가 있는지 확인
                    if (pathInList.Contains(selectedPath))
                        deletedChilds.Add(i);
                }
            }

            if (deletedChilds.Count != 0)
            {
                if (HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_IncludedChildFolder", "IDS_AppName", 4) != 6)
                    return false;

                // 선택된 폴더 하위에 색인 된 폴더가 있으므로 삭제 시킨다.
                for (int i = 0; i < deletedChilds.Count; i++ )
                {
                    int idx = deletedChilds[i] - i;
                    Data data = (Data)folderList.GetItemAt(idx);
                    if (data != null)
                    {
                        string pathInList = data.ToString();
                        folderList.RemoveItemAt(idx);
                        HncFinderApp.Instance.FinderManagerProxy.DeletePath(pathInList);
                        HncFinderApp.RecentManager.DeleteIndexedFolderDir(pathInList);
                    }
                }
            }

            if (!String.IsNullOrEmpty(selectedPath))
            {
                if (!HncFinderApp.Instance.FinderManagerProxy.IsLibraryPath(selectedPath) && folderList != null)
                {
                    folderList.AddItem(new Data(selectedPath, null, null));
                    HncFinderApp.Instance.FinderManagerProxy.AddPath(selectedPath);
                    HncFinderApp.RecentManager.AddIndexedFolderDir(selectedPath);
                }
                else
                {
                    HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_Win7LibraryFolder");
                }
            }

            HncFinderApp.Instance.View.UpdateIndexButton();

            return true;
        }
    }
    #endregion

    #region DeleteDirActor
    internal class DeleteDirActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            List folderList = HncFinderApp.Instance.View.Find("IDC_FolderList", true) as List;
            if (folderList == null)
                return false;

            List<int> idxList = folderList.SelectedIndexes as List<int>;
            if (idxList == null || idxList.Count == 0)
                return false;

            if (HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_DeleteFolder", "IDS_AppName", 4) != 6)
                return false;

            // index가 큰 것부터 삭제 시킨다.
            var orderedIdList = from index in idxList
                                orderby index descending
                                select index;
            
            foreach(int idx in orderedIdList)
            {
                Data data = (Data)folderList.GetItemAt(idx);
                if (data != null)
                {
                    string path = data.ToString();
                    folderList.RemoveItemAt(idx);
                    HncFinderApp.Instance.FinderManagerProxy.DeletePath(path);
                    HncFinderApp.RecentManager.DeleteIndexedFolderDir(path);
                }
            }

            HncFinderApp.Instance.View.UpdateDeleteButton();
            HncFinderApp.Instance.View.UpdateIndexButton();
            return true;
        }
    }
    #endregion

    #region ChangeTabActor
    internal class ChangeTabActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            ISelectEditable tabControl = args.Sender as ISelectEditable;
            if (tabControl == null)
                return false;

            Linear preview = HncFinderApp.Instance.View.Find("IDC_Preview", true) as Linear;
            if (preview == null)
                return false;

            if (tabControl.SelectedIndex == (int)TabType.FileTab || tabControl.SelectedIndex == (int)TabType.FolderTab)
                preview.Visibility = AttrType.Visibility.Invisible;
            else
                preview.Visibility = AttrType.Visibility.Panel;

            return base.OnRun(args);
        }
    }
    #endregion

    #region OpenFileActor
    internal class OpenFileActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            return HncFinderApp.Instance.View.OpenFileOrFolder(false);
        }
    }
    #endregion

    #region OpenFolderActor
    internal class OpenFolderActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            return HncFinderApp.Instance.View.OpenFileOrFolder(true);
        }
    }

    #endregion

    #region RegisterInfoActor
    internal class RegisterInfoActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            ListView curListView = HncFinderApp.Instance.View.CurListView;
            if (curListView == null || curListView.SelectedIndex == -1)
                return false;

            var headers = curListView.Header;
            int idx = 0;
            for (; idx < headers.Count; ++idx)
            {
                if (headers[idx].Caption.Equals(HncFinderApp.StringManager.GetString("IDS_Directory")))
                    break;
            }
            if (idx == headers.Count)
                return false;

            DataTable dataTable = curListView.dataTable;
            if (dataTable == null)
                return false;
            DataRow[] dataRows = dataTable.Select(null, dataTable.DefaultView.Sort);
            if (dataRows == null || dataRows.Count() != curListView.RowCount)
                return false;

            object[] items = dataRows[curListView.SelectedIndex].ItemArray;
            if (items == null || items.Count() != headers.Count)
                return false;

            string path = items[idx].ToString();
            if (String.IsNullOrEmpty(path))
                return false;

            IntPtr parentWnd = HncFinderApp.FrameManager.CurrentFrame.GetWindowHandle();

            HncFinderApp.Instance.FinderManagerProxy.ShowProperties(path, parentWnd);

            return true;
        }
    }
    #endregion

    #region HeaderColumnActor
    internal class BaseHeaderActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {

            ListView curListView = HncFinderApp.Instance.View.CurListView;
            if (curListView == null)
                return false;

            Button btn = args.Sender as Button;
            if (btn == null)
                return false;

            curListView.HideColumn((int)HncFinderApp.Instance.View.CurHeader, btn.IsChecked != true);

            HncFinderApp.Instance.View.ChangeContextMenu();
            return true;
        }
    }

    internal class HeaderNameActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.name;
            return base.OnRun(args);
        }
    }

    internal class HeaderSizeActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.size;
            return base.OnRun(args);
        }
    }

    internal class HeaderTypeActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.foramt;
            return base.OnRun(args);
        }
    }

    internal class HeaderDateActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.date;
            return base.OnRun(args);
        }
    }

    internal class HeaderAuthorActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.author;
            return base.OnRun(args);
        }
    }

    internal class HeaderDirActor : BaseHeaderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.View.CurHeader = HncFinderView.ListViewHeader.path;
            return base.OnRun(args);
        }
    }
    #endregion

    #region SortActor
    internal class BaseSortActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            Command cmd = args.Command;
            if (cmd == null)
                return false;

            string caption = cmd.Caption;
            if (String.IsNullOrEmpty(caption))
                return false;

            HncFinderApp.Instance.View.SortHeaderColumn(caption);
            HncFinderApp.Instance.View.UpdateSortContextMenu();
            return true;
        }
    }

    internal class SortNameActor : BaseSortActor
    {
    }

    internal class SortSizeActor : BaseSortActor
    {
    }

    internal class SortTypeActor : BaseSortActor
    {
    }

    internal class SortDateActor : BaseSortActor
    {
    }

    internal class SortAuthorActor : BaseSortActor
    {
    }

    internal class SortDirActor : BaseSortActor
    {
    }
    #endregion

    #region HelpActor
    internal class HelpDlgActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HelpUtil.DoHelp(HncFinderApp.ControlEngine);
            return true;
        }
    }
    #endregion // HelpDlgActor

    #region AboutDlgActor
    internal class AboutDlgActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            AboutDlg dlg = new AboutDlg(HncFinderApp.ControlEngine);
            dlg.ShowDialog();
            return true;
        }
    }
    #endregion // AboutDlgActor

    #region ExitHncFinderActor
    internal class ExitHncFinderActor : HncFinderActor
    {
        protected override bool OnRun(RunEventArgs args)
        {
            HncFinderApp.Instance.FrameWindow.Close();
            return true;
        }
    }
    #endregion // ExitHncFinderActor

}

/*
 * Builds and drives the main search window: it loads a view from XML, looks up its buttons, folder
 * list, search box, tab control, four result list views and preview box, and wires their events to
 * handlers in this class. Indexing starts from Index or ShowProgressDlg, which open a progress
 * dialog that calls back into ChangeToIndexing, ChangeToIndexingFinished and ShowSearchData.
 * ShowSearchData runs a search through FinderManagerProxy and fills all four list views from
 * parallel result lists. CurTab and CurListView hold the active tab and list, and sorting,
 * opening, preview, context menus and status text all act on that pair. Column visibility is read
 * from and written back to RecentManager as one "true"/"false" string per ListViewHeader value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;

using Hnc.Controls;
using Hnc.Controls.Native;
using Hnc.Controls.Views;
using Hnc.Controls.Widgets;

using HncFinder.Dlg;
using System.Windows;

using Widgets = Hnc.Controls.Widgets;
using Views = Hnc.Controls.Views;

namespace HncFinder
{
    /// <summary>
    /// A view that wraps a second view loaded from XML and forwards Find, Update and native element
    /// requests to it, so the widgets defined in the XML behave as children of this view.
    /// </summary>
    internal class HncFinderView : Hnc.Controls.Views.View
    {
        #region м—¬лҹ¬л¶„мқҳ н”„лЎңк·ём–ҙ
        /// <summary>
        /// The list view of the active tab. Init sets it to the total list, and tab_Commanding
        /// replaces it whenever the tab changes. Sorting, opening, preview lookups and context
        /// menus all use it.
        /// </summary>
        public Hnc.Controls.Widgets.ListView CurListView = null;

		//н”„лЎңм қнҠём—җ нҒҙлһҳмҠӨ(Object) л©ӨлІ„лЎң м¶”к°Җн•ң к°’л“Өмһ…лӢҲлӢӨ.
		public ListViewHeader CurHeader { get; set; }
		/// <summary>
		/// The active tab. Only this class sets it, to TotalTab in Init and from the tab's selected
		/// index in tab_Commanding. Its integer value is what gets passed to the search proxy.
		/// </summary>
		public TabType CurTab { get; private set; }
        /// <summary>
        /// Set to true only after ShowSearchData has filled the lists. While it is false,
        /// tab_Commanding shows a waiting or in-progress status instead of a result count.
        /// </summary>
        public bool IsSearched { get; set; }
        /// <summary>
        /// ShowSearchData does nothing unless this is true, and it clears the flag once it
        /// finishes.
        /// </summary>
        public bool IsSearching { get; set; }
        #endregion

        #region View н”„лЎҖнҚјнӢ°мҷҖ ліҖмҲҳ

        // нҢЁл„җ к°қмІҙмқҳ View нғҖмһ… н”„лЎңнҚјнӢ° лҰ¬н„ҙ
        public View ViewPanel
        {
            get
            {
                return view;
            }
        }

        /// <summary>
        /// Holds the result of Init.
        /// </summary>
        private bool IsInit { get; set; }

        #endregion

        /// <summary>
        /// The sort menu item currently shown as checked, kept so that UpdateSortContextMenu can
        /// uncheck it before checking the new one.
        /// </summary>
        private Widgets.MenuItemBase CurSortMenuItem = null;

        private Widgets.Button indexButton;
        private Widgets.Button reIndexButton;
        private Widgets.Button openFileButton;
        private Widgets.Button openFolderButton;
        private Widgets.Button exitButton;
        private Widgets.Button addButton;
        private Widgets.Button deleteButton;
        private Widgets.Button searchButton;
        private Widgets.Combo searchCombo;
        private Widgets.List list;
        private Widgets.Tab tab;
        private Widgets.ListView docListView;
        private Widgets.ListView fileListView;
        private Widgets.ListView folderListView;
        private Widgets.ListView totalListView;
        private Widgets.ITextEditable previewEdit;
        private Views.ContextMenu contextMenu;
        private Views.ContextMenu headerContextMenu;
        private Views.View view;

        /// <summary>
        /// Column positions in every list view. These same values index HideColumn and
        /// IsHiddenColumn and the persisted visibility list, so the order has to match the column
        /// order in the XML and in the stored lists.
        /// </summary>
        public enum ListViewHeader
        {
            name = 0,
            size,
            foramt,
            date,
            author,
            path
        }

        public HncFinderView(Engine engine)
            : base(engine)
        {
            // The XML view has to be loaded before Init runs, because Init finds most of its
            // widgets by searching inside this view.
            view = HncFinderApp.Instance.FrameEngine.UxXmlLoader.LoadView("View\\hncfinder_view.xml", ContainerType.AppFrame);
            IsInit = Init();
        }

        public override View Find(string id, bool descendant)
        {
            // Searches the loaded XML view as well, so ids defined in the XML resolve through this
            // view.
            return base.Find(id, descendant, new View[] { view });
        }

        public override void Update(int flag)
        {
            view.Update(flag);
        }

        public override FrameworkElement GetNativeImpl()
        {
            // GetNativeImpl returns null while no XML view is loaded.
            if (view == null)
                return null;

            return view.GetNativeImpl();
        }

        #region View н•ЁмҲҳ н•ЁмҲҳ
        // Viewмқҳ Init н•ЁмҲҳ мһ…лӢҲлӢӨ.
        // мҙҲкё°нҷ”м—җ нҢҢмқј лЎңл”©лҗҳм§Җ м•ҠлҠ” н•  н•„мҡ”н•ң м»ЁнҠёлЎӨ лқјмқҙлёҢлҹ¬лҰ¬ к°қмІҙлӮҳ, ViewмӘҪмқҳ м»ЁнҠёлЎӨ к°қмІҙлҘј м—¬кё°м„ң Findн•©лӢҲлӢӨ.
        private bool Init()
        {
            // Find Widgets
            indexButton = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_Indexing", true) as Button;
            // These frame-level buttons are looked up on the current frame rather than inside this
            // view, so they are found only if the frame already contains them when this view is
            // built.
            reIndexButton = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_ReIndexing", true) as Button;
            openFileButton = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_OpenFile", true) as Button;
            openFolderButton = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_OpenFolder", true) as Button;
            exitButton = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_ExitHncFinder", true) as Button;

            // Any widget that is not found stays null, and the handlers below check for null
            // before they use it.
            addButton = Find("IDC_AddDir", true) as Button;
            deleteButton = Find("IDC_DeleteButton", true) as Button;
            searchButton = Find("IDC_SearchButton", true) as Button;

            // мҡ°нҒҙлҰӯ л©”лүҙ лЎңл”©
            // ContextMenu лЎңл”©н•  л•ҢлҠ” л¬ҙмЎ°кұҙ NativeлЎң л§Ңл“Өм–ҙлӮј кІғ!
            contextMenu = HncFinderApp.ControlEngine.ContextMenuManager.Load("IDC_ListView", false);
            // Both context menus are loaded once here. ChangeContextMenu later reloads
            // headerContextMenu according to the tab.
            headerContextMenu = HncFinderApp.ControlEngine.ContextMenuManager.Load("IDC_ListViewHeader", false);

            // ListViewм—җ мқҙлІӨнҠё л“ұлЎқ
            fileListView = Find("IDC_FileListView", true) as Widgets.ListView;
            // Unlike docListView and totalListView, the file and folder lists get no single-click
            // handler, so clicking them never fills the preview.
            if (fileListView != null)
            {
                fileListView.ItemDbClicked += new RoutedEventHandler(listView_ItemDbClicked);
                fileListView.HeaderClicked += new RoutedEventHandler(ListView_HeaderClicked);
            }

            folderListView = Find("IDC_FolderListView", true) as Widgets.ListView;
            if (folderListView != null)
            {
                folderListView.ItemDbClicked += new RoutedEventHandler(listView_ItemDbClicked);
                folderListView.HeaderClicked += new RoutedEventHandler(ListView_HeaderClicked);
            }

            docListView = Find("IDC_DocListView", true) as Widgets.ListView;
            if (docListView != null)
            {
                docListView.ItemClicked += new RoutedEventHandler(listView_ItemClicked);
                docListView.ItemDbClicked += new RoutedEventHandler(listView_ItemDbClicked);
                docListView.HeaderClicked += new RoutedEventHandler(ListView_HeaderClicked);
            }

            totalListView = Find("IDC_TotalListView", true) as Widgets.ListView;
            // The total list becomes the starting CurListView only when the row context menu also
            // loaded; otherwise CurListView stays null and the guards in the methods below turn
            // them into no-ops.
            if (totalListView != null && contextMenu != null)
            {
                totalListView.ItemClicked += new RoutedEventHandler(listView_ItemClicked);
                totalListView.ItemDbClicked += new RoutedEventHandler(listView_ItemDbClicked);
                totalListView.HeaderClicked += new RoutedEventHandler(ListView_HeaderClicked);

                CurListView = totalListView;
            }

            searchCombo = Find("IDC_SearchCombo", true) as Widgets.Combo;
            if (searchCombo != null)
            {
                searchCombo.TextChanged += new System.Windows.Controls.TextChangedEventHandler(searchCombo_TextChanged);
                searchCombo.EditGotFocused += new RoutedEventHandler(searchCombo_EditGotFocused);
                searchCombo.EditLostFocused += new RoutedEventHandler(searchCombo_EditLostFocused);
                searchCombo.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(searchCombo_PreviewKeyDown);
            }

            list = Find("IDC_FolderList", true) as Widgets.List;
            if (list != null)
            {
                list.Commanding += new EventHandler(list_Commanding);
            }

            tab = Find("IDC_Tab", true) as Widgets.Tab;
            if (tab != null)
            {
                tab.Commanding += new EventHandler(tab_Commanding);
            }

            previewEdit = Find("IDC_PreviewEdit", true) as Widgets.ITextEditable;

            // Saved folders, oldest first as they were added, and saved search keywords
            List<string> folders = HncFinderApp.RecentManager.GetIndexedFolderDirList();
            // Walks the saved folders from the last entry to the first. Each one is added to the
            // folder list and also registered with the search proxy, so the proxy's path set
            // matches what the list shows.
            if (list != null && folders != null)
            {
                for (int i = folders.Count - 1; i >= 0; i--)
                {
                    list.AddItem(new Data(folders[i], null, null));
                    HncFinderApp.Instance.FinderManagerProxy.AddPath(folders[i]);
                }
            }

            List<string> keywords = HncFinderApp.RecentManager.GetSearchKeywordList();
            // Saved keywords are appended in stored order, so the first stored keyword ends up as
            // the first combo item.
            if (searchCombo != null && keywords != null)
            {
                foreach (string keyword in keywords)
                    searchCombo.InsertItem(searchCombo.ItemsCount, new Data(keyword));
            }

            // The button states depend on the folder list contents loaded just above, so these
            // calls have to come after the loop.
            UpdateIndexButton();
            UpdateDeleteButton();

            // н„ҙ лӘЁл“ңмҷҖ кІҖмғү мҠӨн…Ңмқҙм§Җ м„Өм •
            CurTab = TabType.TotalTab;
            IsSearched = false;
            IsSearching = false;

            // лҰ¬мҠӨнҠё н—ӨлҚ” м„Өм •
            UpdateListView();

            return false;
        }

        // кҙҖлҰ¬мһҗ к¶Ңн•ңмқҙ м—Ҷмқ„ лҢҖ ListViewмқҳ Headerк°Җ нҖҙлӢӨмҡҙ л©”лүҙлЎң ліҖкІҪлҗҳлҠ” л¬ём ңлҘј н•ҙкІ°н•ҳкё° мң„н•ҙ
        // ListViewмқҳ н—ӨлҚ”лҘј мғқм„ұн•ҙмЈјлҠ” л©”мҶҢл“ң мһ…лӢҲлӢӨ.
        private void UpdateListView()
        {
            // Does nothing unless all four lists were found, so the headers are set for all of the
            // tabs or for none of them.
            if (docListView == null || totalListView == null || fileListView == null || folderListView == null) return;

            SetListViewHeader((int)TabType.TotalTab, totalListView);
            SetListViewHeader((int)TabType.DocTab, docListView);
            SetListViewHeader((int)TabType.FileTab, fileListView);
            SetListViewHeader((int)TabType.FolderTab, folderListView);

            ChangeContextMenu();
        }

        private void SetListViewHeader(int tabType, Widgets.ListView listView)
        {
            if (listView == null) return;

            // The stored list holds one entry per ListViewHeader value, in enum order, and each
            // entry is parsed with bool.Parse. A true entry means the column is visible.
            List<string> col = HncFinderApp.RecentManager.GetHeaderVisibilityList(tabType);
            if (col == null)
                return;

            // The folder tab always hides size, format and author, whatever was stored. For this
            // tab the list needs at least five entries.
            if (tabType == (int)TabType.FolderTab)
            {
                col[(int)ListViewHeader.size] = "false";
                col[(int)ListViewHeader.foramt] = "false";
                col[(int)ListViewHeader.author] = "false";
            }

            // HideColumn takes "hidden", so each stored visibility flag is inverted. For example,
            // "false" at index 1 hides the size column.
            for (int i = 0; i < col.Count; i++)
                listView.HideColumn(i, !bool.Parse(col[i]));
        }

        private void SetVisibilityList(int tabType, Widgets.ListView listView)
        {
            if (listView == null) return;

            // Writes the current visibility back in the same enum order that SetListViewHeader
            // reads, as the strings bool.ToString produces.
            List<string> col = new List<string>();
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.name)).ToString());
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.size)).ToString());
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.foramt)).ToString());
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.date)).ToString());
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.author)).ToString());
            col.Add((!listView.IsHiddenColumn((int)ListViewHeader.path)).ToString());

            HncFinderApp.RecentManager.SetHeaderVisibilityList(tabType, col);
        }

        /// <summary>
        /// Turns a position in the displayed, sorted order into that row's position in the
        /// DataTable's own Rows collection. For example, with rows A, B, C stored in that order and
        /// sorted descending as C, B, A, a selected index of 0 picks C and returns 2.
        /// </summary>
        private int GetSelectedDataRowColIndex(int selectedIndex)
        {
            // A negative index (no selection) is returned unchanged.
            if (selectedIndex < 0 || CurListView == null)
                return selectedIndex;

            DataTable dataTable = CurListView.dataTable;
            // Select with the view's current Sort string gives the rows in the same order as the
            // list shows them.
            DataRow[] rows = dataTable.Select(null, dataTable.DefaultView.Sort);
            if (rows == null)
                return -1;

            DataRow selectedRow = rows[selectedIndex];
            if (selectedRow == null)
                return -1;

            DataRowCollection tableRows = dataTable.Rows;
            if (tableRows == null)
                return -1;

            return tableRows.IndexOf(selectedRow);
        }

        // н—ӨлҚ” лӮҙмҡ©мқ„ м •л ¬н•ҳлҠ” н•ЁмҲҳмһ…лӢҲлӢӨ.
        // headerColumnText : н—ӨлҚ” м»¬лҹјмқҳ н…ҚмҠӨнҠё - мқҙлҰ„, нҒ¬кё°, нҳ•мӢқ л“ұ
        public void SortHeaderColumn(string headerColumnText)
        {
            // Sorts CurListView by the clicked column and keeps the same row selected after the
            // order changes.
            if (CurListView == null || string.IsNullOrEmpty(headerColumnText))
                return;

            ObservableCollection<ListViewHeaderData> Header = CurListView.Header;
            if (Header == null)
                return;

            // header кҙҖл Ём •ліҙ мҲҳм§‘ мҲҳм§‘
            int headerIndex = 0;
            // Finds the header whose caption matches the clicked text. If no caption matches, or
            // that header has no binding name, there is nothing to sort by.
            for (; headerIndex < Header.Count; ++headerIndex)
			{
				if (Header[headerIndex].Caption.Equals(headerColumnText))
					break;
			}
			if (headerIndex == Header.Count) return;
            if (Header[headerIndex].BindingName == null || string.IsNullOrEmpty(Header[headerIndex].BindingName)) return;

			// DataTableмҡ”мҶҢмқ„ м •л ¬н•ҳкё° мң„н•ҙ мҷёл¶Җм—җм„ң DataTableмқ„ к°Җм ёмҳҙ
			DataTable dataTable = CurListView.dataTable;
			if (dataTable == null)
				return;

			// dataTableмқҳ IndexColк°Җ м•„лӢҲкі  Visual controlмқҳ dataTable к°қмІҙмһ…лӢҲлӢӨ.
			DataView view = dataTable.DefaultView;
			if (view == null)
				return;

			// The selected row is taken under the old sort order before the sort changes, because
			// afterwards the same index would point at a different row.
			int selectedIndex = CurListView.SelectedIndex;
			DataRow[] rows = null;

			// мҡ°м„  м„ нғқлҗң нҢҢмқј м •ліҙлҘј л„ҳкІЁл‘Ҝ
			DataRow selectedRow = null;
			if (selectedIndex != -1)
			{
				rows = CurListView.dataTable.Select(null, view.Sort);
				selectedRow = (rows != null) ? rows[selectedIndex] : null;
			}

			// The selection is cleared before Sort is changed and restored afterwards.
			CurListView.SelectedIndex = -1;

			// The direction flips based on whether the current Sort string contains "ASC" at all,
			// whichever column it names. For example, with Sort "Name ASC", clicking Size gives
			// "Size DESC". With an empty Sort, clicking Size gives "Size ASC".
			string sorting = view.Sort;

			//  м •л ¬
			if (sorting.Contains("ASC"))
				view.Sort = string.Format("{0} DESC", Header[headerIndex].BindingName);
			else
				view.Sort = string.Format("{0} ASC", Header[headerIndex].BindingName);

			// м •л ¬лҗң ListViewмқҳ м„ нғқлҗң мқёлҚұмҠӨлҘј м—…лҚ°мқҙнҠё
			rows = CurListView.dataTable.Select(null, view.Sort);
			if (rows == null) return;

			int index = -1;
			for (int i = 0; i < rows.Count(); ++i)
			{
				DataRow targetRow = rows[i];
				if (selectedRow != null)
				{
					if (targetRow == selectedRow)
						index = i;
				}
			}
			CurListView.SelectedIndex = index;
        }

        // isFolder : нҸҙлҚ”мқёк°Җ
        // return : м„ұкіө м—¬л¶Җ
        public bool OpenFileOrFolder(bool isFolder)
        {
            // Opens the selected row's path through the shell, either the path itself or the
            // folder that PathUtil.ParseFolderName derives from it when isFolder is true.
            if (CurListView == null || CurListView.SelectedIndex == -1)
                return false;

            ObservableCollection<ListViewHeaderData> Header = CurListView.Header;

            int headerIndex = 0;
            // The path column is found by comparing captions with the localized IDS_Directory
            // string, so this only works while that string matches the header caption.
            for (; headerIndex < Header.Count; ++headerIndex)
            {
                if (Header[headerIndex].Caption.Equals(HncFinderApp.StringManager.GetString("IDS_Directory")))
                    break;
            }
            if (headerIndex == Header.Count)
                return false;

            DataTable dataTable = CurListView.dataTable;
            if (dataTable == null)
                return false;

            // The row is read in displayed order. The row count and item count checks make sure
            // that the selected index and the header index both line up with the data.
            DataRow[] rows = dataTable.Select(null, dataTable.DefaultView.Sort);
            if (rows == null || rows.Count() != CurListView.RowCount)
                return false;

            object[] row = rows[CurListView.SelectedIndex].ItemArray;
            if (row == null || row.Count() != Header.Count)
                return false;

            string path = row[headerIndex].ToString();
            if (string.IsNullOrEmpty(path))
                return false;

            if (isFolder)
                path = Hnc.Util.PathUtil.ParseFolderName(path);

            if (string.IsNullOrEmpty(path))
                return false;

            // Hands the path to the Win32 ShellExecute "open" verb, so a file opens in its
            // associated program and a folder opens in a window. The method returns true once the
            // call is made, without looking at its result.
            NativeMethods.ShellExecute(IntPtr.Zero, "open", path, null, null, NativeMethods.ShowCommands.SW_SHOWNORMAL);

            return true;
        }

        public void ChangeContextMenu()
        {
            // Rebuilds both context menus for the current tab and attaches them to CurListView.
            if (contextMenu == null || headerContextMenu == null || CurListView == null) return;

            // On the folder tab, the row menu hides "OpenFolder", and the header menu is loaded
            // from a separate id that this tab uses.
            if (CurTab == TabType.FolderTab)
            {
                contextMenu.HideCommandItem("OpenFolder", true);
                headerContextMenu = HncFinderApp.ControlEngine.ContextMenuManager.Load("IDC_FolderTabHeader", false);
            }
            else
            {
                contextMenu.HideCommandItem("OpenFolder", false);
                headerContextMenu = HncFinderApp.ControlEngine.ContextMenuManager.Load("IDC_ListViewHeader", false);
            }

            // л©”лүҙ н•ӯлӘ© мЈјмқҳмӮ¬н•ӯ : н•ӯлӘ©мқҳ кіөл°ұ л¬ёмһҗ!
            contextMenu.HideCommandItem("SortName", CurListView.IsHiddenColumn((int)ListViewHeader.name) ?? false);
            headerContextMenu.CheckCommandItem("HeaderName", true);
            contextMenu.HideCommandItem("SortSize", CurListView.IsHiddenColumn((int)ListViewHeader.size) ?? false);
            headerContextMenu.CheckCommandItem("HeaderSize", !(CurListView.IsHiddenColumn((int)ListViewHeader.size) ?? false));
            contextMenu.HideCommandItem("SortType", CurListView.IsHiddenColumn((int)ListViewHeader.foramt) ?? false);
            headerContextMenu.CheckCommandItem("HeaderType", !(CurListView.IsHiddenColumn((int)ListViewHeader.foramt) ?? false));
            contextMenu.HideCommandItem("SortDate", CurListView.IsHiddenColumn((int)ListViewHeader.date) ?? false);
            headerContextMenu.CheckCommandItem("HeaderDate", !(CurListView.IsHiddenColumn((int)ListViewHeader.date) ?? false));
            contextMenu.HideCommandItem("SortAuthor", CurListView.IsHiddenColumn((int)ListViewHeader.author) ?? false);
            headerContextMenu.CheckCommandItem("HeaderAuthor", !(CurListView.IsHiddenColumn((int)ListViewHeader.author) ?? false));
            contextMenu.HideCommandItem("SortDir", CurListView.IsHiddenColumn((int)ListViewHeader.path) ?? false);
            headerContextMenu.CheckCommandItem("HeaderDir", !(CurListView.IsHiddenColumn((int)ListViewHeader.path) ?? false));

            CurListView.SetContextMenu(contextMenu);
            CurListView.SetHeaderContextMenu(headerContextMenu);

            // The header menu was reloaded above, so the row menu's sort check mark is refreshed
            // here as well.
            UpdateSortContextMenu();
        }

        public void SetHeaderVisibility()
        {
            // Saves the visibility of all four lists, and saves nothing unless all four were
            // found.
            if (docListView == null || totalListView == null || fileListView == null || folderListView == null) return;

            SetVisibilityList((int)TabType.TotalTab, totalListView);
            SetVisibilityList((int)TabType.DocTab, docListView);
            SetVisibilityList((int)TabType.FileTab, fileListView);
            SetVisibilityList((int)TabType.FolderTab, folderListView);
        }

        public void UpdateDeleteButton()
        {
            if (deleteButton == null || list == null) return;
            // Delete is enabled only while at least one folder in the list is selected.
            deleteButton.IsEnabled = list.SelectedIndexes.Count != 0;
        }

        public void UpdateIndexButton()
        {
            if (indexButton == null || list == null) return;
            // Indexing is enabled only while the folder list has at least one entry.
            indexButton.IsEnabled = list.ItemsCount != 0;
        }

        public void UpdateOpenFileFolderButton()
        {
            if (CurListView == null || openFileButton == null || openFolderButton == null) return;
            // Both open buttons depend only on whether the active list has a selection.
            openFileButton.IsEnabled = CurListView.SelectedIndex != -1;
            openFolderButton.IsEnabled = CurListView.SelectedIndex != -1;
        }

        public void UpdateStatus(string statusText)
        {
            // An empty or null status text leaves the current label unchanged.
            if (string.IsNullOrEmpty(statusText)) return;

            Label label = HncFinderApp.FrameManager.CurrentFrame.Find("IDC_Status", true) as Label;
            if (label == null) return;

            label.Caption = statusText;
        }

        public void ShowSearchData()
        {
            // Does nothing unless a search has been requested by setting IsSearching. It is also
            // wired to the progress dialog's ShowSearchData event.
            if (IsSearching == false) return;
            if (searchCombo == null || list == null || totalListView == null || docListView == null || fileListView == null || folderListView == null || previewEdit == null) return;

            // мһ…л ҘлҸј мһҲлҚҳ кІҖмғү нҢЁн„ҙмқ„ мӢӨн–ү
            // UIм—җ мһҲлҚҳ н…ҚмҠӨнҠёмҷҖ DBм—җм„ң л¶Ҳлҹ¬мҳӨлҠ” н…ҚмҠӨнҠёлҠ” м„ңлЎң лӢӨлҘҙкё°л•Ңл¬ём—җ
            //мқҙм„ м—” UIм—җм„ңл§Ң м“°кі лӢӨмӢң м„ңм№ҳн• л•Ң DBм—җм„ң л¶Ҳлҹ¬мҳЁ лҚ°мқҙн„°лҘј searchPatternм—җ м“°лҸ„лЎқ н• к»ҳмҡ”

            #region лҰ¬мҠӨнҠём—җ н‘ңмӢңн•  н…ҚмҠӨнҠё кІҖмғү нҢЁн„ҙ
            string searchPattern = searchCombo.Text;
            if (string.IsNullOrEmpty(searchPattern))
                return;

            string beforePattern = searchPattern;

            // кІҖмғү нҢЁн„ҙ н—Ҳмҡ© кёёмқҙм—җ л§һм¶° Trim
            searchPattern = searchPattern.Trim();
            // The check uses the trimmed length, which must be from 2 to 20 characters. For
            // example, " a " trims to "a", fails the check and shows a warning.
            if (searchPattern.Length < 2 || searchPattern.Length > 20)
            {
                HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_NeedSearchWord");
                return;
            }

            // Moves the pattern to the front of the combo's history, removing an existing copy
            // first, so each pattern appears only once.
            int index = searchCombo.FindString(searchPattern);
            if (index != -1)
                searchCombo.RemoveItemAt(index);
            searchCombo.InsertItem(0, new Data(searchPattern));

            // Puts back the untrimmed text the user typed, since inserting items may change the
            // box text.
            searchCombo.Text = beforePattern;
            #endregion

            IntPtr hwnd = HncFinderApp.FrameManager.CurrentFrame.GetWindowHandle();
            // The search runs with the current tab and the frame's window handle. The results are
            // read back below through GetResultList.
            HncFinderApp.Instance.FinderManagerProxy.Search(searchPattern, (int)CurTab, hwnd);

            // мҙҲкё°нҷ”
            previewEdit.Text = "";
            totalListView.Clear();
            docListView.Clear();
            fileListView.Clear();
            folderListView.Clear();
            IsSearched = false;

            // кІҖмғү кІ°кіј re-Load
            List<string> fileName = new List<string>();
            List<string> fileWriteTime = new List<string>();
            List<string> dirPath = new List<string>();
            List<string> formatType = new List<string>();
            List<string> fileSize = new List<string>();
            List<string> author = new List<string>();
            List<string> filePath = new List<string>();
            List<IntPtr> fileIcon = new List<IntPtr>();

            // нҶ н”Ҫ л¬ём„ң
            HncFinderApp.Instance.FinderManagerProxy.GetResultList((int)TabType.TotalTab, fileName, fileSize, formatType, author, dirPath, filePath, fileWriteTime, fileIcon);

            for (int i = 0; i < fileName.Count; ++i)
            {
                string name = fileName[i];
                string writeTime = fileWriteTime[i];
                string path = filePath[i];
                string dir = dirPath[i];
                string size = fileSize[i];
                string authorName = author[i];
                string type = formatType[i];
                IntPtr extractedIcon = fileIcon[i];

                // A row is added only when all of its text fields are present. Rows with any null
                // field are skipped silently.
                if (name != null && writeTime != null && path != null && dir != null && size != null && authorName != null && type != null)
                {
                    Hnc.Controls.Image icon = Hnc.Controls.Image.CreateFromTransparentHBitmap(HncFinderApp.ControlEngine, extractedIcon);
                    string toolTip = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}\n{6}: {7}",
                        HncFinderApp.StringManager.GetString("IDS_FindResultName"), name,
                        HncFinderApp.StringManager.GetString("IDS_Size"), size,
                        HncFinderApp.StringManager.GetString("IDS_FileFotmat"), type,
                        HncFinderApp.StringManager.GetString("IDS_DateModified"), writeTime);

                    // The name cell carries the tooltip text, the icon built from the returned
                    // bitmap handle, and the directory as the fourth value.
                    totalListView.AddRow(new ToolTipData(toolTip, name, icon, dir),
                                          size,
                                          type,
                                          writeTime,
                                          authorName,
                                          path);
                }
            }

            // л¬ём„ңнғӯ
            fileName.Clear();
            fileWriteTime.Clear();
            dirPath.Clear();
            formatType.Clear();
            fileSize.Clear();
            author.Clear();
            filePath.Clear();
            fileIcon.Clear();

            HncFinderApp.Instance.FinderManagerProxy.GetResultList((int)TabType.DocTab, fileName, fileSize, formatType, author, dirPath, filePath, fileWriteTime, fileIcon);
            for (int i = 0; i < fileName.Count; ++i)
            {
                string name = fileName[i];
                string writeTime = fileWriteTime[i];
                string path = filePath[i];
                string dir = dirPath[i];
                string size = fileSize[i];
                string authorName = author[i];
                string type = formatType[i];
                IntPtr extractedIcon = fileIcon[i];

                if (name != null && writeTime != null && path != null && dir != null && size != null && authorName != null && type != null)
                {
                    Hnc.Controls.Image icon = Hnc.Controls.Image.CreateFromTransparentHBitmap(HncFinderApp.ControlEngine, extractedIcon);
                    string toolTip = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}\n{6}: {7}",
                        HncFinderApp.StringManager.GetString("IDS_FindResultName"), name,
                        HncFinderApp.StringManager.GetString("IDS_Size"), size,
                        HncFinderApp.StringManager.GetString("IDS_FileFotmat"), type,
                        HncFinderApp.StringManager.GetString("IDS_DateModified"), writeTime);
                    docListView.AddRow(new ToolTipData(toolTip, name, icon, dir),
                   size,
                   type,
                   writeTime,
                   authorName,
                   path);
                }
            }

            // нҢҢмқј нғӯ
            fileName.Clear();
            fileWriteTime.Clear();
            dirPath.Clear();
            formatType.Clear();
            fileSize.Clear();
            author.Clear();
            filePath.Clear();
            fileIcon.Clear();

            // The file and folder tabs do not read dirPath, so rows are not filtered on it, and
            // the name cell is given a null directory.
            HncFinderApp.Instance.FinderManagerProxy.GetResultList((int)TabType.FileTab, fileName, fileSize, formatType, author, dirPath, filePath, fileWriteTime, fileIcon);
            for (int i = 0; i < fileName.Count; ++i)
            {
                string name = fileName[i];
                string writeTime = fileWriteTime[i];
                string path = filePath[i];
                string size = fileSize[i];
                string authorName = author[i];
                string type = formatType[i];
                IntPtr extractedIcon = fileIcon[i];

                if (name != null && writeTime != null && path != null && size != null && authorName != null && type != null)
                {
                    Hnc.Controls.Image icon = Hnc.Controls.Image.CreateFromTransparentHBitmap(HncFinderApp.ControlEngine, extractedIcon);
                    string toolTip = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}\n{6}: {7}",
                        HncFinderApp.StringManager.GetString("IDS_FindResultName"), name,
                        HncFinderApp.StringManager.GetString("IDS_Size"), size,
                        HncFinderApp.StringManager.GetString("IDS_FileFotmat"), type,
                        HncFinderApp.StringManager.GetString("IDS_DateModified"), writeTime);
                    fileListView.AddRow(new ToolTipData(toolTip, name, icon, null),
                   size,
                   type,
                   writeTime,
                   authorName,
                   path);                }
            }

            // нҸҙлҚ” нғӯ
            fileName.Clear();
            fileWriteTime.Clear();
            dirPath.Clear();
            formatType.Clear();
            fileSize.Clear();
            author.Clear();
            filePath.Clear();
            fileIcon.Clear();

            HncFinderApp.Instance.FinderManagerProxy.GetResultList((int)TabType.FolderTab, fileName, fileSize, formatType, author, dirPath, filePath, fileWriteTime, fileIcon);
            for (int i = 0; i < fileName.Count; ++i)
            {
                string name = fileName[i];
                string writeTime = fileWriteTime[i];
                string path = filePath[i];
                string size = fileSize[i];
                string authorName = author[i];
                string type = formatType[i];
                IntPtr extractedIcon = fileIcon[i];
                if (name != null && writeTime != null && path != null && size != null && authorName != null && type != null)
                {
                    Hnc.Controls.Image icon = Hnc.Controls.Image.CreateFromTransparentHBitmap(HncFinderApp.ControlEngine, extractedIcon);
                    string toolTip = string.Format("{0}: {1}\n{2}: {3}\n{4}: {5}\n{6}: {7}",
                        HncFinderApp.StringManager.GetString("IDS_FindResultName"), name,
                        HncFinderApp.StringManager.GetString("IDS_Size"), size,
                        HncFinderApp.StringManager.GetString("IDS_FileFotmat"), type,
                        HncFinderApp.StringManager.GetString("IDS_DateModified"), writeTime);
                    folderListView.AddRow(new ToolTipData(toolTip, name, icon, null),
                       size,
                       type,
                       writeTime,
                       authorName,
                       path);
                }
            }

            string status = string.Empty;
            // Whether any results were found is judged from the total list only.
            if (totalListView.RowCount == 0)
            {
                status = HncFinderApp.StringManager.GetString("IDS_StatusResultZero");
            }
            else
            {
                status = HncFinderApp.StringManager.GetString("IDS_StatusCompletingSearch");
            }
            UpdateStatus(status);

            // Once the lists are filled, the state flips to searched and not searching, which
            // tab_Commanding then uses to show a row count.
            IsSearched = true;
            IsSearching = false;

            UpdateOpenFileFolderButton();
        }

        /// ==============================================================
        /// Index
        public void Index(bool isConfirmed)
        {
            // Asks for confirmation unless the caller already has it, then opens the progress
            // dialog for a normal (not re-) index. With no folders it only shows a warning.
            if (list == null)
                return;

            if (list.ItemsCount == 0)
            {
                HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_NotExistFolder");
                return;
            }

            if (!isConfirmed)
            {
                // When the confirmation dialog returns 2, indexing does not start.
                int result = HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_IndexingAddingFolder", "IDS_AppName", 1);
                if (result == 2)
                {
                    return;
                }
            }

            ShowProgressDlg(false);
        }

        /// ==============================================================
        /// ReIndex
        public void ShowProgressDlg(bool isReIndexing)
        {
            // For a re-index, the proxy is flushed first. If the flush fails, a warning is shown
            // and no dialog opens.
            if (isReIndexing)
            {
                if (!HncFinderApp.Instance.FinderManagerProxy.FlushForReIndex())
                {
                    HncFinderApp.ControlEngine.Framework.WarningMessageUsingKey("IDS_DeleteError");
                    return;
                }
            }

            // The dialog drives the indexing and calls back into this view through the three
            // events wired below: before indexing, after indexing and to show search data.
            HncFinderProgressDlg hncFinderProgressDlg = new HncFinderProgressDlg(HncFinderApp.ControlEngine);
            hncFinderProgressDlg.ChangeToIndexing += new Action(ChangeToIndexing);
            hncFinderProgressDlg.ChangeToIndexingFinished += new Action(ChangeToIndexingFinished);
            hncFinderProgressDlg.ShowSearchData += new Action(ShowSearchData);
            hncFinderProgressDlg.Show();
        }

        public void ChangeToIndexing()
        {
            // If any one of these widgets is missing, none of them is disabled and the status is
            // left as it was.
            if (indexButton == null || reIndexButton == null || openFileButton == null || openFolderButton == null || exitButton == null
                || addButton == null || deleteButton == null
                || searchButton == null || searchCombo == null || list == null || tab == null)
                return;

            indexButton.IsEnabled = false;
            reIndexButton.IsEnabled = false;
            openFileButton.IsEnabled = false;
            openFolderButton.IsEnabled = false;
            exitButton.IsEnabled = false;

            addButton.IsEnabled = false;
            deleteButton.IsEnabled = false;
            searchButton.IsEnabled = false;
            searchCombo.IsEnabled = false;
            list.IsEnabled = false;
            tab.IsEnabled = false;

            UpdateStatus(HncFinderApp.StringManager.GetString("IDS_StatusIndexing"));
        }

        /// <summary>
        /// Re-enables the controls that ChangeToIndexing turned off, then narrows them again to the
        /// current state.
        /// </summary>
        public void ChangeToIndexingFinished()
        {
            if (indexButton == null || reIndexButton == null || openFileButton == null || openFolderButton == null || exitButton == null
                || addButton == null || deleteButton == null
                || searchButton == null || searchCombo == null || list == null || tab == null)
                return;

            indexButton.IsEnabled = true;
            reIndexButton.IsEnabled = true;
            openFileButton.IsEnabled = true;
            openFolderButton.IsEnabled = true;
            exitButton.IsEnabled = true;
            addButton.IsEnabled = true;
            // Delete and the two open buttons are enabled here in bulk, and then
            // UpdateDeleteButton and UpdateOpenFileFolderButton below set them back according to
            // the current selections.
            deleteButton.IsEnabled = true;

            // The search button is enabled only when the search box has text, which matches what
            // searchCombo_TextChanged does.
            searchButton.IsEnabled = !string.IsNullOrEmpty(searchCombo.Text);
            searchCombo.IsEnabled = true;
            list.IsEnabled = true;
            tab.IsEnabled = true;

            UpdateDeleteButton();

            UpdateStatus(HncFinderApp.StringManager.GetString("IDS_StatusWaiting"));

            UpdateOpenFileFolderButton();

            searchCombo.Focus();
        }

        /// <summary>
        /// Checks the sort menu item whose caption matches the column named in the current Sort
        /// string.
        /// </summary>
        public void UpdateSortContextMenu()
        {
            if (contextMenu == null || CurListView == null)
                return;

            DataTable dataTable = CurListView.dataTable;
            if (dataTable == null)
                return;

            DataView view = dataTable.DefaultView;
            if (view == null)
                return;

            // The previous check mark is cleared first, so if no new item is found, no item stays
            // checked.
            if (CurSortMenuItem != null)
                CurSortMenuItem.IsChecked = false;

            string sorting = view.Sort;
            if (string.IsNullOrEmpty(sorting))
                return;

            // The method expects the form "Binding ASC" or "Binding DESC". Any Sort string with
            // more than two space-separated parts is ignored.
            string[] sortInfo = sorting.Split(' ');
            if (sortInfo.Count() > 2)
                return;

            ObservableCollection<ListViewHeaderData> Header = CurListView.Header;
            if (Header == null)
                return;

            int sortIndex = 0;
            for (; sortIndex < Header.Count; ++sortIndex)
            {
                if (Header[sortIndex].BindingName.Equals(sortInfo[0]))
                    break;
            }
            if (sortIndex == Header.Count)
                return;

            // The menu item is matched by the header caption under the IDC_Sort submenu, so the
            // captions must be the same in both places.
            Widgets.MenuItemBase parentsMenuItem = contextMenu.FindMenuItem("IDC_Sort", false);
            if (parentsMenuItem == null || string.IsNullOrEmpty(Header[sortIndex].Caption))
                return;

            Widgets.MenuItemBase targetMenuItem = parentsMenuItem.FindByCaption(Header[sortIndex].Caption);
            if (targetMenuItem == null)
                return;

            CurSortMenuItem = targetMenuItem;
            CurSortMenuItem.IsChecked = true;
        }
        #endregion

        #region Widget н•ЁмҲҳ н•ЁмҲҳ
        //  н—Өл“ңм»ЁнҠёлЎӨ

        // лІ„нҠј м»ЁнҠёлЎӨмқҳ SubClass н•ЁмҲҳ мһ…лӢҲлӢӨ.
        // лӘЁл“  мқҙлІӨнҠё н•ЁмҲҳлҠ” нҺёмқҳм„ұмқ„ мң„н•ҙ м—¬кё°м—җ н•ЁмҲҳлҘј л§Ңл“ӯлӢҲлӢӨ.

        private void searchCombo_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Passes keys from the search box to the frame window's mnemonic handling.
            if(HncFinderApp.Instance.FrameWindow != null)
                HncFinderApp.Instance.FrameWindow.ProcessMnemonicForKeyDown(sender, e);
        }

        private void searchCombo_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            ITextEditable te = sender as ITextEditable;
            if (te == null) return;
            if (searchButton == null) return;

            // Uses the text being edited rather than the committed combo text, so the button
            // follows each keystroke.
            string str = (te as Widgets.Combo).EditingText;
            searchButton.IsEnabled = !string.IsNullOrEmpty(str);
        }

        private void list_Commanding(object sender, EventArgs e)
        {
            UpdateDeleteButton();
        }

        // нғӯ м»ЁнҠёлЎӨмқҳ Commanding н•ЁмҲҳ мһ…лӢҲлӢӨ.
        private void tab_Commanding(object sender, EventArgs e)
        {
            ISelectEditable se = sender as ISelectEditable;
            if (se == null) return;

            if (docListView == null || fileListView == null || folderListView == null || totalListView == null || previewEdit == null) return;

            // The tab's selected index is cast straight to TabType, so the tab order must match
            // the enum values. Any value outside the named cases falls back to the total list.
            CurTab = (TabType)se.SelectedIndex;
            switch (CurTab)
            {
                case TabType.DocTab:
                    CurListView = docListView;
                    break;

                case TabType.FileTab:
                    CurListView = fileListView;
                    break;

                case TabType.FolderTab:
                    CurListView = folderListView;
                    break;

                case TabType.TotalTab:
                default:
                    CurListView = totalListView;
                    break;
            }

            // л©”лүҙ н•ӯлӘ© ліҖкІҪ
            ChangeContextMenu();

            // The preview is refreshed for the total and document tabs only. The row index is
            // mapped to storage order before it goes to the proxy.
            if (CurListView.SelectedIndex != -1)
            {
                if (CurTab == TabType.TotalTab || CurTab == TabType.DocTab)
                {
                    string text = HncFinderApp.Instance.FinderManagerProxy.GetPreviewData((int)CurTab, GetSelectedDataRowColIndex(CurListView.SelectedIndex));
                    if (text == null) return;
                    previewEdit.Text = text;
                }
            }

            // н…Ңмқҙлё” ліҖкІҪ мӢң мғҒнғң н‘ңмӢңмӨ„ ліҖкІҪ
            string status = string.Empty;
            // Before any search has finished, the status shows whether the proxy's result thread
            // is still running. After a search, it shows the row count of the active list,
            // formatted "n0" (12345 shows as "12,345" in an en-US culture).
            if (!IsSearched)
            {
                if (HncFinderApp.Instance.FinderManagerProxy.IsResultThreadStateOn())
                {
                    status = HncFinderApp.StringManager.GetString("IDS_StatusCompletingSearch");
                }
                else
                {
                    status = HncFinderApp.StringManager.GetString("IDS_StatusWaiting");
                }
            }
            else
            {
                status = string.Format(HncFinderApp.StringManager.GetString("IDS_StatusComplete"), CurListView.RowCount.ToString("n0"));
            }
            UpdateStatus(status);
            UpdateOpenFileFolderButton();
        }

        private void listView_ItemClicked(object sender, RoutedEventArgs e)
        {
            if (previewEdit == null) return;

            Widgets.ListView list = sender as Widgets.ListView;
            if (list == null || list.SelectedIndex == -1) return;

            // The preview is requested with CurTab, not with the tab of the list that raised the
            // event. Only the document and total lists subscribe to this handler.
            string previewData = HncFinderApp.Instance.FinderManagerProxy.GetPreviewData((int)CurTab, GetSelectedDataRowColIndex(list.SelectedIndex));
            if (previewData == null) return;
            previewEdit.Text = previewData;

            UpdateOpenFileFolderButton();
        }

        private void listView_ItemDbClicked(object sender, RoutedEventArgs e)
        {
            // A double-click opens the row's own path, never its containing folder.
            OpenFileOrFolder(false);
        }

        private void ListView_HeaderClicked(object sender, RoutedEventArgs e)
        {
            Widgets.ListView list = sender as Widgets.ListView;
            if (list == null) return;

            string headerString = list.ClickedHeaderColumnText;
            if (string.IsNullOrEmpty(headerString)) return;

            // The sort is applied first, so that UpdateSortContextMenu reads the new Sort string.
            SortHeaderColumn(headerString);
            UpdateSortContextMenu();
        }

        private void searchCombo_EditGotFocused(object sender, System.Windows.RoutedEventArgs e)
        {
            // Application shortcuts are turned off while the search box edit has focus, and
            // searchCombo_EditLostFocused turns them back on.
            HncFinderApp.Instance.UseShortCut = false;
        }

        private void searchCombo_EditLostFocused(object sender, System.Windows.RoutedEventArgs e)
        {
            HncFinderApp.Instance.UseShortCut = true;
        }
        #endregion
    }
}

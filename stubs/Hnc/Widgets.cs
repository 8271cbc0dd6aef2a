/*
 * Stand-in for the Hnc.* UI framework's widgets: one WPF control each, default look, made from a
 * layout element (see Frame.cs). Events whose handlers read the sender are raised with the widget
 * as sender; they are kept in fields typed Delegate, so that Mono, which has no WPF, can load the
 * classes that hold widgets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;

using Hnc.Controls.Views;
using Hnc.Frame;

namespace Hnc.Controls.Widgets
{
    public interface ITextEditable
    {
        string Text { get; set; }
    }

    public interface ISelectEditable
    {
        int SelectedIndex { get; }
    }

    // A click runs its command.
    public class Button : View
    {
        internal Button(Engine engine, XElement xml)
            : this(engine, xml, new System.Windows.Controls.Button())
        {
        }

        internal Button(Engine engine, XElement xml, Control control)
            : base(engine, xml)
        {
            native = control;
            control.AddHandler(control is MenuItem ? MenuItem.ClickEvent : ButtonBase.ClickEvent, new RoutedEventHandler(Clicked));
            Caption = UxXmlLoader.Caption(engine, xml);
        }

        public virtual string Caption
        {
            get { return ((ContentControl)native).Content as string; }
            set { ((ContentControl)native).Content = value; }
        }

        public virtual bool? IsChecked { get; set; }

        protected virtual void OnClick()
        {
            RunCommand(Caption);
        }

        private void Clicked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == native)
                OnClick();
        }
    }

    public class DialogButton : Button
    {
        internal DialogButton(Engine engine, XElement xml)
            : base(engine, xml)
        {
        }

        public event EventHandler Commanding;

        protected override void OnClick()
        {
            base.OnClick();
            if (Commanding != null)
                Commanding(this, EventArgs.Empty);
        }
    }

    // A menu item; one with check="true" toggles before its command runs. Children are sub-items.
    public class MenuItemBase : Button
    {
        internal MenuItemBase(Engine engine, XElement xml)
            : base(engine, xml, new MenuItem { IsCheckable = (bool?)xml.Attribute("check") == true })
        {
            foreach (XElement element in xml.Elements())
            {
                MenuItemBase item = new MenuItemBase(engine, element);
                children.Add(item);
                Item.Items.Add(item.GetNativeImpl());
            }
        }

        public override string Caption
        {
            get { return Item.Header as string; }
            set { Item.Header = value; }
        }

        public override bool? IsChecked
        {
            get { return Item.IsChecked; }
            set { Item.IsChecked = value == true; }
        }

        private MenuItem Item
        {
            get { return (MenuItem)native; }
        }

        public MenuItemBase FindByCaption(string caption)
        {
            return children.OfType<MenuItemBase>().FirstOrDefault(item => item.Caption == caption);
        }
    }

    public class Label : View
    {
        internal Label(Engine engine, XElement xml)
            : base(engine, xml)
        {
            native = new System.Windows.Controls.Label();
            Caption = UxXmlLoader.Caption(engine, xml);
        }

        public string Caption
        {
            get { return ((System.Windows.Controls.Label)native).Content as string; }
            set { ((System.Windows.Controls.Label)native).Content = value; }
        }
    }

    public class RichEdit : View, ITextEditable
    {
        internal RichEdit(Engine engine, XElement xml)
            : base(engine, xml)
        {
            native = new TextBox { TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public string Text
        {
            get { return ((TextBox)native).Text; }
            set { ((TextBox)native).Text = value; }
        }

        public bool IsEditable
        {
            get { return !((TextBox)native).IsReadOnly; }
            set { ((TextBox)native).IsReadOnly = !value; }
        }
    }

    public class Progress : View
    {
        internal Progress(Engine engine, XElement xml)
            : base(engine, xml)
        {
            native = new ProgressBar();
        }

        public int Max
        {
            get { return (int)((ProgressBar)native).Maximum; }
            set { ((ProgressBar)native).Maximum = value; }
        }

        public int Cur
        {
            get { return (int)((ProgressBar)native).Value; }
            set { ((ProgressBar)native).Value = value; }
        }
    }

    // An editable combo whose items are Data; Enter runs its command.
    public class Combo : View, ITextEditable
    {
        private Delegate textChanged;

        internal Combo(Engine engine, XElement xml)
            : base(engine, xml)
        {
            ComboBox box = new ComboBox { IsEditable = true };
            box.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((s, e) => { if (textChanged != null) ((TextChangedEventHandler)textChanged)(this, e); }));
            box.KeyDown += (s, e) => { if (e.Key == Key.Enter) RunCommand(null); };
            native = box;
        }

        public event TextChangedEventHandler TextChanged
        {
            add { textChanged = Delegate.Combine(textChanged, value); }
            remove { textChanged = Delegate.Remove(textChanged, value); }
        }

        public event RoutedEventHandler EditGotFocused
        {
            add { Box.GotFocus += value; }
            remove { Box.GotFocus -= value; }
        }

        public event RoutedEventHandler EditLostFocused
        {
            add { Box.LostFocus += value; }
            remove { Box.LostFocus -= value; }
        }

        public event KeyEventHandler PreviewKeyDown
        {
            add { Box.PreviewKeyDown += value; }
            remove { Box.PreviewKeyDown -= value; }
        }

        private ComboBox Box
        {
            get { return (ComboBox)native; }
        }

        public int ItemsCount
        {
            get { return Box.Items.Count; }
        }

        public string Text
        {
            get { return Box.Text; }
            set { Box.Text = value; }
        }

        // The text in the edit box as it is being typed.
        public string EditingText
        {
            get
            {
                TextBox edit = Box.Template.FindName("PART_EditableTextBox", Box) as TextBox;
                return edit == null ? Box.Text : edit.Text;
            }
        }

        public Data GetItemAt(int index)
        {
            return Box.Items[index] as Data;
        }

        // The index of the item whose text is text, or -1.
        public int FindString(string text)
        {
            for (int i = 0; i < Box.Items.Count; i++)
            {
                if (Box.Items[i].ToString() == text)
                    return i;
            }
            return -1;
        }

        public void RemoveItemAt(int index)
        {
            Box.Items.RemoveAt(index);
        }

        public void InsertItem(int index, Data data)
        {
            Box.Items.Insert(index, data);
        }
    }

    // A list of Data with several selected at once; a selection change raises Commanding.
    public class List : View
    {
        internal List(Engine engine, XElement xml)
            : base(engine, xml)
        {
            ListBox box = new ListBox { SelectionMode = SelectionMode.Extended };
            box.SelectionChanged += (s, e) => { if (Commanding != null) Commanding(this, EventArgs.Empty); };
            native = box;
        }

        public event EventHandler Commanding;

        private ListBox Box
        {
            get { return (ListBox)native; }
        }

        public int ItemsCount
        {
            get { return Box.Items.Count; }
        }

        public List<int> SelectedIndexes
        {
            get { return Box.SelectedItems.Cast<object>().Select(item => Box.Items.IndexOf(item)).ToList(); }
        }

        public void AddItem(Data data)
        {
            Box.Items.Add(data);
        }

        public Data GetItemAt(int index)
        {
            return Box.Items[index] as Data;
        }

        public void RemoveItemAt(int index)
        {
            Box.Items.RemoveAt(index);
        }
    }

    // Its children are its pages, captioned by their caption. A page change raises Commanding and
    // runs its command with the tab as sender.
    public class Tab : View, ISelectEditable
    {
        internal Tab(Engine engine, XElement xml)
            : base(engine, xml)
        {
            TabControl tabs = new TabControl();
            foreach (XElement element in xml.Elements())
            {
                View page = UxXmlLoader.Build(engine, element);
                children.Add(page);
                tabs.Items.Add(new TabItem { Header = UxXmlLoader.Caption(engine, element), Content = page.GetNativeImpl() });
            }
            tabs.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != tabs)
                    return;
                if (Commanding != null)
                    Commanding(this, EventArgs.Empty);
                RunCommand(null);
            };
            native = tabs;
        }

        public event EventHandler Commanding;

        public int SelectedIndex
        {
            get { return ((TabControl)native).SelectedIndex; }
        }
    }

    public class ListViewHeaderData
    {
        public string Caption { get; set; }
        public string BindingName { get; set; }
    }

    // A grid of rows whose columns are its Header children (caption, binding). dataTable holds the
    // rows, one column per header named by its binding; the first column holds Data, shown with
    // its image and tool tip. SelectedIndex counts rows in the order shown, dataTable.DefaultView's.
    public class ListView : View
    {
        public DataTable dataTable = new DataTable();
        private readonly List<bool> hidden = new List<bool>();
        private Delegate itemClicked;
        private Delegate itemDbClicked;
        private Delegate headerClicked;

        internal ListView(Engine engine, XElement xml)
            : base(engine, xml)
        {
            Header = new ObservableCollection<ListViewHeaderData>();
            GridView grid = new GridView();
            foreach (XElement element in xml.Elements("Header"))
            {
                ListViewHeaderData header = new ListViewHeaderData { Caption = UxXmlLoader.Caption(engine, element), BindingName = (string)element.Attribute("binding") };
                Header.Add(header);
                hidden.Add(false);
                string path = "[" + header.BindingName + "]";
                GridViewColumn column = new GridViewColumn { Header = header.Caption };
                if (grid.Columns.Count == 0)
                {
                    dataTable.Columns.Add(header.BindingName, typeof(Data));
                    FrameworkElementFactory cell = new FrameworkElementFactory(typeof(StackPanel));
                    cell.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                    cell.SetBinding(FrameworkElement.ToolTipProperty, new Binding(path + ".ToolTip"));
                    FrameworkElementFactory image = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
                    image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding(path + ".Image.Source"));
                    FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
                    text.SetBinding(TextBlock.TextProperty, new Binding(path + ".Text"));
                    cell.AppendChild(image);
                    cell.AppendChild(text);
                    column.CellTemplate = new DataTemplate { VisualTree = cell };
                }
                else
                {
                    dataTable.Columns.Add(header.BindingName, typeof(string));
                    column.DisplayMemberBinding = new Binding(path);
                }
                grid.Columns.Add(column);
            }

            System.Windows.Controls.ListView list = new System.Windows.Controls.ListView { View = grid, SelectionMode = SelectionMode.Single, ItemsSource = dataTable.DefaultView };
            list.SelectionChanged += (s, e) => Raise(itemClicked, e);
            list.MouseDoubleClick += (s, e) => Raise(itemDbClicked, e);
            list.AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                GridViewColumnHeader clicked = e.OriginalSource as GridViewColumnHeader;
                if (clicked == null || clicked.Column == null)
                    return;
                ClickedHeaderColumnText = clicked.Column.Header as string;
                Raise(headerClicked, e);
            }));
            native = list;
        }

        public event RoutedEventHandler ItemClicked
        {
            add { itemClicked = Delegate.Combine(itemClicked, value); }
            remove { itemClicked = Delegate.Remove(itemClicked, value); }
        }

        public event RoutedEventHandler ItemDbClicked
        {
            add { itemDbClicked = Delegate.Combine(itemDbClicked, value); }
            remove { itemDbClicked = Delegate.Remove(itemDbClicked, value); }
        }

        public event RoutedEventHandler HeaderClicked
        {
            add { headerClicked = Delegate.Combine(headerClicked, value); }
            remove { headerClicked = Delegate.Remove(headerClicked, value); }
        }

        public ObservableCollection<ListViewHeaderData> Header { get; private set; }

        public string ClickedHeaderColumnText { get; private set; }

        public int RowCount
        {
            get { return dataTable.Rows.Count; }
        }

        public int SelectedIndex
        {
            get { return List.SelectedIndex; }
            set { List.SelectedIndex = value; }
        }

        private System.Windows.Controls.ListView List
        {
            get { return (System.Windows.Controls.ListView)native; }
        }

        public void AddRow(params object[] values)
        {
            dataTable.Rows.Add(values);
        }

        public void Clear()
        {
            dataTable.Rows.Clear();
        }

        // A hidden column has no width.
        public void HideColumn(int index, bool hide)
        {
            hidden[index] = hide;
            ((GridView)List.View).Columns[index].Width = hide ? 0 : double.NaN;
        }

        public bool? IsHiddenColumn(int index)
        {
            if (index < 0 || index >= hidden.Count)
                return null;
            return hidden[index];
        }

        public void SetContextMenu(Views.ContextMenu menu)
        {
            List.ContextMenu = (System.Windows.Controls.ContextMenu)menu.GetNativeImpl();
        }

        public void SetHeaderContextMenu(Views.ContextMenu menu)
        {
            ((GridView)List.View).ColumnHeaderContextMenu = (System.Windows.Controls.ContextMenu)menu.GetNativeImpl();
        }

        private void Raise(Delegate handlers, RoutedEventArgs e)
        {
            if (handlers != null)
                ((RoutedEventHandler)handlers)(this, e);
        }
    }
}

namespace Hnc.Controls.Panels
{
    // Lays its children one after another, top to bottom or, with orientation="Horizontal", left
    // to right; with fill="true" the last one fills what is left.
    public class Linear : Views.View
    {
        internal Linear(Engine engine, XElement xml)
            : base(engine, xml)
        {
            DockPanel panel = new DockPanel { LastChildFill = (bool?)xml.Attribute("fill") == true };
            Dock dock = (string)xml.Attribute("orientation") == "Horizontal" ? Dock.Left : Dock.Top;
            foreach (XElement element in xml.Elements())
            {
                Views.View view = UxXmlLoader.Build(engine, element);
                children.Add(view);
                DockPanel.SetDock(view.GetNativeImpl(), dock);
                panel.Children.Add(view.GetNativeImpl());
            }
            native = panel;
        }
    }
}

/*
 * Stand-in for the Hnc.* UI framework's views: the base of every widget, dialogs built from a
 * layout file (see Frame.cs) in a WPF Window, and context menus. A view keeps its WPF element in a
 * field typed object, so that Mono, which has no WPF, can load the classes that hold views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Xml.Linq;

using Hnc.Controls.Widgets;
using Hnc.Frame;

namespace Hnc.Controls.Views
{
    public class View
    {
        protected object native;
        internal readonly List<View> children = new List<View>();
        internal string id;
        internal string command;
        internal string shortcut;

        public View(Engine engine)
        {
            Engine = engine;
        }

        internal View(Engine engine, XElement xml)
            : this(engine)
        {
            id = (string)xml.Attribute("id");
            command = (string)xml.Attribute("command");
            shortcut = (string)xml.Attribute("shortcut");
        }

        public Engine Engine { get; private set; }

        public AttrType.Visibility Visibility
        {
            get { return GetNativeImpl().Visibility == System.Windows.Visibility.Visible ? AttrType.Visibility.Panel : AttrType.Visibility.Invisible; }
            set { GetNativeImpl().Visibility = value == AttrType.Visibility.Panel ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
        }

        public bool IsEnabled
        {
            get { return GetNativeImpl().IsEnabled; }
            set { GetNativeImpl().IsEnabled = value; }
        }

        public virtual View Find(string id, bool descendant)
        {
            return Find(id, descendant, children.ToArray());
        }

        // Looks among views, and with descendant also below them.
        public View Find(string id, bool descendant, View[] views)
        {
            foreach (View view in views)
            {
                if (view.id == id)
                    return view;
                View found = descendant ? view.Find(id, true) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        public View Find(string id)
        {
            return Find(id, true);
        }

        public virtual void Update(int flag)
        {
        }

        public virtual FrameworkElement GetNativeImpl()
        {
            return native as FrameworkElement;
        }

        public void Focus()
        {
            GetNativeImpl().Focus();
        }

        internal IEnumerable<View> Descendants()
        {
            foreach (View child in children)
            {
                yield return child;
                foreach (View descendant in child.Descendants())
                    yield return descendant;
            }
        }

        // Runs this view's command, with this view as the sender.
        internal void RunCommand(string caption)
        {
            if (!string.IsNullOrEmpty(command))
                Engine.ActorManager.Run(command, this, caption);
        }
    }

    // A dialog from a layout file in the program's folder; the root element's caption is its
    // title. Its buttons IDC_OK and IDC_Cancel close it.
    public class Dialog : View, IDisposable
    {
        private readonly string xmlName;
        private View root;

        public Dialog(Engine engine, string xmlName)
            : base(engine)
        {
            this.xmlName = xmlName;
        }

        public event CancelEventHandler Closing;

        public override View Find(string id, bool descendant)
        {
            return Find(id, descendant, new View[] { root });
        }

        public void Show()
        {
            Create().Show();
        }

        public bool? ShowDialog()
        {
            return Create().ShowDialog();
        }

        public void Close()
        {
            ((Window)native).Close();
        }

        public IntPtr GetHandle()
        {
            return new WindowInteropHelper((Window)native).Handle;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected virtual void OnInitDialog()
        {
        }

        protected virtual void OnOK()
        {
            Close();
        }

        protected virtual void OnClosed()
        {
        }

        // Builds the window when it is shown. OnInitDialog runs before the window's source is
        // made, so SourceInitialized handlers added there fire.
        private Window Create()
        {
            XElement xml = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xmlName));
            root = UxXmlLoader.Build(Engine, xml);

            DialogImpl window = new DialogImpl();
            window.Title = UxXmlLoader.Caption(Engine, xml);
            window.Content = root.GetNativeImpl();
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.Owner = Application.Current.MainWindow;
            window.Closing += (s, e) => { if (Closing != null) Closing(this, e); };
            window.Closed += (s, e) => { OnClosed(); Dispose(); };
            native = window;

            DialogButton ok = Find("IDC_OK", true) as DialogButton;
            if (ok != null)
                ok.Commanding += (s, e) => OnOK();
            DialogButton cancel = Find("IDC_Cancel", true) as DialogButton;
            if (cancel != null)
                cancel.Commanding += (s, e) => Close();

            OnInitDialog();
            return window;
        }
    }

    // The native window of a Dialog.
    public class DialogImpl : Window
    {
    }

    public class ContextMenu : View
    {
        internal ContextMenu(Engine engine, XElement xml)
            : base(engine, xml)
        {
            System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
            foreach (XElement element in xml.Elements())
            {
                MenuItemBase item = new MenuItemBase(engine, element);
                children.Add(item);
                menu.Items.Add(item.GetNativeImpl());
            }
            native = menu;
        }

        public void HideCommandItem(string command, bool hide)
        {
            foreach (MenuItemBase item in Items(command))
                item.Visibility = hide ? AttrType.Visibility.Invisible : AttrType.Visibility.Panel;
        }

        public void CheckCommandItem(string command, bool check)
        {
            foreach (MenuItemBase item in Items(command))
                item.IsChecked = check;
        }

        public MenuItemBase FindMenuItem(string id, bool descendant)
        {
            return Find(id, descendant) as MenuItemBase;
        }

        private IEnumerable<MenuItemBase> Items(string command)
        {
            return Descendants().OfType<MenuItemBase>().Where(item => item.command == command);
        }
    }
}

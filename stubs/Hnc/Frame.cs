/*
 * Stand-in for the Hnc.* UI framework's frame: the frame engine, the frame window built on a WPF
 * Window, and the loader of layout files. A layout is an XML file in the program's folder whose
 * element names are widget classes, with the attributes id, command, caption (a string id),
 * shortcut (a key such as F1 or Ctrl+O), orientation, fill, width and height; children nest.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;

using Hnc.Controls;
using Hnc.Controls.Commands;
using Hnc.Controls.Manager;
using Hnc.Controls.Panels;
using Hnc.Controls.Views;
using Hnc.Controls.Widgets;

namespace Hnc.Frame
{
    public delegate void FrameEventHandler(FrameWindow frame);

    public delegate IntPtr WindowMessageProcHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

    public enum ShortCutMode
    {
        Current,
        Disable
    }

    public class CommandManager
    {
    }

    public class FrameEngine
    {
        // The switch chooses a kind of frame engine; the stand-in has one kind.
        public FrameEngine(bool option)
        {
            CommandManager = new CommandManager();
            FrameManager = new FrameManager(this);
        }

        public Engine ControlEngine { get; protected set; }
        public CommandManager CommandManager { get; private set; }
        public FrameManager FrameManager { get; private set; }

        public UxXmlLoader UxXmlLoader
        {
            get { return new UxXmlLoader(ControlEngine); }
        }

        // Only the app name and the culture are read.
        public void Init(string productName, string productVersion, string appName, string option1, string option2, string cultureName, string option3)
        {
            PathManager.AppName = appName;
            ControlEngine.StringManager.CultureName = cultureName;
        }

        // Settings are written as they change, so there is nothing left to shut down.
        public void Exit()
        {
        }
    }

    public class FrameManager
    {
        private readonly FrameEngine frameEngine;

        internal FrameManager(FrameEngine frameEngine)
        {
            this.frameEngine = frameEngine;
        }

        public FrameWindow CurrentFrame { get; private set; }

        // The switches choose the frame's kind; the stand-in has one kind.
        public FrameWindow CreateFrame(FrameEventHandler closed, bool option1, bool option2)
        {
            CurrentFrame = new FrameWindow(frameEngine.ControlEngine, closed);
            return CurrentFrame;
        }
    }

    public class UxXmlLoader
    {
        private readonly Engine engine;

        internal UxXmlLoader(Engine engine)
        {
            this.engine = engine;
        }

        // path is relative to the program's folder.
        public View LoadView(string path, ContainerType type)
        {
            return Build(engine, XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)));
        }

        internal static View Build(Engine engine, XElement xml)
        {
            View view;
            switch (xml.Name.LocalName)
            {
                case "Linear": view = new Linear(engine, xml); break;
                case "Button": view = new Hnc.Controls.Widgets.Button(engine, xml); break;
                case "DialogButton": view = new DialogButton(engine, xml); break;
                case "Label": view = new Hnc.Controls.Widgets.Label(engine, xml); break;
                case "RichEdit": view = new RichEdit(engine, xml); break;
                case "Progress": view = new Progress(engine, xml); break;
                case "Combo": view = new Combo(engine, xml); break;
                case "List": view = new List(engine, xml); break;
                case "Tab": view = new Tab(engine, xml); break;
                case "ListView": view = new Hnc.Controls.Widgets.ListView(engine, xml); break;
                default: throw new NotSupportedException(xml.Name.LocalName);
            }

            FrameworkElement element = view.GetNativeImpl();
            element.Width = (double?)xml.Attribute("width") ?? double.NaN;
            element.Height = (double?)xml.Attribute("height") ?? double.NaN;
            return view;
        }

        internal static string Caption(Engine engine, XElement xml)
        {
            string id = (string)xml.Attribute("caption");
            return id == null ? null : engine.StringManager.GetString(id);
        }
    }

    // The main window: the frame layout <app>_frame.xml (toolbox and status) above the view.
    public class FrameWindow
    {
        // The WPF Window, typed object so that Mono can load this class.
        private readonly object window;
        private readonly View frameView;

        internal FrameWindow(Engine engine, FrameEventHandler closed)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathManager.AppName.ToLowerInvariant() + "_frame.xml");
            frameView = UxXmlLoader.Build(engine, XElement.Load(path));

            DockPanel panel = new DockPanel();
            FrameworkElement top = frameView.GetNativeImpl();
            DockPanel.SetDock(top, Dock.Top);
            panel.Children.Add(top);

            Window frame = new Window();
            frame.Title = engine.StringManager.GetString("IDS_AppName");
            frame.Content = panel;
            frame.Loaded += (s, e) => { if (Loaded != null) Loaded(this); };
            frame.Closed += (s, e) => closed(this);
            frame.SourceInitialized += (s, e) => HwndSource.FromHwnd(GetWindowHandle()).AddHook(new HwndSourceHook(Hook));
            window = frame;
        }

        public event FrameEventHandler Loaded;
        public event WindowMessageProcHandler WindowMessageProc;

        public event KeyEventHandler KeyDown
        {
            add { Window.KeyDown += value; }
            remove { Window.KeyDown -= value; }
        }

        public event CancelEventHandler Closing
        {
            add { Window.Closing += value; }
            remove { Window.Closing -= value; }
        }

        // The content under the toolbox.
        public FrameworkElement View
        {
            set
            {
                UIElementCollection children = ((DockPanel)Window.Content).Children;
                if (children.Count > 1)
                    children.RemoveAt(1);
                children.Add(value);
            }
        }

        private Window Window
        {
            get { return (Window)window; }
        }

        public void Show()
        {
            Window.Show();
        }

        public void Activate()
        {
            Window.Activate();
        }

        public void Close()
        {
            Window.Close();
        }

        public void SetOwnerFromHandle(IntPtr handle)
        {
            new WindowInteropHelper(Window).Owner = handle;
        }

        public IntPtr GetWindowHandle()
        {
            return new WindowInteropHelper(Window).Handle;
        }

        public View Find(string id, bool descendant)
        {
            return frameView.Find(id, descendant, new View[] { frameView });
        }

        public void ShowToolBoxTab(string id)
        {
            View toolBox = Find(id, true);
            if (toolBox != null)
                toolBox.Visibility = AttrType.Visibility.Panel;
        }

        // WPF's access keys already handle mnemonics.
        public void AppendMnemonicItem(View view)
        {
        }

        public void ProcessMnemonicForKeyDown(object sender, KeyEventArgs e)
        {
        }

        // Finds the enabled widget whose shortcut is the key, runs its command when run is true,
        // and returns that command.
        public Command ProcessShortCut(KeyEventArgs e, ShortCutMode mode, bool run)
        {
            if (mode == ShortCutMode.Disable)
                return null;

            KeyGestureConverter converter = new KeyGestureConverter();
            foreach (View view in frameView.Descendants())
            {
                if (view.shortcut == null || !view.IsEnabled)
                    continue;
                if (!((KeyGesture)converter.ConvertFromInvariantString(view.shortcut)).Matches(null, e))
                    continue;

                string caption = view is Hnc.Controls.Widgets.Button ? ((Hnc.Controls.Widgets.Button)view).Caption : null;
                if (run)
                    view.RunCommand(caption);
                return new Command(caption);
            }
            return null;
        }

        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return WindowMessageProc == null ? IntPtr.Zero : WindowMessageProc(hwnd, msg, wParam, lParam, ref handled);
        }
    }
}

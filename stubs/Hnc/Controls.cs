/*
 * Stand-in for the Hnc.* UI framework of the office suite that launches the finder: the control
 * engine and the small types its callers pass around (data items, images, commands, actors, shell
 * calls). Only what the finder calls is here. Nothing here creates a WPF object before a window is
 * shown, so the engine loads under Mono, which has no WPF.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

using Hnc.Controls.Commands;
using Hnc.Controls.Manager;
using Hnc.Office.Dlg;

namespace Hnc.Controls
{
    public class Engine
    {
        private Framework framework;

        public Engine()
        {
            StringManager = new StringManager();
            ContextMenuManager = new ContextMenuManager(this);
            ActorManager = new ActorManager();
            SkinManager = new SkinManager();
        }

        public Framework Framework
        {
            get { return framework; }
            protected set
            {
                framework = value;
                framework.Engine = this;
            }
        }

        public RecentManager RecentManager { get; protected set; }
        public StringManager StringManager { get; private set; }
        public ContextMenuManager ContextMenuManager { get; private set; }
        public ActorManager ActorManager { get; private set; }
        public SkinManager SkinManager { get; private set; }
    }

    public enum ContainerType
    {
        AppFrame,
        Dialog,
        All
    }

    public static class AttrType
    {
        public enum Visibility
        {
            Panel,
            Invisible
        }
    }

    // An item of a list or combo: its text, and the image shown beside it.
    public class Data : IComparable
    {
        public Data(string text)
            : this(text, null, null)
        {
        }

        public Data(string text, Image image, object tag)
        {
            Text = text;
            Image = image;
        }

        public string Text { get; private set; }
        public Image Image { get; private set; }

        public override string ToString()
        {
            return Text;
        }

        // List views sort their first column, which holds Data, by its text.
        public int CompareTo(object obj)
        {
            return string.Compare(Text, obj == null ? null : obj.ToString(), StringComparison.CurrentCulture);
        }
    }

    public class ToolTipData : Data
    {
        public ToolTipData(string toolTip, string text, Image image, object tag)
            : base(text, image, tag)
        {
            ToolTip = toolTip;
        }

        public string ToolTip { get; private set; }
    }

    public class Image
    {
        private Image(object source)
        {
            Source = source;
        }

        // The WPF BitmapSource, typed object so that Mono can load this class.
        public object Source { get; private set; }

        // Takes over the bitmap: it is copied, then deleted.
        public static Image CreateFromTransparentHBitmap(Engine engine, IntPtr hbitmap)
        {
            if (hbitmap == IntPtr.Zero)
                return null;

            BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hbitmap);
            return new Image(source);
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }

    public sealed class EditExt
    {
        public static readonly EditExt Instance = new EditExt();

        // There is no edit extension here: starting it does nothing.
        public void Start(Engine engine, OfficeEditExtSite site)
        {
        }
    }

    public static class HelpUtil
    {
        // Opens the program's help page with the shell.
        public static void DoHelp(Engine engine)
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", PathManager.AppName + ".html"));
        }
    }
}

namespace Hnc.Controls.Commands
{
    public interface IActor : IDisposable
    {
        bool Run(RunEventArgs args);
    }

    public class Command
    {
        internal Command(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }
    }

    public class RunEventArgs : EventArgs
    {
        internal RunEventArgs(object sender, Command command)
        {
            Sender = sender;
            Command = command;
        }

        // The widget that ran the command; null when code runs it by name.
        public object Sender { get; private set; }
        public Command Command { get; private set; }
    }
}

namespace Hnc.Controls.Native
{
    public static class NativeMethods
    {
        public enum ShowCommands
        {
            SW_SHOWNORMAL = 1
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    }
}

namespace Hnc.Util
{
    public static class PathUtil
    {
        // The folder part of a path.
        public static string ParseFolderName(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }
}

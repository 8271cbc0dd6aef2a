/*
 * Stand-in for the Hnc.* UI framework's managers: message boxes, the string tables, context menus,
 * actors and the settings store. Strings, menus and the help page are read from the program's
 * folder; the settings are kept in one XML file in the user's application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;

using Hnc.Controls.Commands;
using Hnc.Controls.Views;

namespace Hnc.Controls.Manager
{
    public class Framework
    {
        public enum CancelableMsgBoxButtons
        {
            YesCancel
        }

        internal Engine Engine { get; set; }

        // buttons and the answer are MessageBox's numbers: 1 OK/Cancel, 4 Yes/No; 1 OK, 2 Cancel, 6 Yes, 7 No.
        public int WarningMessageUsingKey(string key, string captionKey = null, int buttons = 0)
        {
            return Show(key, captionKey, (MessageBoxButton)buttons, MessageBoxImage.Warning);
        }

        // Yes goes on, No cancels.
        public uint WarningMessageUsingKey(string key, string captionKey, CancelableMsgBoxButtons buttons)
        {
            return (uint)Show(key, captionKey, MessageBoxButton.YesNo, MessageBoxImage.Warning);
        }

        public int ErrorMessageUsingKey(string key)
        {
            return Show(key, null, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public int InfoMessageUsingKey(string key)
        {
            return Show(key, null, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private int Show(string key, string captionKey, MessageBoxButton buttons, MessageBoxImage image)
        {
            string caption = Engine.StringManager.GetString(string.IsNullOrEmpty(captionKey) ? "IDS_AppName" : captionKey);
            return (int)MessageBox.Show(Engine.StringManager.GetString(key), caption, buttons, image);
        }
    }

    // The string table of one culture: Strings\<culture>.xml in the program's folder.
    public class StringManager
    {
        private Dictionary<string, string> strings;

        internal string CultureName { get; set; }

        public string GetString(string id)
        {
            return GetString(id, ContainerType.All);
        }

        public string GetString(string id, ContainerType type)
        {
            if (strings == null)
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings", (CultureName ?? "en-US") + ".xml");
                strings = XElement.Load(path).Elements("String").ToDictionary(e => (string)e.Attribute("id"), e => e.Value);
            }

            string text;
            return strings.TryGetValue(id, out text) ? text : id;
        }

        public string GetFormatString(string id, ContainerType type)
        {
            return GetString(id, type);
        }
    }

    // Context menus from <app>_menu.xml in the program's folder.
    public class ContextMenuManager
    {
        private readonly Engine engine;

        internal ContextMenuManager(Engine engine)
        {
            this.engine = engine;
        }

        public ContextMenu Load(string id, bool native)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PathManager.AppName.ToLowerInvariant() + "_menu.xml");
            XElement menu = XElement.Load(path).Elements("ContextMenu").FirstOrDefault(m => (string)m.Attribute("id") == id);
            return menu == null ? null : new ContextMenu(engine, menu);
        }
    }

    // Runs a command: the actor class named command + "Actor" in the program's assembly.
    public class ActorManager
    {
        public bool Run(string command)
        {
            return Run(command, null, null);
        }

        internal bool Run(string command, object sender, string caption)
        {
            Type type = Assembly.GetEntryAssembly().GetTypes().FirstOrDefault(t => t.Name == command + "Actor" && typeof(IActor).IsAssignableFrom(t));
            if (type == null)
                return false;

            using (IActor actor = (IActor)Activator.CreateInstance(type))
            {
                return actor.Run(new RunEventArgs(sender, new Command(caption)));
            }
        }
    }

    public class SkinManager
    {
    }

    public static class PathManager
    {
        // Recorded by FrameEngine.Init.
        public static string AppName { get; internal set; }
    }

    public class RecentManager
    {
        public RecentManager()
        {
            IniManager = new IniManager();
        }

        protected IniManager IniManager { get; private set; }

        // <item><element>value</element></item>
        protected string DataToXml(string item, string element, string value)
        {
            return new XElement(item, new XElement(element, value)).ToString(SaveOptions.DisableFormatting);
        }

        protected string XmlToData(string xml, string element)
        {
            return (string)XElement.Parse(xml).Element(element);
        }

        protected List<string> XmlToData(string xml, string[] elements)
        {
            XElement data = XElement.Parse(xml);
            return elements.Select(e => (string)data.Element(e)).ToList();
        }
    }

    // Settings as category / section / item, where an item holds a list of entries, each an XML
    // element named after the item. Every change is written to the file at once.
    public class IniManager
    {
        private static readonly string[] Levels = { "Category", "Section", "Item" };
        private XDocument document;

        private string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PathManager.AppName, "Recent.xml"); }
        }

        public int GetElementCount(string category, string section, string item)
        {
            XElement node = Find(false, category, section, item);
            return node == null ? 0 : node.Elements().Count();
        }

        public string GetElement(string category, string section, string item, int index = 0)
        {
            XElement node = Find(false, category, section, item);
            XElement entry = node == null ? null : node.Elements().ElementAtOrDefault(index);
            return entry == null ? null : entry.ToString(SaveOptions.DisableFormatting);
        }

        public void Clear(string category, string section, string item)
        {
            XElement node = Find(false, category, section, item);
            if (node != null)
                node.RemoveNodes();
            Save();
        }

        // Appends an entry to the item that the data's root element names.
        public void AddData(string category, string section, string data)
        {
            XElement entry = XElement.Parse(data);
            Find(true, category, section, entry.Name.LocalName).Add(entry);
            Save();
        }

        // Replaces the item with one entry holding every element.
        public void SetData(string category, string section, string item, string[] elements, string[] values)
        {
            XElement node = Find(true, category, section, item);
            node.RemoveNodes();
            node.Add(new XElement(item, elements.Select((e, i) => new XElement(e, values[i]))));
            Save();
        }

        // Writes one element into the item's single entry, which is made when there is none.
        public void SetValue(string category, string section, string item, string element, string value)
        {
            XElement node = Find(true, category, section, item);
            XElement entry = node.Elements().FirstOrDefault();
            if (entry == null)
                node.Add(entry = new XElement(item));
            entry.SetElementValue(element, value);
            Save();
        }

        private XElement Find(bool create, params string[] names)
        {
            if (document == null)
                document = File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("Recent"));

            XElement node = document.Root;
            for (int i = 0; i < names.Length && node != null; i++)
            {
                XElement child = node.Elements(Levels[i]).FirstOrDefault(e => (string)e.Attribute("name") == names[i]);
                if (child == null && create)
                    node.Add(child = new XElement(Levels[i], new XAttribute("name", names[i])));
                node = child;
            }
            return node;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            document.Save(FilePath);
        }
    }
}

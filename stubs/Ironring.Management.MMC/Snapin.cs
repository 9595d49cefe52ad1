// Stand-in for MMC's .NET snap-in library (Ironring.Management.MMC): no registry serves it and MMC
// does not run here. It holds only the members the snap-in and the MMC host stand-in call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

namespace Ironring.Management.MMC
{
    public enum MMC_RESULT_VIEW_STYLE { MMC_SHOWSELALWAYS }
    public enum MMC_CONSOLE_VERB { MMC_VERB_DELETE, MMC_VERB_PROPERTIES, MMC_VERB_REFRESH }
    public enum MMC_BUTTON_STATE { ENABLED }
    public enum MMC_VIEW_TYPE { VIEW_TYPE_REPORT }

    public interface IConsoleVerb
    {
        void SetVerbState(MMC_CONSOLE_VERB verb, MMC_BUTTON_STATE state, int value);
    }

    public interface IHeaderCtrl2
    {
        void InsertColumn(int index, string caption, int format, int width);
    }

    /// <summary>What the host hands the snap-in: the console of its window.</summary>
    public interface IConsole2
    {
        void QueryConsoleVerb(out IConsoleVerb verb);
        void SetStatusText(string text);
        /// <summary>Redraws the node, or the whole tree when node is null.</summary>
        void Redraw(BaseNode node);
    }

    public class SnapinException : Exception
    {
        public SnapinException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SnapinInAttribute : Attribute
    {
        public SnapinInAttribute(string name, string vendor, string version) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AboutSnapinAttribute : Attribute
    {
        public AboutSnapinAttribute(Type snapin) { }
    }

    public class About
    {
        public string Description { get; set; }
        public string MainIconName { get; set; }
        public string SmallClosedImageName { get; set; }
    }

    public delegate void MenuCommandHandler(object sender, BaseNode node);

    public class MenuItem
    {
        /// <summary>
        /// statusText is dropped in this stub; MMC shows a menu item's status text in its status
        /// bar while the item is highlighted.
        /// </summary>
        public MenuItem(string text, string statusText, MenuCommandHandler handler)
        {
            Text = text;
            Handler = handler;
        }
        public string Text { get; private set; }
        public MenuCommandHandler Handler { get; private set; }
    }

    public class ImageList
    {
        public readonly List<Icon> Images = new List<Icon>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(string name)
        {
            Images.Add(SnapinBase.LoadIcon(Assembly.GetCallingAssembly(), name));
        }
    }

    public static class CustomExceptionHandler
    {
        public static void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            MessageBox.Show(t.Exception.Message, "Error");
        }
    }

    public class SnapinBase
    {
        public readonly List<Icon> Images = new List<Icon>();
        private BaseNode rootNode;

        public BaseNode RootNode
        {
            get { return rootNode; }
            set { rootNode = value; if (value != null) value.Initialize(); }
        }

        public IConsole2 ResultViewConsole { get; set; }

        /// <summary>Loads an icon embedded in the assembly; a missing one is an error.</summary>
        public static Icon LoadIcon(Assembly assembly, string name)
        {
            Stream stream = assembly.GetManifestResourceStream(name);
            if (stream == null) throw new SnapinException("Image resource not found: " + name);
            using (stream) return new Icon(stream);
        }

        public void AddImage(string name)
        {
            Images.Add(LoadIcon(GetType().Assembly, name));
        }

        public void Refresh()
        {
            if (ResultViewConsole != null) ResultViewConsole.Redraw(null);
        }
    }
}

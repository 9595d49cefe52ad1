// Stand-in for MMC, the Windows console that loads snap-ins, which does not run here.
// `mono MmcHost.exe <path to the snap-in dll>` creates the class marked [SnapinIn] as MMC would,
// runs it on a WinForms UI thread, and reads typed commands, one a line, for what a person does in
// MMC's window. It prints what the snap-in tells the console.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ironring.Management.MMC;
using MenuItem = Ironring.Management.MMC.MenuItem;
using Timer = System.Windows.Forms.Timer;

namespace MmcHost
{
    public class Host : IConsole2, IConsoleVerb, IHeaderCtrl2
    {
        public const string Commands = "commands: tree | select NODE | expand NODE | show | pick N... | menu TEXT | dblclick | delete | about | quit";
        private readonly Assembly assembly;
        private readonly TextWriter output;
        private readonly List<string> columns = new List<string>();
        public readonly SnapinBase Snapin;
        public BaseNode Selected { get; private set; }

        public Host(Assembly assembly, TextWriter output)
        {
            this.assembly = assembly;
            this.output = output;
            Type type = assembly.GetTypes().First(t => t.IsDefined(typeof(SnapinInAttribute), false));
            Snapin = (SnapinBase)Activator.CreateInstance(type);
            Snapin.ResultViewConsole = this;
            Selected = Snapin.RootNode;
            PrintTree(Snapin.RootNode, "");
        }

        /// <summary>
        /// Runs a command, then disposes the dialogs it opened: Mono's finalizer of an undisposed
        /// dialog lays out its closed owner and brings the process down.
        /// </summary>
        public void Execute(string line)
        {
            List<Form> dialogs = new List<Form>();
            Timer watch = new Timer { Interval = 50 };
            watch.Tick += delegate { dialogs.AddRange(Application.OpenForms.Cast<Form>().Except(dialogs)); };
            watch.Start();
            try { Perform(line); }
            finally
            {
                watch.Dispose();
                dialogs.Reverse();
                dialogs.ForEach(dialog => dialog.Dispose());
            }
        }

        private void Perform(string line)
        {
            string command = line.Trim().Split(' ')[0];
            string argument = line.Trim().Substring(command.Length).Trim();
            ReportNode report = Selected as ReportNode;
            switch (command)
            {
                case "tree": PrintTree(Snapin.RootNode, ""); break;
                case "expand": Find(argument).OnExpand(); break;
                case "select":
                    Selected = Find(argument);
                    if (!Selected.Expanded) Selected.OnExpand();
                    Selected.OnSelectScope();
                    break;
                case "show":
                    columns.Clear();
                    Selected.OnShowHeader(this);
                    output.WriteLine(string.Join(" | ", columns));
                    foreach (int lParam in report == null ? new List<int>() : report.Items)
                    {
                        DataRow row = report.Table.Rows[report.GetTableRowID(lParam)];
                        output.WriteLine(string.Join(" | ", columns.Select(c => row[c].ToString())));
                    }
                    break;
                case "pick":
                    report.SelectedItems.Clear();
                    // A person selects rows by clicking in MMC. Here each N counts from 0 over the
                    // shown rows in order, so "pick 0 2" selects the first and third rows.
                    report.SelectedItems.AddRange(argument.Split(' ').Select(n => report.Items[int.Parse(n)]));
                    Selected.OnSelectResult();
                    break;
                case "menu":
                    MenuItem item = Selected.TopMenuItems.Concat(Selected.TaskMenuItems).First(m => m.Text == argument);
                    item.Handler(item, Selected);
                    break;
                case "dblclick": Selected.OnDblClick(); break;
                case "delete": Selected.OnDelete(); break;
                case "about":
                    Type type = assembly.GetTypes().First(t => t.IsDefined(typeof(AboutSnapinAttribute), false));
                    About about = (About)Activator.CreateInstance(type);
                    SnapinBase.LoadIcon(assembly, about.MainIconName);
                    SnapinBase.LoadIcon(assembly, about.SmallClosedImageName);
                    output.WriteLine("about: " + about.Description);
                    break;
                case "quit": Application.Exit(); break;
                default: output.WriteLine(Commands); break;
            }
        }

        private BaseNode Find(string name)
        {
            return All(Snapin.RootNode).First(n => n.DisplayName.Trim() == name);
        }

        private static IEnumerable<BaseNode> All(BaseNode node)
        {
            return node == null ? new BaseNode[0] : new[] { node }.Concat(node.Children.SelectMany(All));
        }

        private void PrintTree(BaseNode node, string indent)
        {
            if (node == null) output.WriteLine("tree: (empty)");
            else
            {
                IEnumerable<string> menus = node.TopMenuItems.Concat(node.TaskMenuItems).Select(m => m.Text);
                output.WriteLine("{0}node: {1} [{2}]", indent, node.DisplayName, string.Join(", ", menus));
                foreach (BaseNode child in node.Children) PrintTree(child, indent + "  ");
            }
        }

        /// <summary>
        /// The host answers verb calls itself and prints them, instead of enabling or disabling
        /// anything in a toolbar or menu as MMC does.
        /// </summary>
        public void QueryConsoleVerb(out IConsoleVerb verb) { verb = this; }
        public void SetStatusText(string text) { output.WriteLine("status: " + text); }
        public void SetVerbState(MMC_CONSOLE_VERB verb, MMC_BUTTON_STATE state, int value)
        {
            output.WriteLine("verb: {0} {1} {2}", verb, state, value);
        }

        /// <summary>
        /// Nothing is repainted here: the node's name is printed, and a null node reprints the
        /// whole tree.
        /// </summary>
        public void Redraw(BaseNode node)
        {
            output.WriteLine("redraw: " + (node == null ? "all" : node.DisplayName));
            if (node == null) PrintTree(Snapin.RootNode, "");
        }

        public void InsertColumn(int index, string caption, int format, int width)
        {
            if (width != -4) columns.Add(caption);
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // MMC's console thread is no WinForms thread: with a WinForms synchronization context
            // on it, Mono's WCF client would wait on that thread for its own reply.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Host host = new Host(Assembly.LoadFrom(Path.GetFullPath(args[0])), Console.Out);
            Console.WriteLine(Commands);
            SynchronizationContext ui = new WindowsFormsSynchronizationContext();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    ui.Send(_ => Run(host, line), null);
                ui.Post(_ => Application.Exit(), null);
            });
            reader.IsBackground = true;
            reader.Start();
            Application.Run();
        }

        private static void Run(Host host, string line)
        {
            try { host.Execute(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }
}

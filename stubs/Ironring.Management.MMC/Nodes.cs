// Stand-in for MMC's .NET snap-in library (Ironring.Management.MMC): the scope nodes and the
// report node's result items. The host stand-in calls the On... methods for what a person does.
using System;
using System.Collections.Generic;
using System.Data;

namespace Ironring.Management.MMC
{
    public class NodeEventArgs : EventArgs { }

    public delegate void NodeNotificationHandler(object sender, NodeEventArgs args);

    public struct RESULTDATAITEM
    {
        public int nIndex;
        public int lParam;
    }

    public class BaseNode
    {
        public static ImageList DefaultResultPaneImages;
        public readonly List<BaseNode> Children = new List<BaseNode>();
        public readonly List<MenuItem> TopMenuItems = new List<MenuItem>();
        public readonly List<MenuItem> TaskMenuItems = new List<MenuItem>();

        public BaseNode(SnapinBase snapin)
        {
            Snapin = snapin;
        }

        public SnapinBase Snapin { get; private set; }
        public BaseNode Parent { get; private set; }
        public string DisplayName { get; set; }
        public bool Pasteable { get; set; }
        public bool Expanded { get; private set; }

        public event NodeNotificationHandler OnSelectScopeEvent;
        public event NodeNotificationHandler OnDeleteEvent;
        public event NodeNotificationHandler OnDblClickEvent;
        public event NodeNotificationHandler OnExpandEvent;

        public virtual Guid Guid { get { return GetType().GUID; } }

        /// <summary>Called once, when the node joins the tree.</summary>
        public virtual void Initialize() { }

        public void AddChild(BaseNode child)
        {
            child.Parent = this;
            Children.Add(child);
            child.Initialize();
        }

        public void Remove(bool withChildren)
        {
            if (Parent != null) Parent.Children.Remove(this);
            else if (Snapin.RootNode == this) Snapin.RootNode = null;
            Snapin.Refresh();
        }

        /// <summary>
        /// The image argument is ignored in this stub, which only renames the node and reports a
        /// redraw; MMC can also change a scope item's icon.
        /// </summary>
        public void UpdateThisNode(string displayName, object image)
        {
            DisplayName = displayName;
            if (Snapin.ResultViewConsole != null) Snapin.ResultViewConsole.Redraw(this);
        }

        public void AddTaskMenuItem(MenuItem item) { TaskMenuItems.Add(item); }
        public void AddTopMenuItem(MenuItem item) { TopMenuItems.Add(item); }

        public void SetVerbState(MMC_CONSOLE_VERB verb, MMC_BUTTON_STATE state, bool value)
        {
            IConsoleVerb consoleVerb;
            Snapin.ResultViewConsole.QueryConsoleVerb(out consoleVerb);
            consoleVerb.SetVerbState(verb, state, value ? 1 : 0);
        }

        public virtual string GetResultViewType(ref int pViewOptions) { return null; }
        public virtual int GetViewType() { return 0; }
        public virtual void OnShowHeader(IHeaderCtrl2 header) { }
        public virtual void OnSelectResult() { }

        public virtual void OnSelectScope() { Raise(OnSelectScopeEvent); }
        public virtual void OnDblClick() { Raise(OnDblClickEvent); }
        public virtual void OnDelete() { Raise(OnDeleteEvent); }

        public virtual void OnExpand()
        {
            Expanded = true;
            Raise(OnExpandEvent);
        }

        private void Raise(NodeNotificationHandler handler)
        {
            if (handler != null) handler(this, new NodeEventArgs());
        }
    }

    /// <summary>A node whose result pane shows the rows of a table; an item's lParam is its row's index + 1.</summary>
    public class ReportNode : BaseNode
    {
        protected DataTable m_table;
        /// <summary>The lParams of the shown items, in order, and of the selected ones.</summary>
        public readonly List<int> Items = new List<int>();
        public readonly List<int> SelectedItems = new List<int>();

        public ReportNode(SnapinBase snapin) : base(snapin) { }

        public ReportNode(SnapinBase snapin, BaseNode parent) : base(snapin)
        {
            parent.AddChild(this);
        }

        public DataTable Table
        {
            get { return m_table; }
            set { m_table = value; }
        }

        public override void OnSelectScope()
        {
            base.OnSelectScope();
            RefreshResultView();
        }

        public void RefreshResultView()
        {
            Items.Clear();
            SelectedItems.Clear();
            for (int i = 0; m_table != null && i < m_table.Rows.Count; i++)
                if (m_table.Rows[i].RowState != DataRowState.Deleted) Items.Add(i + 1);
        }

        public void InsertItem(DataRow row, int lParam) { Items.Add(lParam); }

        public void DeleteItem(int lParam)
        {
            Items.Remove(lParam);
            SelectedItems.Remove(lParam);
        }

        public int GetTableRowID(int lParam) { return lParam - 1; }

        public RESULTDATAITEM GetSelectedItem()
        {
            RESULTDATAITEM item = new RESULTDATAITEM { nIndex = -1 };
            for (int i = 0; i < Items.Count && item.nIndex == -1; i++)
                if (SelectedItems.Contains(Items[i])) item = new RESULTDATAITEM { nIndex = i, lParam = Items[i] };
            return item;
        }
    }
}

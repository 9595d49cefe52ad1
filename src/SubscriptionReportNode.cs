/*
 * Shows subscriptions in a report view backed by a DataTable, and lets the user add, modify and
 * delete them. Initialize adds the New and Modify menu items, wires double-click and expand, and
 * builds an empty table; expanding the node loads subscriptions through UtilSubscription and turns
 * each into a row. Delete and Modify first call UtilSubscription.DeleteSubscription and remove the
 * row and its result item only if that returns true. Result items map back to table rows through
 * GetTableRowID on the item's lParam.
 */
#region

using System;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Ironring.Management.MMC;
using MinoTia.WSEventing.Common;
using MenuItem = Ironring.Management.MMC.MenuItem;

#endregion

namespace DALTELIX.WSEventing
{
    /// <summary>
    /// The Guid property reads this attribute back by reflection, so the node's GUID is whatever
    /// value is written here.
    /// </summary>
    [Guid("3A704D44-273A-480A-87F7-F762322F4A27")]
    public class SubscriptionReportNode : ReportNode
    {
        public SubscriptionReportNode(SnapinBase snapin): base(snapin)
        {
        }

        public SubscriptionReportNode(SnapinBase snapin, BaseNode node): base(snapin, node)
        {
        }

        public override string GetResultViewType(ref int pViewOptions)
        {
            // MMC_SHOWSELALWAYS keeps selected items highlighted when the result pane loses focus.
            pViewOptions = (int) MMC_RESULT_VIEW_STYLE.MMC_SHOWSELALWAYS;
            return string.Empty;
        }

        public override Guid Guid
        {
            get
            {
                // Passing true also searches base classes, so a subclass without its own
                // GuidAttribute gets this one; when no attribute is found, a SnapinException is
                // thrown.
                object[] attributes =
                    GetType().GetCustomAttributes(typeof (GuidAttribute), true);
                if(attributes.Length == 0)
                    throw new SnapinException("Failed ot find GuidAttribute on MyReportBase class");
                return new Guid(((GuidAttribute) attributes[0]).Value);
            }
        }

        public override void Initialize()
        {
            // CreateReportTable runs last, so Table exists before the first expand calls
            // FillReportTable.
            base.Initialize();
            AddTopMenuItem(new MenuItem("New...", "", new MenuCommandHandler(MenuHandlerNew)));
            AddTopMenuItem(new MenuItem("Modify...", "", new MenuCommandHandler(MenuHandlerModify)));
            OnDblClickEvent += new NodeNotificationHandler(SubscriptionReportNode_OnDblClickEvent);
            OnExpandEvent += new NodeNotificationHandler(SubscriptionReportNode_OnExpandEvent);
            CreateReportTable();
        }

        private void SubscriptionReportNode_OnExpandEvent(object sender, NodeEventArgs args)
        {
            FillReportTable();
        }

        public void RefreshReportTable()
        {
            // The table must be replaced before filling: FillReportTable returns at once for a
            // non-empty table once the cache is loaded.
            CreateReportTable();
            FillReportTable();
            RefreshResultView();
        }

        private void FillReportTable()
        {
            // Rows are added only when the subscription cache is not yet loaded or this table is
            // still empty, so expanding the node again does not add rows a second time, while a
            // table that CreateReportTable has just replaced is filled anew.
            if(UtilSubscription.IsCacheLoaded && Table.Rows.Count > 0) return;
            // This runs even when the cache is already loaded, whenever the current table has no
            // rows.
            UtilSubscription.LoadSubscriptions();
            if (UtilSubscription.Subscriptions == null) return;

            foreach (Subscription subscription in UtilSubscription.Subscriptions)
            {
                DataRow row = Table.NewRow();
                row["IDENTIFIER"] = subscription.Manager.Identifier.Value.ToString();
                row["DELIVERY_NOTIFY_TO"] = subscription.Delivery.NotifyTo.Uri.ToString();
                row["EXPIRES"] = subscription.Expires;
                // The alias is fixed to "nsmgr", and the filter namespace is looked up under that
                // same prefix; with no Filter, NAMESPACE_FILTER and FILTER stay DBNull.
                row["NAMESPACE_ALIAS"] = "nsmgr";
                if (subscription.Filter != null)
                {
                    row["NAMESPACE_FILTER"] = subscription.Filter.Namespaces.LookupNamespace("nsmgr");
                    row["FILTER"] = subscription.Filter.XPath;
                }
                row["SUBSRIPTION_MANAGER_ENDPOINT"] = subscription.Manager.EndpointAddress.Uri.ToString();
                row["SUBSCRIPTION_TOPIC"] = "NoTopic";
                row["DELIVERY_MODE"] = subscription.Delivery.DeliveryMode;
                Table.Rows.Add(row);
                // AcceptChanges marks loaded rows as Unchanged, so they are not counted as new
                // additions.
                row.AcceptChanges();
            }
        }

        private void CreateReportTable()
        {
            var table = new DataTable("Subscription");
            table.Columns.Add("IDENTIFIER", typeof (string));
            table.Columns.Add("SUBSRIPTION_MANAGER_ENDPOINT", typeof (string));
            table.Columns.Add("SUBSCRIPTION_TOPIC", typeof (string));
            table.Columns.Add("END_TO", typeof (string));
            table.Columns.Add("DELIVERY_MODE", typeof(string));
            table.Columns.Add("DELIVERY_NOTIFY_TO", typeof(string));
            table.Columns.Add("EXPIRES", typeof(DateTime));
            table.Columns.Add("NAMESPACE_ALIAS", typeof(string));
            table.Columns.Add("NAMESPACE_FILTER", typeof(string));
            table.Columns.Add("FILTER", typeof(string));

            // Captions are set by index, so the order of the Add calls above decides which columns
            // are hidden: indexes 1, 2, 3, 4, 7, 8 and 9 get "HIDDEN", leaving IDENTIFIER,
            // DELIVERY_NOTIFY_TO and EXPIRES visible.
            table.Columns[1].Caption =
            table.Columns[2].Caption =
            table.Columns[3].Caption =
            table.Columns[4].Caption =
            table.Columns[7].Caption =
            table.Columns[8].Caption =
            table.Columns[9].Caption = "HIDDEN";

            // The previous table and its rows are dropped.
            Table = table;
        }
        private DataRow GetCurrentDataRow()
        {
            RESULTDATAITEM selected = GetSelectedItem();
            // An nIndex of -1 means nothing is selected, and the method returns null.
            if(selected.nIndex != -1) return Table.Rows[GetTableRowID(selected.lParam)];
            return null;
        }

        public override void OnSelectResult()
        {
            SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC_BUTTON_STATE.ENABLED, true);
            SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_DELETE, MMC_BUTTON_STATE.ENABLED, true);
            Snapin.ResultViewConsole.SetStatusText("To delete multiple items selected them and press del");
            base.OnSelectResult();
        }
        public override void OnDelete()
        {
            if(MessageBox.Show("Are you sure you want to delete selected rows?","Confirm delete",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No) return;
            RESULTDATAITEM item = GetSelectedItem();
            // After each item is removed, GetSelectedItem returns the next selected one, until it
            // reports -1. If a service delete fails, the method returns at once: rows already
            // deleted stay deleted and base.OnDelete is skipped.
            while(item.nIndex != -1)
            {
                int index = GetTableRowID(item.lParam);
                DataRow row = Table.Rows[index];
                if(!UtilSubscription.DeleteSubscription((string)row["IDENTIFIER"])) return;
                row.Delete();
                DeleteItem(item.lParam);
                item = GetSelectedItem();
            }
            base.OnDelete();
        }
        public override void OnShowHeader(IHeaderCtrl2 header)
        {
            try
            {
                if (m_table != null)
                {
                    foreach (DataColumn col in m_table.Columns)
                    {
                        int width = -1;
                        // Columns are only inserted with a width of -4 when their caption is
                        // "HIDDEN"; every other column gets width -1.
                        if (col.Caption=="HIDDEN") width=-4;
                        // In the MMC header control, a width of -1 sizes the column automatically
                        // and -4 hides it.
                        header.InsertColumn(col.Ordinal, col.Caption, 0, width);
                    }
                }
            }
            catch (COMException com)
            {
                Debug.WriteLine(com.Message);
                // Errors are reported through CustomExceptionHandler and not rethrown.
                CustomExceptionHandler.OnThreadException(this, new ThreadExceptionEventArgs(com));
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                CustomExceptionHandler.OnThreadException(this, new ThreadExceptionEventArgs(e));
            }
        }
        
        private void SubscriptionReportNode_OnDblClickEvent(object sender, NodeEventArgs args)
        {
            MenuHandlerModify(sender, null);
        }

        private void MenuHandlerNew(object o,BaseNode node)
        {
            // The dialog edits a detached row with EXPIRES set to the current time; only on OK is
            // it added, accepted and shown. This handler calls no UtilSubscription method.
            DataRow row = Table.NewRow();
            row["EXPIRES"] = DateTime.Now;
            ServiceEditForm dlg = new ServiceEditForm(row, Operation.Insert);
            try
            {
                if (dlg.ShowDialog()==DialogResult.OK)
                {
                    Table.Rows.Add(row);
                    row.AcceptChanges();
                    InsertItem(row, Table.Rows.Count);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void MenuHandlerModify(object o,BaseNode node)
        {
            // Without a selected row, for example on a double-click with nothing selected, nothing
            // happens.
            DataRow dataRow = GetCurrentDataRow();
            if (dataRow == null)
            {
                return;
            }
            try
            {
                // The dialog edits a copy, so cancelling leaves the original row untouched.
                DataRow newRow = Table.NewRow();
                Copy(dataRow,newRow);
                ServiceEditForm dlg = new ServiceEditForm(newRow, Operation.Insert);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // The old subscription is deleted on the service before its row and result
                    // item are replaced by the edited copy; if that delete fails, nothing on
                    // screen changes.
                    if (!UtilSubscription.DeleteSubscription((string)dataRow["IDENTIFIER"])) return;
                    dataRow.Delete();
                    RESULTDATAITEM item = GetSelectedItem();
                    DeleteItem(item.lParam);
                    item = GetSelectedItem();
                    base.OnDelete();
                    Table.Rows.Add(newRow);
                    newRow.AcceptChanges();
                    InsertItem(newRow, Table.Rows.Count);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Copy(DataRow dataRow, DataRow newRow)
        {
            newRow.BeginEdit();
            // ItemArray copies the values by column position, which works because both rows come
            // from the same Table.
            newRow.ItemArray = dataRow.ItemArray;
            newRow.EndEdit();
        }

        public override int GetViewType()
        {
            return (int) MMC_VIEW_TYPE.VIEW_TYPE_REPORT;
        }
    }
}

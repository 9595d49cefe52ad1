using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DALTELIX.WSEventing;
using MinoTia.WSEventing.Common;
using MmcHost;
using Xunit;

namespace Tests
{
    /// <summary>The subscription jobs, through the snap-in in the host and the service stand-in.</summary>
    public class SubscriptionTests
    {
        private readonly StringWriter output = new StringWriter();
        private readonly Host host;

        /// <summary>
        /// NewHost empties every store, so each test starts with no subscriptions.
        /// </summary>
        public SubscriptionTests()
        {
            host = Fixture.NewHost(output);
        }

        /// <summary>
        /// This is valid only after Subscription Node is selected, since it casts host.Selected.
        /// </summary>
        private DataTable Table
        {
            get { return ((SubscriptionReportNode)host.Selected).Table; }
        }

        /// <summary>
        /// Only notify-to is filled, and every other field keeps what the form opened with.
        /// </summary>
        private static void FillAndSave(Form form, string notifyTo)
        {
            Fixture.Field(form, "textBoxNotifyTo").Text = notifyTo;
            Fixture.Click(form, "buttonSave");
        }

        [Fact]
        public void SelectingTheNodeOrRefreshingListsTheSubscriptionsOfTheService()
        {
            string plain = Fixture.Seed("ADT", "http://localhost:4567/plain");
            // Seed binds the nsmgr prefix to urn:events, which the row should report as
            // NAMESPACE_FILTER.
            string filtered = Fixture.Seed("ADT", "http://localhost:4567/filtered", "/nsmgr:event");
            host.Execute("select Subscription Node");
            host.Execute("show");
            // show prints the header and then rows in store order, so plain, seeded first, follows
            // the header directly.
            Assert.Contains("IDENTIFIER | DELIVERY_NOTIFY_TO | EXPIRES\n" + plain + " | http://localhost:4567/plain | ", output.ToString());
            // Single also asserts that exactly one row has that identifier.
            DataRow row = Table.Select("IDENTIFIER = '" + filtered + "'").Single();
            Assert.Equal("/nsmgr:event", row["FILTER"]);
            Assert.Equal("urn:events", row["NAMESPACE_FILTER"]);
            Assert.Equal("push", row["DELIVERY_MODE"]);

            // This subscription is seeded after the node was listed, so it appears only after
            // RefreshReportTable reloads the table, in service order plain, filtered, later.
            string later = Fixture.Seed("ADT", "http://localhost:4567/later");
            ((SubscriptionReportNode)host.Selected).RefreshReportTable();
            Assert.Equal(new[] { plain, filtered, later }, Table.Rows.Cast<DataRow>().Select(r => (string)r["IDENTIFIER"]));
        }

        [Fact]
        public void NewSavesTheFilledFormOnTheServiceAndShowsItsRow()
        {
            host.Execute("select Subscription Node");
            // The filter and namespace typed here should arrive as an XPathMessageFilter whose
            // nsmgr prefix resolves to urn:events.
            using (new Answers(form =>
            {
                Fixture.Field(form, "textBoxFilter").Text = "/nsmgr:event";
                Fixture.Field(form, "textBoxNsmgr").Text = "urn:events";
                FillAndSave(form, "http://localhost:4567/new");
            }))
                host.Execute("menu New...");
            Subscription created = Assert.Single(Fixture.Stores["ADT"].Subscriptions);
            Assert.Equal("http://localhost:4567/new", created.Delivery.NotifyTo.Uri.ToString());
            Assert.Equal("/nsmgr:event", created.Filter.XPath);
            Assert.Equal("urn:events", created.Filter.Namespaces.LookupNamespace("nsmgr"));
            host.Execute("show");
            Assert.Contains("\n" + created.Manager.Identifier.Value + " | http://localhost:4567/new | ", output.ToString());
        }

        [Fact]
        public void SaveKeepsTheFormOpenWithoutNotifyToOrWithAnXPathThatDoesNotCompile()
        {
            host.Execute("select Subscription Node");
            // This records, for each rejected Save, whether the topmost form after the message box
            // is still the edit form.
            bool[] open = new bool[2];
            // An empty notify-to raises a box, which OK closes. Next, "/nsmgr:event[", with an
            // unclosed bracket, fails to compile and raises another box. Cancel then ends the
            // dialog.
            using (new Answers(
                form => FillAndSave(form, ""),
                box => box.DialogResult = DialogResult.OK,
                form =>
                {
                    open[0] = form is ServiceEditForm;
                    Fixture.Field(form, "textBoxFilter").Text = "/nsmgr:event[";
                    FillAndSave(form, "http://localhost:4567/new");
                },
                box => box.DialogResult = DialogResult.OK,
                form =>
                {
                    open[1] = form is ServiceEditForm;
                    Fixture.Click(form, "buttonCancel");
                }))
                host.Execute("menu New...");
            Assert.Equal(new[] { true, true }, open);
            // Neither rejected Save reached the service or added a row.
            Assert.Empty(Fixture.Stores["ADT"].Subscriptions);
            Assert.Equal(0, Table.Rows.Count);
        }

        [Fact]
        public void DoubleClickModifiesByCreatingTheEditedCopyAndUnsubscribingTheOld()
        {
            string old = Fixture.Seed("ADT", "http://localhost:4567/old");
            host.Execute("select Subscription Node");
            // pick 0 selects the first result row, which double-click then edits.
            host.Execute("pick 0");
            using (new Answers(form => FillAndSave(form, "http://localhost:4567/modified")))
                host.Execute("dblclick");
            Subscription modified = Assert.Single(Fixture.Stores["ADT"].Subscriptions);
            // Modify through double-click subscribes a new copy with a fresh identifier and
            // unsubscribes the old one, leaving one subscription.
            Assert.NotEqual(old, modified.Manager.Identifier.Value.ToString());
            Assert.Equal("http://localhost:4567/modified", modified.Delivery.NotifyTo.Uri.ToString());
            host.Execute("show");
            // show ends with the single modified row, so the old row is gone from the table too.
            Assert.EndsWith("EXPIRES\n" + modified.Manager.Identifier.Value + " | http://localhost:4567/modified | " +
                modified.Expires + "\n", output.ToString());
        }

        [Fact]
        public void UpdateModeModifiesTheSubscriptionOfTheRow()
        {
            string id = Fixture.Seed("ADT", "http://localhost:4567/old", "/nsmgr:event");
            host.Execute("select Subscription Node");
            DataRow row = Table.Rows[0];
            // The form is opened directly on the row in Update mode, and the Answers timer ticks
            // inside ShowDialog's modal loop.
            using (new Answers(form => FillAndSave(form, "http://localhost:4567/updated")))
                Assert.Equal(DialogResult.OK, new ServiceEditForm(row, Operation.Update).ShowDialog());
            Subscription updated = Assert.Single(Fixture.Stores["ADT"].Subscriptions);
            // The identifier is unchanged because Update modifies in place, and the filter
            // survives since the form kept it.
            Assert.Equal(id, updated.Manager.Identifier.Value.ToString());
            Assert.Equal("http://localhost:4567/updated", updated.Delivery.NotifyTo.Uri.ToString());
            Assert.Equal("/nsmgr:event", updated.Filter.XPath);
            // The DataRow itself is updated as well.
            Assert.Equal("http://localhost:4567/updated", row["DELIVERY_NOTIFY_TO"]);
        }

        [Fact]
        public void SelectingAResultRowEnablesRefreshAndDelete()
        {
            Fixture.Seed("ADT", "http://localhost:4567/a");
            host.Execute("select Subscription Node");
            host.Execute("pick 0");
            // A result row enables refresh and delete, but not properties as the root does.
            Assert.EndsWith("verb: MMC_VERB_REFRESH ENABLED 1\nverb: MMC_VERB_DELETE ENABLED 1\n" +
                "status: To delete multiple items selected them and press del\n", output.ToString());
        }

        [Fact]
        public void DeleteUnsubscribesThePickedRowsWhenConfirmed()
        {
            string a = Fixture.Seed("ADT", "http://localhost:4567/a");
            string b = Fixture.Seed("ADT", "http://localhost:4567/b");
            string c = Fixture.Seed("ADT", "http://localhost:4567/c");
            host.Execute("select Subscription Node");
            // pick 0 2 selects the first and third rows, a and c.
            host.Execute("pick 0 2");
            // Answering No leaves all three subscriptions.
            using (new Answers(box => box.DialogResult = DialogResult.No))
                host.Execute("delete");
            Assert.Equal(new[] { a, b, c }, Fixture.Ids("ADT"));
            // After Yes, both picked rows are unsubscribed and only b remains, in the store and in
            // show.
            using (new Answers(box => box.DialogResult = DialogResult.Yes))
                host.Execute("delete");
            Assert.Equal(new[] { b }, Fixture.Ids("ADT"));
            host.Execute("show");
            Assert.EndsWith("EXPIRES\n" + b + " | http://localhost:4567/b | " + Fixture.Stores["ADT"].Subscriptions[0].Expires + "\n", output.ToString());
        }

        [Fact]
        public void DeletingAnUnknownIdentifierShowsTheServiceErrorAndFails()
        {
            using (new Answers(box => box.DialogResult = DialogResult.OK))
                Assert.False(UtilSubscription.DeleteSubscription("unknown"));
        }
    }
}

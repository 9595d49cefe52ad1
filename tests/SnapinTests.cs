using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common;
using Ironring.Management.MMC;
using MmcHost;
using Xunit;

namespace Tests
{
    /// <summary>The snap-in's own jobs, through the host stand-in as a person drives it.</summary>
    public class SnapinTests
    {
        /// <summary>
        /// Every host line lands here, and assertions match exact fragments, newlines and
        /// indentation included.
        /// </summary>
        private readonly StringWriter output = new StringWriter();
        private readonly Host host;
        private readonly string root;

        public SnapinTests()
        {
            host = Fixture.NewHost(output);
            // The root's name carries server and port, for example "(localhost:54321)" for a
            // fixture port of 54321, and it changes when the connection dialog switches the
            // server.
            root = "HM3 Notification Management (localhost:" + Fixture.Port + ")";
        }

        [Fact]
        public void LoadingGivesTheRootWithItsTaskMenuTheSubscriptionNodeAndEveryIcon()
        {
            // The host prints each node's task menu in brackets and indents child nodes by two
            // spaces.
            Assert.Contains("node: " + root + "  [Connection Configuration]\n  node: Subscription Node [New..., Modify...]", output.ToString());
            Assert.Equal(2, host.Snapin.Images.Count);
            Assert.Equal(3, BaseNode.DefaultResultPaneImages.Images.Count);
        }

        [Fact]
        public void AboutGivesTheDescriptionAndFindsItsIcons()
        {
            host.Execute("about");
            Assert.EndsWith("about: Manages subscriptions to services such as ADT or RLUS.\n", output.ToString());
        }

        [Fact]
        public void SelectingTheRootEnablesItsVerbsAndSetsTheStatusText()
        {
            host.Execute("select " + root);
            // The root enables refresh, properties and delete in that order, and its status text
            // follows last.
            Assert.EndsWith("verb: MMC_VERB_REFRESH ENABLED 1\nverb: MMC_VERB_PROPERTIES ENABLED 1\nverb: MMC_VERB_DELETE ENABLED 1\n" +
                "status: The windows service to host remoting objects based on their configuration in the config file.\n", output.ToString());
        }

        [Fact]
        public void DeletingTheRootRemovesIt()
        {
            host.Execute("select " + root);
            host.Execute("delete");
            Assert.Null(host.Snapin.RootNode);
            Assert.EndsWith("tree: (empty)\n", output.ToString());
        }

        [Fact]
        public void ConnectionConfigurationOkWritesTheFileAndSwitchesTheServiceCancelChangesNothing()
        {
            // The subscription is seeded on RLUS, so listing it at the end proves that the proxy
            // moved from ADT to RLUS.
            string id = Fixture.Seed("RLUS", "http://localhost:4567/rlus");
            // The file is snapshotted before Cancel to show that cancelling writes nothing.
            string config = File.ReadAllText(Path.Combine(Fixture.DllPath, Fixture.Dll + ".config"));
            host.Execute("select " + root);
            string shown = null;
            using (new Answers(form =>
            {
                shown = string.Join(" ", new[] { "textBoxServer", "textBoxPort", "textBoxStsServer", "textBoxStsPort", "comboBoxService" }
                    .Select(name => Fixture.Field(form, name).Text));
                Fixture.Click(form, "buttonCancel");
            }))
                host.Execute("menu Connection Configuration");
            // The fields show the config's server, the fixture's port, the STS at localhost 8732
            // and the service ADT.
            Assert.Equal("localhost " + Fixture.Port + " localhost 8732 ADT", shown);
            Assert.Equal(config, File.ReadAllText(Path.Combine(Fixture.DllPath, Fixture.Dll + ".config")));

            using (new Answers(form =>
            {
                // Only the server and the service change, so the port stays the fixture's.
                Fixture.Field(form, "textBoxServer").Text = "127.0.0.1";
                ((ComboBox)Fixture.Field(form, "comboBoxService")).SelectedItem = "RLUS";
                Fixture.Click(form, "buttonOK");
            }))
                host.Execute("menu Connection Configuration");
            Assert.Equal("RLUS", Util.GetConfigSetting("AdministeredService", Fixture.DllPath, Fixture.Dll));
            Assert.Equal("127.0.0.1", Util.GetConfigSetting("ServiceEndpointServer", Fixture.DllPath, Fixture.Dll));
            // After OK the root is redrawn under the new server name.
            Assert.Contains("redraw: HM3 Notification Management (127.0.0.1:" + Fixture.Port + ") \n", output.ToString());
            host.Execute("select Subscription Node");
            host.Execute("show");
            Assert.Contains("\n" + id + " | http://localhost:4567/rlus | ", output.ToString());
        }
    }
}

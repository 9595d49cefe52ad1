/*
 * Tests two ways of reading a config file that is not the test process's own. A DllConfig scope
 * makes ConfigurationManager and client construction read a given file while it is open, and the
 * tests expect nested scopes to unwind back to the outer file and then to nothing. The Util
 * helpers read, write and add appSettings keys, and rewrite a binding's STS issuer address. Each
 * test builds its file in a temp path through WriteConfig.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Xml;
using Common;
using DALTELIX.WSEventing;
using MinoTia.DllConfig;
using Xunit;

namespace Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Wraps the body in a configuration root and writes it to a new temp file, whose name has
        /// no .config suffix.
        /// </summary>
        private static string WriteConfig(string body)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration>" + body + "</configuration>");
            return path;
        }

        /// <summary>
        /// The endpoint comes from the configuration named RuntimeSubscriptionAdministration, so
        /// the tests expect this to throw InvalidOperationException unless the dll's config is in
        /// scope.
        /// </summary>
        private static SubscriptionAdministrationClient NewClient()
        {
            return new SubscriptionAdministrationClient("RuntimeSubscriptionAdministration", new EndpointAddress("http://localhost:1/ADT"));
        }

        [Fact]
        public void DllConfigReadsTheDllsFileInsideItsScopeAndNestedScopesUnwind()
        {
            string inner = WriteConfig("<appSettings><add key=\"AdministeredServiceList\" value=\"inner\" /></appSettings>");
            // Before any scope is opened, neither the key nor the endpoint can be found.
            Assert.Throws<InvalidOperationException>(() => NewClient());
            using (new DllConfig(Fixture.DllPath, Fixture.Dll + ".config"))
            {
                Assert.Equal("ADT;RLUS", ConfigurationManager.AppSettings["AdministeredServiceList"]);
                // DllConfig takes the whole file name as it stands, so the temp file is opened
                // without a .config suffix, unlike Util below.
                using (new DllConfig(Path.GetDirectoryName(inner), Path.GetFileName(inner)))
                    Assert.Equal("inner", ConfigurationManager.AppSettings["AdministeredServiceList"]);
                Assert.Equal("ADT;RLUS", ConfigurationManager.AppSettings["AdministeredServiceList"]);
                Assert.Equal("http://localhost:1/ADT", NewClient().Endpoint.Address.Uri.ToString());
            }
            // Once both scopes are disposed, the key is unset again, so neither scope left its
            // file in force.
            Assert.Null(ConfigurationManager.AppSettings["AdministeredServiceList"]);
            Assert.Throws<InvalidOperationException>(() => NewClient());
        }

        [Fact]
        public void UtilReadsWritesAndAddsSettingsAndPointsTheIssuerAtTheSts()
        {
            string path = WriteConfig("<appSettings><add key=\"a\" value=\"1\" /></appSettings><system.serviceModel><bindings>" +
                "<customBinding><binding name=\"b\"><security><issuedTokenParameters><issuer address=\"http://old:1/sts\" />" +
                "</issuedTokenParameters></security></binding></customBinding></bindings></system.serviceModel>");
            string dir = Path.GetDirectoryName(path), file = Path.GetFileName(path);
            // The Util helpers take the bare file name and append .config themselves, so the file
            // is renamed while file keeps the name without the suffix.
            File.Move(path, path + ".config");
            Assert.Equal("1", Util.GetConfigSetting("a", dir, file));
            // A missing key reads as null, and the SetConfigSetting on b below adds it rather than
            // failing.
            Assert.Null(Util.GetConfigSetting("b", dir, file));
            Util.SetConfigSetting("a", "2", dir, file);
            Util.SetConfigSetting("b", "3", dir, file);
            Assert.Equal("2", Util.GetConfigSetting("a", dir, file));
            Assert.Equal("3", Util.GetConfigSetting("b", dir, file));
            Util.SetConfigSTS("sts.example", "9000", dir, file);
            XmlDocument document = new XmlDocument();
            document.Load(path + ".config");
            Assert.Equal("http://sts.example:9000/sts", document.SelectSingleNode("//issuer/@address").Value);
        }
    }
}

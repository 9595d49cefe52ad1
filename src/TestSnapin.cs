/*
 * Builds the snap-in's node tree: a root whose name shows the service server and port from
 * UtilSubscription, with one SubscriptionReportNode child and a Connection Configuration task. The
 * constructor registers images, sets up the root and its handlers, then adds the report node. The
 * configuration dialog writes its values back into UtilSubscription and the config settings,
 * refreshes the proxy, and then redraws the root name and reloads the report table.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Common;
using MinoTia.DllConfig;
using MinoTia.WSEventing.Common;
using Ironring.Management.MMC;
using System.Windows.Forms;
using Image = System.Drawing.Image;
using Bitmap = System.Drawing.Bitmap;
using MenuItem = Ironring.Management.MMC.MenuItem;
using ImageList = Ironring.Management.MMC.ImageList;

#endregion

namespace DALTELIX.WSEventing
{
    [SnapinIn("HM3 Notification Management", "MinoTia", "1.0.0.0")]
    [Guid("36875A1C-F3E9-4D9D-A135-9D38F064B7CA")]
    [ProgId("MMCLibrary.WSEventingSnapin")]
    public class TestSnapin: SnapinBase
    {
        protected ImageList m_SharedResultViewImages;
        private string ConsoleName = "HM3 Notification Management ";

        private string DisplayName
        {
            // The name is rebuilt on each read, for example server "host" and port 8080 give "HM3
            // Notification Management (host:8080) ", so after a configuration change it shows the
            // new values.
            get { return ConsoleName + "(" + UtilSubscription.ServiceEndpointServer + ":" + UtilSubscription.ServiceEndpointPort+") "; }
        }


        public TestSnapin()
        {
            try
            {
                AddImage("MMC.WSEventing.images.TLB_FolderClosed.ico");
                AddImage("MMC.WSEventing.images.TLB_FolderOpened.ico");

                m_SharedResultViewImages = new ImageList();
                m_SharedResultViewImages.Add("MMC.WSEventing.images.Edit.ico");
                m_SharedResultViewImages.Add("MMC.WSEventing.images.Happy.ico");
                m_SharedResultViewImages.Add("MMC.WSEventing.images.New.ico");
                // The shared image list is set on the BaseNode type, not on one node.
                BaseNode.DefaultResultPaneImages = m_SharedResultViewImages;


                BaseNode root = new BaseNode(this);
                root.Pasteable = true;
                root.DisplayName = DisplayName;
                root.OnSelectScopeEvent += new NodeNotificationHandler(RootNode_OnSelect);
                root.OnDeleteEvent+=new NodeNotificationHandler(RootNode_OnDelete);
                MenuItem menuItem = new MenuItem("Connection Configuration", "Connection Configuration", new MenuCommandHandler(ConnectionConfiguration));
                root.AddTaskMenuItem(menuItem);
                RootNode = root;
                // The DllConfig object exists only while the report nodes are created and is
                // disposed right after.
                using(DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath,UtilSubscription.ConfigFile))
                {
                    CreateReportNodes();
                }                
            }
            catch (Exception e)
            {
                // Exceptions are only written to debug output, so a failure can leave the root
                // partly set up and the report node missing.
                Debug.WriteLine("Initialization exception - " + e.ToString());
            }

        }
        protected void CreateReportNodes()
        {
            SubscriptionReportNode subscription = new SubscriptionReportNode(this);
            subscription.DisplayName = "Subscription Node";
            RootNode.AddChild(subscription);
        }

        protected void ConnectionConfiguration(object sender,BaseNode arg)
        {
            // BO receives the current settings; ServiceNameList is passed in but is not written
            // back afterwards.
            BO bo = new BO(
                UtilSubscription.ServiceEndpointServer, 
                UtilSubscription.ServiceEndpointPort, 
                UtilSubscription.STSServer,
                UtilSubscription.STSPort,
                UtilSubscription.ServiceName, 
                UtilSubscription.ServiceNameList);
        
            ConnectionConfigurationView connectionConfiguration = new ConnectionConfigurationView(bo);
            if (connectionConfiguration.ShowDialog()==DialogResult.OK)
            {
                UtilSubscription.ServiceEndpointServer = bo.Server;
                UtilSubscription.ServiceEndpointPort = bo.Port;
                UtilSubscription.STSServer = bo.StsServer;
                UtilSubscription.STSPort = bo.StsPort;
                UtilSubscription.ServiceName = bo.ServiceName;
                // STS server and port and the administered service name are persisted before
                // RefreshProxy, so the new settings are in place when the proxy is rebuilt.
                Util.SetConfigSTS(UtilSubscription.STSServer, UtilSubscription.STSPort, UtilSubscription.DllPath, UtilSubscription.DllFile);
                Util.SetConfigSetting("AdministeredService", UtilSubscription.ServiceName, UtilSubscription.DllPath, UtilSubscription.DllFile);
                UtilSubscription.RefreshProxy();
                // With Restart set, Application.Exit is called before the refresh steps below.
                if(bo.Restart) Application.Exit();
                connectionConfiguration.Close();
                // The report node is then reached as RootNode.Children[0], relying on
                // CreateReportNodes having added it as the first child.
                RootNode.UpdateThisNode(DisplayName, null);
                Refresh();
                RootNode.Snapin.Refresh();
                ((SubscriptionReportNode)RootNode.Children[0]).RefreshReportTable();
            }
        }

        
        protected void RootNode_OnSelect(object sender, NodeEventArgs args)
        {
            // The handler uses the node that raised the event to reach the result view console and
            // enable Refresh, Properties and Delete.
            BaseNode node = sender as BaseNode;
            IConsoleVerb iConsoleVerb;
            node.Snapin.ResultViewConsole.QueryConsoleVerb(out iConsoleVerb);
            iConsoleVerb.SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_REFRESH, MMC_BUTTON_STATE.ENABLED, 1);
            iConsoleVerb.SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_PROPERTIES, MMC_BUTTON_STATE.ENABLED, 1);
            iConsoleVerb.SetVerbState(MMC_CONSOLE_VERB.MMC_VERB_DELETE, MMC_BUTTON_STATE.ENABLED, 1);
            node.Snapin.ResultViewConsole.SetStatusText("The windows service to host remoting objects based on their configuration in the config file.");
        }

        protected void RootNode_OnDelete(object sender, NodeEventArgs e)
        {
            BaseNode node = sender as BaseNode;
            // Remove is called with false on the node that raised the delete event.
            node.Remove(false);
        }
    
    }

}

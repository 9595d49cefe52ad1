using System;

namespace Common
{
    /// <summary>
    /// The connection settings the Connection Configuration dialog edits. The service name list is
    /// the AdministeredServiceList setting: names separated by ';'.
    /// </summary>
    public class BO
    {
        public BO(string server, string port, string stsServer, string stsPort, string serviceName, string serviceNameList)
        {
            Server = server;
            Port = port;
            StsServer = stsServer;
            StsPort = stsPort;
            ServiceName = serviceName;
            ServiceNames = (serviceNameList ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string Server { get; set; }
        public string Port { get; set; }
        public string StsServer { get; set; }
        public string StsPort { get; set; }
        public string ServiceName { get; set; }
        public string[] ServiceNames { get; private set; }
        public bool Restart { get; set; }
    }
}

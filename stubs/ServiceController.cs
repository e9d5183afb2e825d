// Stand-in for System.ServiceProcess.ServiceController (Windows services; Mono's throws NotImplementedException on
// Linux). Services and their status are read from the same file as IIS's stand-in (APPHOST_CONFIG):
//   <configuration><services><service name="Apache2.4" status="Running" /></services></configuration>
// A service that is not in the file is not found, as on Windows.
using System;
using System.Linq;
using System.Xml.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped, StopPending, Running }

    public class ServiceController : IDisposable
    {
        readonly string name;

        public ServiceController(string name) { this.name = name; }

        XElement Find(XDocument doc)
        {
            var e = doc.Root.Element("services")?.Elements().FirstOrDefault(s => (string)s.Attribute("name") == name);
            if (e == null) throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
            return e;
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Find(XDocument.Load(Microsoft.Web.Administration.ServerManager.File)).Attribute("status")); }
        }

        public void Refresh() { }

        public void Dispose() { }

        public void Start() { Set(ServiceControllerStatus.Running); }

        public void Stop() { Set(ServiceControllerStatus.Stopped); }

        void Set(ServiceControllerStatus status)
        {
            var doc = XDocument.Load(Microsoft.Web.Administration.ServerManager.File);
            Find(doc).SetAttributeValue("status", status);
            doc.Save(Microsoft.Web.Administration.ServerManager.File);
        }
    }
}

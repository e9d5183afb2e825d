// Stand-in for IIS's management API (Microsoft.Web.Administration, Windows only, not served). Sites and application
// pools are read from an applicationHost.config-like file named by the environment setting APPHOST_CONFIG:
//   <configuration><sites><site name="Epayment" state="Started" /></sites>
//   <applicationPools><add name="Epayment" recycles="0" /></applicationPools></configuration>
// Stop/Start and Recycle write their effect back to the file, so the state outlives the application domain.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Only Started and Stopped exist here; the library's ObjectState also has Starting, Stopping
    /// and Unknown.
    /// </summary>
    public enum ObjectState { Started, Stopped }

    public class ServerManager
    {
        internal static string File
        {
            get { return Environment.GetEnvironmentVariable("APPHOST_CONFIG") ?? "applicationHost.config"; }
        }

        internal static void Change(string section, string name, Action<XElement> change)
        {
            var doc = XDocument.Load(File);
            change(doc.Root.Element(section).Elements().First(e => (string)e.Attribute("name") == name));
            doc.Save(File);
        }

        static IEnumerable<XElement> Read(string section)
        {
            return XDocument.Load(File).Root.Element(section).Elements();
        }

        public IEnumerable<Site> Sites
        {
            get { return Read("sites").Select(e => new Site((string)e.Attribute("name"))).ToList(); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(Read("applicationPools").Select(e => new ApplicationPool((string)e.Attribute("name")))); }
        }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> pools) : base(pools) { }
    }

    public class ApplicationPool
    {
        public string Name { get; private set; }

        internal ApplicationPool(string name) { Name = name; }

        /// <summary>
        /// Here Recycle only adds one to a recycles attribute in the file and returns nothing; in
        /// IIS it recycles the pool's worker processes and returns an ObjectState.
        /// </summary>
        public void Recycle()
        {
            ServerManager.Change("applicationPools", Name, e => e.SetAttributeValue("recycles", (int?)e.Attribute("recycles") + 1 ?? 1));
        }
    }

    public class Site
    {
        public string Name { get; private set; }

        internal Site(string name) { Name = name; }

        public ObjectState State
        {
            get
            {
                var e = XDocument.Load(ServerManager.File).Root.Element("sites").Elements().First(s => (string)s.Attribute("name") == Name);
                return (ObjectState)Enum.Parse(typeof(ObjectState), (string)e.Attribute("state"));
            }
        }

        public ObjectState Start() { return Set(ObjectState.Started); }

        public ObjectState Stop() { return Set(ObjectState.Stopped); }

        ObjectState Set(ObjectState state)
        {
            ServerManager.Change("sites", Name, e => e.SetAttributeValue("state", state));
            return state;
        }
    }
}

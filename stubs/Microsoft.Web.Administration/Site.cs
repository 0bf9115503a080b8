// Stand-in for Microsoft.Web.Administration (the IIS configuration API of a Windows host, not available here):
// sites with their bindings, root folder, application pool and state, kept by ServerManager in applicationHost.config.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState
    {
        Started,
        Stopped,
        Unknown
    }

    public sealed class SiteCollection : ConfigurationElementCollectionBase<Site>
    {
        internal SiteCollection(XElement element) : base(element, "site", e => new Site(e))
        {
        }

        public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
        {
            int id = this.Select(s => (int)s.Element.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            Site site = Add(new XElement("site", new XAttribute("name", name), new XAttribute("id", id), new XAttribute("state", ObjectState.Started),
                new XElement("application", new XAttribute("path", "/"),
                    new XElement("virtualDirectory", new XAttribute("path", "/"), new XAttribute("physicalPath", physicalPath)))), "name");
            site.Bindings.Add(bindingInformation, bindingProtocol);
            return site;
        }
    }

    public sealed class Site : ConfigurationElement
    {
        internal Site(XElement element) : base(element)
        {
        }

        public string Name => Get("name");

        public BindingCollection Bindings => new BindingCollection(Child(Element, "bindings"));

        public ApplicationDefaults ApplicationDefaults => new ApplicationDefaults(Child(Element, "applicationDefaults"));

        public ObjectState State => (ObjectState)Enum.Parse(typeof(ObjectState), Get("state") ?? "Unknown");

        /// <summary>
        /// Start and Stop only write the state attribute, which CommitChanges then saves, and State
        /// reads it back. The IIS API asks the server to start or stop the site and reports its
        /// running state.
        /// </summary>
        public ObjectState Start()
        {
            Set("state", ObjectState.Started);
            return State;
        }

        public ObjectState Stop()
        {
            Set("state", ObjectState.Stopped);
            return State;
        }
    }

    public sealed class ApplicationDefaults : ConfigurationElement
    {
        internal ApplicationDefaults(XElement element) : base(element)
        {
        }

        public string ApplicationPoolName
        {
            get => Get("applicationPool");
            set => Set("applicationPool", value);
        }
    }

    public sealed class BindingCollection : ConfigurationElementCollectionBase<Binding>
    {
        internal BindingCollection(XElement element) : base(element, "binding", e => new Binding(e))
        {
        }

        public Binding Add(string bindingInformation, string bindingProtocol) =>
            Add(new XElement("binding", new XAttribute("protocol", bindingProtocol), new XAttribute("bindingInformation", bindingInformation)),
                "protocol", "bindingInformation");
    }

    public sealed class Binding : ConfigurationElement
    {
        internal Binding(XElement element) : base(element)
        {
        }
    }
}

// Stand-in for Microsoft.Web.Administration (the IIS configuration API of a Windows host, not available here).
// Sites, bindings and application pools live in %windir%/System32/inetsrv/config/applicationHost.config, as on Windows;
// %windir% is the environment variable windir, or ~/.local/share/Windows when it is not set.
// Every ServerManager reads the file; CommitChanges writes it, so a later run sees the changes of an earlier one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : IDisposable
    {
        readonly string path = Path.Combine(Environment.GetEnvironmentVariable("windir")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Windows"),
            "System32", "inetsrv", "config", "applicationHost.config");
        readonly XDocument document;

        public ServerManager()
        {
            document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("configuration"));
            XElement host = ConfigurationElement.Child(document.Root, "system.applicationHost");
            ApplicationPools = new ApplicationPoolCollection(ConfigurationElement.Child(host, "applicationPools"));
            Sites = new SiteCollection(ConfigurationElement.Child(host, "sites"));
        }

        public ApplicationPoolCollection ApplicationPools { get; }

        public SiteCollection Sites { get; }

        public void CommitChanges()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            document.Save(path);
        }

        /// <summary>
        /// Dispose does nothing in this stub. The library's ServerManager releases the resources it
        /// holds here.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ConfigurationElement
    {
        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        internal XElement Element { get; }

        internal string Get(string attribute) => (string)Element.Attribute(attribute);

        internal void Set(string attribute, object value) => Element.SetAttributeValue(attribute, value);

        internal static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                parent.Add(child = new XElement(name));
            }
            return child;
        }
    }

    public abstract class ConfigurationElementCollectionBase<T> : IEnumerable<T> where T : ConfigurationElement
    {
        readonly XElement parent;
        readonly string tag;
        readonly Func<XElement, T> wrap;

        internal ConfigurationElementCollectionBase(XElement parent, string tag, Func<XElement, T> wrap)
        {
            this.parent = parent;
            this.tag = tag;
            this.wrap = wrap;
        }

        public IEnumerator<T> GetEnumerator() => parent.Elements(tag).Select(wrap).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Remove(T element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            element.Element.Remove();
        }

        // An entry is a duplicate when all its key attributes equal another's (a binding's are protocol and bindingInformation).
        internal T Add(XElement element, params string[] keys)
        {
            if (parent.Elements(tag).Any(e => keys.All(k => (string)e.Attribute(k) == (string)element.Attribute(k))))
            {
                throw new COMException($"Cannot add duplicate collection entry of type '{tag}' with key attributes '{string.Join(", ", keys)}' set to '{string.Join(", ", keys.Select(k => (string)element.Attribute(k)))}'");
            }
            parent.Add(element);
            return wrap(element);
        }
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem,
        ApplicationPoolIdentity
    }

    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XElement element) : base(element, "add", e => new ApplicationPool(e))
        {
        }

        public ApplicationPool Add(string name) => Add(new XElement("add", new XAttribute("name", name)), "name");
    }

    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XElement element) : base(element)
        {
        }

        public string Name => Get("name");

        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(Child(Element, "processModel"));
    }

    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XElement element) : base(element)
        {
        }

        public ProcessModelIdentityType IdentityType
        {
            get => (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), Get("identityType") ?? "ApplicationPoolIdentity");
            set => Set("identityType", value);
        }
    }
}

// Stand-in for Spring.NET, which the package registry here does not serve: reads the
// <object id="…" type="Type, Assembly"/> entries and creates each object once, when first asked for.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Spring.Context
{
    public interface IApplicationContext
    {
        object GetObject(string name);
    }
}

namespace Spring.Context.Support
{
    public class XmlApplicationContext : IApplicationContext
    {
        readonly Dictionary<string, string> types = new Dictionary<string, string>();
        readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public XmlApplicationContext(string[] files)
        {
            foreach (string file in files)
                foreach (XElement e in XDocument.Load(file).Descendants())
                    if (e.Name.LocalName == "object") types[(string)e.Attribute("id")] = (string)e.Attribute("type");
        }

        public object GetObject(string name)
        {
            object o;
            if (!objects.TryGetValue(name, out o))
                objects[name] = o = Activator.CreateInstance(Type.GetType(types[name], true));
            return o;
        }
    }
}

/*
 * Reads an XML file into a name/value collection. Each child element of a root element named
 * configuration becomes a name, with its inner text as the value. A missing file or malformed XML
 * yields null.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Specialized;

namespace TAF.Readers
{
    public class Configuration : NameValueCollection
    {
        public const string TestData = "TestData";
        public static NameValueCollection Read(string pathToConfig)
        {
            if (File.Exists(pathToConfig))
            {
                try
                {
                    Configuration ret = new Configuration();
                    XmlDocument configDoc = new XmlDocument();
                    // External resources such as DTDs are not fetched while the document loads.
                    configDoc.XmlResolver = null;
                    configDoc.Load(pathToConfig);

                    foreach (XmlNode root in configDoc.ChildNodes)
                    {
                        if (root.Name == "configuration")
                        {
                            foreach (XmlNode cfgNode in root.ChildNodes)
                            {
                                // A repeated element name adds a second value under the same key
                                // rather than replacing the first.
                                ret.Add(cfgNode.Name, cfgNode.InnerText);
                            }
                        }
                    }
                    return ret;
                }
                catch (XmlException ex)
                {
                    Log.Exception(ex);
                    return null;
                }
            }
            else
                return null;
        }
    }
}

/*
 * Turns a raw SOAP response into result objects. It finds the element whose local name is the
 * called operation's name plus "Result" and passes it to XmlSerializer. When no usable result is
 * present, an element named message (in any letter case) is read as fault text and thrown as a
 * plain Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace GALRANIA.Core.Services.BrarafenFiling
{
    public static class SoapResponseParser
    {

        public static T Parse<T> (string xmlInput, string functionName)
        {
            var doc = new XmlDocument();
            var Xdoc = XDocument.Load(new StringReader(xmlInput));
            doc.LoadXml(xmlInput);

            // Descendants().Elements() returns the children of every descendant, so the root's own
            // children are not searched. Envelope/Body/XResult is still found because XResult is a
            // child of Body.
            var nodes = Xdoc.Root?.Descendants().Elements();

            if(nodes != null)
            {
                // Matching uses the local name only. T's XmlRoot must still match the element's
                // name and namespace, or Deserialize throws.
                var node = nodes.Where(n => n?.Name.LocalName == functionName + "Result").FirstOrDefault();

                if (node != null)
                {
                    var ser = new XmlSerializer(typeof(T));
                    return (T)ser.Deserialize(node.CreateReader());
                }
                else
                {
                    var errorNode = nodes.Where(n => n?.Name.LocalName.ToLower() == "message");

                    if (errorNode.Any())
                    {
                        throw new Exception(errorNode.First().Value);
                    }
                }
            }
            
            // With no result and no message, the caller gets a T built by its parameterless
            // constructor, with default fields, rather than null.
            return Activator.CreateInstance<T>();
        }

        public static IEnumerable<T> ParseArray<T>(string xmlInput, string functionName)
        {
            var list = new List<T>();
            var Xdoc = XDocument.Load(new StringReader(xmlInput));
            // Unlike Parse, this searches Descendants() directly, so a result element at any depth
            // below the root is found.
            var container = Xdoc.Root?.Descendants().Where(n => n.Name.LocalName == functionName + "Result").FirstOrDefault();

            if (container != null)
            {
                var nodes = container.Nodes();

                // A fault is checked only when the result element is empty. A missing result
                // element gives an empty list without any exception.
                if (!nodes.Any())
                {
                    var errorNode = Xdoc.Root?.Descendants().Elements().Where(x => x?.Name.LocalName.ToLower() == "message");

                    if (errorNode != null && errorNode.Any())
                    {
                        throw new Exception(errorNode.First().Value);
                    }
                }
                else
                {
                    // Each child is deserialized separately, so each one must match T's XmlRoot.
                    // For filing information that means the array container type.
                    foreach (XNode node in nodes)
                    {
                        var ser = new XmlSerializer(typeof(T));
                        var item = (T)ser.Deserialize(node.CreateReader());
                        list.Add(item);
                    }
                }
            }

            return list;
        }
    }

}

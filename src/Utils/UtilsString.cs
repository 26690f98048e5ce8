/*
 * Reads the text of a named attribute or child element of an XML node, giving null when the node
 * or the item is absent.
 */
using System;
using System.Xml.Linq;

namespace TriggerActionsViewer.Utils
{
    class UtilsString
    {

        public static string GetAttributeString(XElement _node, string item)
        {
            if (_node == null)
            {
                return null;
            }

            if (_node.Attribute(item) != null)
            {
                return _node.Attribute(item).Value;
            }
            return null;
        }

        public static string GetElementString(XElement _node, string item, bool bFirstNode = false)
        {
            if (_node == null)
            {
                return null;
            }

            if (_node.Element(item) != null)
            {
                // With bFirstNode only the first child node counts: for an element holding text
                // "ab" followed by a child holding "c", Value is "abc" but this returns "ab". A
                // non-text first node is returned as its XML, and an empty element gives "".
                if (bFirstNode)
                {
                    if (_node.Element(item).FirstNode is XText text)
                    {
                        return text.Value;
                    }

                    return Convert.ToString(_node.Element(item).FirstNode);
                }
                return _node.Element(item).Value;
            }
            return null;
        }


    }
}

/*
 * Reads an int from a named child element or attribute of an XML node, giving 0 when it is absent.
 */
using System;
using System.Xml.Linq;

namespace TriggerActionsViewer.Utils
{
    class UtilsInt
    {
        public static int GetElementInt(XElement _node, string item)
        {
            if (_node.Element(item) != null)
            {
                // Throws FormatException on text such as "1.5" or an empty value.
                return Convert.ToInt32(_node.Element(item).Value);
            }
            return 0;
        }

        public static int GetAttributeInt(XElement _node, string item)
        {
            if (_node.Attribute(item) != null)
            {
                return Convert.ToInt32(_node.Attribute(item).Value);
            }
            return 0;
        }
    }
}

/*
 * Reads a boolean from a named child element or attribute of an XML node: absent gives the
 * caller's default, empty text gives false, and other text goes through Convert.ToBoolean.
 */
using System;
using System.Xml.Linq;

namespace TriggerActionsViewer.Utils
{
    class UtilsBool
    {
        public static bool GetElementBool(XElement _node, string item, bool bResDefault = false)
        {
            if (_node.Element(item) != null)
            {
                if (_node.Element(item).Value == "")
                {
                    return false;
                }
                // Convert.ToBoolean accepts "true" or "false" in any case, with surrounding
                // spaces, and throws FormatException otherwise, e.g. for "1".
                return (Convert.ToBoolean(_node.Element(item).Value));
            }
            return bResDefault;
        }
        public static bool GetAttributeBool(XElement _node, string item, bool bResDefault = false)
        {
            if (_node.Attribute(item) != null)
            {
                if (_node.Attribute(item).Value == "")
                {
                    return false;
                }
                return Convert.ToBoolean(_node.Attribute(item).Value);
            }
            return bResDefault;
        }
    }
}

using System;
using System.Xml.Linq;

namespace TriggerActionsViewer.Utils
{
    class UtilsDouble
    {
        /// <summary>
        /// Parsing uses the current culture, so "1.5" may fail or read differently under cultures
        /// that use a decimal comma. A missing attribute gives 0.0.
        /// </summary>
        public static double GetAttributeDouble(XElement _node,  string item)
        {
            if (_node.Attribute(item) != null)
            {
                return Convert.ToDouble(_node.Attribute(item).Value);
            }
            return 0.0;
        }
        public static double GetElementDouble(XElement _node, string item)
        {
            if (_node.Element(item) != null)
            {
                return Convert.ToDouble(_node.Element(item).Value);
            }
            return 0.0;
        }


    }
}

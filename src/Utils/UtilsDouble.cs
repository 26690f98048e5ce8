using System;
using System.Globalization;
using System.Xml.Linq;

namespace TriggerActionsViewer.Utils
{
    class UtilsDouble
    {
        /// <summary>
        /// Parsing uses the invariant culture, as the content file writes "1.5" under every
        /// culture. A missing attribute gives 0.0.
        /// </summary>
        public static double GetAttributeDouble(XElement _node,  string item)
        {
            if (_node.Attribute(item) != null)
            {
                return Convert.ToDouble(_node.Attribute(item).Value, CultureInfo.InvariantCulture);
            }
            return 0.0;
        }
        public static double GetElementDouble(XElement _node, string item)
        {
            if (_node.Element(item) != null)
            {
                return Convert.ToDouble(_node.Element(item).Value, CultureInfo.InvariantCulture);
            }
            return 0.0;
        }


    }
}

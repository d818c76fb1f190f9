/*
 * Turns an XML slot node's name into a one-based slot label "m N" taken from the name's trailing
 * digits. Any node it cannot read gives "m -1": a null node, a node without a name, or a name
 * without trailing digits.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator.Main.Export;

namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    class MemorySlotFormatter : ISlotNbFormatter
    {
        public string GetSlotNb(XmlNode slotNode)
        {
            if (slotNode == null || slotNode.Attributes == null || !((XmlElement)slotNode).HasAttribute("name"))
            {
                return "m -1";
            }

            Match m = Regex.Match(slotNode.Attributes["name"].Value, @"[0-9]+$");

            if (!m.Success)
            {
                return "m -1";
            }
            int i;
            if (!int.TryParse(m.Value, out i))
            {
                return "m -1";
            }
            // The digits are zero-based, so a name "mem07" matches "07", parses to 7 and gives "m
            // 8".
            return String.Format("m {0}", i + 1);
        }
    }
}

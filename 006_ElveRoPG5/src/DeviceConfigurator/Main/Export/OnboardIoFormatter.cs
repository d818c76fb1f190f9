using System.Text.RegularExpressions;
using System.Xml;

namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    /// <summary>
    ///     Formatter for the onboard io module
    /// </summary>
    internal class OnboardIoFormatter : ISlotNbFormatter
    {
        #region Public methods

        /// <summary>
        ///     Gets the slot nb for the onboard io module
        /// </summary>
        /// <param name="slotNode">The slotnode to format</param>
        /// <returns>The slot nb</returns>
        public string GetSlotNb(XmlNode slotNode)
        {
            // A missing node, attribute collection or name attribute gives "fix -1" instead of
            // throwing; any node that passes the attribute check is an element, so the cast does
            // not fail.
            if (slotNode == null || slotNode.Attributes == null || !((XmlElement)slotNode).HasAttribute("name"))
                return "fix -1";

            // Only the digits at the very end of the name count. For example, "io12" gives "fix
            // 12", while "io" or "12io" give "fix -1".
            Match match = Regex.Match(slotNode.Attributes["name"].Value, "[0-9]+$");
            if (!match.Success)
                return "fix -1";

            int baseAddressValue;
            // TryParse also rejects a digit run too long for an int, such as eleven digits, and
            // "fix -1" follows.
            if (!int.TryParse(match.Value, out baseAddressValue))
                return "fix -1";

            return string.Format("fix {0}", baseAddressValue);
        }

        #endregion
    }
}

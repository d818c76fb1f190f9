using System.Globalization;
using System.Xml;

namespace ElveRo.PG5.DeviceConfigurator.Main.Export
{
    /// <summary>
    ///     Formatter for the onboard slots (isa, daughter, memory)
    /// </summary>
    internal class OnboardSlotFormatter : ISlotNbFormatter
    {
        #region Constants

        /// <summary>
        ///     Used to calculate the slot nb out of the baseaddress
        /// </summary>
        private const int BaseAddressFactor = 16;

        #endregion

        #region Public methods

        /// <summary>
        ///     Gets the slot nb for the onboard module
        /// </summary>
        /// <param name="slotNode">The slotnode to format</param>
        /// <returns>The slot nb</returns>
        public string GetSlotNb(XmlNode slotNode)
        {
            // A missing node, attribute collection or baseaddress attribute gives "-1" rather than
            // an exception.
            if (slotNode == null || slotNode.Attributes == null || !((XmlElement)slotNode).HasAttribute("baseaddress"))
                return "-1";

            int baseAddressValue;
            // A non-numeric or out-of-range baseaddress also gives "-1".
            if (!int.TryParse(slotNode.Attributes["baseaddress"].Value, out baseAddressValue))
                return "-1";

            // Integer division drops the remainder, so baseaddress 48 and 50 both give slot 3. The
            // invariant culture keeps the digits the same in every locale.
            return (baseAddressValue / BaseAddressFactor).ToString(CultureInfo.InvariantCulture);
        }

        #endregion
    }
}

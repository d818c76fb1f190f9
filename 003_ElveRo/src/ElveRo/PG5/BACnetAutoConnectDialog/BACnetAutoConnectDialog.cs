using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.BACnetAutoConnectDialog
{
    /// <summary>
    /// Edits the BBMD the controller connects to by itself: "address:port", or "" for none.
    /// </summary>
    public class BACnetAutoConnectDialog : EditorDialog
    {
        private TextBox textBoxAddress;
        private NumericUpDown numericPort;

        public BACnetAutoConnectDialog() : base("BACnetAutoConnectDialog")
        {
            textBoxAddress = AddRow("labelAddress", new TextBox { Width = 150 });
            // 47808 is the standard BACnet/IP port, and it stays when a value gives no valid port.
            numericPort = AddRow("labelPort", new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 47808 });
        }

        public string AutoConnect
        {
            // An empty address gives "" (no BBMD) whatever the port box shows.
            get { return textBoxAddress.Text.Length == 0 ? string.Empty : textBoxAddress.Text + ":" + numericPort.Value; }
            set
            {
                string[] parts = (value ?? string.Empty).Split(':');
                textBoxAddress.Text = parts[0];
                int iPort;
                if (parts.Length == 2 && int.TryParse(parts[1], out iPort) && iPort > 0 && iPort <= 65535)
                {
                    numericPort.Value = iPort;
                }
            }
        }

        /// <returns>true for "" and for an IPv4 address with a port 1 to 65535 ("192.168.1.1:47808")</returns>
        public static bool Check(string sValue)
        {
            // sValue must not be null. "" is accepted before the split parts are looked at.
            string[] parts = sValue.Split(':');
            int iPort;
            return sValue.Length == 0 || (parts.Length == 2 && IsIPv4Address(parts[0]) && int.TryParse(parts[1], out iPort) && iPort > 0 && iPort <= 65535);
        }

        protected override bool Accept()
        {
            // Only the address can fail here, because the port box holds 1 to 65535.
            return Check(AutoConnect) || Refuse("@BACnetAutoConnect_Invalid", textBoxAddress.Text);
        }
    }
}

using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.NetIPCtrlListDialog
{
    /// <summary>
    /// Edits an IP access list: one row an entry, with its address, mask and description; an
    /// entry with no address is unused. A white list accepts only the listed addresses, else
    /// they are refused.
    /// </summary>
    public class NetIPCtrlListDialog : EditorDialog
    {
        /// <summary>
        /// The caller fills these before the dialog is shown, and Accept writes the edited cells
        /// back into the same arrays.
        /// </summary>
        public bool isWhiteList;
        public string[] ipList, maskList, descList;
        private Label labelPolicy;
        private DataGridView gridList;

        public NetIPCtrlListDialog() : base("NetIPCtrlListDialog")
        {
            labelPolicy = AddRow("labelPolicyTitle", new Label { AutoSize = true });
            gridList = AddRow("labelList", new DataGridView { Width = 460, Height = 200, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false });
            gridList.Columns.Add("ip", languageManager.GetMessage("@NetIPCtrlListDialog_Address"));
            gridList.Columns.Add("mask", languageManager.GetMessage("@NetIPCtrlListDialog_Mask"));
            gridList.Columns.Add("desc", languageManager.GetMessage("@NetIPCtrlListDialog_Description"));
        }

        public string DeviceFilePath { get; set; }

        protected override void OnLoad(System.EventArgs e)
        {
            labelPolicy.Text = languageManager.GetMessage(isWhiteList ? "@NetIPCtrlListDialog_WhiteList" : "@NetIPCtrlListDialog_BlackList");
            // There is one row per ipList entry. A shorter mask or description array gives empty
            // cells.
            for (int i = 0; i < ipList.Length; i++)
            {
                gridList.Rows.Add(ipList[i], i < maskList.Length ? maskList[i] : string.Empty, i < descList.Length ? descList[i] : string.Empty);
            }
            base.OnLoad(e);
        }

        /// <returns>true for "" (no entry) and for an IPv4 address or mask</returns>
        public static bool Check(string sValue)
        {
            return sValue.Length == 0 || IsIPv4Address(sValue);
        }

        protected override bool Accept()
        {
            string[][] lists = { ipList, maskList, descList };
            for (int row = 0; row < gridList.Rows.Count; row++)
            {
                for (int column = 0; column < lists.Length; column++)
                {
                    // An unedited cell may hold null and counts as "". Whitespace is trimmed
                    // before both the check and the store.
                    string s = (gridList[column, row].Value as string ?? string.Empty).Trim();
                    // Only the address and mask columns (0 and 1) are checked; the description is
                    // free text.
                    if (column < 2 && !Check(s))
                    {
                        // Refusal stops at the first bad cell, but cells of earlier rows and
                        // columns are already in the arrays.
                        return Refuse("@NetIPCtrlListDialog_InvalidAddress", s);
                    }
                    // The arrays keep their lengths, so a row beyond a shorter mask or description
                    // array is not stored.
                    if (row < lists[column].Length)
                    {
                        lists[column][row] = s;
                    }
                }
            }
            return true;
        }
    }
}

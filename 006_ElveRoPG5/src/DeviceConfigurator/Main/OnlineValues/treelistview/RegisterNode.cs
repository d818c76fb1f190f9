/*
 * Tree row for a register symbol, showing address and formatted value. A writable register also
 * gets an editable write value cell; an accepted edit stores the write value and launches the
 * write value command. A read-only register gets a grey cell instead.
 */
using System.Drawing;
using System.Globalization;
using TreeListView;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview
{
    internal class RegisterNode : AbstractSymbolNode
    {
        internal RegisterNode(OnlineSymbol onlineSymbol, IRootView rootView)
            : base(onlineSymbol, rootView)
        {
            Cells.Add(Sym.Address.ToString(CultureInfo.InvariantCulture));
            Cells.Add(Sym.GetValueFormatted());

            Node.Cell cell = Cells.Add("");
            if (Sym.IsWritable)
            {
                cell.Editor = Editor.Auto;
                cell.ValidateMethod = Validate;
            }
            else
            {
                cell.BackBrush = new SolidBrush(Color.Gainsboro);
            }
        }

        private string Validate(ref object value, object tag, int index, bool bModified)
        {
            if (value is string)
            {
                var str = value as string;
                // Rejected text clears the cell and returns the message to the tree control, and
                // nothing is written.
                if (!Sym.SetWriteValue(str))
                {
                    value = string.Empty;
                    return "Wrong Format. Write value could not be set.";
                }

                // The command runs only after the write value has been accepted. Non-string values
                // pass validation without writing anything.
                RootView.OnLaunchCommand(typeof(WriteValueCmd).FullName);
            }
            return null;
        }

        public override void Update()
        {
            Cells[3].Text = Sym.GetValueFormatted();
            // Cell 4 is refreshed only for writable registers, the same condition that made it
            // editable.
            if (Sym.IsWritable)
            {
                Cells[4].Text = Sym.GetWriteValueFormatted();
            }
        }
    }
}

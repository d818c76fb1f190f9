/*
 * Tree row for a flag symbol, showing its address and formatted value. A writable flag gets a
 * toggle button that launches the write toggle command through the root view; a read-only flag
 * gets a grey cell instead.
 */
using System.Drawing;
using System.Globalization;
using TreeListView;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.treelistview
{
    internal class FlagNode : AbstractSymbolNode
    {
        internal FlagNode(OnlineSymbol onlineSymbol, IRootView rootView)
            : base(onlineSymbol, rootView)
        {
            // These cells follow the ones the base constructor adds, and Update relies on the
            // value cell sitting at index 3.
            Cells.Add(Sym.Address.ToString(CultureInfo.InvariantCulture));
            Cells.Add(Sym.GetValueFormatted());

            Node.Cell buttonCell = Cells.Add("");
            if (Sym.IsWritable)
            {
                buttonCell.Text = RootView.GetMessage("ButtonToggle");
                buttonCell.ButtBox = new Node.ButtBox
                    {
                        Type = Node.ButtBox.ButtBoxType.Button,
                        FillCell = true,
                        ShowAlways = true,
                        PressedMethod = PressedMethod
                    };
            }
            else
            {
                buttonCell.BackBrush = new SolidBrush(Color.Gainsboro);
            }
        }

        private string PressedMethod(ref object value, object tag, int index)
        {
            // Only the command's full type name is passed to the root view. The return value null
            // reports no error.
            RootView.OnLaunchCommand(typeof (WriteToggleCmd).FullName);
            return null;
        }

        public override void Update()
        {
            Cells[3].Text = Sym.GetValueFormatted();
        }
    }
}

/*
 * Builds a three-group context menu (write tasks, number format, decimal places) whose leaf items
 * each carry a command type's full name in their Name. A click forwards that name through
 * IRootView.OnLaunchCommand, and the presenter turns it back into a command. Before each opening,
 * AdaptToSelection re-enables everything and clears the check marks. It then disables or checks
 * items according to the selection's SelectionInfo. SetLanguage fills in item texts from the root
 * view's message lookup.
 */
using System;
using System.Windows.Forms;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.cmds;
using ElveRo.PG5.DeviceConfigurator.Main.OnlineValues.helper;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    /// <summary>
    /// The context menu.
    /// </summary>
    internal class OnlineValueContextMenu : ContextMenuStrip, ILanguage
    {
        /// <summary>
        /// The group headers (_taskItem, _formatItem, _decItem) have no Name and no click handler;
        /// only their sub-items launch commands.
        /// </summary>
        private readonly ToolStripMenuItem _taskItem;
        private readonly ToolStripMenuItem _taskWriteItem;
        private readonly ToolStripMenuItem _taskZeroItem;
        private readonly ToolStripMenuItem _taskOneItem;
        private readonly ToolStripMenuItem _taskToggleItem;
        private readonly ToolStripMenuItem _formatItem;
        private readonly ToolStripMenuItem _formatDecItem;
        private readonly ToolStripMenuItem _formatHexItem;
        private readonly ToolStripMenuItem _formatBinItem;
        private readonly ToolStripMenuItem _decItem;
        private readonly ToolStripMenuItem _decZeroItem;
        private readonly ToolStripMenuItem _decOneItem;
        private readonly ToolStripMenuItem _decTwoItem;
        private readonly ToolStripMenuItem _decThreeItem;
        private readonly IRootView _rootView;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootView"></param>
        internal OnlineValueContextMenu(IRootView rootView)
        {
            // The root view both receives launched commands and supplies translated texts.
            _rootView = rootView;

            _taskItem = new ToolStripMenuItem();
            // The Name holds the command's full type name, which the presenter resolves with
            // Type.GetType, so renaming or moving a command class changes the string that is sent.
            _taskWriteItem = new ToolStripMenuItem { Name = typeof(WriteValueCmd).FullName };
            _taskZeroItem = new ToolStripMenuItem { Name = typeof(WriteZeroCmd).FullName };
            _taskOneItem = new ToolStripMenuItem { Name = typeof(WriteOneCmd).FullName };
            _taskToggleItem = new ToolStripMenuItem { Name = typeof(WriteToggleCmd).FullName };

            _formatItem = new ToolStripMenuItem();
            _formatDecItem = new ToolStripMenuItem { Name = typeof(FormatDecCmd).FullName };
            _formatHexItem = new ToolStripMenuItem { Name = typeof(FormatHexCmd).FullName };
            _formatBinItem = new ToolStripMenuItem { Name = typeof(FormatBinCmd).FullName };

            _decItem = new ToolStripMenuItem();
            // The decimal-point items follow the same scheme: the Name is the command type, and
            // the text is set later by SetLanguage.
            _decZeroItem = new ToolStripMenuItem { Name = typeof(DecPointZeroCmd).FullName };
            _decOneItem = new ToolStripMenuItem { Name = typeof(DecPointOneCmd).FullName };
            _decTwoItem = new ToolStripMenuItem { Name = typeof(DecPointTwoCmd).FullName };
            _decThreeItem = new ToolStripMenuItem { Name = typeof(DecPointThreeCmd).FullName };

            // eventhandlers:
            _taskWriteItem.Click += ItemOnClick;
            // Every leaf item shares one handler, which tells them apart only by Name.
            _taskZeroItem.Click += ItemOnClick;
            _taskOneItem.Click += ItemOnClick;
            _taskToggleItem.Click += ItemOnClick;
            _formatDecItem.Click += ItemOnClick;
            _formatHexItem.Click += ItemOnClick;
            _formatBinItem.Click += ItemOnClick;
            _decZeroItem.Click += ItemOnClick;
            _decOneItem.Click += ItemOnClick;
            _decTwoItem.Click += ItemOnClick;
            _decThreeItem.Click += ItemOnClick;

            // The items must be created before AddItems nests them; SetDefault then enables every
            // item so the menu starts fully usable.
            AddItems();
            SetDefault();
        }

        /// <summary>
        /// All events from this context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void ItemOnClick(object sender, EventArgs eventArgs)
        {
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;
            // Guards the cast below; the Name of the clicked item is the only information passed
            // on.
            if (tsmi == null) return;

            // call the commands with the name in the name property
            _rootView.OnLaunchCommand(((ToolStripMenuItem)sender).Name);
        }

        /// <summary>
        /// Add all items to the context menu.
        /// </summary>
        private void AddItems()
        {
            // The order of these calls fixes the order shown in each submenu.
            _taskItem.DropDownItems.Add(_taskWriteItem);
            _taskItem.DropDownItems.Add(_taskZeroItem);
            _taskItem.DropDownItems.Add(_taskOneItem);
            _taskItem.DropDownItems.Add(_taskToggleItem);
            Items.Add(_taskItem);

            _formatItem.DropDownItems.Add(_formatDecItem);
            _formatItem.DropDownItems.Add(_formatHexItem);
            _formatItem.DropDownItems.Add(_formatBinItem);
            Items.Add(_formatItem);

            _decItem.DropDownItems.Add(_decZeroItem);
            _decItem.DropDownItems.Add(_decOneItem);
            _decItem.DropDownItems.Add(_decTwoItem);
            _decItem.DropDownItems.Add(_decThreeItem);
            // The decimal-point group comes last; AdaptToSelection may disable it as a whole for
            // flags, hex or binary.
            Items.Add(_decItem);
        }

        /// <summary>
        /// Set the default values.
        /// </summary>
        private void SetDefault()
        {
            // Restores any enabled state that AdaptToSelection cleared on an earlier opening.
            _taskItem.Enabled = true;
            _taskWriteItem.Enabled = true;
            _taskZeroItem.Enabled = true;
            _taskOneItem.Enabled = true;
            _taskToggleItem.Enabled = true;

            _formatItem.Enabled = true;
            _formatDecItem.Enabled = true;
            _formatHexItem.Enabled = true;
            _formatBinItem.Enabled = true;

            _decItem.Enabled = true;
            _decZeroItem.Enabled = true;
            _decOneItem.Enabled = true;
            _decTwoItem.Enabled = true;
            _decThreeItem.Enabled = true;
        }

        /// <summary>
        /// Reset all checked menu items.
        /// </summary>
        private void ResetChecked()
        {
            // Group headers are not touched, because only leaf items are ever checked.
            _formatDecItem.Checked = false;
            _formatHexItem.Checked = false;
            _formatBinItem.Checked = false;

            _decZeroItem.Checked = false;
            _decOneItem.Checked = false;
            _decTwoItem.Checked = false;
            _decThreeItem.Checked = false;
        }

        /// <summary>
        /// This method filters out the non usefull menu items according to what's
        /// selected.
        /// </summary>
        /// <param name="info"></param>
        internal void AdaptToSelection(SelectionInfo info)
        {
            // Resetting first makes each opening depend only on the current selection; without it,
            // items disabled for an earlier selection would stay disabled.
            SetDefault();
            ResetChecked();

            // contextmenu behaviour
            if (info.HasReadOnly)
            {
                // Disabling the header disables its whole submenu, so no write command can be
                // chosen while any read-only symbol is selected.
                _taskItem.Enabled = false; // no write is possible for this group
            }

            // Example: a selection holding both flags and registers disables Write value, Toggle,
            // Dec, Hex and the decimal-point group, leaving only Zero, One and Bin.
            if (info.HasFlags)
            {
                _formatDecItem.Enabled = false; // dec and hex isn't meaningful for flags
                _formatHexItem.Enabled = false;

                _taskWriteItem.Enabled = false; // no write is possible for this group

                _decItem.Enabled = false; // no decoration for flags or registers
            }

            if (info.HasRegisters)
            {
                _taskToggleItem.Enabled = false; // toggle is ony usefull for flags;
            }

            // only one format is set -> mark it as checked
            if (info.OnlyDecFormat)
            {
                // Only the first true format case applies, so the else-if chain keeps at most one
                // format checked.
                _formatDecItem.Checked = true;
            }
            else if (info.OnlyHexFormat)
            {
                _decItem.Enabled = false; //Hex values can never have a decposition
                _formatHexItem.Checked = true;
            }
            else if (info.OnlyBinFormat)
            {
                _decItem.Enabled = false; //Bin values can never have a decposition
                _formatBinItem.Checked = true;
            }

            // only one decPosition is set -> mark it as checked in this order
            if (info.OnlyDecZero)
            {
                // At most one decimal-place item gets checked: the first true case in this chain.
                _decZeroItem.Checked = true;
            }
            else if (info.OnlyDecOne)
            {
                _decOneItem.Checked = true;
            }
            else if (info.OnlyDecTwo)
            {
                _decTwoItem.Checked = true;
            }
            else if (info.OnlyDecThree)
            {
                _decThreeItem.Checked = true;
            }

        }

        /// <summary>
        /// Texts come from IRootView.GetMessage by fixed message ids, and the items have no text
        /// until this runs. OnlineValueView calls this only after creating the language manager
        /// that its GetMessage needs.
        /// </summary>
        public void SetLanguage()
        {
            _taskItem.Text = _rootView.GetMessage("ContextTask");
            _taskWriteItem.Text = _rootView.GetMessage("ContextWriteValue");
            _taskZeroItem.Text = _rootView.GetMessage("ContextWriteZero");
            _taskOneItem.Text = _rootView.GetMessage("ContextWriteOne");
            _taskToggleItem.Text = _rootView.GetMessage("ContextWriteToggle");

            _formatItem.Text = _rootView.GetMessage("ContextFormat");
            _formatDecItem.Text = _rootView.GetMessage("ContextFormatDec");
            _formatHexItem.Text = _rootView.GetMessage("ContextFormatHex");
            _formatBinItem.Text = _rootView.GetMessage("ContextFormatBin");

            _decItem.Text = _rootView.GetMessage("ContextDecPoint");
            _decZeroItem.Text = _rootView.GetMessage("ContextDecPointZero");
            _decOneItem.Text = _rootView.GetMessage("ContextDecPointOne");
            _decTwoItem.Text = _rootView.GetMessage("ContextDecPointTwo");
            _decThreeItem.Text = _rootView.GetMessage("ContextDecPointThree");
        }
    }
}

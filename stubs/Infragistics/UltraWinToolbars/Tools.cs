// STAND-IN for the tools of Infragistics' toolbars (Infragistics.Win.UltraWinToolbars): a tool is
// defined once in the toolbars manager's Tools, by its key, with its caption, shortcut, image and
// enabled state (SharedPropsInternal); the toolbars and popup menus hold instances of it, which
// share those properties (SharedProps) and only set whether a separator goes before them
// (InstanceProps). A popup menu's items are the Tools of its definition. UltraToolbarsManager
// shows each instance as a menu item or a tool strip button.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
	public class AppearancesSmall
	{
		public Appearance Appearance { get; set; }
	}

	/// <summary>
	/// The properties a tool shares with all its instances; they are shown by the menu items and
	/// buttons of the tool.
	/// </summary>
	public class SharedProps
	{
		private bool bEnabled = true;
		internal readonly List<ToolStripItem> items = new List<ToolStripItem>();

		public string Caption { get; set; }
		public Shortcut Shortcut { get; set; }
		public AppearancesSmall AppearancesSmall { get; } = new AppearancesSmall();

		public bool Enabled
		{
			get { return bEnabled; }
			set
			{
				bEnabled = value;
				foreach (ToolStripItem item in items)
				{
					item.Enabled = value;
				}
			}
		}
	}

	public class InstanceProps
	{
		public bool IsFirstInGroup { get; set; }
	}

	public abstract class ToolBase
	{
		internal UltraToolbarsManager manager;

		protected ToolBase(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }
		public SharedProps SharedPropsInternal { get; } = new SharedProps();
		public InstanceProps InstanceProps { get; } = new InstanceProps();

		/// <summary>
		/// The definition of this tool in the manager's Tools (this tool itself until the manager
		/// shows it).
		/// </summary>
		internal ToolBase Definition
		{
			get { return manager == null ? this : manager.Tools[Key] ?? this; }
		}

		public SharedProps SharedProps
		{
			get { return Definition.SharedPropsInternal; }
		}
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key) : base(key)
		{
		}
	}

	public class StateButtonTool : ToolBase
	{
		private bool bChecked;

		/// <param name="optionSetKey">the group of exclusive state buttons (none here)</param>
		public StateButtonTool(string key, string optionSetKey) : base(key)
		{
		}

		/// <summary>
		/// Shown as the check mark of the tool's menu items.
		/// </summary>
		public bool Checked
		{
			get { return bChecked; }
			set
			{
				bChecked = value;
				foreach (ToolStripItem item in SharedProps.items)
				{
					((ToolStripMenuItem)item).Checked = value;
				}
			}
		}
	}

	public class PopupMenuTool : ToolBase
	{
		public PopupMenuTool(string key) : base(key)
		{
		}

		public ToolsCollection Tools { get; } = new ToolsCollection();
	}

	public class ToolsCollection : IEnumerable<ToolBase>
	{
		private readonly List<ToolBase> tools = new List<ToolBase>();

		public void AddRange(ToolBase[] range)
		{
			tools.AddRange(range);
		}

		/// <returns>the tool of the key, null when there is none</returns>
		public ToolBase this[string key]
		{
			get { return tools.Find(tool => tool.Key == key); }
		}

		public IEnumerator<ToolBase> GetEnumerator()
		{
			return tools.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return tools.GetEnumerator();
		}
	}
}

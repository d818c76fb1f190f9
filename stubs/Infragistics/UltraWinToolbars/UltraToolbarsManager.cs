// STAND-IN for Infragistics' toolbars manager (Infragistics.Win.UltraWinToolbars), a third-party
// control that can't be had here. At EndInit it shows its toolbars with Windows Forms' own strips,
// in the top dock area of its form, one under the other by DockedRow: the main menu bar as a
// MenuStrip whose popup tools drop down their items, the other toolbars as ToolStrips of buttons
// (the image of the small image list the tool names, else its caption). A click raises ToolClick
// (a state button changes its check mark first), opening a popup raises BeforeToolActivate, and a
// tool's shortcut raises BeforeShortcutKeyProcessed before it clicks the tool, unless cancelled.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum ToolbarStyle
	{
		Default,
		Office2003
	}

	public enum DockedPosition
	{
		Left,
		Right,
		Top,
		Bottom
	}

	public enum ToolbarEventIds
	{
		ToolValueChanged
	}

	public class ToolClickEventArgs : EventArgs
	{
		public ToolClickEventArgs(ToolBase tool)
		{
			Tool = tool;
		}

		public ToolBase Tool { get; private set; }
	}

	public class CancelableToolEventArgs : CancelEventArgs
	{
		public CancelableToolEventArgs(ToolBase tool)
		{
			Tool = tool;
		}

		public ToolBase Tool { get; private set; }
	}

	public class BeforeShortcutKeyProcessedEventArgs : CancelableToolEventArgs
	{
		public BeforeShortcutKeyProcessedEventArgs(ToolBase tool) : base(tool)
		{
		}
	}

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);
	public delegate void CancelableToolEventHandler(object sender, CancelableToolEventArgs e);
	public delegate void BeforeShortcutKeyProcessedEventHandler(object sender, BeforeShortcutKeyProcessedEventArgs e);

	/// <summary>
	/// Switches the manager's events on and off. The stand-in raises no ToolValueChanged (a state
	/// button's Checked set from code raises nothing), so switching it has no effect.
	/// </summary>
	public class EventManager
	{
		public void SetEnabled(ToolbarEventIds eventId, bool bEnabled)
		{
		}
	}

	public class ToolbarSettings
	{
		public DefaultableBoolean AllowCustomize { get; set; }
	}

	public class UltraToolbar
	{
		public UltraToolbar(string key)
		{
			Key = key;
		}

		public string Key { get; private set; }
		public string Text { get; set; }
		public int DockedColumn { get; set; }
		public int DockedRow { get; set; }
		public bool IsMainMenuBar { get; set; }
		public ToolbarSettings Settings { get; } = new ToolbarSettings();
		public ToolsCollection Tools { get; } = new ToolsCollection();

		public ToolsCollection NonInheritedTools
		{
			get { return Tools; }
		}
	}

	public class UltraToolbarsManager : Component, ISupportInitialize
	{
		private readonly List<UltraToolbarsDockArea> dockAreas = new List<UltraToolbarsDockArea>();

		public event BeforeShortcutKeyProcessedEventHandler BeforeShortcutKeyProcessed;
		public event CancelableToolEventHandler BeforeToolActivate;
		public event ToolClickEventHandler ToolClick;

		public UltraToolbarsManager(IContainer container)
		{
			container.Add(this);
		}

		public int DesignerFlags { get; set; }
		public Control DockWithinContainer { get; set; }
		public Type DockWithinContainerBaseType { get; set; }
		public ImageList ImageListSmall { get; set; }
		public DefaultableBoolean RightAlignedMenus { get; set; }
		public int ShowFullMenusDelay { get; set; }
		public bool ShowQuickCustomizeButton { get; set; }
		public ToolbarStyle Style { get; set; }
		public List<UltraToolbar> Toolbars { get; } = new List<UltraToolbar>();
		public ToolsCollection Tools { get; } = new ToolsCollection();
		public EventManager EventManager { get; } = new EventManager();

		internal void AddDockArea(UltraToolbarsDockArea dockArea)
		{
			dockAreas.Add(dockArea);
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			Control host = dockAreas.Find(area => area.DockedPosition == DockedPosition.Top) ?? DockWithinContainer;
			int iHeight = 0;
			Toolbars.Sort((a, b) => a.DockedRow.CompareTo(b.DockedRow));
			foreach (UltraToolbar toolbar in Toolbars)
			{
				ToolStrip strip = toolbar.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
				strip.Text = toolbar.Text;
				strip.Dock = DockStyle.Top;
				foreach (ToolBase tool in toolbar.Tools)
				{
					AddItem(strip.Items, tool, toolbar.IsMainMenuBar);
				}
				host.Controls.Add(strip);
				// docked controls stack from the back: the next toolbar goes under this one
				strip.BringToFront();
				iHeight += strip.Height;
			}
			if (host != DockWithinContainer)
			{
				host.Height = iHeight;
			}
		}

		/// <summary>
		/// Shows an instance of a tool in a strip or a drop-down, with the properties of its
		/// definition.
		/// </summary>
		private void AddItem(ToolStripItemCollection items, ToolBase instance, bool bMenu)
		{
			instance.manager = this;
			ToolBase tool = instance.Definition;
			tool.manager = this;
			SharedProps props = tool.SharedPropsInternal;
			if (instance.InstanceProps.IsFirstInGroup && items.Count > 0)
			{
				items.Add(new ToolStripSeparator());
			}
			ToolStripItem item;
			if (bMenu)
			{
				ToolMenuItem menuItem = new ToolMenuItem(this, tool);
				menuItem.ShortcutKeys = (Keys)props.Shortcut;
				PopupMenuTool popup = tool as PopupMenuTool;
				if (popup != null)
				{
					foreach (ToolBase child in popup.Tools)
					{
						AddItem(menuItem.DropDownItems, child, true);
					}
					menuItem.DropDownOpening += (sender, e) => OnBeforeToolActivate(new CancelableToolEventArgs(popup));
				}
				StateButtonTool stateButton = tool as StateButtonTool;
				menuItem.Checked = stateButton != null && stateButton.Checked;
				item = menuItem;
			}
			else
			{
				item = new ToolStripButton();
				object image = props.AppearancesSmall.Appearance == null ? null : props.AppearancesSmall.Appearance.Image;
				if (image is int && ImageListSmall != null && (int)image < ImageListSmall.Images.Count)
				{
					item.Image = ImageListSmall.Images[(int)image];
					item.DisplayStyle = ToolStripItemDisplayStyle.Image;
				}
				item.ToolTipText = props.Caption;
			}
			item.Text = props.Caption;
			item.Enabled = props.Enabled;
			props.items.Add(item);
			if (!(tool is PopupMenuTool))
			{
				item.Click += (sender, e) => OnToolClick(tool);
			}
			items.Add(item);
		}

		private void OnToolClick(ToolBase tool)
		{
			StateButtonTool stateButton = tool as StateButtonTool;
			if (stateButton != null)
			{
				stateButton.Checked = !stateButton.Checked;
			}
			if (ToolClick != null)
			{
				ToolClick(this, new ToolClickEventArgs(tool));
			}
		}

		private void OnBeforeToolActivate(CancelableToolEventArgs e)
		{
			if (BeforeToolActivate != null)
			{
				BeforeToolActivate(this, e);
			}
		}

		/// <returns>true when the shortcut may click the tool</returns>
		internal bool OnBeforeShortcutKeyProcessed(ToolBase tool)
		{
			BeforeShortcutKeyProcessedEventArgs e = new BeforeShortcutKeyProcessedEventArgs(tool);
			if (BeforeShortcutKeyProcessed != null)
			{
				BeforeShortcutKeyProcessed(this, e);
			}
			return !e.Cancel;
		}

		/// <summary>
		/// A menu item that asks the manager before its shortcut clicks it.
		/// </summary>
		private class ToolMenuItem : ToolStripMenuItem
		{
			private readonly UltraToolbarsManager manager;
			private readonly ToolBase tool;

			internal ToolMenuItem(UltraToolbarsManager manager, ToolBase tool)
			{
				this.manager = manager;
				this.tool = tool;
			}

			protected override bool ProcessCmdKey(ref Message m, Keys keyData)
			{
				if (keyData == ShortcutKeys && ShortcutKeys != Keys.None && !manager.OnBeforeShortcutKeyProcessed(tool))
				{
					return true;
				}
				return base.ProcessCmdKey(ref m, keyData);
			}
		}
	}

	/// <summary>
	/// The band of a form's side where the toolbars dock (only the top one holds toolbars here).
	/// </summary>
	public class UltraToolbarsDockArea : Panel
	{
		private DockedPosition dockedPosition;
		private UltraToolbarsManager toolbarsManager;

		public DockedPosition DockedPosition
		{
			get { return dockedPosition; }
			set
			{
				dockedPosition = value;
				Dock = value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right : value == DockedPosition.Top ? DockStyle.Top : DockStyle.Bottom;
			}
		}

		public UltraToolbarsManager ToolbarsManager
		{
			get { return toolbarsManager; }
			set
			{
				toolbarsManager = value;
				value.AddDockArea(this);
			}
		}
	}
}

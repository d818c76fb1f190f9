// STAND-IN for Infragistics' docking manager (Infragistics.Win.UltraWinDock), a third-party control
// that can't be had here. Its panes stay where the form's designer put them: a docked control pane
// fills the DockableWindow that holds its control, under a caption with the pane's text, in a
// WindowDockingArea panel docked at the form's side. Closing a pane hides its docking area, showing
// it shows the area again. Panes can't be dragged, floated or unpinned; the unpinned tab areas and
// the auto-hide control are empty.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

namespace Infragistics.Win.UltraWinDock
{
	public enum DockedLocation
	{
		DockedLeft,
		DockedRight,
		DockedTop,
		DockedBottom
	}

	public enum CaptionStyle
	{
		Default,
		VisualStudio2005
	}

	public enum DragWindowStyle
	{
		Default,
		LayeredWindowWithIndicators
	}

	public abstract class DockablePaneBase
	{
		public Size Size { get; set; }
		public string Text { get; set; }
	}

	public class DockAreaPane : DockablePaneBase
	{
		public DockAreaPane(DockedLocation dockedLocation, Guid id)
		{
		}

		public List<DockablePaneBase> Panes { get; } = new List<DockablePaneBase>();
	}

	public class DockableControlPane : DockablePaneBase
	{
		/// <summary>
		/// The docking area the pane is shown in, set by the manager.
		/// </summary>
		internal Control dockingArea;

		public DockableControlPane(Guid id, Guid parentId, int parentIndex, Guid floatingParentId, int floatingIndex)
		{
		}

		public Control Control { get; set; }
		public Rectangle OriginalControlBounds { get; set; }

		public bool IsVisible
		{
			get { return dockingArea != null && dockingArea.Visible; }
		}

		public void Show()
		{
			dockingArea.Visible = true;
		}

		public void Activate()
		{
			Control.Focus();
		}

		public void Close()
		{
			dockingArea.Visible = false;
		}
	}

	public class UltraDockManager : Component, ISupportInitialize
	{
		public UltraDockManager(IContainer container)
		{
			container.Add(this);
		}

		public UIElementButtonStyle CaptionButtonStyle { get; set; }
		public CaptionStyle CaptionStyle { get; set; }
		public List<DockAreaPane> DockAreas { get; } = new List<DockAreaPane>();
		public DragWindowStyle DragWindowStyle { get; set; }
		public Control HostControl { get; set; }
		public TabStyle UnpinnedTabStyle { get; set; }

		/// <returns>the pane of the control, null when it is in none</returns>
		public DockableControlPane PaneFromControl(Control control)
		{
			foreach (DockAreaPane area in DockAreas)
			{
				foreach (DockablePaneBase pane in area.Panes)
				{
					DockableControlPane controlPane = pane as DockableControlPane;
					if (controlPane != null && controlPane.Control == control)
					{
						return controlPane;
					}
				}
			}
			return null;
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			foreach (DockAreaPane area in DockAreas)
			{
				foreach (DockablePaneBase pane in area.Panes)
				{
					DockableControlPane controlPane = pane as DockableControlPane;
					Control window = controlPane == null || controlPane.Control == null ? null : controlPane.Control.Parent;
					if (window == null)
					{
						continue;
					}
					controlPane.dockingArea = window.Parent ?? window;
					window.Dock = DockStyle.Fill;
					controlPane.Control.Dock = DockStyle.Fill;
					System.Windows.Forms.Label caption = new System.Windows.Forms.Label();
					caption.Text = pane.Text;
					caption.Dock = DockStyle.Top;
					caption.Height = 20;
					caption.TextAlign = ContentAlignment.MiddleLeft;
					caption.BackColor = SystemColors.ActiveCaption;
					caption.ForeColor = SystemColors.ActiveCaptionText;
					window.Controls.Add(caption);
				}
			}
		}
	}

	public class WindowDockingArea : Panel
	{
		public UltraDockManager Owner { get; set; }
	}

	public class DockableWindow : Panel
	{
		public UltraDockManager Owner { get; set; }
	}

	public class UnpinnedTabArea : Control
	{
		public UltraDockManager Owner { get; set; }
	}

	public class AutoHideControl : Control
	{
		public UltraDockManager Owner { get; set; }
	}
}

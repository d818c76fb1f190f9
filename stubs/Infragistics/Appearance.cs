// STAND-IN for the shared types of the Infragistics Windows Forms controls (Infragistics.Win) that
// the label editor's toolbars and docked panes use: a tool's appearance (its image, an index into
// the toolbars' small image list) and the option enums its designer sets.
namespace Infragistics.Win
{
	public class Appearance
	{
		public object Image { get; set; }
	}

	public enum DefaultableBoolean
	{
		Default,
		True,
		False
	}

	public enum UIElementButtonStyle
	{
		Default,
		VisualStudio2005Button
	}
}

namespace Infragistics.Win.UltraWinTabs
{
	public enum TabStyle
	{
		Default,
		VisualStudio2005
	}
}

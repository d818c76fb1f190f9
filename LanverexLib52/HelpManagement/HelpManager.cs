using System.IO;
using System.Windows.Forms;

namespace ElveRo.PG5.HelpManagement
{
	/// <summary>
	/// Opens a topic of the product help file (SDevConf52.chm in the program folder) in the
	/// system's help viewer. No help file is shipped.
	/// </summary>
	public class HelpManager
	{
		public readonly string HelpFile = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SDevConf52.chm");

		public void ShowTopic(IWin32Window owner, string sTopic)
		{
			Help.ShowHelp(owner as Control, HelpFile, HelpNavigator.Topic, sTopic);
		}
	}
}

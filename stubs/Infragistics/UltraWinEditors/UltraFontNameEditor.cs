// STAND-IN for Infragistics' font name editor (Infragistics.Win.UltraWinEditors.UltraFontNameEditor),
// a third-party control that can't be had here: an editable drop-down of the names of the fonts
// installed on this machine, in alphabetical order; Text is the font name typed or chosen.
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
	public class UltraFontNameEditor : ComboBox, ISupportInitialize
	{
		public UltraFontNameEditor()
		{
			Sorted = true;
			using (InstalledFontCollection fonts = new InstalledFontCollection())
			{
				foreach (FontFamily family in fonts.Families)
				{
					if (!Items.Contains(family.Name))
					{
						Items.Add(family.Name);
					}
				}
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}

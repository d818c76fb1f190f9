using System;
using System.IO;
using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.ModemDialogs
{
    /// <summary>
    /// Picks the modem name among the modems listed in Modems.txt of the program folder (one a
    /// line); another name may be typed.
    /// </summary>
    public class ChooseModemDialog : EditorDialog
    {
        private ComboBox comboBoxModem;

        public ChooseModemDialog() : base("ChooseModemDialog")
        {
            comboBoxModem = AddRow("labelModem", new ComboBox { Width = 250 });
            string sFile = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "Modems.txt");
            if (File.Exists(sFile))
            {
                comboBoxModem.Items.AddRange(Array.FindAll(File.ReadAllLines(sFile), s => s.Trim().Length > 0));
            }
        }

        public string ModemName
        {
            get { return comboBoxModem.Text; }
            set { comboBoxModem.Text = value; }
        }
    }
}

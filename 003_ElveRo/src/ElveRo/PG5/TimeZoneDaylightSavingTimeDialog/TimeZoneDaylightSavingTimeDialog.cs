using System;
using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.TimeZoneDaylightSavingTimeDialog
{
    /// <summary>
    /// Picks the time zone of the controller's clock by its country or region, or a custom one.
    /// The code is the zone in the POSIX TZ form: the standard time's name and offset west of UTC,
    /// then the daylight saving time's name and its start and end rules
    /// ("CET-1CEST,M3.5.0,M10.5.0/3": from the last Sunday of March to the last Sunday of October).
    /// </summary>
    public class TimeZoneDaylightSavingTimeDialog : EditorDialog
    {
        private static readonly string[,] zones =
        {
            { "UTC", "UTC0" },
            { "United Kingdom", "GMT0BST,M3.5.0/1,M10.5.0" },
            { "Switzerland", "CET-1CEST,M3.5.0,M10.5.0/3" },
            { "Finland", "EET-2EEST,M3.5.0/3,M10.5.0/4" },
            { "Russia (Moscow)", "MSK-3" },
            { "Japan", "JST-9" },
            { "Australia (Sydney)", "AEST-10AEDT,M10.1.0,M4.1.0/3" },
            { "USA (Eastern)", "EST5EDT,M3.2.0,M11.1.0" },
            { "USA (Pacific)", "PST8PDT,M3.2.0,M11.1.0" },
        };

        private ComboBox comboBoxTimeZone;
        private TextBox textBoxCode;

        public TimeZoneDaylightSavingTimeDialog() : base("TimeZoneDaylightSavingTimeDialog")
        {
            comboBoxTimeZone = AddRow("labelTimeZone", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 250 });
            textBoxCode = AddRow("labelCode", new TextBox());
            for (int i = 0; i < zones.GetLength(0); i++)
            {
                comboBoxTimeZone.Items.Add(zones[i, 0]);
            }
            comboBoxTimeZone.Items.Add(languageManager.GetMessage("@TimeZone_Custom"));
            comboBoxTimeZone.SelectedIndexChanged += delegate
            {
                textBoxCode.ReadOnly = !IsTimeZoneNameCustom;
                if (!IsTimeZoneNameCustom)
                {
                    textBoxCode.Text = zones[comboBoxTimeZone.SelectedIndex, 1];
                }
            };
        }

        /// <summary>
        /// Selects the zone of this name, if there is one.
        /// </summary>
        public void TrySetCountryName(string sName)
        {
            int i = comboBoxTimeZone.Items.IndexOf(sName);
            if (i >= 0 && i < zones.GetLength(0))
            {
                comboBoxTimeZone.SelectedIndex = i;
            }
        }

        /// <summary>
        /// The code; set, it keeps the zone selected by name when that zone has this code, else
        /// selects the zone of the code, else the custom zone.
        /// </summary>
        public string TimeZoneCode
        {
            get { return textBoxCode.Text; }
            set
            {
                if (comboBoxTimeZone.SelectedIndex < 0 || IsTimeZoneNameCustom || zones[comboBoxTimeZone.SelectedIndex, 1] != value)
                {
                    int i = 0;
                    while (i < zones.GetLength(0) && zones[i, 1] != value)
                    {
                        i++;
                    }
                    comboBoxTimeZone.SelectedIndex = i;
                }
                textBoxCode.Text = value;
            }
        }

        public bool IsTimeZoneNameCustom
        {
            get { return comboBoxTimeZone.SelectedIndex == zones.GetLength(0); }
        }

        public string TimeZoneName
        {
            get { return comboBoxTimeZone.SelectedItem as string; }
        }
    }
}

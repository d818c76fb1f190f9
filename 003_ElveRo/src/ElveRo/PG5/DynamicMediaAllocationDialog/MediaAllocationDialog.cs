using System;
using System.Windows.Forms;
using ElveRo.PG5.DynamicMediaAllocation;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.DynamicMediaAllocationDialog
{
    /// <summary>
    /// Edits the dynamic media allocation in place: for each media type the first and last
    /// dynamic address, which must lie between 0 and the device's last address and leave room for
    /// what the built program uses; then the last timer (the counters follow it), the last
    /// volatile flag (-1: none) and the timer timebase.
    /// </summary>
    public class MediaAllocationDialog : EditorDialog
    {
        /// <summary>
        /// This is the same order as the media array built in OnLoad, so names[i] labels grid row
        /// i.
        /// </summary>
        private static readonly string[] names = { "Registers", "Flags", "VolatileFlags", "Timers", "Counters", "Texts", "DataBlocks", "RAMTexts", "RAMDataBlocks" };
        private DataGridView gridMedias;
        private NumericUpDown numericLastTimer, numericLastVolatileFlag, numericTimebase;
        private DynamicMedia[] media;

        public MediaAllocationDialog() : base("MediaAllocationDialog")
        {
            gridMedias = AddRow("labelMedias", new DataGridView { Width = 540, Height = 250, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false });
            foreach (string sColumn in new string[] { "Media", "First", "Last", "Limit", "Used" })
            {
                gridMedias.Columns.Add(sColumn, languageManager.GetMessage("@MediaAllocation_" + sColumn));
                // Only First and Last can be edited. Limit and Used are shown because Accept
                // checks against them.
                gridMedias.Columns[sColumn].ReadOnly = sColumn != "First" && sColumn != "Last";
            }
            numericLastTimer = AddRow("labelLastTimer", new NumericUpDown());
            // Minimum -1 lets the user choose "no volatile flag".
            numericLastVolatileFlag = AddRow("labelLastVolatileFlag", new NumericUpDown { Minimum = -1 });
            numericTimebase = AddRow("labelTimebase", new NumericUpDown { Maximum = int.MaxValue });
        }

        public MediasAllocation Medias { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            MediasAllocation m = Medias;
            // Grid row i is media[i], and Accept reads the rows back by that index.
            media = new DynamicMedia[] { m.Registers, m.Flags, m.VolatileFlags, m.Timers, m.Counters, m.Texts, m.DataBlocks, m.RAMTexts, m.RAMDataBlocks };
            for (int i = 0; i < media.Length; i++)
            {
                gridMedias.Rows.Add(languageManager.GetMessage("@MediaAllocation_" + names[i]), media[i].Values.FirstValue, media[i].Values.LastValue, media[i].Range.LastValue, media[i].Used);
            }
            SetNumeric(numericLastTimer, m.LastTimer);
            SetNumeric(numericLastVolatileFlag, m.LastVolatileFlag);
            numericTimebase.Value = m.TimerTimebase.Value;
            base.OnLoad(e);
        }

        private static void SetNumeric(NumericUpDown numeric, AllocationValue<int> value)
        {
            // Setting NumericUpDown.Value outside Minimum..Maximum throws, so the stored value is
            // clamped into the new range first.
            numeric.Maximum = value.Range.LastValue;
            numeric.Value = Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, value.Value));
        }

        protected override bool Accept()
        {
            int[,] values = new int[media.Length, 2];
            for (int i = 0; i < media.Length; i++)
            {
                // The single & parses both cells whatever the first result is, and either failure
                // refuses the row.
                bool bValid = int.TryParse(Convert.ToString(gridMedias[1, i].Value), out values[i, 0]) & int.TryParse(Convert.ToString(gridMedias[2, i].Value), out values[i, 1]);
                // A row needs Last - First + 1 >= Used, with Last at most Limit. Example: with
                // Used 10 and First 0, Last must be at least 9.
                if (!bValid || values[i, 0] < 0 || values[i, 0] > values[i, 1] || values[i, 1] > media[i].Range.LastValue || values[i, 1] - values[i, 0] + 1 < media[i].Used)
                {
                    return Refuse("@MediaAllocation_Invalid", gridMedias[0, i].Value);
                }
            }
            // All rows are checked before any is written, so a refused row leaves the allocation
            // untouched.
            for (int i = 0; i < media.Length; i++)
            {
                media[i].Values.FirstValue = values[i, 0];
                media[i].Values.LastValue = values[i, 1];
            }
            Medias.LastTimer.Value = (int)numericLastTimer.Value;
            Medias.LastVolatileFlag.Value = (int)numericLastVolatileFlag.Value;
            Medias.TimerTimebase.Value = (int)numericTimebase.Value;
            return true;
        }
    }
}

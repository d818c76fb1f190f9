using System;
using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.MotionProfiles
{
    /// <summary>
    /// Edits the motion profiles, stored as one text with the profiles split by ';', shown one a
    /// line. "Default" puts back the default profiles.
    /// </summary>
    public class MotionProfilesDialog : EditorDialog
    {
        private TextBox textBoxProfiles;

        public MotionProfilesDialog() : base("MotionProfilesDialog")
        {
            textBoxProfiles = AddRow("labelProfiles", new TextBox { Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical, Width = 300, Height = 120 });
            Button buttonDefault = AddRow("labelDefault", new Button { Name = "buttonDefault" });
            buttonDefault.Click += delegate { MotionProfiles = DefaultMotionProfiles; };
        }

        public string DefaultMotionProfiles { get; set; }

        public string MotionProfiles
        {
            get { return string.Join(";", Array.FindAll(textBoxProfiles.Lines, s => s.Trim().Length > 0)); }
            set { textBoxProfiles.Lines = (value ?? string.Empty).Split(';'); }
        }
    }
}

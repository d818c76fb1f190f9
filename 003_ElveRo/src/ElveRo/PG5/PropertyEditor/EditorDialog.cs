using System;
using System.Globalization;
using System.Windows.Forms;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.PropertyEditor
{
    /// <summary>
    /// The frame of the property dialogs: a table of labelled fields above the OK, Cancel and Help
    /// buttons. The texts come from the language section named like the form; the help topic is
    /// "TPC_" and the form's name. OK closes the dialog only when Accept takes the fields.
    /// </summary>
    public class EditorDialog : Form, ILanguage
    {
        protected LanguageManager languageManager;
        protected TableLayoutPanel table = new TableLayoutPanel();
        private HelpManager helpManager;
        private bool bReadOnly;

        public EditorDialog(string sName)
        {
            Name = sName;
            languageManager = new LanguageManager(this);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
            Button buttonHelp = new Button { Name = "buttonHelp", Text = "Help" };
            buttonOK.Click += delegate { if (bReadOnly || Accept()) DialogResult = DialogResult.OK; };
            buttonHelp.Click += delegate { ShowHelp(); };
            HelpRequested += delegate (object sender, HelpEventArgs e) { e.Handled = ShowHelp(); };
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK, buttonHelp });
            Controls.Add(table);
            Controls.Add(buttons);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        public HelpManager HelpManager
        {
            set { helpManager = value; }
        }

        /// <summary>
        /// A read-only dialog shows the values without letting them change.
        /// </summary>
        public bool ReadOnly
        {
            get { return bReadOnly; }
            set { bReadOnly = value; table.Enabled = !value; }
        }

        public LanguageManager LanguageManager
        {
            get { return languageManager; }
        }

        /// <summary>
        /// Adds a row: a label (its text keyed by sLabelName) and the control.
        /// </summary>
        protected T AddRow<T>(string sLabelName, T control) where T : Control
        {
            table.Controls.Add(new Label { Name = sLabelName, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Dock = DockStyle.Fill;
            table.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Takes the fields into the dialog's values; false (after telling why) keeps it open.
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }

        /// <summary>
        /// Shows the message (its "{0}" replaced by sParameter) and returns false.
        /// </summary>
        protected bool Refuse(string sMessageId, object sParameter)
        {
            MessageBox.Show(this, string.Format(languageManager.GetMessage(sMessageId), sParameter), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <returns>true for an IPv4 address in dotted decimal form ("192.168.1.10")</returns>
        public static bool IsIPv4Address(string s)
        {
            string[] parts = s.Split('.');
            int n;
            return parts.Length == 4 && Array.TrueForAll(parts, p => p.Length <= 3 && int.TryParse(p, NumberStyles.None, null, out n) && n <= 255);
        }

        protected override void OnLoad(EventArgs e)
        {
            SetLanguage();
            base.OnLoad(e);
        }

        public void SetLanguage()
        {
            languageManager.SetControlLanguage(this);
        }

        private bool ShowHelp()
        {
            if (helpManager != null)
            {
                helpManager.ShowTopic(this, "TPC_" + Name);
            }
            return helpManager != null;
        }
    }
}

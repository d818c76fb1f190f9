using System.Windows.Forms;
using ElveRo.PG5.PropertyEditor;

namespace ElveRo.PG5.FtpServerUserNameDialog
{
    /// <summary>
    /// Edits an FTP server user: name, password and read-only access; the group and the rights
    /// are kept as they come. Name and password hold no ',' (it splits the stored entry) and
    /// together no more than LengthMax characters.
    /// </summary>
    public class FtpServerUserNameDialog : EditorDialog
    {
        private TextBox textBoxUserName;
        private TextBox textBoxPassword;
        private CheckBox checkBoxReadOnlyAccess;

        public FtpServerUserNameDialog() : this("FtpServerUserNameDialog")
        {
        }

        protected FtpServerUserNameDialog(string sName) : base(sName)
        {
            textBoxUserName = AddRow("labelUserName", new TextBox { Width = 200 });
            textBoxPassword = AddRow("labelPassword", new TextBox { PasswordChar = '*' });
            checkBoxReadOnlyAccess = AddRow("labelAccess", new CheckBox { Name = "checkBoxReadOnlyAccess" });
        }

        public string UserName
        {
            get { return textBoxUserName.Text; }
            set { textBoxUserName.Text = value; }
        }

        public string Password
        {
            get { return textBoxPassword.Text; }
            set { textBoxPassword.Text = value; }
        }

        public bool AccessTypeReadOnly
        {
            get { return checkBoxReadOnlyAccess.Checked; }
            set { checkBoxReadOnlyAccess.Checked = value; }
        }

        public virtual int GroupeId { get; set; }

        public virtual int RightAccess { get; set; }

        public int LengthMax { get; set; } = int.MaxValue;

        protected override bool Accept()
        {
            if ((UserName + Password).IndexOf(',') >= 0)
            {
                return Refuse("@FtpServerUserName_Comma", null);
            }
            if (UserName.Length + Password.Length > LengthMax)
            {
                return Refuse("@FtpServerUserName_TooLong", LengthMax);
            }
            return true;
        }
    }
}

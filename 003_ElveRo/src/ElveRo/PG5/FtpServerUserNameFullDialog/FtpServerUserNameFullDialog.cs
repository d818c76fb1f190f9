using System.Windows.Forms;

namespace ElveRo.PG5.FtpServerUserNameFullDialog
{
    /// <summary>
    /// The FTP server user dialog that also edits the group and the rights (hexadecimal).
    /// </summary>
    public class FtpServerUserNameFullDialog : FtpServerUserNameDialog.FtpServerUserNameDialog
    {
        private NumericUpDown numericGroupeId;
        private NumericUpDown numericRightAccess;

        public FtpServerUserNameFullDialog() : base("FtpServerUserNameFullDialog")
        {
            // NumericUpDown's default Minimum is 0, so a negative value given to the setters
            // throws. Maximum int.MaxValue keeps the (int) casts in range.
            numericGroupeId = AddRow("labelGroupeId", new NumericUpDown { Hexadecimal = true, Maximum = int.MaxValue });
            numericRightAccess = AddRow("labelRightAccess", new NumericUpDown { Hexadecimal = true, Maximum = int.MaxValue });
        }

        /// <summary>
        /// These override the base dialog's values so that the hexadecimal boxes carry them.
        /// </summary>
        public override int GroupeId
        {
            get { return (int)numericGroupeId.Value; }
            set { numericGroupeId.Value = value; }
        }

        public override int RightAccess
        {
            get { return (int)numericRightAccess.Value; }
            set { numericRightAccess.Value = value; }
        }
    }
}

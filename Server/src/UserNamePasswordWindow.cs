/*
 * Dialog that asks for a user name and a password typed twice. Its OK button is enabled only while
 * all three fields meet minimum lengths and the two passwords match, and each TextChanged handler
 * reruns that check.
 */
using System;
using System.Windows.Forms;


namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// Provides a dialog for the setup of user name and password
    /// </summary>
    public partial class UserNamePasswordWindow : Form
    {
        #region Private Constants

        /// <summary>
        /// Resource key passed to ServerApplication.GetResourceString to get the warning text; it
        /// is not the text itself.
        /// </summary>
        private const string UNEQUAL_PASSWORDS = "Unequal_Passwords";

        /// <summary>
        /// Counted in characters: "abcd" passes and "abc" keeps OK disabled.
        /// </summary>
        private const int MINIMUM_USER_NAME_LENGTH = 4;

        /// <summary>
        /// Both password boxes need at least 5 characters each.
        /// </summary>
        private const int MINIMUM_PASSWORD_LENGTH = 5;

        #endregion

        #region Constructors

        public UserNamePasswordWindow(string captionPrefix)
        {
            InitializeComponent();

            // The prefix is placed in front of the caption that the designer loaded from
            // resources.
            this.Text = string.Format("{0}{1}", captionPrefix, this.Text);

            // CheckInput runs only on TextChanged, so OK stays disabled until an edit makes the
            // input valid.
            OK.Enabled = false;
        }
        #endregion

        #region Public Properties

        public string UserName
        {
            get
            {
                return this.userName.Text;
            }
            set
            {
                this.userName.Text = value;
                // Assigning Text raises TextChanged and so reruns CheckInput; Select(0, 0) then
                // puts the caret at the start with nothing selected.
                this.userName.Select(0, 0);
            }
        }

        public string Password
        {
            get
            {
                return this.password.Text;
            }
        }
        #endregion

        #region Private Functions

        private void CheckInput()
        {
            // For example, "oper" with "abcde" typed twice enables OK, but "abcde" and "abcdf" do
            // not.
            if (this.userName.Text.Length >= MINIMUM_USER_NAME_LENGTH &&
                    this.password.Text.Length >= MINIMUM_PASSWORD_LENGTH &&
                    this.verifyPassword.Text.Length >= MINIMUM_PASSWORD_LENGTH &&
                    string.Equals(this.password.Text, this.verifyPassword.Text, StringComparison.InvariantCulture))
            {
                this.OK.Enabled = true;
            }
            else
            {
                this.OK.Enabled = false;
            }
        }
        #endregion

        #region Event Handler

        private void OK_Click(object sender, EventArgs e)
        {
            // Checks again at click time; on a mismatch the dialog shows the warning and stays
            // open.
            if (this.password.Text != this.verifyPassword.Text)
            {
                MessageBox.Show(this,
                    ServerApplication.getInstance().GetResourceString(UNEQUAL_PASSWORDS),
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // The button's own OK result would still close the dialog.
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }


        private void userName_TextChanged(object sender, EventArgs e)
        {
            CheckInput();
        }

        private void password_TextChanged(object sender, EventArgs e)
        {
            CheckInput();
        }

        private void verifyPassword_TextChanged(object sender, EventArgs e)
        {
            CheckInput();
        }
        #endregion
    }
}

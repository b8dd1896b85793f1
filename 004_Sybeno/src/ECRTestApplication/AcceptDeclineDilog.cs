/*
 * Shows a fixed-size prompt with a caller-supplied title and message. Each button's handler sets
 * the form's result and closes it, so the caller reads the choice from that result.
 */
using System;
using System.Windows.Forms;

namespace ECRTestApplication
{
    public partial class AcceptDeclineDilog : Form
    {
        //Constructor
        public AcceptDeclineDilog(string DialogName, string Message)
        {
            InitializeComponent();
            this.Text = DialogName;
            TB_MessageToBeDisplayed.Text = Message;
        }

        #region Events handlers
        //Event of pressing Decline Button
        private void BT_Decline_Click(object sender, EventArgs e)
        {
            // A decline reports Abort to the caller, not OK.
            this.DialogResult = DialogResult.Abort;
            this.Close();
        }

        //Event of pressing Accept Button
        private void BT_Accept_Click(object sender, EventArgs e)
        {
            // OK is the only result that marks acceptance.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        #endregion

    }
}

using System;
using System.Windows.Forms;

namespace ECRTestApplication
{
    partial class AcceptDeclineDilog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcceptDeclineDilog));
            this.TB_MessageToBeDisplayed = new System.Windows.Forms.Label();
            this.BT_Decline = new System.Windows.Forms.Button();
            this.BT_Accept = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TB_MessageToBeDisplayed
            // 
            resources.ApplyResources(this.TB_MessageToBeDisplayed, "TB_MessageToBeDisplayed");
            this.TB_MessageToBeDisplayed.Name = "TB_MessageToBeDisplayed";
            // 
            // BT_Decline
            // 
            this.BT_Decline.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.BT_Decline, "BT_Decline");
            this.BT_Decline.Name = "BT_Decline";
            this.BT_Decline.UseVisualStyleBackColor = true;
            this.BT_Decline.Click += new System.EventHandler(this.BT_Decline_Click);
            // 
            // BT_Accept
            // 
            resources.ApplyResources(this.BT_Accept, "BT_Accept");
            this.BT_Accept.Name = "BT_Accept";
            this.BT_Accept.UseVisualStyleBackColor = true;
            this.BT_Accept.Click += new System.EventHandler(this.BT_Accept_Click);
            // 
            // AcceptDeclineDilog
            // 
            this.AcceptButton = this.BT_Accept;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BT_Decline;
            this.ControlBox = false;
            this.Controls.Add(this.BT_Accept);
            this.Controls.Add(this.BT_Decline);
            this.Controls.Add(this.TB_MessageToBeDisplayed);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AcceptDeclineDilog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label TB_MessageToBeDisplayed;
        private Button BT_Decline;
        private Button BT_Accept;
    }
}

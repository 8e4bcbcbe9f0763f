using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms
{
    public class AmadeusMultiUserPrompt : Form
    {
        private IContainer components;
        private Label label1;
        private TextBox txtUserAlias;
        private Button btnOK;
        private GroupBox groupBox1;

        public AmadeusMultiUserPrompt(List<string> hubUsersConnected)
        {
            InitializeComponent();


            HubUsers = hubUsersConnected;
        }

        List<string> HubUsers { get; set; }
        public string UserAliasEntered { get; set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtUserAlias.Text))
            {
                if (txtUserAlias.Text.Contains(","))//supports multiple aliases being entered
                {
                    var enteredAlias = txtUserAlias.Text.Split(',').ToList();
                    if (HubUsers.Intersect(enteredAlias).Any())
                    {
                        UserAliasEntered = txtUserAlias.Text;
                        DialogResult = DialogResult.OK;
                        return;
                    }
                }
                else
                {
                    if (HubUsers.Contains(txtUserAlias.Text))
                    {
                        UserAliasEntered = txtUserAlias.Text;
                        DialogResult = DialogResult.OK;
                        return;
                    }
                }
            }

            MessageBox.Show(
 "The entered User Alias is not currently connected to the Pelvirio Hub, please enter a valid User Alias",
 "Error",
 MessageBoxButtons.OK,
 MessageBoxIcon.Error);
        }

        private void AmadeusMultiUserPrompt_Shown(object sender, EventArgs e)
        {
            TopLevel = true;
            TopMost = false;
            TopMost = true;

            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AmadeusMultiUserPrompt));
            this.label1 = new Label();
            this.txtUserAlias = new TextBox();
            this.btnOK = new Button();
            this.groupBox1 = new GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(5, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(300, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "A multi user environment has been detected, please enter the UserName you use to sign into Amadeus:";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // txtUserAlias
            // 
            this.txtUserAlias.CharacterCasing = CharacterCasing.Upper;
            this.txtUserAlias.Location = new Point(30, 60);
            this.txtUserAlias.Name = "txtUserAlias";
            this.txtUserAlias.Size = new Size(250, 20);
            this.txtUserAlias.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(255, 95);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(47, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnOK);
            this.groupBox1.Controls.Add(this.txtUserAlias);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(12, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(310, 130);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Pelvirio - Multi User";
            // 
            // AmadeusMultiUserPrompt
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(334, 146);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "AmadeusMultiUserPrompt";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Amadeus User Alias";
            this.TopMost = true;
            this.Shown += new EventHandler(this.AmadeusMultiUserPrompt_Shown);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

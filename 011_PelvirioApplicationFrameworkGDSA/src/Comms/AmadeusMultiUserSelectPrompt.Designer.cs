using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Comms
{
    public class AmadeusMultiUserSelectPrompt : Form
    {
        private IContainer components;
        private GroupBox groupBox1;
        private Button btnOK;
        private Label label1;
        private ComboBox cb_UserNames;

        public AmadeusMultiUserSelectPrompt()
        {
            InitializeComponent();
        }

        public List<string> PossibleUsers { get; set; }
        public string UserAliasSelected { get; set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            UserAliasSelected = PossibleUsers[cb_UserNames.SelectedIndex];
            DialogResult = DialogResult.OK;
        }

        private void AmadeusMultiUserSelectPrompt_Shown(object sender, EventArgs e)
        {
            TopLevel = true;
            TopMost = false;
            TopMost = true;

            foreach (var user in PossibleUsers)
            {
                cb_UserNames.Items.Add(user);
            }
            cb_UserNames.SelectedIndex = 0;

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
            var resources = new ComponentResourceManager(typeof(AmadeusMultiUserSelectPrompt));
            this.label1 = new Label();
            this.btnOK = new Button();
            this.groupBox1 = new GroupBox();
            this.cb_UserNames = new ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(45, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(221, 30);
            this.label1.TabIndex = 0;
            this.label1.Text = "Multiple users detected, please select the UserName to use";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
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
            this.groupBox1.Controls.Add(this.cb_UserNames);
            this.groupBox1.Controls.Add(this.btnOK);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(12, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(310, 130);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Pelvirio - Multi User";
            // 
            // cb_UserNames
            // 
            this.cb_UserNames.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_UserNames.FormattingEnabled = true;
            this.cb_UserNames.Location = new Point(26, 60);
            this.cb_UserNames.Name = "cb_UserNames";
            this.cb_UserNames.Size = new Size(258, 21);
            this.cb_UserNames.TabIndex = 3;
            // 
            // AmadeusMultiUserSelectPrompt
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
            this.Name = "AmadeusMultiUserSelectPrompt";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Amadeus Select User";
            this.TopMost = true;
            this.Shown += new EventHandler(this.AmadeusMultiUserSelectPrompt_Shown);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

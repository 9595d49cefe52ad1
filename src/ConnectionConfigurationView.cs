/*
 * WinForms dialog that shows a BO's connection settings and writes edits back into the same BO.
 * The constructor fills the controls from the BO, with the service combo box offering only the
 * BO's ServiceNames. The OK click handler then copies every control back into the BO before the
 * modal dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
    /// <summary>
    /// Dialog for the connection settings. OK copies the fields into the BO it was given and
    /// returns DialogResult.OK; Cancel leaves the BO as it was.
    /// </summary>
    public class ConnectionConfigurationView : Form
    {
        private readonly BO bo;
        private IContainer components = null;
        private Label label1;
        private TextBox textBoxServer;
        private Label label2;
        private TextBox textBoxPort;
        private Label label3;
        private TextBox textBoxStsServer;
        private Label label4;
        private TextBox textBoxStsPort;
        private Label label5;
        private ComboBox comboBoxService;
        private CheckBox checkBoxRestart;
        private Button buttonOK;
        private Button buttonCancel;

        public ConnectionConfigurationView(BO bo)
        {
            InitializeComponent();
            this.bo = bo;
            textBoxServer.Text = bo.Server;
            textBoxPort.Text = bo.Port;
            textBoxStsServer.Text = bo.StsServer;
            textBoxStsPort.Text = bo.StsPort;
            // The items must be added before SelectedItem is set, since only a listed item can
            // become the selection.
            comboBoxService.Items.AddRange(bo.ServiceNames);
            // The combo box is a drop-down list, so a ServiceName that is not among ServiceNames
            // (or is null) selects nothing and SelectedIndex stays -1.
            comboBoxService.SelectedItem = bo.ServiceName;
            checkBoxRestart.Checked = bo.Restart;
        }

        /// <summary>
        /// buttonOK's DialogResult closes the modal dialog only after this handler returns, so
        /// these copies land before ShowDialog returns OK.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            bo.Server = textBoxServer.Text;
            bo.Port = textBoxPort.Text;
            bo.StsServer = textBoxStsServer.Text;
            bo.StsPort = textBoxStsPort.Text;
            // When nothing is selected, SelectedItem is null, so OK stores null as ServiceName.
            bo.ServiceName = (string)comboBoxService.SelectedItem;
            bo.Restart = checkBoxRestart.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.textBoxServer = new TextBox();
            this.label2 = new Label();
            this.textBoxPort = new TextBox();
            this.label3 = new Label();
            this.textBoxStsServer = new TextBox();
            this.label4 = new Label();
            this.textBoxStsPort = new TextBox();
            this.label5 = new Label();
            this.comboBoxService = new ComboBox();
            this.checkBoxRestart = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Server";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxServer
            // 
            this.textBoxServer.Location = new Point(98, 12);
            this.textBoxServer.Name = "textBoxServer";
            this.textBoxServer.Size = new Size(180, 20);
            this.textBoxServer.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new Point(12, 40);
            this.label2.Name = "label2";
            this.label2.Size = new Size(80, 20);
            this.label2.TabIndex = 2;
            this.label2.Text = "Port";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxPort
            // 
            this.textBoxPort.Location = new Point(98, 40);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new Size(180, 20);
            this.textBoxPort.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Location = new Point(12, 68);
            this.label3.Name = "label3";
            this.label3.Size = new Size(80, 20);
            this.label3.TabIndex = 4;
            this.label3.Text = "STS server";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxStsServer
            // 
            this.textBoxStsServer.Location = new Point(98, 68);
            this.textBoxStsServer.Name = "textBoxStsServer";
            this.textBoxStsServer.Size = new Size(180, 20);
            this.textBoxStsServer.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.Location = new Point(12, 96);
            this.label4.Name = "label4";
            this.label4.Size = new Size(80, 20);
            this.label4.TabIndex = 6;
            this.label4.Text = "STS port";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxStsPort
            // 
            this.textBoxStsPort.Location = new Point(98, 96);
            this.textBoxStsPort.Name = "textBoxStsPort";
            this.textBoxStsPort.Size = new Size(180, 20);
            this.textBoxStsPort.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.Location = new Point(12, 124);
            this.label5.Name = "label5";
            this.label5.Size = new Size(80, 20);
            this.label5.TabIndex = 8;
            this.label5.Text = "Service";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // comboBoxService
            // 
            this.comboBoxService.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxService.Location = new Point(98, 124);
            this.comboBoxService.Name = "comboBoxService";
            this.comboBoxService.Size = new Size(180, 21);
            this.comboBoxService.TabIndex = 9;
            // 
            // checkBoxRestart
            // 
            this.checkBoxRestart.Location = new Point(98, 152);
            this.checkBoxRestart.Name = "checkBoxRestart";
            this.checkBoxRestart.Size = new Size(180, 20);
            this.checkBoxRestart.TabIndex = 10;
            this.checkBoxRestart.Text = "Restart";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(122, 184);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 11;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(203, 184);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 12;
            this.buttonCancel.Text = "Cancel";
            // 
            // ConnectionConfigurationView
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(290, 219);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxServer);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxPort);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxStsServer);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBoxStsPort);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBoxService);
            this.Controls.Add(this.checkBoxRestart);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "ConnectionConfigurationView";
            this.Text = "Connection Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

/*
 * A Windows Forms dialog that edits one subscription record held in a DataRow and sends it to an
 * eventing service through UtilSubscription. On Load the row's columns are copied into the
 * controls. Save checks the notify address, builds a Subscription from the controls, and creates
 * or updates it on the service. Only when that succeeds are the control values written back into
 * the row. Any failure sets cancelClose, which the FormClosing handler uses to keep the dialog
 * open once. EditRow and operation must be set before the form loads.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using MinoTia.WSEventing.Common;
using System.ServiceModel;

namespace DALTELIX.WSEventing
{
    public class BaseEditForm : Form
    {
        public BaseEditForm()
        {
            InitializeComponent();
        }

        #region variables

        private IContainer components = null;

        protected Label label1;
        protected TextBox textBoxIdentifier;
        protected DateTimePicker dateTimeExpires;
        protected Label label3;
        protected TextBox textBoxNotifyTo;
        protected Label label2;
        protected Button buttonSave;
        protected Button buttonCancel;
        protected GroupBox groupBox1;

        /// <summary>
        /// Set by the Save handler when something fails. The FormClosing handler reads it and then
        /// clears it, so it blocks only the next close attempt.
        /// </summary>
        protected bool cancelClose = false;            //cancel closing of the form

        /// <summary>
        /// Built by SetSubscription and sent by SendDataToService. On Insert, GetDataFromControls
        /// also reads it, so it must be built before that call.
        /// </summary>
        protected Subscription subscription;

        protected Operation _operation;                 //what is current form doing

        public Operation operation
        {
            get { return _operation; }
            set { _operation = value; }
        }

        private DataRow editRow;

        public DataRow EditRow
        {
            get { return editRow; }
            set { editRow = value; }
        }

        #endregion
        #region save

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
            this.groupBox1 = new GroupBox();
            this.textBoxNotifyTo = new TextBox();
            this.label2 = new Label();
            this.dateTimeExpires = new DateTimePicker();
            this.label3 = new Label();
            this.textBoxIdentifier = new TextBox();
            this.label1 = new Label();
            this.buttonSave = new Button();
            this.buttonCancel = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxNotifyTo);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.dateTimeExpires);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.textBoxIdentifier);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new Point(12, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(403, 89);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Edit general subscription";
            // 
            // textBoxNotifyTo
            // 
            this.textBoxNotifyTo.Location = new Point(58, 53);
            this.textBoxNotifyTo.Name = "textBoxNotifyTo";
            this.textBoxNotifyTo.Size = new Size(324, 20);
            this.textBoxNotifyTo.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.BackColor = Color.Transparent;
            this.label2.Location = new Point(6, 51);
            this.label2.Name = "label2";
            this.label2.Size = new Size(54, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Notify to";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // dateTimeExpires
            // 
            this.dateTimeExpires.Format = DateTimePickerFormat.Short;
            this.dateTimeExpires.Location = new Point(241, 22);
            this.dateTimeExpires.Name = "dateTimeExpires";
            this.dateTimeExpires.Size = new Size(141, 20);
            this.dateTimeExpires.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.BackColor = Color.Transparent;
            this.label3.Location = new Point(182, 17);
            this.label3.Name = "label3";
            this.label3.Size = new Size(63, 30);
            this.label3.TabIndex = 2;
            this.label3.Text = "Expiration date";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxIdentifier
            // 
            this.textBoxIdentifier.Enabled = false;
            this.textBoxIdentifier.Location = new Point(58, 23);
            this.textBoxIdentifier.Name = "textBoxIdentifier";
            this.textBoxIdentifier.ReadOnly = true;
            this.textBoxIdentifier.Size = new Size(118, 20);
            this.textBoxIdentifier.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.BackColor = Color.Transparent;
            this.label1.Location = new Point(6, 22);
            this.label1.Name = "label1";
            this.label1.Size = new Size(54, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Identifier";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new Point(253, 205);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(75, 23);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
            // OK is set after the Save handler, so closing sees the cancelClose it left.
            this.buttonSave.Click += delegate { this.DialogResult = DialogResult.OK; };
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(340, 205);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // BaseEditForm
            // 
            this.AcceptButton = this.buttonSave;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(427, 239);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "BaseEditForm";
            this.Text = "BaseEditForm";
            this.FormClosing += new FormClosingEventHandler(this.BaseEditForm_FormClosing);
            this.Load += new EventHandler(this.BaseEditForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        // заполнение контролов на форме данными
        protected virtual void SetDataToControls()
        {
            // Each column is copied only when it is not DBNull. A null column leaves its control
            // at the default: empty text, or the picker's initial value.
            if (EditRow["IDENTIFIER"] != DBNull.Value) textBoxIdentifier.Text = (string)EditRow["IDENTIFIER"];
            if (EditRow["EXPIRES"] != DBNull.Value) dateTimeExpires.Value = (DateTime)EditRow["EXPIRES"];
            if (EditRow["DELIVERY_NOTIFY_TO"] != DBNull.Value) textBoxNotifyTo.Text = (string)EditRow["DELIVERY_NOTIFY_TO"];

        }

        // достать данные с контролов и записать в объект
        protected virtual void GetDataFromControls()
        {
            // Runs only after the service call has succeeded. On Insert it also fills columns from
            // the subscription sent in the request, plus two fixed strings.
            EditRow["EXPIRES"] = dateTimeExpires.Value;
            EditRow["DELIVERY_NOTIFY_TO"] = textBoxNotifyTo.Text;

            if (operation == Operation.Insert)
            {
                editRow["DELIVERY_MODE"] = subscription.Delivery.DeliveryMode;
                editRow["SUBSRIPTION_MANAGER_ENDPOINT"] = subscription.Manager.EndpointAddress.Uri.ToString();
                editRow["NAMESPACE_ALIAS"] = "nsmgr";
                editRow["SUBSCRIPTION_TOPIC"] = "NoTopic";
            }

        }

        private bool SendDataToService()
        {
            bool success = false;
            //It's insert
            if (operation == Operation.Insert)
            {
                // A null identifier counts as failure. On success the identifier issued by the
                // service is stored in the row.
                string subscriptionIdentifier = UtilSubscription.CreateSubscription( subscription ); // Create subscription on the service
                if (subscriptionIdentifier != null)
                {
                    success = true;
                    EditRow["IDENTIFIER"] = subscriptionIdentifier;
                }

            }
            else if (operation == Operation.Update)
            {
                //It's update
                success = UtilSubscription.UpdateSubscription(( string ) EditRow[ "IDENTIFIER" ], subscription); // Update subscription on the service
            }
            // An operation other than Insert or Update leaves this false, so Save keeps the form
            // open.
            return success;
        }

        //заключегние подписки
        protected virtual void SetSubscription()
        {
            subscription = new Subscription();
            subscription.Expires = dateTimeExpires.Value;
            subscription.Delivery = new Delivery();
            subscription.Manager = new SubscriptionManager();
            // Set notify to
            subscription.Delivery.NotifyTo = new EndpointAddress(textBoxNotifyTo.Text);         //example http://localhost:4567/aa

            // Insert uses a fixed push delivery mode and a fixed manager endpoint. Update reuses
            // the values stored in the row, and a DBNull column leaves its property unset.
            if (operation == Operation.Insert)
            {
                subscription.Delivery.DeliveryMode = "http://schemas.xmlsoap.org/ws/2004/08/eventing/DeliveryModes/Push";
                subscription.Manager.EndpointAddress = new EndpointAddress("http://localhost:11111/aaa");
            }
            else
            {
                if (editRow["DELIVERY_MODE"] != DBNull.Value) subscription.Delivery.DeliveryMode = (string)editRow["DELIVERY_MODE"];
                if (editRow["SUBSRIPTION_MANAGER_ENDPOINT"] != DBNull.Value)subscription.Manager.EndpointAddress = new EndpointAddress((string)editRow["SUBSRIPTION_MANAGER_ENDPOINT"]);
            }
        }
        #endregion

        #region events
        protected virtual void BaseEditForm_Load(object sender, EventArgs e)
        {
            SetDataToControls();
        }

        private void BaseEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            //if there was an error keep the form open
            e.Cancel = cancelClose;
            // Cleared here so that a later close, such as Cancel, is not blocked.
            if (cancelClose) cancelClose = false;

        }

        protected virtual void buttonSave_Click(object sender, EventArgs e)
        {
            // An empty notify address blocks the close with a message, and no service call is
            // made.
            if ((textBoxNotifyTo.Text == null) || (textBoxNotifyTo.Text == ""))
            {
                cancelClose = true;
                MessageBox.Show("Specify client endpoint.");
            }
            else
            { 
                try
                {
                    SetSubscription();
                }
                catch (Exception ex)
                {
                    // The message joins the exception's message with any inner exception's
                    // message, and the title shows the exception type. A NotifyTo text that
                    // EndpointAddress rejects ends up here.
                    MessageBox.Show(ex.Message + "\r\n" + (ex.InnerException == null ? "" : ex.InnerException.Message), ex.GetType().ToString());
                    cancelClose = true;
                    return;
                }
                    // On success the controls are written to the row. On failure the close is
                    // blocked. Either way the second Click handler then sets DialogResult to OK,
                    // which starts the close that FormClosing may cancel.
                    if ( ! SendDataToService() )                        //send request to wsServer
                    cancelClose = true;
                else
                    GetDataFromControls();
            }
        }

        protected virtual void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel also has DialogResult set to Cancel, and cancelClose is normally false here,
            // so the form closes.
            Close();
        }
        #endregion
    }
}

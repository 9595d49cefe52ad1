/*
 * Extends the inherited subscription edit form with an XPath filter and its namespace.
 * SetDataToControls fills the two text boxes from the FILTER and NAMESPACE_FILTER columns of
 * EditRow. SetSubscription turns the trimmed text into an XPathMessageFilter on the inherited
 * subscription, and GetDataFromControls copies that filter back into the row. Each override runs
 * the base version first. GetDataFromControls reads subscription.Filter, so the row receives
 * whatever filter the subscription holds when it runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.ServiceModel.Dispatcher;
using System.Windows.Forms;
using System.Xml;

namespace DALTELIX.WSEventing
{
    public class ServiceEditForm : BaseEditForm
    {

        private DataTable tblDomains;
        private DataTable tblEntityTypes;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox textBoxEntity;
        private ComboBox comboBoxET;
        private ComboBox comboBoxDomain;
        private IContainer components = null;
        #region Constructor
        public ServiceEditForm()
        {
            InitializeComponent();

            // Both lookup tables get a single string IDENTIFIER column and start with no rows.
            tblDomains = new DataTable("DOMAIN");
            tblDomains.Columns.Add("IDENTIFIER", typeof(string));

            tblEntityTypes = new DataTable("ENTITY_TYPE");
            tblEntityTypes.Columns.Add("IDENTIFIER", typeof(string));
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls and tables exist before the row
        /// and the edit mode are stored.
        /// </summary>
        public ServiceEditForm(DataRow row, Operation operation)
            : this()
        {
            EditRow = row;
            this.operation = operation;
        }
        #endregion

        #region Data methods
        protected override void GetDataFromControls()
        {
            base.GetDataFromControls();

            // A null filter clears FILTER only, and NAMESPACE_FILTER keeps its previous value.
            if (subscription.Filter != null)
            {
                EditRow["FILTER"] = subscription.Filter.XPath;
                // Reads back the URI that SetSubscription bound to the nsmgr prefix, so a
                // namespace text of urn:a is stored as urn:a.
                EditRow["NAMESPACE_FILTER"] = subscription.Filter.Namespaces.LookupNamespace("nsmgr");
            }
            else
                EditRow["FILTER"] = DBNull.Value;
        }

        protected override void SetSubscription()
        {
            base.SetSubscription();

            string filterValue = textBoxFilter.Text.Trim();
            string nsmgrValue = textBoxNsmgr.Text.Trim();

            // An empty or whitespace-only filter leaves subscription.Filter as the base call left
            // it.
            if (filterValue != "")
            {
                // A fresh name table is made for each filter, and the nsmgr prefix is bound to the
                // namespace text, so an XPath such as /nsmgr:Event resolves against it.
                XmlNamespaceManager nmsp = new XmlNamespaceManager(new XmlDocument().NameTable);
                nmsp.AddNamespace("nsmgr", nsmgrValue);
                subscription.Filter = new XPathMessageFilter(filterValue, nmsp);
            }
        }

        protected override void SetDataToControls()
        {
            base.SetDataToControls();

            #region Filter Xpath
            // Null columns leave the text boxes unchanged, and other values are cast to string.
            if (EditRow["FILTER"] != DBNull.Value)
                textBoxFilter.Text = (String)EditRow["FILTER"];
            #endregion
            #region Filter Namespace
            if (EditRow["NAMESPACE_FILTER"] != DBNull.Value)
                textBoxNsmgr.Text = (String)EditRow["NAMESPACE_FILTER"];
            #endregion
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The bindings on the three entity controls are cleared before the container is
            // disposed.
            if (disposing && (components != null))
            {
                comboBoxDomain.DataBindings.Clear();
                comboBoxET.DataBindings.Clear();
                textBoxEntity.DataBindings.Clear();

                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private Label label7;
        private TextBox textBoxFilter;
        private Label label8;
        private TextBox textBoxNsmgr;
        private void InitializeComponent()
        {
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxDomain = new System.Windows.Forms.ComboBox();
            this.comboBoxET = new System.Windows.Forms.ComboBox();
            this.textBoxEntity = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.textBoxFilter = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxNsmgr = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 24);
            // 
            // textBoxIdentifier
            // 
            this.textBoxIdentifier.Enabled = true;
            this.textBoxIdentifier.Location = new System.Drawing.Point(66, 24);
            this.textBoxIdentifier.Size = new System.Drawing.Size(277, 20);
            this.textBoxIdentifier.TabStop = false;
            // 
            // dateTimeExpires
            // 
            this.dateTimeExpires.Format = System.Windows.Forms.DateTimePickerFormat.Long;
            this.dateTimeExpires.Location = new System.Drawing.Point(66, 80);
            this.dateTimeExpires.Size = new System.Drawing.Size(277, 20);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(6, 74);
            this.label3.Size = new System.Drawing.Size(55, 23);
            this.label3.Text = "Expires";
            // 
            // textBoxNotifyTo
            // 
            this.textBoxNotifyTo.Location = new System.Drawing.Point(67, 52);
            this.textBoxNotifyTo.Size = new System.Drawing.Size(276, 20);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(210, 237);
            this.buttonSave.TabIndex = 2;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(299, 237);
            this.buttonCancel.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Size = new System.Drawing.Size(361, 114);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Location = new System.Drawing.Point(6, 21);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(61, 20);
            this.label4.TabIndex = 0;
            this.label4.Text = "Domain";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Location = new System.Drawing.Point(6, 47);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(61, 20);
            this.label5.TabIndex = 2;
            this.label5.Text = "Entity type";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Location = new System.Drawing.Point(6, 73);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(63, 20);
            this.label6.TabIndex = 4;
            this.label6.Text = "Entity";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxDomain
            // 
            this.comboBoxDomain.Location = new System.Drawing.Point(0, 0);
            this.comboBoxDomain.Name = "comboBoxDomain";
            this.comboBoxDomain.Size = new System.Drawing.Size(121, 21);
            this.comboBoxDomain.TabIndex = 0;
            // 
            // comboBoxET
            // 
            this.comboBoxET.Location = new System.Drawing.Point(0, 0);
            this.comboBoxET.Name = "comboBoxET";
            this.comboBoxET.Size = new System.Drawing.Size(121, 21);
            this.comboBoxET.TabIndex = 0;
            // 
            // textBoxEntity
            // 
            this.textBoxEntity.Location = new System.Drawing.Point(66, 74);
            this.textBoxEntity.Name = "textBoxEntity";
            this.textBoxEntity.Size = new System.Drawing.Size(277, 20);
            this.textBoxEntity.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(18, 153);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "Filter";
            // 
            // textBoxFilter
            // 
            this.textBoxFilter.Location = new System.Drawing.Point(132, 150);
            this.textBoxFilter.Name = "textBoxFilter";
            this.textBoxFilter.Size = new System.Drawing.Size(223, 20);
            this.textBoxFilter.TabIndex = 5;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(18, 190);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(109, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "Namespace Manager";
            // 
            // textBoxNsmgr
            // 
            this.textBoxNsmgr.Location = new System.Drawing.Point(132, 187);
            this.textBoxNsmgr.Name = "textBoxNsmgr";
            this.textBoxNsmgr.Size = new System.Drawing.Size(223, 20);
            this.textBoxNsmgr.TabIndex = 7;
            // 
            // ServiceEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(393, 269);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBoxFilter);
            this.Controls.Add(this.textBoxNsmgr);
            this.Name = "ServiceEditForm";
            this.Text = "Edit subscription";
            this.Controls.SetChildIndex(this.textBoxNsmgr, 0);
            this.Controls.SetChildIndex(this.textBoxFilter, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.buttonSave, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}

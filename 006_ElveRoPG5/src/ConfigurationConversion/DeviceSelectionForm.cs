/*
 * A modal dialog that lets the user choose one controller device type. The tree lists only names
 * in a caller-supplied list, grouped under their family category. The constructor builds and
 * expands the tree. On Load, the form preselects DeviceName if it was set, and hides Help when no
 * HelpManager was assigned. So callers set both properties between construction and showing the
 * dialog. OK, or a double click on an object, stores the chosen name in DeviceName and closes with
 * DialogResult.OK. OK with nothing selected shows a warning and leaves the form open. The Help
 * button, F1 on the form, and the selector's help event all show the same help topic.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using System.Collections;

using ElveRo.PG5.LanguageManagement;
using ElveRo.PG5.HelpManagement;

using ElveRo.PG5.XmlTemplateManager;
using ElveRo.PG5.SelectorWindow;

namespace ElveRo.PG5.ConfigurationConversion
{
    /// <summary>
    /// Summary description for DeviceSelectionForm.
    /// </summary>
    public class DeviceSelectionForm : Form, ILanguage
    {
        /// <summary>
        /// Set by FillSelectorTree: false when the object manager returns no controllers, true
        /// otherwise, even if the filter then adds nothing.
        /// </summary>
        bool bDevicesListAvailable;
        string sDeviceName;

        /// <summary>
        /// Created on the first SetLanguage call from the constructor, so it is non-null by the
        /// time buttonOK_Click uses it for the warning.
        /// </summary>
        LanguageManager languageManager = null;
        /// <summary>
        /// Optional. While it is null, the help handlers do nothing and Load hides the Help button.
        /// </summary>
        HelpManager helpManager = null;

        const string sHELPTOPIC = "TPC_DeviceSelectionForm";

        #region Form Fields

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelHelpText;
        private System.Windows.Forms.Label labelSelectType;

        private ElveRo.PG5.SelectorWindow.SelectorWindow selectorWindow2;

        #endregion Form Fields

        /// <summary>
        /// InitializeComponent must run first because SetLanguage and FillSelectorTree work on the
        /// controls it creates. Setting AllowCopy to false here overrides the designer's true. The
        /// expand menu handler is called directly with null arguments once the tree is filled.
        /// </summary>
        public DeviceSelectionForm(LanverexObjectManager objectManager, List<string> devicesSelectionList)
        {
            InitializeComponent();
            SetLanguage();
            selectorWindow2.AllowCopy = false;

            FillSelectorTree(objectManager, devicesSelectionList);
            selectorWindow2.menuItemExpand_Click(null, null);
        }

        /// <summary>
        /// Works both ways: a value set before the form loads is preselected, and after an OK close
        /// it holds the chosen object's name.
        /// </summary>
        public string DeviceName
        {
            get { return sDeviceName; }
            set { sDeviceName = value; }
        }

        public HelpManager HelpManager
        {
            set { helpManager = value; }
        }

        #region Form Methods

        /// <summary>
        /// Adds each controller whose name is in devicesSelectionList under a category for the part
        /// of its name before the first '.'. For example, "Fam.X1" goes under the object named
        /// "Fam". A name with no '.' makes IndexOf return -1, so Substring throws and the device is
        /// skipped. A device whose family object is not found is also skipped. Each family category
        /// is created only once, on its first device.
        /// </summary>
        void FillSelectorTree(LanverexObjectManager objectManager, List<string> devicesSelectionList)
        {
            ArrayList devices = objectManager.GetMultipleObjectsData(null, "controller");
            // On a null or empty result the tree is left untouched and BeginUpdate is never
            // called.
            if (devices == null || devices.Count == 0)
            {
                bDevicesListAvailable = false;
                return;
            }

            bDevicesListAvailable = true;

            selectorWindow2.BeginUpdate();

            for (int o = 0; o < devices.Count; o++)
            {
                LanverexObjectData objData = (LanverexObjectData)devices[o];

                // List.Contains uses exact, case-sensitive string equality.
                if (devicesSelectionList.Contains(objData.Name))
                {
                    string sMainTypeName;
                    try
                    {
                        sMainTypeName = objData.Name.Substring(0, objData.Name.IndexOf("."));
                    }
                    catch
                    {
                        continue;
                    }


                    LanverexObjectData devFamilyData = objectManager.GetObjectData(sMainTypeName);

                    if (devFamilyData != null)
                    {
                        TreeNode nodeCategory = selectorWindow2.GetCategory(devFamilyData);
                        if (nodeCategory == null)
                        {
                            nodeCategory = selectorWindow2.AddCategory(devFamilyData);
                        }

                        selectorWindow2.AddObject(nodeCategory, objData);
                    }
                }
            }

            selectorWindow2.EndUpdate();
        }


        /// <summary>
        /// Load runs after the constructor has filled the tree, so the preselection can find the
        /// object.
        /// </summary>
        private void DeviceSelectionForm_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty (sDeviceName))
            {
                selectorWindow2.SelectObject (sDeviceName);
            }

            if (helpManager == null)
                buttonHelp.Visible = false;
        }

        /// <summary>
        /// Keeps the dialog open when nothing is selected. Otherwise it closes with OK and the
        /// selected object's name.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            LanverexObjectData objectDevice = selectorWindow2.GetSelectedObject();
            if (objectDevice == null)
            {
                languageManager.Show(this, "@DeviceSelection_SelectDevice", "@DeviceSelection",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            sDeviceName = objectDevice.Name;

            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion Form Methods

        #region selectorWindow2 Events

        /// <summary>
        /// A double click that carries no object data is ignored and the form stays open.
        /// </summary>
        private void selectorWindow2_DoubleClickEvent(object sender, ElveRo.PG5.SelectorWindow.SelectorEventArgs e)
        {
            if (e.ObjectData == null)
            {
                return;
            }

            sDeviceName = e.ObjectData.Name;
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion selectorWindow2 Events

        #region Language Methods

        /// <summary>
        /// Creates the language manager only once, then applies the current language to the form's
        /// controls. It can be called again to reapply.
        /// </summary>
        public void SetLanguage()
        {
            if (languageManager == null)
            {
                languageManager = new LanguageManager(this);
            }

            languageManager.SetControlLanguage(this);
        }

        #endregion Language Methods

        #region Help Methods

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, sHELPTOPIC);
        }

        /// <summary>
        /// Setting Handled stops WinForms from passing the help request on to parent controls. With
        /// no help manager, Handled stays false.
        /// </summary>
        private void DeviceSelectionForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, sHELPTOPIC);
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Help requested inside the selector shows the same form-level topic as the button and F1.
        /// </summary>
        private void selectorWindow2_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            if (helpManager == null)
                return;

            helpManager.ShowTopic(this, sHELPTOPIC);
            hlpevent.Handled = true;
        }

        #endregion Help Methods


        #region Form Code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The disposing flag guards the component container so it is released only during an
            // explicit Dispose, not from the finalizer.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelSelectType = new System.Windows.Forms.Label();
            this.labelHelpText = new System.Windows.Forms.Label();
            this.selectorWindow2 = new ElveRo.PG5.SelectorWindow.SelectorWindow();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.Location = new System.Drawing.Point(10, 297);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 5;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(179, 297);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.labelSelectType);
            this.groupBox1.Controls.Add(this.labelHelpText);
            this.groupBox1.Controls.Add(this.selectorWindow2);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(246, 284);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            // 
            // labelSelectType
            // 
            this.labelSelectType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSelectType.Location = new System.Drawing.Point(12, 57);
            this.labelSelectType.Name = "labelSelectType";
            this.labelSelectType.Size = new System.Drawing.Size(223, 31);
            this.labelSelectType.TabIndex = 1;
            this.labelSelectType.Text = "Please select the corresponding device type:";
            this.labelSelectType.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // labelHelpText
            // 
            this.labelHelpText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHelpText.Location = new System.Drawing.Point(13, 14);
            this.labelHelpText.Name = "labelHelpText";
            this.labelHelpText.Size = new System.Drawing.Size(222, 43);
            this.labelHelpText.TabIndex = 0;
            this.labelHelpText.Text = "The hardware settings information are not suffisant to set the specific type numb" +
                "er.";
            // 
            // selectorWindow2
            // 
            this.selectorWindow2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectorWindow2.AllowCopy = true;
            this.selectorWindow2.Location = new System.Drawing.Point(16, 98);
            this.selectorWindow2.Name = "selectorWindow2";
            this.selectorWindow2.Padding = new System.Windows.Forms.Padding(5);
            this.selectorWindow2.Size = new System.Drawing.Size(234, 184);
            this.selectorWindow2.TabIndex = 7;
            this.selectorWindow2.SelectorHelpRequestEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.SelectorHelpRequest_Event(this.selectorWindow2_HelpRequested);
            this.selectorWindow2.DoubleClickEvent += new ElveRo.PG5.SelectorWindow.SelectorWindow.DoubleClick_Event(this.selectorWindow2_DoubleClickEvent);
            // 
            // DeviceSelectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(266, 332);
            this.ControlBox = false;
            this.Controls.Add(this.selectorWindow2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(282, 348);
            this.Name = "DeviceSelectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Device Type";
            this.Load += new System.EventHandler(this.DeviceSelectionForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DeviceSelectionForm_HelpRequested);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Form Code
    }
}

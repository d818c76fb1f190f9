namespace ElveRo.PG5.DeviceConfigurator
{
    partial class SaveRenameBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveRenameBox));
            this.labelRename = new System.Windows.Forms.Label();
            this.labelError = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonQuit = new System.Windows.Forms.Button();
            this.buttonSaveOnly = new System.Windows.Forms.Button();
            this.buttonRename = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.treeListView = new TreeListView.TreeListView();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRename
            // 
            this.labelRename.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRename.Location = new System.Drawing.Point(12, 12);
            this.labelRename.Name = "labelRename";
            this.labelRename.Size = new System.Drawing.Size(673, 26);
            this.labelRename.TabIndex = 1;
            this.labelRename.Text = "The following symbols have been renamed. Select which symbols will be renamed in all Fupla, Graftec and IL files.";
            // 
            // labelError
            // 
            this.labelError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelError.Location = new System.Drawing.Point(56, 450);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(629, 26);
            this.labelError.TabIndex = 2;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.AutoSize = true;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(610, 488);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonQuit
            // 
            this.buttonQuit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonQuit.AutoSize = true;
            this.buttonQuit.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.buttonQuit.Location = new System.Drawing.Point(529, 488);
            this.buttonQuit.Name = "buttonQuit";
            this.buttonQuit.Size = new System.Drawing.Size(75, 23);
            this.buttonQuit.TabIndex = 6;
            this.buttonQuit.Text = "Quit";
            this.buttonQuit.UseVisualStyleBackColor = true;
            // 
            // buttonSaveOnly
            // 
            this.buttonSaveOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSaveOnly.AutoSize = true;
            this.buttonSaveOnly.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonSaveOnly.Location = new System.Drawing.Point(399, 488);
            this.buttonSaveOnly.Name = "buttonSaveOnly";
            this.buttonSaveOnly.Size = new System.Drawing.Size(100, 23);
            this.buttonSaveOnly.TabIndex = 5;
            this.buttonSaveOnly.Text = "Don't Rename";
            this.buttonSaveOnly.UseVisualStyleBackColor = true;
            // 
            // buttonRename
            // 
            this.buttonRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRename.AutoSize = true;
            this.buttonRename.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonRename.Location = new System.Drawing.Point(293, 488);
            this.buttonRename.Name = "buttonRename";
            this.buttonRename.Size = new System.Drawing.Size(100, 23);
            this.buttonRename.TabIndex = 4;
            this.buttonRename.Text = "Rename";
            this.buttonRename.UseVisualStyleBackColor = true;
            // 
            // buttonHelp
            // 
            this.buttonHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonHelp.AutoSize = true;
            this.buttonHelp.Location = new System.Drawing.Point(12, 488);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(75, 23);
            this.buttonHelp.TabIndex = 3;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pictureBoxIcon.Location = new System.Drawing.Point(12, 447);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(32, 32);
            this.pictureBoxIcon.TabIndex = 8;
            this.pictureBoxIcon.TabStop = false;
            // 
            // treeListView
            // 
            this.treeListView.AllowDrop = true;
            this.treeListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeListView.CellImageList = null;
            this.treeListView.DropHighlightBackBrush = System.Drawing.Color.MistyRose;
            this.treeListView.DropHighlightCell = null;
            this.treeListView.FocusRectangleColor = System.Drawing.Color.Black;
            this.treeListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeListView.FullRowSelect = true;
            this.treeListView.GridColor = System.Drawing.SystemColors.ButtonShadow;
            this.treeListView.ListMode = true;
            this.treeListView.Location = new System.Drawing.Point(13, 50);
            this.treeListView.Name = "treeListView";
            this.treeListView.NoButtonColumn = true;
            this.treeListView.OwnerDraw = true;
            this.treeListView.SelectAllEnabled = true;
            this.treeListView.SelectedCellFocusedBackColor = System.Drawing.Color.White;
            this.treeListView.SelectedCellNotFocusedBackColor = System.Drawing.Color.LightBlue;
            this.treeListView.SelectedEditableCellBackColor = System.Drawing.Color.White;
            this.treeListView.SelectionBackColor = System.Drawing.Color.DodgerBlue;
            this.treeListView.SelectionForeColor = System.Drawing.Color.White;
            this.treeListView.ShowItemToolTips = true;
            this.treeListView.Size = new System.Drawing.Size(673, 388);
            this.treeListView.TabExits = true;
            this.treeListView.TabIndex = 2;
            this.treeListView.TextFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeListView.TreeColor = System.Drawing.Color.Black;
            this.treeListView.UseCompatibleStateImageBehavior = false;
            this.treeListView.View = System.Windows.Forms.View.Details;
            this.treeListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.treeListView_KeyDown);
            this.treeListView.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.treeListView_KeyPress);
            // 
            // SaveRenameBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(697, 523);
            this.Controls.Add(this.treeListView);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonRename);
            this.Controls.Add(this.buttonSaveOnly);
            this.Controls.Add(this.buttonQuit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.labelRename);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(640, 480);
            this.Name = "SaveRenameBox";
            this.ShowInTaskbar = false;
            this.Text = "Rename Public Symbol References";
            this.Load += new System.EventHandler(this.SaveRenameBox_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SaveRenameBox_HelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelRename;
        private System.Windows.Forms.Label labelError;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonQuit;
        private System.Windows.Forms.Button buttonSaveOnly;
        private System.Windows.Forms.Button buttonRename;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private TreeListView.TreeListView treeListView;
    }
}

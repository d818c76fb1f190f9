namespace ElveRo.PG5.ModuleLabelEditor
{
    partial class LabelsEditorMainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinDock.DockAreaPane dockAreaPane1 = new Infragistics.Win.UltraWinDock.DockAreaPane(Infragistics.Win.UltraWinDock.DockedLocation.DockedRight, new System.Guid("b928fc33-4a6a-4b85-a116-e6fc75a06886"));
            Infragistics.Win.UltraWinDock.DockableControlPane dockableControlPane1 = new Infragistics.Win.UltraWinDock.DockableControlPane(new System.Guid("7f327737-dd68-4783-a2ff-0f1479457f30"), new System.Guid("00000000-0000-0000-0000-000000000000"), -1, new System.Guid("b928fc33-4a6a-4b85-a116-e6fc75a06886"), -1);
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainMenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idFile");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idEdit");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool3 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idView");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool4 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idHelp");
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainToolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrintPreview");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrint");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool5 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idFile");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrintSetup");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrintPreview");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrint");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idClose");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool6 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idEdit");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idUndo");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idRedo");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool7 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idView");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool1 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("idViewPropertiesWindow", "");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool8 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("idHelp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idHelpContents");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idSave");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrint");
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrintPreview");
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idPrintSetup");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idClose");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idUndo");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idRedo");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("idHelpContents");
            Infragistics.Win.UltraWinToolbars.StateButtonTool stateButtonTool2 = new Infragistics.Win.UltraWinToolbars.StateButtonTool("idViewPropertiesWindow", "");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelsEditorMainForm));
            this.xmlPropertyGrid1 = new ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid();
            this.ultraDockManager1 = new Infragistics.Win.UltraWinDock.UltraDockManager(this.components);
            this._LabelsEditorMainFormUnpinnedTabAreaLeft = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._LabelsEditorMainFormUnpinnedTabAreaRight = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._LabelsEditorMainFormUnpinnedTabAreaTop = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._LabelsEditorMainFormUnpinnedTabAreaBottom = new Infragistics.Win.UltraWinDock.UnpinnedTabArea();
            this._LabelsEditorMainFormAutoHideControl = new Infragistics.Win.UltraWinDock.AutoHideControl();
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this.imageListLE = new System.Windows.Forms.ImageList(this.components);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.windowDockingArea1 = new Infragistics.Win.UltraWinDock.WindowDockingArea();
            this.dockableWindow1 = new Infragistics.Win.UltraWinDock.DockableWindow();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDockManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            this.windowDockingArea1.SuspendLayout();
            this.dockableWindow1.SuspendLayout();
            this.SuspendLayout();
            // 
            // xmlPropertyGrid1
            // 
            this.xmlPropertyGrid1.HelpManager = null;
            this.xmlPropertyGrid1.Location = new System.Drawing.Point(0, 26);
            this.xmlPropertyGrid1.Name = "xmlPropertyGrid1";
            this.xmlPropertyGrid1.Size = new System.Drawing.Size(240, 366);
            this.xmlPropertyGrid1.SplitterPosition = 194;
            this.xmlPropertyGrid1.SplitterPositionPercentage = 84;
            this.xmlPropertyGrid1.TabIndex = 1;
            // 
            // ultraDockManager1
            // 
            this.ultraDockManager1.CaptionButtonStyle = Infragistics.Win.UIElementButtonStyle.VisualStudio2005Button;
            this.ultraDockManager1.CaptionStyle = Infragistics.Win.UltraWinDock.CaptionStyle.VisualStudio2005;
            dockableControlPane1.Control = this.xmlPropertyGrid1;
            dockableControlPane1.OriginalControlBounds = new System.Drawing.Rectangle(673, 222, 272, 240);
            dockableControlPane1.Size = new System.Drawing.Size(100, 100);
            dockableControlPane1.Text = "Properties";
            dockAreaPane1.Panes.AddRange(new Infragistics.Win.UltraWinDock.DockablePaneBase[] {
            dockableControlPane1});
            dockAreaPane1.Size = new System.Drawing.Size(240, 392);
            this.ultraDockManager1.DockAreas.AddRange(new Infragistics.Win.UltraWinDock.DockAreaPane[] {
            dockAreaPane1});
            this.ultraDockManager1.DragWindowStyle = Infragistics.Win.UltraWinDock.DragWindowStyle.LayeredWindowWithIndicators;
            this.ultraDockManager1.HostControl = this;
            this.ultraDockManager1.UnpinnedTabStyle = Infragistics.Win.UltraWinTabs.TabStyle.VisualStudio2005;
            // 
            // _LabelsEditorMainFormUnpinnedTabAreaLeft
            // 
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Location = new System.Drawing.Point(0, 79);
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Name = "_LabelsEditorMainFormUnpinnedTabAreaLeft";
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Owner = this.ultraDockManager1;
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.Size = new System.Drawing.Size(0, 392);
            this._LabelsEditorMainFormUnpinnedTabAreaLeft.TabIndex = 1;
            // 
            // _LabelsEditorMainFormUnpinnedTabAreaRight
            // 
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Dock = System.Windows.Forms.DockStyle.Right;
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Location = new System.Drawing.Point(854, 79);
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Name = "_LabelsEditorMainFormUnpinnedTabAreaRight";
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Owner = this.ultraDockManager1;
            this._LabelsEditorMainFormUnpinnedTabAreaRight.Size = new System.Drawing.Size(0, 392);
            this._LabelsEditorMainFormUnpinnedTabAreaRight.TabIndex = 2;
            // 
            // _LabelsEditorMainFormUnpinnedTabAreaTop
            // 
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Dock = System.Windows.Forms.DockStyle.Top;
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Location = new System.Drawing.Point(0, 79);
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Name = "_LabelsEditorMainFormUnpinnedTabAreaTop";
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Owner = this.ultraDockManager1;
            this._LabelsEditorMainFormUnpinnedTabAreaTop.Size = new System.Drawing.Size(854, 0);
            this._LabelsEditorMainFormUnpinnedTabAreaTop.TabIndex = 3;
            // 
            // _LabelsEditorMainFormUnpinnedTabAreaBottom
            // 
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Location = new System.Drawing.Point(0, 471);
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Name = "_LabelsEditorMainFormUnpinnedTabAreaBottom";
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Owner = this.ultraDockManager1;
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.Size = new System.Drawing.Size(854, 0);
            this._LabelsEditorMainFormUnpinnedTabAreaBottom.TabIndex = 4;
            // 
            // _LabelsEditorMainFormAutoHideControl
            // 
            this._LabelsEditorMainFormAutoHideControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LabelsEditorMainFormAutoHideControl.Location = new System.Drawing.Point(0, 0);
            this._LabelsEditorMainFormAutoHideControl.Name = "_LabelsEditorMainFormAutoHideControl";
            this._LabelsEditorMainFormAutoHideControl.Owner = this.ultraDockManager1;
            this._LabelsEditorMainFormAutoHideControl.Size = new System.Drawing.Size(0, 0);
            this._LabelsEditorMainFormAutoHideControl.TabIndex = 5;
            // 
            // _LabelsEditorMainForm_Toolbars_Dock_Area_Left
            // 
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 79);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.Name = "_LabelsEditorMainForm_Toolbars_Dock_Area_Left";
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 392);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.ultraToolbarsManager1.ImageListSmall = this.imageListLE;
            this.ultraToolbarsManager1.RightAlignedMenus = Infragistics.Win.DefaultableBoolean.False;
            this.ultraToolbarsManager1.ShowFullMenusDelay = 500;
            this.ultraToolbarsManager1.ShowQuickCustomizeButton = false;
            this.ultraToolbarsManager1.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2003;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.IsMainMenuBar = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1,
            popupMenuTool2,
            popupMenuTool3,
            popupMenuTool4});
            ultraToolbar1.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar1.Text = "mainMenu";
            ultraToolbar2.DockedColumn = 0;
            ultraToolbar2.DockedRow = 1;
            ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2});
            ultraToolbar2.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            ultraToolbar2.Text = "mainToolbar";
            this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1,
            ultraToolbar2});
            popupMenuTool5.SharedPropsInternal.Caption = "&File";
            buttonTool4.InstanceProps.IsFirstInGroup = true;
            buttonTool7.InstanceProps.IsFirstInGroup = true;
            popupMenuTool5.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool3,
            buttonTool4,
            buttonTool5,
            buttonTool6,
            buttonTool7});
            popupMenuTool6.SharedPropsInternal.Caption = "&Edit";
            popupMenuTool6.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool8,
            buttonTool9});
            popupMenuTool7.SharedPropsInternal.Caption = "&View";
            popupMenuTool7.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            stateButtonTool1});
            popupMenuTool8.SharedPropsInternal.Caption = "&Help";
            popupMenuTool8.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool10});
            buttonTool11.SharedPropsInternal.Caption = "Save...";
            buttonTool11.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            appearance1.Image = 0;
            buttonTool12.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
            buttonTool12.SharedPropsInternal.Caption = "&Print...";
            buttonTool12.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
            appearance2.Image = 1;
            buttonTool13.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
            buttonTool13.SharedPropsInternal.Caption = "Print Pre&view...";
            buttonTool14.SharedPropsInternal.Caption = "Print &Setup...";
            buttonTool15.SharedPropsInternal.Caption = "Close";
            buttonTool16.SharedPropsInternal.Caption = "Undo";
            buttonTool16.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
            buttonTool17.SharedPropsInternal.Caption = "&Redo";
            buttonTool17.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlY;
            buttonTool18.SharedPropsInternal.Caption = "&Help Contents";
            buttonTool18.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F1;
            stateButtonTool2.SharedPropsInternal.Caption = "&Properties Window";
            this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool5,
            popupMenuTool6,
            popupMenuTool7,
            popupMenuTool8,
            buttonTool11,
            buttonTool12,
            buttonTool13,
            buttonTool14,
            buttonTool15,
            buttonTool16,
            buttonTool17,
            buttonTool18,
            stateButtonTool2});
            this.ultraToolbarsManager1.BeforeShortcutKeyProcessed += new Infragistics.Win.UltraWinToolbars.BeforeShortcutKeyProcessedEventHandler(this.OnBeforeShortcutKeyProcessed);
            this.ultraToolbarsManager1.BeforeToolActivate += new Infragistics.Win.UltraWinToolbars.CancelableToolEventHandler(this.OnBeforeToolActivate);
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.OnToolClick);
            // 
            // imageListLE
            // 
            this.imageListLE.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLE.ImageStream")));
            this.imageListLE.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListLE.Images.SetKeyName(0, "printer.ico");
            this.imageListLE.Images.SetKeyName(1, "PrintPreview.ico");
            // 
            // _LabelsEditorMainForm_Toolbars_Dock_Area_Right
            // 
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(854, 79);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.Name = "_LabelsEditorMainForm_Toolbars_Dock_Area_Right";
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 392);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _LabelsEditorMainForm_Toolbars_Dock_Area_Top
            // 
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.Name = "_LabelsEditorMainForm_Toolbars_Dock_Area_Top";
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(854, 79);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _LabelsEditorMainForm_Toolbars_Dock_Area_Bottom
            // 
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(158)))), ((int)(((byte)(190)))), ((int)(((byte)(245)))));
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 471);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.Name = "_LabelsEditorMainForm_Toolbars_Dock_Area_Bottom";
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(854, 0);
            this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 471);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(854, 22);
            this.statusStrip1.TabIndex = 10;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // windowDockingArea1
            // 
            this.windowDockingArea1.Controls.Add(this.dockableWindow1);
            this.windowDockingArea1.Dock = System.Windows.Forms.DockStyle.Right;
            this.windowDockingArea1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.windowDockingArea1.Location = new System.Drawing.Point(609, 79);
            this.windowDockingArea1.Name = "windowDockingArea1";
            this.windowDockingArea1.Owner = this.ultraDockManager1;
            this.windowDockingArea1.Size = new System.Drawing.Size(245, 392);
            this.windowDockingArea1.TabIndex = 12;
            // 
            // dockableWindow1
            // 
            this.dockableWindow1.Controls.Add(this.xmlPropertyGrid1);
            this.dockableWindow1.Location = new System.Drawing.Point(5, 0);
            this.dockableWindow1.Name = "dockableWindow1";
            this.dockableWindow1.Owner = this.ultraDockManager1;
            this.dockableWindow1.Size = new System.Drawing.Size(240, 392);
            this.dockableWindow1.TabIndex = 18;
            // 
            // LabelsEditorMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(854, 493);
            this.Controls.Add(this._LabelsEditorMainFormAutoHideControl);
            this.Controls.Add(this.windowDockingArea1);
            this.Controls.Add(this._LabelsEditorMainFormUnpinnedTabAreaTop);
            this.Controls.Add(this._LabelsEditorMainFormUnpinnedTabAreaBottom);
            this.Controls.Add(this._LabelsEditorMainFormUnpinnedTabAreaLeft);
            this.Controls.Add(this._LabelsEditorMainFormUnpinnedTabAreaRight);
            this.Controls.Add(this._LabelsEditorMainForm_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._LabelsEditorMainForm_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._LabelsEditorMainForm_Toolbars_Dock_Area_Bottom);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this._LabelsEditorMainForm_Toolbars_Dock_Area_Top);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MinimizeBox = false;
            this.Name = "LabelsEditorMainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LabelEditorMainForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LabelsEditorMainForm_FormClosing);
            this.Load += new System.EventHandler(this.LabelsEditorMainForm_Load);
            this.Shown += new System.EventHandler(this.LabelsEditorMainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.ultraDockManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            this.windowDockingArea1.ResumeLayout(false);
            this.dockableWindow1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public ElveRo.PG5.XmlPropertyGrid.XmlPropertyGrid xmlPropertyGrid1;
        private Infragistics.Win.UltraWinDock.UltraDockManager ultraDockManager1;
        private Infragistics.Win.UltraWinDock.AutoHideControl _LabelsEditorMainFormAutoHideControl;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _LabelsEditorMainFormUnpinnedTabAreaBottom;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _LabelsEditorMainFormUnpinnedTabAreaTop;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _LabelsEditorMainFormUnpinnedTabAreaRight;
        private Infragistics.Win.UltraWinDock.UnpinnedTabArea _LabelsEditorMainFormUnpinnedTabAreaLeft;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _LabelsEditorMainForm_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager ultraToolbarsManager1;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _LabelsEditorMainForm_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _LabelsEditorMainForm_Toolbars_Dock_Area_Bottom;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _LabelsEditorMainForm_Toolbars_Dock_Area_Top;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private Infragistics.Win.UltraWinDock.WindowDockingArea windowDockingArea1;
        private Infragistics.Win.UltraWinDock.DockableWindow dockableWindow1;
        private System.Windows.Forms.ImageList imageListLE;
    }
}

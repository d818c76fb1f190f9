/*
 * Keeps one tree list view for each MDI view form, shows only the tree of the active view form,
 * and passes edit commands and selection changes on from that tree. It also defines the tree row
 * that shows one media-mapping entry of a slot. viewFormList and treeListViewList are parallel
 * lists: the entries at the same index belong together, are added together on first activation and
 * are removed together when the view form is disposed. A row reads its symbol, media type and base
 * address from arrays on its slot node, and writes address edits back through that slot node,
 * recording them on the view form's history stack for undo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ElveRo.PG5.DeviceConfigurator.Main;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.DeviceConfigurator
{
	public class ViewFormMediaMapping : System.Windows.Forms.UserControl, ILanguage
	{
		public LanguageManager languageManager = null;
		string currentLanguage = null;

		/// <summary>
		/// Parallel to treeListViewList, so index i of each list names the same view form and its
		/// tree; DisposeTreeListView relies on this alignment.
		/// </summary>
		public List<ViewForm> viewFormList = new List<ViewForm>(); 
		public List<RootTLV> treeListViewList = new List<RootTLV>();

		/// <summary>
		/// Set by MainForm_MdiChildActivate; the Edit*_Click and FocusAndSelectSymbolDefinition
		/// forwarders do nothing while activeTreeListView is null.
		/// </summary>
		public ViewForm activeViewForm;
		public RootTLV activeTreeListView;

		public MainForm mainForm;

		private System.ComponentModel.IContainer components;

		public ViewFormMediaMapping()
		{
			InitializeComponent();

			// SetLanguage creates the language manager on its first call, so languageManager is
			// set once the constructor has run.
			SetLanguage();
		}

		#region Properties
		public event EventHandler OnSelectedItemChanged;
		#endregion

		/// <summary>
		/// The active control of the activated form is taken as the view form; any other control,
		/// or the view form that is already active, leaves all state unchanged.
		/// </summary>
		public void MainForm_MdiChildActivate(object sender, EventArgs e)
		{
			Form form = sender as Form;

			ViewForm viewForm = form.ActiveControl as ViewForm;

			if (viewForm == null || activeViewForm == viewForm)
				return;

			bool bFound = false;

			// The loop visits every pair instead of stopping at the match, so all the other trees
			// are hidden: with view forms A and B and B activated, A's tree becomes invisible and
			// B's visible.
			for (int i = 0; (i < viewFormList.Count) && (i < treeListViewList.Count); i++)
			{
				RootTLV treeListView = treeListViewList[i];
				bool bIsActiveViewForm = (viewFormList[i] == viewForm);
				treeListView.Visible = bIsActiveViewForm;	
				if (bIsActiveViewForm)
				{
					bFound = true;
					activeViewForm = viewForm;
					activeTreeListView = treeListView;
				}
			}

			// First activation of this view form: a new tree is built, added as a child control,
			// and hooked to the view form's Disposed event so that it is removed with the view
			// form.
			if (!bFound)
			{
				// new 
				viewFormList.Add(viewForm);
				activeViewForm = viewForm;

				try
				{
					RootTLV treeListView = new RootTLV(this, activeViewForm);
					treeListViewList.Add(treeListView);
					activeTreeListView = treeListView;

					Controls.Add(activeTreeListView);
					
					activeViewForm.Disposed += new EventHandler(viewForm_Disposed);
					activeTreeListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(TreeListViewItemSelectionChanged);
				}
				catch (Exception ex)
				{
					// A construction error is reported in a message box and not passed back to the
					// MDI activation.
					MessageBox.Show(string.Format("Error during MediaMapping View Construction\n{0}",ex.Message), "Error Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		void viewForm_Disposed(object sender, EventArgs e)
		{
			DisposeTreeListView(sender as ViewForm);
		}

		/// <summary>
		/// Removes the tree at the view form's index from Controls and from both lists, and
		/// disposes it, so the two lists stay aligned.
		/// </summary>
		public void DisposeTreeListView(ViewForm viewForm)
		{
			viewForm.Disposed -= viewForm_Disposed;

			int index = viewFormList.IndexOf(viewForm);
			TreeListView.TreeListView treeListView = treeListViewList[index];
			Controls.Remove(treeListView);
			(treeListView as RootTLV).Dispose();
			treeListViewList.RemoveAt(index);
			viewFormList.RemoveAt(index);
			treeListView.ItemSelectionChanged -= TreeListViewItemSelectionChanged;
		}

		/// <summary>
		/// Selection changes are forwarded only when a listener is attached, and the sender passed
		/// on is the slot node, not the tree.
		/// </summary>
		void TreeListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (OnSelectedItemChanged == null)
				return;

			TreeListView.Node treeListViewNode = e.Item.Tag as TreeListView.Node;
			
			SlotTLVNode slotTlvNode = GetSlotTlvNode(treeListViewNode);

			if (slotTlvNode != null)
				OnSelectedItemChanged(slotTlvNode, e);
			
			return;
		}

		/// <summary>
		/// A slot node is returned as it is, and a direct child of a slot node yields its parent.
		/// Any other node gives null, and then no event is raised.
		/// </summary>
		private SlotTLVNode GetSlotTlvNode(TreeListView.Node treeListViewNode)
		{
			if (treeListViewNode is SlotTLVNode)
				return treeListViewNode as SlotTLVNode;
			
			if (treeListViewNode.ParentNode is SlotTLVNode)
				return treeListViewNode.ParentNode as SlotTLVNode;
				
			return null;
		}

		public void EditCopy_Click(object sender, EventArgs e)
		{
			if (activeTreeListView != null)
				activeTreeListView.EditCopy_Click(sender, e);
		}

		public void EditPaste_Click(object sender, EventArgs e)
		{
			if (activeTreeListView != null)
				activeTreeListView.EditPast_Click(sender, e);
		}

		public void EditCut_Click(object sender, EventArgs e)
		{
			if (activeTreeListView != null)
				activeTreeListView.EditCut_Click(sender, e);
		}

		public void EditDelete_Click(object sender, EventArgs e)
		{
			if (activeTreeListView != null)
				activeTreeListView.EditDelete_Click(sender, e);
		}

		public void FocusAndSelectSymbolDefinition(string sIOSymbolName)
		{
			if (activeTreeListView != null)
				activeTreeListView.FocusAndSelectSymbolDefinition(sIOSymbolName);
		}

		#region ILanguage Members
		public event EventHandler OnLanguageChange;

		/// <summary>
		/// Creates the language manager if it does not exist yet, then applies its texts to this
		/// control.
		/// </summary>
		public void SetLanguage()
		{
			if (languageManager == null)
				languageManager = new LanguageManager(this);

			languageManager.SetControlLanguage(this);
		}
		#endregion

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) ){
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Composant Concepteur
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ViewFormMediaMapping
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "ViewFormMediaMapping";
			this.ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// Tree row for one media-mapping entry of a slot. It shows the symbol name plus type, address,
	/// comment, scope and tag cells, and only the address cell can be made editable.
	/// </summary>
	public class BaseAddressTLVNode: TreeListView.Node, IDisposable
	{
		public ViewFormMediaMapping viewFormMediaMapping;
		public SlotTLVNode slotTLVNode;

		public int indexMediaMapping;
		public string sOriginalSymbolName;

		public TreeListView.Node.Cell cellType;
		public TreeListView.Node.Cell cellAddress;
		public TreeListView.Node.Cell cellComment;
		public TreeListView.Node.Cell cellTag;
		public TreeListView.Node.Cell cellScope;

		private BaseAddressTLVNode(string text): base(text)
		{
		}

		/// <summary>
		/// indexMediaMapping selects this entry in the slot node's sBaseSymbols, sTypeMedia,
		/// iNumberMedia and sBaseAddress arrays. The original symbol name is captured only while
		/// the root tree is still being constructed, and subscribing to the slot's OnDisposed makes
		/// this row dispose itself together with its slot.
		/// </summary>
		public BaseAddressTLVNode(SlotTLVNode slotTLVNode, ViewFormMediaMapping viewFormMediaMapping, int indexMediaMapping) : base("")
		{
			this.viewFormMediaMapping = viewFormMediaMapping;
			this.slotTLVNode = slotTLVNode;
			this.indexMediaMapping = indexMediaMapping;
			this.Tag = this.indexMediaMapping;
			if(this.slotTLVNode.rootTLV.IsConstructing)
				this.sOriginalSymbolName = this.slotTLVNode.sBaseSymbols[this.indexMediaMapping];

			InitializeComponent();
			this.slotTLVNode.OnDisposed += DoDisposeBaseAddressTLVNode;
		}

		private void DoDisposeBaseAddressTLVNode(object sender, EventArgs e)
		{
			Dispose();
		}

		#region IDisposable Members
		public event EventHandler OnDisposed;

		private bool IsDisposed = false;
		/// <summary>
		/// The IsDisposed flag makes later calls do nothing, so the handler is removed once and
		/// OnDisposed is raised once.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				slotTLVNode.OnDisposed -= DoDisposeBaseAddressTLVNode;
				if (OnDisposed != null)
					OnDisposed(this, new EventArgs());

				IsDisposed = true;
			}
		}
		#endregion

		/// <summary>
		/// Cells are added in the order type, address, comment, scope, tag, which fixes their
		/// column positions.
		/// </summary>
		public void InitializeComponent()
		{
			cellType = cells.Add("");
			cellType.ForeBrush = SystemBrushes.WindowText;

			cellAddress = cells.Add("");
			cellAddress.ValidateMethod = this.ValidateAddress;
			cellAddress.ForeBrush = SystemBrushes.WindowText;

			cellComment = cells.Add("");
			cellComment.ForeBrush = Brushes.Green;

			cellScope = cells.Add("");
			cellScope.ForeBrush = SystemBrushes.WindowText;

			cellTag = cells.Add("");
			cellTag.ForeBrush = SystemBrushes.WindowText;

			this.ForeBrush = SystemBrushes.WindowText;

			InitializeText();
		}

		public void InitializeText()
		{
			SetSymbolTLVText();
			SetSymbolTLVTypemedia();
			SetSymbolTLVAddress();
			SetSymbolTLVComment();
			SetSymbolTLVTag();
			SetSymbolTLVScope();
			SetEffectToCell();
		}

		private void SetSymbolTLVText()
		{
			this.Text = slotTLVNode.sBaseSymbols[indexMediaMapping];
		}

		private void SetSymbolTLVTypemedia()
		{
			switch (slotTLVNode.sTypeMedia[indexMediaMapping])
			{
				case "register":
					// Example: type "register" with number 5 gives "R [5]", and "flag" with number
					// 5 gives "F [5]". Any other type leaves the cell text unchanged and logs an
					// error.
					this.cellType.Text = "R [" + slotTLVNode.iNumberMedia[indexMediaMapping].ToString() + "]";
					break;
				case "flag":
					this.cellType.Text = "F [" + slotTLVNode.iNumberMedia[indexMediaMapping].ToString() + "]";
					break;
				default:
					Program.Log("Error: The type '" + slotTLVNode.sTypeMedia[indexMediaMapping] + "' into the Item name='typemedia" + indexMediaMapping + "' is not correct. See " + this.Text);
					break;
			}
		}

		private void SetSymbolTLVComment()
		{
			this.cellComment.Text = string.Empty;
		}

		private void SetSymbolTLVTag()
		{
			this.cellTag.Text = "S_IO";
		}

		private void SetSymbolTLVAddress()
		{
			this.cellAddress.Text = slotTLVNode.sBaseAddress[indexMediaMapping];
			// An empty address is shown in blue without any check; a non-empty address that fails
			// CheckExpression is drawn with the root's error brush.
			if (!string.IsNullOrEmpty(this.cellAddress.Text) && !slotTLVNode.rootTLV.CheckExpression(this.cellAddress.Text))
				this.cellAddress.ForeBrush = slotTLVNode.rootTLV.errorBrush;
			else
				this.cellAddress.ForeBrush = Brushes.Blue;
		}

		private void SetSymbolTLVScope()
		{
			this.cellScope.Text = "Public";
		}

		void SetEffectToCell()
		{
			Editor = TreeListView.Editor.None;
			cellType.Editor = TreeListView.Editor.None;
			cellComment.Editor = TreeListView.Editor.None;
			cellTag.Editor = TreeListView.Editor.None;

			BackBrush = slotTLVNode.rootTLV.baseAddsBackBrush;
			cellType.BackBrush = slotTLVNode.rootTLV.baseAddsBackBrush;
			cellComment.BackBrush = slotTLVNode.rootTLV.baseAddsBackBrush;
			cellTag.BackBrush = slotTLVNode.rootTLV.baseAddsBackBrush;
			cellScope.BackBrush = slotTLVNode.rootTLV.baseAddsBackBrush;
			cellScope.Editor = TreeListView.Editor.None;

			// Read-only documents and the two listed controller categories keep the address cell
			// uneditable. Because InitializeText calls this step last, its foreground here
			// replaces the blue or error colour set by SetSymbolTLVAddress.
			if ((slotTLVNode.document.ReadOnly) || 
				(slotTLVNode.document.DeviceCategory == "controllereline") || 
				(slotTLVNode.document.DeviceCategory == "controllerirm"))
			{
				cellAddress.Editor = TreeListView.Editor.None;
				cellAddress.BackBrush = slotTLVNode.rootTLV.readOnlyBackBrush;
				cellAddress.ForeBrush = SystemBrushes.WindowText;
			}
			else
			{
				cellAddress.Editor = TreeListView.Editor.TextBox;
				cellAddress.BackBrush = Brushes.White;
			}
		}

		/// <summary>
		/// Clears the address through the same slot update and recolouring path that
		/// SetBaseAddressSpec uses.
		/// </summary>
		public void Delete()
		{
			SetBaseAddressSpec(string.Empty);
		}

		public bool SetBaseAddressSpec(string address)
		{
			slotTLVNode.UpdateBaseAddress(indexMediaMapping, address);
			SetSymbolTLVAddress();
			return true;
		}

		/// <summary>
		/// Validation method of the address cell. A char value returns an empty string for control
		/// characters below 32 and null for any other character; a string value goes through the
		/// full validation below.
		/// </summary>
		string ValidateAddress(ref object Value, object Tag, int Index, bool bModified)
		{
			if (Value.GetType() == typeof(char))
			{
				if ((char)Value < 32)
					return "";
				else
					return null;
			}

			string sValue = Value as string;

			if (sValue == null)
				return "bug";

			sValue = sValue.Replace('\t', ' ');
			sValue = sValue.Trim();

			// When dynamic addresses are not accepted, or a fixed address is needed, an empty
			// entry becomes "0" both in the returned Value and locally. For example, "  \t " trims
			// to "" and is then replaced by "0".
			if (slotTLVNode.rootTLV.bAcceptDynamic == false || slotTLVNode.rootTLV.bNeedFixAddress)
			{
				if (string.IsNullOrEmpty(sValue))
				{
					Value = "0";
					sValue = "0";
				}
			}

			// An undo action holding the new and old values is recorded only when the text differs
			// from the current cell text; the slot is updated in either case.
			if (sValue != cellAddress.Text)
			{
				SymbolInfo symbolInfo = new SymbolInfo(slotTLVNode.slotIndex, indexMediaMapping, 0, sValue, cellAddress.Text);
				slotTLVNode.rootTLV.viewForm.HistoryStack.AddAction(new ActionUpdateSymbolBaseAddress(symbolInfo, true, slotTLVNode.rootTLV.UndoUpdateBaseAddress, slotTLVNode.rootTLV.RedoUpdateBaseAddress));
			}

			slotTLVNode.UpdateBaseAddress(indexMediaMapping, sValue);

			Modified = false;
			// An invalid expression is still stored in the slot but is drawn with the error brush,
			// and the returned localized message names the value. A null return means the value is
			// valid.
			if (!slotTLVNode.rootTLV.CheckExpression(sValue))
			{
				cellAddress.ForeBrush = slotTLVNode.rootTLV.errorBrush;
				return viewFormMediaMapping.languageManager.GetMessage(viewFormMediaMapping.Name, "AddressInvalid") + ": " + sValue;
			}
			else
			{
				cellAddress.ForeBrush = Brushes.Blue;
				return null;
			}
		}

		/// <summary>
		/// Reacts only to changes for this row's mapping index, and then refreshes the type cell.
		/// </summary>
		public void  DoMediaTypeSymbolChange(object obj, ElveRo.PG5.XMLTools.PropTool.PropToolEventArgs e)
		{
			if (indexMediaMapping != e.iIndexIOHandling)
				return;
			
			this.SetSymbolTLVTypemedia();
		}

		public void DoLanguageChange(object obj, EventArgs e)
		{
		}
	}
}

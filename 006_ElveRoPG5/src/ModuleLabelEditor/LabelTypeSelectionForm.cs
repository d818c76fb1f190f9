/*
 * Shows a fixed dialog for choosing between PCD2 and PCD3 labels. The choice is stored only when
 * OK is clicked, and callers read it afterwards through LabelType. Help from the button or the
 * help key goes to a HelpManager, which callers may set before showing the dialog.
 */
using System;
using System.Windows.Forms;

using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.ModuleLabelEditor
{
  public partial class LabelTypeSelectionForm : Form, ILanguage
  {
    /// <summary>
    /// Stays null until OK is clicked, for example when the dialog is closed another way.
    /// </summary>
    private string sLabelType;

    LanguageManager languageManager;

    private const string sHELPTOPIC = "TPC_LabelSelectionForm";
    private HelpManager helpManager;
    
    public LabelTypeSelectionForm()
    {

      InitializeComponent();

      this.SetLanguage(); 
    }

    private void buttonOk_Click(object sender, EventArgs e)
    {
      // "pcd3" is also the result when neither radio button is checked.
      sLabelType = "pcd3";
      if(this.radioButtonPCD2.Checked)
      {
        sLabelType = "pcd2";
      }
    }

    private void LabelTypeSelectionForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      // Without a help manager the event is left unhandled, so default help processing can
      // continue.
      if(this.helpManager == null)
      {
        return;
      }

      this.helpManager.ShowTopic(this, LabelTypeSelectionForm.sHELPTOPIC);
      hlpevent.Handled = true;
    }

    private void buttonHelp_Click(object sender, EventArgs e)
    {
      if (this.helpManager == null)
      {
        return;
      }

      this.helpManager.ShowTopic(this, LabelTypeSelectionForm.sHELPTOPIC);
    }

    public string LabelType
    {
      get { return sLabelType; }
    }

    public HelpManager HelpManager
    {
      set 
      { 
        this.helpManager = value; 
      }
    }

    public void SetLanguage()
    {
      if (languageManager == null)
      {
        languageManager = new LanguageManager(this);
      }

      // Created lazily, so repeated SetLanguage calls reuse one manager.
      languageManager.SetControlLanguage(this);
    }
  }
}

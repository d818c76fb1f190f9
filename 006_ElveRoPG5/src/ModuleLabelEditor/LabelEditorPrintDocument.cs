using System.Collections.Generic;
using ElveRo.PG5.Printing;


namespace ElveRo.PG5.ModuleLabelEditor
{
  /// <summary>
  /// The printing for the label editor is done on an duplicate of the Editor label.
  /// This camb be done because the label are static with text, line and rectangle elements.
  /// The print manager of core generates a .NET PrintDocument object and handles the printing.
  /// </summary>
  public class LabelEditorPrintDocument : PrintDocument
  {
    public IPrintPrimitive BodyElement
    { 
      get;
      set;
    }

    /// <summary>
    /// The cast throws if the base settings are not LESpecificPrintSettings.
    /// </summary>
    protected LESpecificPrintSettings SpecificPrintSettings
    {
      get { return (LESpecificPrintSettings)base.SpecificPrintSettings; }
    }

    /// <summary>
    /// Creates the primitive for the print.
    /// </summary>
    public override void SetupBody()
    {
      // The list is cleared each time, so repeated setups never stack extra elements. The body
      // always holds exactly one print element.
      if (this.BodyElements == null)
      {        
        this.BodyElements = new List<PrintElement>();
      }
      this.BodyElements.Clear();
      
      // create print element
      this.BodyElements.Add(new PrintElement());
      
      // add primitive, the label object of the label editor.
      this.BodyElements[0].AddPrimitive(this.BodyElement);
    }
  }
}

using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using ElveRo.PG5.HelpManagement;
using ElveRo.PG5.Serialization;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// Prints one program's document: print preview, print dialog (a printer or a file) and page
	/// setup with the program's specific settings, which are kept between sessions in the user's
	/// "&lt;name&gt;.PrintSettings" file.
	/// </summary>
	public class PrintManager<TDocument, TSettings, TDialog>
		where TDocument : PrintDocument
		where TSettings : SpecificPrintSettings, new()
		where TDialog : CustomPageSetupDialog<TSettings>, new()
	{
		private readonly string settingsFile;

		public PrintManager(TDocument document, string name)
		{
			Document = document;
			settingsFile = name + ".PrintSettings";
			try
			{
				SpecificPrintSettings = Serializer.Deserialize(settingsFile) as TSettings;
			}
			catch (Exception)
			{
			}
			if (SpecificPrintSettings == null)
			{
				SpecificPrintSettings = new TSettings();
				SpecificPrintSettings.InitializeSpecificValue();
			}
			Document.SpecificPrintSettings = SpecificPrintSettings;
		}

		public TDocument Document { get; private set; }

		public PrintInfo PrintInfo
		{
			get { return Document.PrintInfo; }
		}

		public TSettings SpecificPrintSettings { get; private set; }

		public HelpManager HelpManager { get; set; }

		/// <summary>
		/// Each preview and print starts from the document's own controller and output: Mono
		/// leaves those of the last preview or print on it.
		/// </summary>
		private void ResetOutput()
		{
			Document.PrintController = new StandardPrintController();
			Document.PrinterSettings.PrintToFile = false;
		}

		public void ShowPrintPreview(IWin32Window owner)
		{
			ResetOutput();
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				dialog.Document = Document;
				dialog.UseAntiAlias = true;
				dialog.ShowDialog(owner);
			}
		}

		/// <summary>
		/// Prints on the printer, or into the file, chosen in the print dialog. Cancel at the
		/// file name of a print to file ends that print: Mono throws a plain Exception there.
		/// </summary>
		public void ShowPrintDialog()
		{
			ResetOutput();
			using (PrintDialog dialog = new PrintDialog())
			{
				dialog.Document = Document;
				dialog.AllowPrintToFile = true;
				dialog.UseEXDialog = true;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					try
					{
						Document.Print();
					}
					catch (Exception e) when (e.GetType() == typeof(Exception))
					{
					}
				}
			}
		}

		/// <summary>
		/// Shows the page setup dialog; on OK the page settings go to the document and the
		/// specific settings are kept.
		/// </summary>
		public void ShowPrintSetup()
		{
			using (TDialog dialog = new TDialog())
			{
				dialog.SpecificSettings = SpecificPrintSettings;
				dialog.PageSettings = Document.DefaultPageSettings;
				dialog.helpManager = HelpManager;
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					Serializer.Serialize(settingsFile, SpecificPrintSettings);
				}
			}
		}
	}
}

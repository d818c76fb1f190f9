/*
 * Tests the main window's print preview, page setup, print-to-file and Excel export against a
 * device saved in a fresh temp folder as Proj/Plant with an input module in slot 0 and an analogue
 * module in slot 1. Modal dialogs opened from the File menu are answered by WhenShown, whose timer
 * handler must be armed before the menu click, because PerformClick does not return until the
 * dialog closes. Printout and PreviewPages read the document's rows and rendered pages directly
 * for given settings, so results can be compared without a dialog. The constructor and Dispose
 * create and delete the folder around each test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.DeviceConfigurator.Main.Export;
using ElveRo.PG5.Printing;
using ElveRo.PG5.Serialization;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// Print preview, printing, page setup and export to Excel of a device, from the main window's
    /// File menu and the export dialog, as the program joins them to the device's document.
    /// </summary>
    [Collection("DevTool")]
    public class PrintAndExportTests : IDisposable
    {
        private readonly MainForm mainForm;
        private readonly ViewForm view;
        /// <summary>
        /// A new GUID per test instance keeps runs from sharing files; Dispose removes the whole
        /// tree recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i9-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The main window with a saved device Proj/Plant: inputs in slot 0, analogue inputs in
        /// slot 1.
        /// </summary>
        public PrintAndExportTests()
        {
            // The folder names are load-bearing: the print info is expected to report project
            // "Proj" and CPU "Plant", and the export file name is built from them.
            Directory.CreateDirectory(Path.Combine(folder, "Proj", "Plant"));
            mainForm = ProgramStart.MainWindow();
            view = mainForm.NewFile("pcd3.controller.pcd3m5540", Path.Combine(folder, "Proj", "Plant", "Plant.saiadev"));
            // Pumps pending window messages so the new view is fully shown before its slots are
            // selected.
            Application.DoEvents();
            view.SelectedSlotFullPath = "onboardslots.slot0";
            view.InsertModule("pcd3.module.pcd3e110");
            view.SelectedSlotFullPath = "onboardslots.slot1";
            view.InsertModule("pcd3.module.pcd3w340");
            // The export test looks for its default file next to this saved device file, so the
            // save must succeed here.
            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));
        }

        public void Dispose()
        {
            ProgramStart.Close(mainForm);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Runs act on the first visible form that matches, once a modal dialog shows it.
        /// </summary>
        internal static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread, also inside a modal dialog's message loop,
            // which is what lets act reach the dialog while the opening call is still blocked. If
            // no form ever matches, the timer keeps ticking.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form != null)
                {
                    // Disposing before act stops further ticks, so act runs at most once even if
                    // it pumps messages itself.
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            // Single throws when the name is missing or appears twice, so a renamed control fails
            // the test at once.
            return (T)parent.Controls.Find(name, true).Single();
        }

        private void ClickFileMenu(string text)
        {
            // Menu texts are matched with their & mnemonic markers, exactly as the menu defines
            // them.
            var file = mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text == "&File");
            file.DropDownItems.OfType<ToolStripMenuItem>().First(m => m.Text == text).PerformClick();
        }

        /// <returns>the document File > Print Preview shows, once its dialog is closed</returns>
        /// <param name="drawn">the preview as its dialog draws it</param>
        private DevConfPrintDocument PreviewFromMenu(out Bitmap drawn)
        {
            DevConfPrintDocument document = null;
            Bitmap preview = null;
            // The handler grabs the dialog's document and draws its preview control into a bitmap.
            // Closing the dialog then lets the blocked menu click return, so the captured values
            // are set by the time the out parameter is assigned.
            WhenShown(f => f is PrintPreviewDialog, f =>
            {
                document = (DevConfPrintDocument)((PrintPreviewDialog)f).Document;
                Control control = ((PrintPreviewDialog)f).PrintPreviewControl;
                preview = new Bitmap(control.Width, control.Height);
                control.DrawToBitmap(preview, new Rectangle(Point.Empty, control.Size));
                f.Close();
            });
            ClickFileMenu("Print Pre&view...");
            drawn = preview;
            return document;
        }

        private List<string[]> Printout(DevConfSpecificPrintSettings settings)
        {
            var rows = new List<PrimitiveTreeRow>();
            view.Document.FormatPrintout(rows, settings);
            // Each row is flattened to its cell texts, so assertions can compare plain string
            // arrays, e.g. a property row becomes { "Base address", "16" }.
            return rows.Select(r => r.Cells.Select(c => c.Text).ToArray()).ToList();
        }

        private static DevConfSpecificPrintSettings Settings(bool hideDisabled, bool hideProperties, string font)
        {
            return new DevConfSpecificPrintSettings { HideDisabled = hideDisabled, HideProperties = hideProperties, FontName = font };
        }

        /// <returns>the pages of the document as its preview draws them</returns>
        private static Bitmap[] PreviewPages(DevConfPrintDocument document, DevConfSpecificPrintSettings settings)
        {
            document.SpecificPrintSettings = settings;
            // PreviewPrintController renders each page to an image instead of sending it to a
            // printer, and GetPreviewPageInfo returns one image per page printed.
            var controller = new PreviewPrintController();
            document.PrintController = controller;
            document.Print();
            return controller.GetPreviewPageInfo().Select(p => (Bitmap)p.Image).ToArray();
        }

        private static bool SamePixels(Bitmap a, Bitmap b)
        {
            // Samples every second pixel in each direction, a quarter of the pixels. b must be at
            // least as large as a, or GetPixel throws.
            for (int y = 0; y < a.Height; y += 2)
                for (int x = 0; x < a.Width; x += 2)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        [Fact]
        public void PrintPreviewShowsSlotsModulesPropertiesAndSymbolsWithTheSetupOptions()
        {
            DevConfPrintDocument document = PreviewFromMenu(out _);
            Assert.Same(view, document.ViewForm);
            Assert.Equal("Proj", document.PrintInfo.ProjectName);
            Assert.Equal("Plant", document.PrintInfo.CpuName);

            List<string[]> all = Printout(Settings(false, false, "Arial"));
            // The slot header row holds exactly one cell. The "IO slots" heading must come before
            // it, and the module row directly after it.
            int slot0 = all.FindIndex(r => r.SequenceEqual(new[] { "Slot 0" }));
            Assert.True(all.FindIndex(r => r.SequenceEqual(new[] { "IO slots" })) < slot0);
            Assert.Equal(new[] { "PCD3.E110" }, all[slot0 + 1]);
            Assert.Contains(new[] { "Base address", "16" }, all);
            Assert.Contains(new[] { "Input filter (ms)", "8" }, all);
            // the symbol tables: name, media type, address, comment, tag
            Assert.Contains(new[] { "Flag symbols:" }, all);
            Assert.Contains(new[] { "IO.Slot1.Input0", "F", "IO.Slot1.Inputs + 0", "", "" }, all);
            Assert.Contains(all, r => r.Length == 5 && r[1] == "R");

            // With HideDisabled, the "Base address" row disappears while "Input filter" and the
            // symbols remain.
            List<string[]> enabled = Printout(Settings(true, false, "Arial"));
            Assert.DoesNotContain(new[] { "Base address", "16" }, enabled);
            Assert.Contains(new[] { "Input filter (ms)", "8" }, enabled);
            Assert.Contains(new[] { "IO.Slot1.Input0", "F", "IO.Slot1.Inputs + 0", "", "" }, enabled);

            List<string[]> slotsOnly = Printout(Settings(false, true, "Arial"));
            Assert.Contains(new[] { "PCD3.E110" }, slotsOnly);
            // With HideProperties, only one-cell rows remain, and the symbol tables are dropped
            // too.
            Assert.DoesNotContain(slotsOnly, r => r.Length > 1 || r[0] == "Flag symbols:");

            // Rendering twice with the same font must give identical first pages, and changing
            // only the font must change them. Hiding properties shrinks the printout from several
            // pages to one.
            Bitmap[] pages = PreviewPages(document, Settings(false, false, "DejaVu Sans"));
            Assert.True(pages.Length > 1);
            Assert.Single(PreviewPages(document, Settings(false, true, "DejaVu Sans")));
            Assert.True(SamePixels(pages[0], PreviewPages(document, Settings(false, false, "DejaVu Sans"))[0]));
            Assert.False(SamePixels(pages[0], PreviewPages(document, Settings(false, false, "DejaVu Serif"))[0]));
        }

        [Fact]
        public void PageSetupSetsTheOptionsAndThePageOfThePrintout()
        {
            string settingsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElveRo", "PG5", "DevConf.PrintSettings");
            // The page setup writes the user's persisted settings file, so its bytes are saved
            // here and restored or deleted in finally.
            byte[] saved = File.Exists(settingsFile) ? File.ReadAllBytes(settingsFile) : null;
            try
            {
                // Armed before the menu click; OK is what applies the chosen options and makes
                // them persist.
                WhenShown(f => f.Name == "DevConfSetupDialog", f =>
                {
                    Find<RadioButton>(f, "BtnPrintNoProperties").Checked = true;
                    Find<ComboBox>(f, "ultraFontNameEditor1").Text = "DejaVu Serif";
                    Find<RadioButton>(f, "radioButtonLandscape").Checked = true;
                    Find<Button>(f, "buttonOk").PerformClick();
                });
                ClickFileMenu("Page Set&up...");

                // The next preview's document must carry the page orientation and specific
                // settings that the dialog set.
                DevConfPrintDocument document = PreviewFromMenu(out _);
                Assert.True(document.DefaultPageSettings.Landscape);
                var settings = (DevConfSpecificPrintSettings)document.SpecificPrintSettings;
                Assert.True(settings.HideProperties);
                Assert.False(settings.HideDisabled);
                Assert.Equal("DejaVu Serif", settings.FontName);
                // kept for the next start
                Assert.True(((DevConfSpecificPrintSettings)Serializer.Deserialize("DevConf.PrintSettings")).HideProperties);
            }
            finally
            {
                if (saved == null)
                    File.Delete(settingsFile);
                else
                    File.WriteAllBytes(settingsFile, saved);
            }
        }

        private void PrintToFileFromMenu(string file, string button)
        {
            // Two handlers are armed before one click: the Print dialog is answered first, then
            // the Save As dialog that "Print to file" opens, whose button (Save or Cancel) decides
            // whether a file is written.
            WhenShown(f => f.Text == "Print", f =>
            {
                ModuleLabelEditorTests.All(f).OfType<CheckBox>().First(c => c.Text == "Print to fil&e").Checked = true;
                f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            });
            WhenShown(f => f.Text == "Save As", f =>
            {
                // The file name box is the only editable (DropDown style) combo box of the Save As
                // dialog.
                f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                f.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            });
            ClickFileMenu("&Print...");
        }

        [Fact]
        public void ACancelledPrintToFileThenTwoPreviewsDrawTheSamePagesAndAPrintToAFileWritesThePages()
        {
            string file = Path.Combine(folder, "Plant.ps");
            PrintToFileFromMenu(file, "Cancel");
            Assert.False(File.Exists(file));

            PreviewFromMenu(out Bitmap first);
            PreviewFromMenu(out Bitmap second);
            // more colours than the background and the paper: the pages' text
            Assert.True(Enumerable.Range(0, first.Width * first.Height).Select(i => first.GetPixel(i % first.Width, i / first.Width)).Distinct().Count() > 2);
            Assert.True(SamePixels(first, second));

            PrintToFileFromMenu(file, "Save");

            string[] lines = File.ReadAllLines(file);
            // A PostScript file starts with %!PS, and each page is marked by a "%%Page: 1 ..."
            // style comment.
            Assert.StartsWith("%!PS", lines[0]);
            Assert.Contains(lines, l => l.StartsWith("%%Page: 1 "));
        }

        [Fact]
        public void ExportWritesTheMediaMappingRowsOfTheChosenOptions()
        {
            // The expected default path is the device folder plus project_device_PCD3.xls, which
            // the dialog must show before anything is typed.
            string file = Path.Combine(folder, "Proj", "Plant", "Proj_Plant_PCD3.xls");
            using (var form = new ExportForm(view.Document, mainForm.helpManager))
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal(file, Find<TextBox>(form, "textFilePath").Text);
                Assert.False(Find<CheckBox>(form, "chkMemory").Enabled);
                // Unchecking addresses leaves symbols, comments and tags. This matches the
                // ExportOptions used below for the expected rows, where the Address column stays
                // empty.
                Find<CheckBox>(form, "chkAddresses").Checked = false;
                Find<Button>(form, "btExport").PerformClick();
            }

            var expected = new List<string[]>();
            view.Document.FormatExport(expected, new ExportOptions { IoSymbols = true, Comments = true, Tags = true });
            Assert.Contains(new[] { "", "", "PCD3.M5540, 4 IO slots and an expansion", "1", "PCD3.E110", "IO.Slot1.Input0", "F", "", "", "" }, expected);
            Assert.Contains(expected, r => r[5] == "IO.Slot2.Analog0" && r[6] == "R");

            IWorkbook workbook;
            using (var stream = File.OpenRead(file))
                workbook = new HSSFWorkbook(stream);
            ISheet sheet = workbook.GetSheet("Media mapping");
            // Reads the first ten cells of a row as strings. Row 0 is the header and data starts
            // at row 1, so LastRowNum (zero-based) equals the number of data rows; e.g. 3 data
            // rows give rows 0 to 3 and LastRowNum 3.
            Func<int, string[]> row = i => Enumerable.Range(0, 10).Select(c => sheet.GetRow(i).GetCell(c).StringCellValue).ToArray();
            Assert.Equal(new[] { "Project", "Device", "CPU or extension", "Slot", "Module", "Symbol", "Type", "Address", "Comment", "Tag" }, row(0));
            Assert.Equal(expected.Count, sheet.LastRowNum);
            for (int i = 0; i < expected.Count; i++)
                Assert.Equal(expected[i], row(i + 1));
            // The first two columns carry the project and device names taken from the device's
            // folders.
            Assert.Equal(new[] { "Proj", "Plant" }, row(1).Take(2));
        }

        [Fact]
        public void ExportIntoAFolderThatCannotBeWrittenIsReportedAsAnError()
        {
            // /proc takes no files, not even from root
            view.Document.filePath = "/proc/sys/Plant.saiadev";
            string caption = null;
            // The failure is reported in a message box; its caption is recorded, then it is closed
            // so the export click can return.
            WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                caption = f.Text;
                f.Close();
            });
            using (var form = new ExportForm(view.Document, mainForm.helpManager))
            {
                form.Show();
                Application.DoEvents();
                Find<Button>(form, "btExport").PerformClick();
            }

            Assert.Equal("Export", caption);
            Assert.False(File.Exists("/proc/sys/proc_sys_PCD3.xls"));
        }
    }
}

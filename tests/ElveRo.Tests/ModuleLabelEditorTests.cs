/*
 * Tests that drive the module label editor through its windows, on an in-memory device built for
 * each test: a PCD3.M5540 with a PCD3.E110 in slot 0 and a PCD2.E110 in slot 1. OpenEditor gives
 * PrintAndExportTests.WhenShown an answer for the label type question, shows the editor and pumps
 * messages until its view form is visible. CloseEditor likewise sets up a reply for the editor's
 * message box, if one is given, before closing. The tests cover which labels a type shows, grid
 * edits with undo and redo, the print preview's page count, labels saved back into a device file
 * through the main window's history, and the kept window size. Settings files the editor writes
 * under local application data are deleted by the tests that create them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.ModuleLabelEditor;
using ElveRo.PG5.XmlTemplateManager;
using Xunit;
using Label = ElveRo.PG5.ModuleLabelEditor.Label;

namespace ElveRo.Tests
{
    /// <summary>
    /// The label editor on a PCD3.M5540 holding a PCD3 input module in slot 0 and a PCD2 one in
    /// slot 1, driven through its windows as a user would.
    /// </summary>
    // the editor sets DevTool's static device: the tests using it run one after the other
    [Collection("DevTool")]
    public class ModuleLabelEditorTests
    {
        /// <summary>
        /// The same template manager builds the device here and is handed to every editor and main
        /// form the tests open.
        /// </summary>
        private readonly LanverexObjectManager templates = ProgramStart.Templates();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts from a fresh device
        /// document.
        /// </summary>
        private readonly XmlDocument device = new XmlDocument();

        public ModuleLabelEditorTests()
        {
            // CreateObjectNode is given DocumentElement as its parent, so the root element has to
            // exist first.
            device.AppendChild(device.CreateElement("LanverexObjectData"));
            XmlNode controller = templates.CreateObjectNode("pcd3.controller.pcd3m5540", device.DocumentElement);
            // The slot paths are XPath relative to the controller node that CreateObjectNode
            // returned.
            templates.SetObjectInSlotNode(controller.SelectSingleNode("SlotList/Category[@name='onboardslots']/Slot[@name='slot0']"), "pcd3.module.pcd3e110");
            templates.SetObjectInSlotNode(controller.SelectSingleNode("SlotList/Category[@name='onboardslots']/Slot[@name='slot1']"), "pcd2.module.pcd2e110");
        }

        /// <summary>
        /// A file of the user's settings, where the editor and its print manager keep theirs.
        /// </summary>
        private static string SettingsFile(string sName)
        {
            // For example, SettingsFile("LabelEditor.config") gives
            // LocalApplicationData\ElveRo\PG5\LabelEditor.config.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElveRo", "PG5", sName);
        }

        /// <summary>
        /// Find searches all descendants and the first match is used, so a missing name throws
        /// rather than doing nothing.
        /// </summary>
        private static void Click(Form form, string sButton)
        {
            ((Button)form.Controls.Find(sButton, true)[0]).PerformClick();
        }

        internal static IEnumerable<Control> All(Control parent)
        {
            // Flattens the tree depth first: each control comes before its own descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static void ClickMenu(Form form, string sMenu, string sItem)
        {
            // Items are matched on their Text as shown, mnemonic ampersand included, so callers
            // pass "&Edit" or "Print &Setup...".
            MenuStrip menu = All(form).OfType<MenuStrip>().First();
            ToolStripMenuItem popup = menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == sMenu);
            // The drop-down is opened before its item is clicked, the way a user reaches it.
            popup.ShowDropDown();
            popup.DropDownItems.OfType<ToolStripItem>().First(i => i.Text == sItem).PerformClick();
        }

        /// <summary>
        /// Answers the editor's question for the label type with the radio button given.
        /// </summary>
        private static void WhenAskedForTheLabelType(string sRadioButton)
        {
            PrintAndExportTests.WhenShown(f => f is LabelTypeSelectionForm, form =>
            {
                ((RadioButton)form.Controls.Find(sRadioButton, true)[0]).Checked = true;
                Click(form, "buttonOk");
            });
        }

        /// <summary>
        /// Opens the editor on the device and answers its label type question.
        /// </summary>
        private LabelsEditorMainForm OpenEditor(string sRadioButton)
        {
            LabelsEditorMainForm editor = new LabelsEditorMainForm(device, templates, "Device.saiadev", false, false);
            WhenAskedForTheLabelType(sRadioButton);
            editor.Show();
            // The wait gives up after 20 seconds without failing, and the test's own assertions
            // then fail on the missing view.
            DateTime deadline = DateTime.Now.AddSeconds(20);
            while ((editor.CurrentViewForm == null || !editor.CurrentViewForm.Visible) && DateTime.Now < deadline)
            {
                // Pumping messages lets the label type answer run and the view form be created and
                // shown.
                Application.DoEvents();
            }
            return editor;
        }

        private static void CloseEditor(LabelsEditorMainForm editor, string sAnswer)
        {
            if (sAnswer != null)
            {
                // The ampersand is stripped from each button's text, so "No" matches a button
                // captioned "&No".
                PrintAndExportTests.WhenShown(f => f.GetType().Name == "MessageBoxForm", form => form.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == sAnswer).PerformClick());
            }
            // The reply must already be set up here, since closing with unsaved changes is what
            // brings up the message box.
            editor.Close();
        }

        [Fact]
        public void ADeviceWithTwoLabelTypesShowsTheLabelsOfTheTypePicked()
        {
            LabelsEditorMainForm editor = OpenEditor("radioButtonPCD2");
            try
            {
                // The device holds two modules, but only the one whose label type was picked shows
                // up.
                Label label = Assert.Single(editor.CurrentViewForm.Controls.OfType<Label>());
                Assert.Equal("pcd2.module.pcd2e110", label.ObjectName);
                Assert.Equal(Label_Type.pcd2label, label.TypeOfLabel);
                // The PCD2 module sits in slot1 of the onboard slots.
                Assert.Equal(1, label.SlotNumberInDeviceOrExpansion);
                Assert.True(label.Selected);
            }
            finally
            {
                CloseEditor(editor, null);
            }
        }

        [Fact]
        public void AnEditInTheGridRedrawsTheLabelAndTheEditMenuUndoesAndRedoesIt()
        {
            LabelsEditorMainForm editor = OpenEditor("radioButtonPCD3");
            try
            {
                Label label = Assert.Single(editor.CurrentViewForm.Controls.OfType<Label>());
                Bitmap before = new Bitmap(label.Width, label.Height);
                label.DrawToBitmap(before, label.ClientRectangle);
                // The property grid's selected object exposes one property per label item, and
                // text0 is set through it as a grid edit would.
                var rows = TypeDescriptor.GetProperties(editor.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedObject);
                rows["text0"].SetValue(null, "IN 0");

                // The edit goes into the label's own XML, under its htext0 category.
                Assert.Equal("IN 0", label.XmlLabel.SelectSingleNode("PropertyList/Category[@name='htext0']/Item[@name='text0']").InnerText);
                Assert.True(editor.CurrentViewForm.WorkingDocumentModified);
                Assert.EndsWith("*", editor.CurrentViewForm.Text);
                // the editor works on a copy: the device keeps its text until the labels are saved
                Assert.Equal("0", device.SelectSingleNode("//Object[@name='pcd3.module.pcd3e110']/Label//Item[@name='text0']").InnerText);
                Bitmap after = new Bitmap(label.Width, label.Height);
                label.DrawToBitmap(after, label.ClientRectangle);
                // Passes when at least one pixel in any row differs between the drawings taken
                // before and after the edit.
                Assert.Contains(Enumerable.Range(0, label.Height), y => Enumerable.Range(0, label.Width).Any(x => before.GetPixel(x, y) != after.GetPixel(x, y)));

                // The menu texts are used as they stand: "Undo" has no mnemonic and "&Redo" does.
                ClickMenu(editor, "&Edit", "Undo");
                Assert.Equal("0", label.XmlLabel.SelectSingleNode("PropertyList//Item[@name='text0']").InnerText);
                ClickMenu(editor, "&Edit", "&Redo");
                Assert.Equal("IN 0", label.XmlLabel.SelectSingleNode("PropertyList//Item[@name='text0']").InnerText);
            }
            finally
            {
                // "No" discards the edit, so the device keeps its label texts.
                CloseEditor(editor, "No");
            }
        }

        [Fact]
        public void ThePreviewPrintsFromTheStartPositionOfThePageSetup()
        {
            XmlNode slots = device.SelectSingleNode("//SlotList/Category[@name='onboardslots']");
            // Two more PCD3 input modules give three PCD3 labels, which is enough to spill onto a
            // second page.
            templates.SetObjectInSlotNode(slots.SelectSingleNode("Slot[@name='slot2']"), "pcd3.module.pcd3e110");
            templates.SetObjectInSlotNode(slots.SelectSingleNode("Slot[@name='slot3']"), "pcd3.module.pcd3e110");
            LabelsEditorMainForm editor = OpenEditor("radioButtonPCD3");
            try
            {
                // The PCD2 module in slot1 is not counted, because the PCD3 label type was picked.
                Assert.Equal(3, editor.CurrentViewForm.LabelCount);
                // 28 labels fit a page: from position 27 the third label goes onto a second page
                PrintAndExportTests.WhenShown(f => f.GetType().Name == "LabelEditorSetupDialog", form =>
                {
                    NumericUpDown startPosition = (NumericUpDown)form.Controls.Find("numericStartPosition", true)[0];
                    Assert.True(startPosition.Enabled);
                    // Column number is disabled while the start position can be edited.
                    Assert.False(form.Controls.Find("numericColumnNumber", true)[0].Enabled);
                    startPosition.Value = 27;
                    Click(form, "buttonOk");
                });
                ClickMenu(editor, "&File", "Print &Setup...");

                // The print manager is a private field, and its document is read through
                // reflection so the test can count pages.
                object printManager = typeof(LabelsEditorMainForm).GetField("printManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(editor);
                LabelEditorPrintDocument document = (LabelEditorPrintDocument)printManager.GetType().GetProperty("Document").GetValue(printManager, null);
                int pages = 0;
                document.PrintPage += (s, e) => pages++;
                // EndPrint queues the preview's Close with BeginInvoke, so the preview closes
                // after printing has finished rather than inside the event.
                document.EndPrint += (s, e) => Application.OpenForms.OfType<PrintPreviewDialog>().Single().BeginInvoke(new MethodInvoker(() => Application.OpenForms.OfType<PrintPreviewDialog>().Single().Close()));
                All(editor).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).First(i => i.Text == "Print Pre&view...").PerformClick();

                // Positions 27 and 28 take the first two labels, and the third goes to page 2.
                Assert.Equal(2, pages);
                Assert.Same(editor.CurrentViewForm, document.BodyElement);
            }
            finally
            {
                CloseEditor(editor, null);
                // The start position of 27 is kept in this settings file and would otherwise carry
                // over into later runs.
                File.Delete(SettingsFile("LabelEditor.PrintSettings"));
            }
        }

        [Fact]
        public void LabelsSavedInTheEditorComeBackIntoTheDeviceFileAndAreUndoneAndRedone()
        {
            // A unique folder per run stops runs from clashing and is deleted in the finally
            // block.
            string folder = Path.Combine(Path.GetTempPath(), "i13-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            MainForm mainForm = new MainForm();
            // The main form gets the shared templates before it is shown and used.
            mainForm.objectManager = templates;
            mainForm.Show();
            try
            {
                ViewForm view = mainForm.NewFile("pcd3.controller.pcd3m5540", Path.Combine(folder, "Plant.saiadev"));
                Application.DoEvents();
                // InsertModule works on the slot that is selected, so the slot is set first.
                view.SelectedSlotFullPath = "onboardslots.slot1";
                Assert.True(view.InsertModule("pcd2.module.pcd2e110"));
                // Reads the current document every time it is called, so it reflects each later
                // undo and redo.
                Func<string, string> label = sItem => view.Document.XmlDoc.SelectSingleNode("//Object[@name='pcd2.module.pcd2e110']/Label//Item[@name='" + sItem + "']").InnerText;
                // the label shows the addresses of the module's slot, which starts at 32
                Assert.Equal("32", label("text0"));

                WhenAskedForTheLabelType("radioButtonPCD2");
                // Runs once the editor's view exists: it sets the title and answers "Yes", so the
                // labels go back into the device.
                PrintAndExportTests.WhenShown(f => f is LabelsEditorMainForm && ((LabelsEditorMainForm)f).CurrentViewForm != null, form =>
                {
                    LabelsEditorMainForm editor = (LabelsEditorMainForm)form;
                    TypeDescriptor.GetProperties(editor.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedObject)["texttitle"].SetValue(null, "Pumps");
                    CloseEditor(editor, "Yes");
                });
                // The assertions after this call rely on the editor having already been closed
                // from within the handler above.
                view.EditLabels();

                Assert.Equal("Pumps", label("texttitle"));
                Assert.True(view.Document.IsModified);
                string action;
                Assert.True(view.HistoryStack.CanUndo(out action));
                Assert.Equal("@Device_LabelEdition", action);
                view.HistoryStack.Undo();
                // Undo brings back the title the template gave, which is "PCD2.E110".
                Assert.Equal("PCD2.E110", label("texttitle"));
                view.HistoryStack.Redo();
                Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));
                // The saved file on disk contains the redone title.
                Assert.Contains(">Pumps<", File.ReadAllText(Path.Combine(folder, "Plant.saiadev")));
            }
            finally
            {
                // The main form is closed before the folder is deleted.
                ProgramStart.Close(mainForm);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheEditorKeepsItsWindowInLabelEditorConfig()
        {
            LabelsEditorMainForm editor = OpenEditor("radioButtonPCD3");
            // The new size is meant to be stored in LabelEditor.config when the editor closes.
            editor.Size = new Size(700, 460);
            CloseEditor(editor, null);

            Assert.True(File.Exists(SettingsFile("LabelEditor.config")));
            // A fresh editor, never shown, already has the stored size.
            editor = new LabelsEditorMainForm(device, templates, "Device.saiadev", false, false);
            Assert.Equal(new Size(700, 460), editor.Size);
            editor.Dispose();
            File.Delete(SettingsFile("LabelEditor.config"));
        }
    }
}

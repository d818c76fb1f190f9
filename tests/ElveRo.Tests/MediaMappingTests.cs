/*
 * Tests set up a classic device holding one module through NewDevice, then work the media mapping
 * tree of the main window. Rows are selected by flagging the list items whose Tag is the wanted
 * node, text is typed by calling a cell's validate delegate, and the tree's menu handlers are
 * called directly. Outcomes are read from the device XML through DevTool, where symbol lists keep
 * three tab-separated fields per symbol, and most edits are checked by one undo and one redo. The
 * last two tests touch files: a save that asks about a renamed public symbol, and
 * RenamingSymbolsManager rewriting a saved project from a change file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.DeviceConfigurator.Main.Export;
using ElveRo.PG5.Printing;
using ElveRo.PG5.XMLTools;
using TreeListView;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The media mapping of a device's modules, as edited in the configurator's tree below the
    /// device view: mappings turned on and off, symbols defined and renamed, each undone and redone;
    /// public symbols renamed on save, and renamed in a saved project from the command line.
    /// </summary>
    [Collection("DevTool")]
    public class MediaMappingTests : IDisposable
    {
        private const string Classic = "pcd3.controller.pcd3m5540";
        private readonly MainForm mainForm = ProgramStart.MainWindow();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i8-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by NewDevice; the command line test replaces it with the reopened view.
        /// </summary>
        private ViewForm view;

        public MediaMappingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            ProgramStart.Close(mainForm);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A new classic PCD3 with that module in IO slot 0 (media mapping row "Slot 1").
        /// </summary>
        private void NewDevice(string sModule, string sPath = null, string sSlot = "onboardslots.slot0")
        {
            view = mainForm.NewFile(Classic, sPath);
            // Lets the window take up the new view before a slot is selected in it.
            Application.DoEvents();
            view.SelectedSlotFullPath = sSlot;
            Assert.True(view.InsertModule(sModule));
        }

        private RootTLV Tree
        {
            get { return mainForm.viewFormMediaMapping1.activeTreeListView; }
        }

        /// <summary>
        /// The last slot node is the inserted module's; the onboard IO node comes first, which the
        /// flags-to-registers test relies on.
        /// </summary>
        private SlotTLVNode Slot
        {
            get { return Tree.Nodes.OfType<SlotTLVNode>().Last(); }
        }

        /// <summary>
        /// Found by indexSymbol, not by position, since a slot's children also include its base
        /// address row; Single fails when the index is absent.
        /// </summary>
        private SymbolTLVNode Symbol(int index)
        {
            return Slot.ChildNodes.OfType<SymbolTLVNode>().Single(n => n.indexSymbol == index);
        }

        /// <summary>
        /// Every item is set, so any row not given is deselected.
        /// </summary>
        private void Select(params Node[] nodes)
        {
            foreach (ListViewItem item in Tree.Items)
            {
                item.Selected = nodes.Contains(item.Tag);
            }
        }

        /// <summary>
        /// A text typed into a cell: the tree hands it to the cell's check, which stores it.
        /// </summary>
        private static string Edit(Node.ValidateDelegate validate, string sText)
        {
            // The delegate takes the value by reference as an object; it returns null when the
            // text is taken, else the error message shown.
            object value = sText;
            return validate(ref value, null, 0, true);
        }

        private string Property(string sName, string sSlot = "onboardslots.slot0")
        {
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            return DevTool.GetPropertyValueStringFromSlot(DevTool.GetSlotObject(sSlot), sName);
        }

        private string Field(string sName, int symbol, int field, string sSlot = "onboardslots.slot0")
        {
            // Three fields per symbol: symbol 4, field 1 is element 4 * 3 + 1 = 13. In
            // registersymbols the fields are name, comment and tag; in registeraddress field 0 is
            // the address and field 2 the scope.
            return Property(sName, sSlot).Split('\t')[symbol * 3 + field];
        }

        /// <summary>
        /// Works on the newest history entry, so it must directly follow the edit it checks.
        /// </summary>
        private void UndoRedo(Func<string> value, string before, string after)
        {
            view.HistoryStack.Undo();
            Assert.Equal(before, value());
            view.HistoryStack.Redo();
            Assert.Equal(after, value());
        }

        [Fact]
        public void TheMediaMappingOfASlotIsDisabledAndEnabledWithItsBaseAddress()
        {
            NewDevice("pcd3.module.pcd3e110");
            Select(Slot);

            // Acts on the selected slot, whose rows collapse to one line saying the mapping is
            // off.
            Tree.SetMediaMappingEnable(false);

            Assert.Equal("0", Property("enabledmediamapping0"));
            Assert.Equal("Media mapping 0 (Inputs) is disabled", Assert.Single(Slot.ChildNodes).Text);
            string action;
            Assert.True(view.HistoryStack.CanUndo(out action));
            Assert.Equal("@Device_DisableMediaMapping", action);
            UndoRedo(() => Property("enabledmediamapping0"), "1", "0");

            Select(Slot);
            Tree.SetMediaMappingEnable(true);
            Assert.Equal("1", Property("enabledmediamapping0"));
            // Enabled again, the slot shows nine rows, one of them the base address row whose cell
            // sets addressmedia0.
            Assert.Equal(9, Slot.ChildNodes.Count);
            Assert.Null(Edit(Slot.ChildNodes.OfType<BaseAddressTLVNode>().Single().cellAddress.ValidateMethod, "1200"));
            Assert.Equal("1200", Property("addressmedia0"));
            UndoRedo(() => Property("addressmedia0"), "1000", "1200");
        }

        [Fact]
        public void SymbolDefinitionsAreEditedInTheTreeAndUndone()
        {
            NewDevice("pcd3.module.pcd3w340");

            Assert.Null(Edit(Symbol(0).ValidateMethod, "Level"));
            Assert.Equal("Level", Field("registersymbols0", 0, 0));
            UndoRedo(() => Field("registersymbols0", 0, 0), "IO.Slot1.Analog0", "Level");

            Assert.Null(Edit(Symbol(0).cellAddress.ValidateMethod, "300"));
            UndoRedo(() => Field("registeraddress0", 0, 0), "IO.Slot1.Analogs + 0", "300");
            Assert.Null(Edit(Symbol(0).cellComment.ValidateMethod, "Tank level"));
            UndoRedo(() => Field("registersymbols0", 0, 1), "", "Tank level");
            Assert.Null(Edit(Symbol(0).cellTag.ValidateMethod, "Tanks"));
            UndoRedo(() => Field("registersymbols0", 0, 2), "", "Tanks");
            Assert.Null(Edit(Symbol(0).cellScope.ValidateMethod, "External"));
            UndoRedo(() => Field("registeraddress0", 0, 2), "Public", "External");
            // Once External, the symbol shows no address in the tree.
            Assert.Equal("", Symbol(0).cellAddress.Text);

            // the shorthand: a range of names with their addresses and numbered comments
            Assert.Null(Edit(Symbol(2).ValidateMethod, "Pump1..3 equ R 400 ;Pump 1"));
            Assert.Equal(new[] { "Pump1", "Pump2", "Pump3" }, Enumerable.Range(2, 3).Select(i => Field("registersymbols0", i, 0)));
            Assert.Equal("402", Field("registeraddress0", 4, 0));
            Assert.Equal("Pump 3", Field("registersymbols0", 4, 1));
        }

        [Theory]
        [InlineData("Bad-Name", "Symb_NotChar")]
        [InlineData(null, "Symb_TooLong")]
        [InlineData("EQU", "Symb_foundCompilerKeyword")]
        [InlineData("R12", "Symb_foundHardwareReg")]
        [InlineData("ADD", "Symb_foundOpCode")]
        public void ABadSymbolNameIsRefusedWithItsReason(string sName, string sReason)
        {
            NewDevice("pcd3.module.pcd3e110");

            // The null case tries an 81-character name, refused as too long.
            string error = Edit(Symbol(0).ValidateMethod, sName ?? new string('T', 81));

            // The reason is the language manager's message for the key, and the row takes the
            // tree's error brush.
            Assert.Equal(mainForm.viewFormMediaMapping1.languageManager.GetMessage("ViewFormMediaMapping", sReason), error);
            Assert.Same(Tree.errorBrush, Symbol(0).ForeBrush);
        }

        [Fact]
        public void SymbolDefinitionsArePastedAndDeleted()
        {
            NewDevice("pcd3.module.pcd3w340");
            Select(Symbol(0), Symbol(1));
            Tree.EditCopy_Click(null, EventArgs.Empty);
            Tree.FocusedNode = Symbol(4);

            // Paste writes the two copied definitions from the focused symbol on, over symbols 4
            // and 5; undo gives symbol 5 back its default IO.Slot1.Analog5.
            Tree.EditPast_Click(null, EventArgs.Empty);

            Assert.Equal("IO.Slot1.Analog0", Field("registersymbols0", 4, 0));
            Assert.Equal("IO.Slot1.Analog1", Field("registersymbols0", 5, 0));
            UndoRedo(() => Field("registersymbols0", 5, 0), "IO.Slot1.Analog5", "IO.Slot1.Analog1");

            Select(Symbol(5));
            // Delete clears the selected symbol's name.
            Tree.EditDelete_Click(null, EventArgs.Empty);
            Assert.Equal("", Field("registersymbols0", 5, 0));
            UndoRedo(() => Field("registersymbols0", 5, 0), "IO.Slot1.Analog1", "");
        }

        [Fact]
        public void ThePrintoutAndTheExportGiveTheAddressesOfTheMovedFlags()
        {
            NewDevice("pcd3.module.pcd3a400");
            Edit(Slot.ChildNodes.OfType<BaseAddressTLVNode>().Single().cellAddress.ValidateMethod, "2100");
            // a cut undone puts back the address the row shows
            Select(Symbol(1));
            Tree.EditCut_Click(null, EventArgs.Empty);
            view.HistoryStack.Undo();

            var printed = new List<PrimitiveTreeRow>();
            view.Document.FormatPrintout(printed, new DevConfSpecificPrintSettings { FontName = "Arial" });
            var exported = new List<string[]>();
            view.Document.FormatExport(exported, new ExportOptions { IoSymbols = true, Addresses = true });
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal("IO.Slot1.Outputs + " + i, Symbol(i).cellAddress.Text);
                // Printout rows are matched among those with five cells, name in the first and
                // address in the third; export rows carry the name at 5 and the address at 7.
                Assert.Contains(printed, r => r.Cells.Count == 5 && r.Cells[0].Text == Symbol(i).Text && r.Cells[2].Text == Symbol(i).cellAddress.Text);
                Assert.Contains(exported, r => r[5] == Symbol(i).Text && r[7] == Symbol(i).cellAddress.Text);
            }
        }

        [Fact]
        public void TheSourcesDefineARegisterAtItsOwnAddressAndAnExternalOneWithout()
        {
            string path = Path.Combine(folder, "Plant.saiadev");
            NewDevice("pcd3.module.pcd3w340", path);
            Edit(Symbol(1).ValidateMethod, "Pressure");
            Edit(Symbol(1).cellAddress.ValidateMethod, "300");
            Edit(Symbol(2).cellScope.ValidateMethod, "External");

            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));

            string[] inc = File.ReadAllLines(Path.Combine(folder, "__Plant.inc"));
            // In the .inc, a renamed register with its own address is defined at that address, the
            // external one is declared with EXTN and no address, and an untouched symbol keeps its
            // default, 103 for symbol 3.
            Assert.Contains("Pressure EQU R 300", inc);
            Assert.Contains("EXTN IO.Slot1.Analog2 R", inc);
            Assert.Contains("IO.Slot1.Analog3 EQU R 103", inc);
        }

        [Fact]
        public void DefaultSymbolNamesAreSetForTheModulesSlot()
        {
            // IO slot 1 holds module 2
            NewDevice("pcd3.module.pcd3w340", null, "onboardslots.slot1");
            Edit(Symbol(0).ValidateMethod, "Level");
            Edit(Symbol(1).ValidateMethod, "Pressure");
            Select(Symbol(0));

            // Only the selected symbol 0 is reset, to the name for module 2; Pressure on symbol 1
            // stays.
            Tree.SetDefaultSymbolNames();

            Assert.Equal("IO.Slot2.Analog0", Field("registersymbols0", 0, 0, "onboardslots.slot1"));
            Assert.Equal("Pressure", Field("registersymbols0", 1, 0, "onboardslots.slot1"));
            UndoRedo(() => Field("registersymbols0", 0, 0, "onboardslots.slot1"), "Level", "IO.Slot2.Analog0");
        }

        [Fact]
        public void FlagsAreTurnedIntoRegistersAndBack()
        {
            NewDevice("pcd3.module.pcd3e110");
            Select(Slot);

            // Turning the selected slot's flags into registers keeps each symbol's address
            // relative to the block's base symbol.
            Tree.SetTypeOfSymbols(true);

            Assert.Equal("register", Property("typemedia0"));
            Assert.Equal("R", Symbol(7).cellType.Text);
            Assert.Equal("IO.Slot1.Inputs + 7", Symbol(7).cellAddress.Text);
            UndoRedo(() => Property("typemedia0"), "flag", "register");
            Select(Slot);
            Tree.SetTypeOfSymbols(false);
            Assert.Equal("IO.Slot1.Inputs + 7", Symbol(7).cellAddress.Text);

            // the onboard inputs are flags only
            Select(Tree.Nodes.OfType<SlotTLVNode>().First());
            Tree.SetTypeOfSymbols(true);
            Assert.Equal("flag", Property("typemedia0", "onboardio.slot0"));
        }

        [Fact]
        public void IOHandlingIsDisabledAndEnabled()
        {
            NewDevice("pcd3.module.pcd3e110");

            Assert.True(view.SetIOHandlingEnable(false));

            Assert.False(view.IOHandlingEnabled);
            Assert.Equal("0", Property("iohandlingenabled", "this.this"));
            UndoRedo(() => Property("iohandlingenabled", "this.this"), "1", "0");
            // Setting the state it already has returns false.
            Assert.False(view.SetIOHandlingEnable(false));
            // a remote IO station always has it
            Assert.True(view.ChangeDeviceType("pcd3.controllerethernetrio.pcd3t665"));
            Assert.False(view.SetIOHandlingEnable(false));
        }

        [Fact]
        public void ARenamedPublicSymbolIsAskedForOnSaveAndWrittenToTheChangeFile()
        {
            string path = Path.Combine(folder, "Plant.saiadev");
            NewDevice("pcd3.module.pcd3e110", path);
            // The first save fixes the names in the file; the rename after it is what the second
            // save asks about.
            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));
            Edit(Symbol(0).ValidateMethod, "StartButton");
            string[] asked = null;
            EventHandler rename = (s, e) =>
            {
                // Save waits on the rename box while Application.Idle still fires: the first time
                // the box is found, its original=new pairs are kept and it is answered Yes.
                SaveRenameBox box = Application.OpenForms.OfType<SaveRenameBox>().FirstOrDefault();
                if (box != null && asked == null)
                {
                    asked = Enumerable.Range(0, box.Count).Select(i => box.GetRenamingSymbolAt(i).originalName + "=" + box.GetRenamingSymbolAt(i).newName).ToArray();
                    ((Form)box).DialogResult = DialogResult.Yes;
                }
            };
            Application.Idle += rename;

            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));

            // Unhooked once Save has returned, so the handler runs for this save alone.
            Application.Idle -= rename;
            Assert.Equal(new[] { "IO.Slot1.Input0=StartButton" }, asked);
            // The change file lies in a Sym folder beside the project, under a section headed by
            // the project path; byte order marks are trimmed before comparing.
            Assert.Equal(new[] { "[" + path + "]", "IO.Slot1.Input0=StartButton" }, File.ReadAllLines(Path.Combine(folder, "Sym", "__saiadev.saiachg")).Select(l => l.Trim('\uFEFF')));
        }

        [Fact]
        public void TheCommandLineRenamesTheExternalSymbolsOfASavedProject()
        {
            string path = Path.Combine(folder, "Other.saiadev");
            NewDevice("pcd3.module.pcd3w340", path);
            Edit(Symbol(0).ValidateMethod, "Pump extn");
            Edit(Symbol(1).cellAddress.ValidateMethod, "Pump+1");
            Edit(Symbol(2).ValidateMethod, "Valve");
            Edit(Symbol(3).cellAddress.ValidateMethod, "Pumpy + 1");
            view.Document.Save(false, false);
            view.Close();
            string changes = Path.Combine(folder, "__saiadev.saiachg");
            // Three sections: SymbolChanges, one under this project's path, and one under another
            // project's path holding Pump and Valve.
            File.WriteAllLines(changes, new[] { "[SymbolChanges]", "Pump=Nothing", "[" + path + "]", "IO.Slot1.Analog3=Own", "[/projects/Plant.saiadev]", "Pump=MainPump", "Valve=MainValve" });
            string[] args = { path, "/renamesymbols=" + changes };

            Assert.True(RenamingSymbolsManager.IsRenamingCommand(args));
            // CommandLineArg's length is cut from the second argument, leaving the change file's
            // path.
            RenamingSymbolsManager.RenamingSymbolsIntoSavedFile(args[0], args[1].Substring(RenamingSymbolsManager.CommandLineArg.Length));

            view = mainForm.OpenFile(path);
            // Only Pump=MainPump took effect, on the name written 'Pump extn' and on the reference
            // in 'Pump+1'. Valve keeps its name, Pumpy + 1 is untouched, and the entries under
            // SymbolChanges and under this project's own path change nothing.
            Assert.Equal(new[] { "MainPump", "IO.Slot1.Analog1", "Valve", "IO.Slot1.Analog3" }, Enumerable.Range(0, 4).Select(i => Field("registersymbols0", i, 0)));
            Assert.Equal(new[] { "MainPump+1", "Pumpy + 1" }, new[] { 1, 3 }.Select(i => Field("registeraddress0", i, 0)));
        }
    }
}

/*
 * Tests drive the configurator's main window: each makes or opens a document through MainForm and
 * acts on the returned ViewForm, by selecting slots, inserting, moving or deleting modules,
 * setting grid rows, changing the device type, renumbering addresses or saving. It then reads the
 * outcome back from the document's XML through the static DevTool helpers, from the media mapping
 * tree, from the property grid or from files in a folder of its own. ObjectIn and Property set
 * DevTool.xDeviceRoot to the view's device element before every read, because DevTool reads
 * whichever root was set last. Most edits are then undone and redone on the view's HistoryStack.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.IniHandler;
using ElveRo.PG5.XMLTools;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The jobs of the device configurator's window: devices made, opened, edited through their
    /// view and saved, as the main window joins the view to its document.
    /// </summary>
    // DevTool works on one static device: the tests using it run one after the other.
    [Collection("DevTool")]
    public class DeviceConfiguratorTests : IDisposable
    {
        /// <summary>
        /// Template of the device most tests start from; its onboardio.slot0 comes filled with
        /// pcd3.onboardio.di4.
        /// </summary>
        private const string Classic = "pcd3.controller.pcd3m5540";
        private readonly MainForm mainForm;
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder; the .saiadev and
        /// every file Save derives from it land here, and Dispose deletes the whole folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i7-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The main window as Program starts it, with the templates loaded.
        /// </summary>
        public DeviceConfiguratorTests()
        {
            Directory.CreateDirectory(folder);
            mainForm = ProgramStart.MainWindow();
        }

        /// <summary>
        /// Runs after each test: the window is closed through ProgramStart before the folder is
        /// removed.
        /// </summary>
        public void Dispose()
        {
            ProgramStart.Close(mainForm);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Handles the window messages queued while the view was created or opened, before the test
        /// reads the main window's state; it returns the same view so a call can be wrapped in
        /// place.
        /// </summary>
        private ViewForm Show(ViewForm view)
        {
            Application.DoEvents();
            return view;
        }

        /// <summary>
        /// Object name held in the slot at that path, or an empty string when the slot is empty.
        /// DevTool reads through its static xDeviceRoot, so the root is first set to this view's
        /// device element; otherwise it would answer for the document set last.
        /// </summary>
        private static string ObjectIn(ViewForm view, string slotPath)
        {
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            return DevTool.GetSlotContents(slotPath);
        }

        /// <summary>
        /// Same root switch, then one property of the slot's object as text; address lists come
        /// back tab-separated.
        /// </summary>
        private static string Property(ViewForm view, string slotPath, string name)
        {
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            return DevTool.GetPropertyValueStringFromSlot(DevTool.GetSlotObject(slotPath), name);
        }

        /// <summary>
        /// Tree of the media mapping pane, which follows the active view; its viewForm field tells
        /// which one.
        /// </summary>
        private RootTLV MediaMapping
        {
            get { return mainForm.viewFormMediaMapping1.activeTreeListView; }
        }

        [Fact]
        public void NewDeviceFromATemplateIsShownWithItsMediaMapping()
        {
            string path = Path.Combine(folder, "Plant.saiadev");
            // With a path, NewFile ties the document to it without writing it, so the document
            // starts modified and the title shows the file name with an asterisk.
            ViewForm view = Show(mainForm.NewFile(Classic, path));

            Assert.Same(view, mainForm.ActiveView);
            Assert.Equal(Classic, view.Document.DeviceName);
            Assert.Equal(path, view.Document.FilePath);
            Assert.True(view.Document.IsModified);
            Assert.Equal("Plant.saiadev *", view.Text);
            Assert.Equal("pcd3.onboardio.di4", ObjectIn(view, "onboardio.slot0"));
            // the onboard inputs are the only media mapped so far
            Assert.Same(view, MediaMapping.viewForm);
            // Assert.IsType both checks that the one root node is a SlotTLVNode and casts it for
            // the child lookup.
            Assert.Equal("IO.Slot0.OnboardInputs", Assert.IsType<SlotTLVNode>(Assert.Single(MediaMapping.Nodes)).ChildNodes[0].Text);
        }

        [Fact]
        public void ModulesAreInsertedMovedDeletedUndoneAndRedone()
        {
            ViewForm view = Show(mainForm.NewFile(Classic, null));
            view.SelectedSlotFullPath = "onboardslots.slot0";

            // InsertModule returns whether the module went into the selected slot: the comm module
            // is refused, the e110 accepted, and with slot0 filled the a400 is refused too.
            Assert.False(view.InsertModule("pcd3.comm.pcd7f110"));
            Assert.True(view.InsertModule("pcd3.module.pcd3e110"));
            Assert.False(view.InsertModule("pcd3.module.pcd3a400"));
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(view, "onboardslots.slot0"));
            Assert.Equal(2, MediaMapping.Nodes.Count);

            // MoveModule(false) takes the module from slot0 to slot1, and the selection moves with
            // it.
            Assert.True(view.MoveModule(false));
            Assert.Equal("onboardslots.slot1", view.SelectedSlotFullPath);
            Assert.Equal("", ObjectIn(view, "onboardslots.slot0"));
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(view, "onboardslots.slot1"));
            // the module's default symbols follow its new base address (32: module 2)
            Assert.Equal("IO.Slot2.Inputs", Property(view, "onboardslots.slot1", "basesymbols0"));

            // Insert and move are two history entries, so the first undo only reverts the move and
            // the second removes the module, leaving the tree with one node.
            string action;
            Assert.True(view.HistoryStack.CanUndo(out action));
            Assert.Equal("@Device_MoveModule", action);
            view.HistoryStack.Undo();
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(view, "onboardslots.slot0"));
            view.HistoryStack.Undo();
            Assert.Equal("", ObjectIn(view, "onboardslots.slot0"));
            Assert.Single(MediaMapping.Nodes);
            view.HistoryStack.Redo();
            view.HistoryStack.Redo();
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(view, "onboardslots.slot1"));

            view.SelectedSlotFullPath = "onboardslots.slot1";
            Assert.True(view.DeleteModule());
            Assert.Equal("", ObjectIn(view, "onboardslots.slot1"));
            view.HistoryStack.Undo();
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(view, "onboardslots.slot1"));

            // a fixed slot keeps its module
            view.SelectedSlotFullPath = "this.this";
            Assert.False(view.DeleteModule());
        }

        [Fact]
        public void APropertyChangedInTheGridGoesIntoTheDocumentAndIsUndone()
        {
            ViewForm view = Show(mainForm.NewFile(Classic, null));
            view.SelectedSlotFullPath = "onboardslots.slot0";
            view.InsertModule("pcd3.module.pcd3e110");
            view.SelectedSlotFullPath = "onboardslots.slot0";
            // The grid control wraps one PropertyGrid; the rows TypeDescriptor lists for its
            // selected object are set with no component, as an edit in the grid would set them.
            var rows = TypeDescriptor.GetProperties(mainForm.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedObject);

            rows["filter"].SetValue(null, 4);

            Assert.Equal("4", Property(view, "onboardslots.slot0", "filter"));
            string action;
            Assert.True(view.HistoryStack.CanUndo(out action));
            Assert.Equal("@Device_UpdateProperty", action);
            view.HistoryStack.Undo();
            Assert.Equal("8", Property(view, "onboardslots.slot0", "filter"));
            view.HistoryStack.Redo();
            Assert.Equal("4", Property(view, "onboardslots.slot0", "filter"));

            // the notification the grid raises for the media type: the media mapping follows
            rows = TypeDescriptor.GetProperties(mainForm.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedObject);
            // The grid offers Registers while the document stores register; the first symbol of
            // the module's slot in the tree then shows type R.
            rows["typemedia0"].SetValue(null, "Registers");
            Assert.Equal("register", Property(view, "onboardslots.slot0", "typemedia0"));
            Assert.Equal("R", MediaMapping.Nodes.OfType<SlotTLVNode>().Last().ChildNodes.OfType<SymbolTLVNode>().First().cellType.Text);

            // the first address of an E-line IO's second mapping moves that mapping alone
            view = Show(mainForm.NewFile("pcd1eline.controllereline.pcd1g1100", null));
            view.SelectedSlotFullPath = "onboardio.slot0";
            rows = TypeDescriptor.GetProperties(mainForm.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedObject);
            rows["addressmedia1"].SetValue(null, "55");
            Assert.Equal("500", Property(view, "onboardio.slot0", "addressmedia0"));
            Assert.Equal("55", Property(view, "onboardio.slot0", "addressmedia1"));
            // Three tab-separated fields per symbol, the address first and the scope third: the
            // second mapping's two symbols are renumbered from the new start, 55 and 55 + 1 = 56,
            // while the first mapping keeps 500.
            Assert.Equal("55\t1\tPublic\t56\t1\tPublic", Property(view, "onboardio.slot0", "registeraddress1"));
            Assert.Equal(new[] { "500", "55" }, MediaMapping.Nodes.OfType<SlotTLVNode>().Single().ChildNodes.OfType<BaseAddressTLVNode>().Select(row => row.cellAddress.Text));
        }

        /// <summary>
        /// The names of the rows the main window's grid shows under the category of the text, in
        /// alphabetical order.
        /// </summary>
        private string[] ShownRows(string sCategory)
        {
            // Climbing Parent from the selected item reaches the one root, whichever row is
            // selected.
            GridItem root = mainForm.xmlPropertyGrid1.Controls.OfType<PropertyGrid>().Single().SelectedGridItem;
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            // Labels are compared after trailing spaces are trimmed; Single fails the test when
            // the category is missing or appears twice.
            GridItem category = root.GridItems.Cast<GridItem>().Single(c => c.GridItemType == GridItemType.Category && c.Label.TrimEnd() == sCategory);
            return category.GridItems.Cast<GridItem>().Select(row => row.PropertyDescriptor.Name).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void ACategoryNamedAsOneOfItsRowsIsShownWithItsRows()
        {
            ViewForm view = Show(mainForm.NewFile(Classic, null));
            view.SelectedSlotFullPath = "onboardcomms.ethernet";
            Assert.Equal(new[] { "aclipdesc0", "aclipdesc1", "aclipdialog", "aclipip0", "aclipip1", "aclipmask0", "aclipmask1", "aclippolicy" }, ShownRows("IP access list"));
            view.SelectedSlotFullPath = "this.this";
            Assert.Equal(new[] { "modemname" }, ShownRows("Modem"));
        }

        [Fact]
        public void TheDeviceTypeChangesKeepingItsModules()
        {
            ViewForm view = Show(mainForm.NewFile(Classic, null));
            view.SelectedSlotFullPath = "onboardslots.slot2";
            view.InsertModule("pcd3.module.pcd3a400");

            // ChangeDeviceType returns true when the new type is taken; the a400 stays in slot2
            // while the new type's onboardio.slot0 is empty.
            Assert.True(view.ChangeDeviceType("pcd3.controllerethernetrio.pcd3t665"));

            Assert.Equal("pcd3.controllerethernetrio.pcd3t665", view.Document.DeviceName);
            Assert.Equal("pcd3.module.pcd3a400", ObjectIn(view, "onboardslots.slot2"));
            Assert.Equal("", ObjectIn(view, "onboardio.slot0"));
            // One undo restores both the old type and its onboard module.
            view.HistoryStack.Undo();
            Assert.Equal(Classic, view.Document.DeviceName);
            Assert.Equal("pcd3.onboardio.di4", ObjectIn(view, "onboardio.slot0"));
            view.HistoryStack.Redo();
            Assert.Equal("pcd3.controllerethernetrio.pcd3t665", view.Document.DeviceName);
        }

        [Fact]
        public void MediaBaseAddressesAreRenumberedFromTheStartsGiven()
        {
            ViewForm view = Show(mainForm.NewFile(Classic, null));
            view.SelectedSlotFullPath = "onboardslots.slot0";
            view.InsertModule("pcd3.module.pcd3e110");
            view.SelectedSlotFullPath = "onboardslots.slot1";
            view.InsertModule("pcd3.module.pcd3w340");

            // flag inputs from 500, flag outputs and register outputs left, register inputs from 20
            MediaMapping.RenumberAddresses(new[] { 500, -1, 20, -1 }, false);

            // Flag input blocks are numbered in slot order from 500: the onboard inputs get 500
            // and the e110's block follows at 504; the w340's register inputs start at 20.
            Assert.Equal("500", Property(view, "onboardio.slot0", "addressmedia0"));
            Assert.Equal("504", Property(view, "onboardslots.slot0", "addressmedia0"));
            Assert.Equal("20", Property(view, "onboardslots.slot1", "addressmedia0"));
            view.HistoryStack.Undo();
            Assert.Equal("100", Property(view, "onboardslots.slot1", "addressmedia0"));

            // With true, register symbols get plain addresses from the start given: the w340's
            // symbol 7 reads 20 + 7 = 27.
            MediaMapping.RenumberAddresses(new[] { 600, -1, 20, -1 }, true);
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            string[] addresses, used, scopes;
            DevTool.GetPropertyValueSymbolsAddrFromSlot(DevTool.GetSlotObject("onboardslots.slot1"), "registeraddress0", out addresses, out used, out scopes);
            Assert.Equal("27", addresses[7]);
            // a flag stays its block's base symbol + index
            DevTool.GetPropertyValueSymbolsAddrFromSlot(DevTool.GetSlotObject("onboardslots.slot0"), "flagaddress0", out addresses, out used, out scopes);
            Assert.Equal("IO.Slot1.Inputs + 7", addresses[7]);
        }

        [Fact]
        public void SavingWritesTheDeviceAndTheFilesDerivedFromIt()
        {
            string path = Path.Combine(folder, "Plant.saiadev");
            ViewForm view = Show(mainForm.NewFile(Classic, path));
            view.SelectedSlotFullPath = "onboardslots.slot0";
            view.InsertModule("pcd3.module.pcd3e110");

            // Save(false, false) writes the .saiadev and the files named after it beside it, and
            // clears the modified state, taking the asterisk off the title.
            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));

            Assert.False(view.Document.IsModified);
            Assert.Equal("Plant.saiadev", view.Text);
            Assert.Equal("1", IniStructure.ReadIni(Path.Combine(folder, "Plant.5hw")).GetValue("Pcd", "PcdType"));
            Assert.Contains("IO.Slot1.Input7", File.ReadAllText(Path.Combine(folder, "__Plant.inc")));
            Assert.True(File.Exists(Path.Combine(folder, "__Plant.src")));
            Assert.Equal("80", IniStructure.ReadIni(Path.Combine(folder, "WebServer.ini")).GetValue("WebServer", "Port"));

            // started with the file: the same device comes back
            view.Close();
            // Reopened from disk, the same module is back and the document is unmodified; a second
            // OpenFile of that path returns the view already open.
            ViewForm opened = Show(mainForm.OpenFile(path));
            Assert.Equal("pcd3.module.pcd3e110", ObjectIn(opened, "onboardslots.slot0"));
            Assert.False(opened.Document.IsModified);
            Assert.Same(opened, mainForm.OpenFile(path));
        }

        [Fact]
        public void ADeviceMadeByAnOlderTemplateVersionIsUpdatedOnOpen()
        {
            string path = Path.Combine(folder, "Old.saiadev");
            ViewForm view = Show(mainForm.NewFile(Classic, path));
            // The content version is lowered and written straight to the file through XmlDoc, not
            // Save; IsModified is cleared by hand so the view closes on the file as written.
            view.Document.XmlDoc.DocumentElement.SetAttribute("VersionContent", "2.0.100");
            view.Document.XmlDoc.Save(path);
            view.Document.IsModified = false;
            view.Close();

            // Opening raises the version to 2.0.113 and marks the document modified, so the update
            // goes out with the next save.
            ViewForm opened = Show(mainForm.OpenFile(path));

            Assert.True(opened.Document.IsModified);
            Assert.Equal("2.0.113", opened.Document.XmlDoc.DocumentElement.GetAttribute("VersionContent"));
            Assert.Equal("pcd3.onboardio.di4", ObjectIn(opened, "onboardio.slot0"));
            // a newer one is refused
            opened.Document.XmlDoc.DocumentElement.SetAttribute("VersionContent", "2.1.0");
            // UpdateProjectVersion returns a message key; for 2.1.0, newer than 2.0.113, it is the
            // refusal key.
            Assert.Equal("@File_FailedProjectVerToRecent", opened.Document.UpdateProjectVersion(false));
        }

        [Fact]
        public void AFileThatIsNoDeviceIsNotOpened()
        {
            string path = Path.Combine(folder, "Broken.saiadev");
            File.WriteAllText(path, "<LanverexObjectData/>");
            var document = new DevDocument(mainForm.objectManager);
            string error;

            // Open returns false with a message key in error: a file without a device object gives
            // one key, a file that does not exist gives the XML load key.
            Assert.False(document.Open(path, out error));
            Assert.Equal("@Device_ObjectMissingInXml", error);
            Assert.False(document.Open(Path.Combine(folder, "Missing.saiadev"), out error));
            Assert.Equal("@Device_XmlDocLoad", error);
        }
    }
}

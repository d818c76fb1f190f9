/*
 * Drives the configurator's main window inside the test process: it creates and saves devices
 * through MainForm, edits slots through ViewForm and DevTool, and clicks the Download and Upload
 * Settings menu commands. Those commands show modal dialogs, so before each click WhenShown starts
 * a Windows Forms timer. Its ticks run inside the dialog's message loop; they find the topmost
 * visible modal form of the wanted type and act on it. The controller is a folder under the
 * application directory, deleted before each test so it starts empty. ModulesAndSettings flattens
 * a device into one line per slot, so a round trip can be compared as two lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.DeviceConfigurator;
using ElveRo.PG5.XMLTools;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// Device settings downloaded to the controller and uploaded from it through the
    /// configurator's menu, its dialogs and the loader (the Sload52 stand-in).
    /// </summary>
    // DevTool works on one static device: the tests using it run one after the other.
    [Collection("DevTool")]
    public class UpDownloadTests : IDisposable
    {
        private const string Classic = "pcd3.controller.pcd3m5540";
        private readonly MainForm mainForm;
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i10-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Kept so Dispose can release every timer, including one whose dialog never appeared.
        /// </summary>
        private readonly List<Timer> timers = new List<Timer>();

        /// <summary>
        /// The main window as Program starts it, with the templates loaded, and a controller that
        /// holds nothing yet.
        /// </summary>
        public UpDownloadTests()
        {
            Directory.CreateDirectory(folder);
            // The controller's folder is removed so each test starts with a controller holding
            // nothing.
            string controller = Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SimulatedController");
            if (Directory.Exists(controller))
            {
                Directory.Delete(controller, true);
            }
            mainForm = ProgramStart.MainWindow();
            // Program.MainForm is static, so each test points it at its own window.
            Program.MainForm = mainForm;
        }

        public void Dispose()
        {
            timers.ForEach(t => t.Dispose());
            ProgramStart.Close(mainForm);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A new device of the type, saved, its settings file naming the connection to the
        /// controller (as the project manager writes it). Its name is the folder's, as an upload's
        /// temporary files are named after the device.
        /// </summary>
        private ViewForm NewSavedDevice(string type, Action<ViewForm> edit)
        {
            // The device file is named after the folder, so its upload's temporary files are named
            // after it too.
            ViewForm view = mainForm.NewFile(type, Path.Combine(folder, Path.GetFileName(folder) + ".saiadev"));
            // Pending window messages are handled before the edit callback runs.
            Application.DoEvents();
            edit(view);
            Assert.Equal(DevDocument.SaveResult.SUCCESS, view.Document.Save(false, false));
            // The GoOnline section is appended after the save and names the channel and station
            // 10.
            File.AppendAllText(Path.ChangeExtension(view.Document.FilePath, ".5hw"), "[GoOnline]\r\nChannel=S-Bus USB\r\nStation=10\r\n");
            return view;
        }

        private static void Insert(ViewForm view, string slotPath, string module)
        {
            // InsertModule acts on the selected slot, so the selection is set first.
            view.SelectedSlotFullPath = slotPath;
            Assert.True(view.InsertModule(module));
        }

        private static void Set(ViewForm view, string slotPath, string name, string value)
        {
            // DevTool works on whichever static root is set, so it is pointed at this view's
            // device before each lookup.
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            Assert.True(DevTool.SetPropertyValueStringOfSlot(DevTool.GetSlotObject(slotPath), name, value));
            // The edit goes straight to the XML, so the document is flagged as modified by hand.
            view.Document.IsModified = true;
        }

        /// <summary>
        /// Each slot of the device with its module, and each module's settings (but the name shown
        /// for an IRM's time zone, which reading its configuration back fills in).
        /// </summary>
        private static List<string> ModulesAndSettings(XmlDocument device)
        {
            // Each line is the slot names from the outermost ancestor down, joined with "/", then
            // "=" and the module name; an empty slot gives "path=", because ?. yields null and the
            // concatenation adds nothing for it.
            return device.SelectNodes("//Slot").Cast<XmlElement>().Select(slot => string.Join("/", slot.SelectNodes("ancestor-or-self::Slot/@name").Cast<XmlNode>().Select(n => n.Value))
                + "=" + slot.SelectSingleNode("Object/@name")?.Value
                + string.Concat(slot.SelectNodes("Object/PropertyList//Item[@name!='timezonename']").Cast<XmlElement>().Select(i => " " + i.GetAttribute("name") + ":" + i.InnerText))).ToList();
        }

        /// <summary>
        /// Clicks a command of the main window's menu.
        /// </summary>
        private void Menu(string text)
        {
            // Only the items inside top-level drop-downs are searched; Single throws if no item,
            // or more than one, has the text, mnemonic "&" included.
            mainForm.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).Single(i => i.Text == text).PerformClick();
        }

        /// <summary>
        /// Acts on the dialog of the type once a command shows it (the one on top).
        /// </summary>
        private void WhenShown<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread, so it keeps firing while ShowDialog
            // pumps messages for the modal dialog.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // LastOrDefault takes the form opened last, which is the dialog on top.
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && f.Modal);
                if (form != null)
                {
                    // Stopped before acting, so a nested dialog that the action opens does not set
                    // this tick off again.
                    timer.Stop();
                    act(form);
                }
            };
            timers.Add(timer);
            timer.Start();
        }

        /// <summary>
        /// Find searches all nested controls by name; Single needs exactly one match.
        /// </summary>
        private static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true).Single()).PerformClick();
        }

        private static void Tick(Form form, string checkBox, bool value)
        {
            ((CheckBox)form.Controls.Find(checkBox, true).Single()).Checked = value;
        }

        [Fact]
        public void ADeviceDownloadedAndUploadedAgainComesBackWithItsModulesAndSettings()
        {
            ViewForm view = NewSavedDevice(Classic, v =>
            {
                Insert(v, "onboardslots.slot0", "pcd3.module.pcd3e110");
                Insert(v, "onboardslots.slot1", "pcd3.module.pcd3a400");
                Insert(v, "onboardcomms.socketA", "pcd3.comm.pcd7f110");
                Insert(v, "onboardslots.expansion", "pcd3.module.pcd3c100");
                Insert(v, "onboardslots.expansion.slots.slot1", "pcd3.module.pcd3w340");
                Set(v, "onboardslots.slot0", "filter", "5");
                Set(v, "onboardslots.slot1", "addressmedia0", "2100");
                Set(v, "onboardcomms.socketA", "protocol", "1");
                Set(v, "this.this", "sbusstation", "42");
            });
            // Snapshot taken before the download, to compare with what the upload brings back.
            List<string> downloaded = ModulesAndSettings(view.Document.XmlDoc);

            WhenShown<DownloadForm>(form =>
            {
                Tick(form, "checkBoxMemoryAllocation", true);
                Click(form, "buttonDownload");
            });
            Menu("&Download Settings...");

            // Removing a module changes the device, so the upload has something to restore.
            view.SelectedSlotFullPath = "onboardslots.slot0";
            Assert.True(view.DeleteModule());
            List<string> changed = ModulesAndSettings(view.Document.XmlDoc);
            WhenShown<UploadForm>(form => Click(form, "buttonUpload"));
            Menu("&Upload Settings...");

            Assert.Equal(downloaded, ModulesAndSettings(view.Document.XmlDoc));
            string action;
            // The upload is one undoable step named "@Device_Upload", and undoing it gives back
            // the state with the module removed.
            Assert.True(view.HistoryStack.CanUndo(out action));
            Assert.Equal("@Device_Upload", action);
            view.HistoryStack.Undo();
            Assert.Equal(changed, ModulesAndSettings(view.Document.XmlDoc));
        }

        private static string Property(ViewForm view, string slotPath, string name)
        {
            DevTool.xDeviceRoot = view.Document.GetDeviceElement();
            return DevTool.GetPropertyValueStringFromSlot(DevTool.GetSlotObject(slotPath), name);
        }

        [Fact]
        public void OnlyTheSettingsTickedAreDownloaded()
        {
            // The first download sends station 42 with the default choices.
            ViewForm view = NewSavedDevice(Classic, v => Set(v, "this.this", "sbusstation", "42"));
            WhenShown<DownloadForm>(form => Click(form, "buttonDownload"));
            Menu("&Download Settings...");

            // Changed to 43 only on the PC, to show whether the second download sends it.
            Set(view, "this.this", "sbusstation", "43");
            bool warned = false;
            WhenShown<DownloadForm>(form =>
            {
                Tick(form, "checkBoxCommunication", false);
                // The nested WhenShown finds the message box rather than the download dialog,
                // because the box was opened later and so is last in OpenForms.
                WhenShown<Form>(message => { warned = message.GetType().Name == "MessageBoxForm"; message.Close(); });
                Click(form, "buttonDownload");
                // After the warning, memory allocation is ticked and the download is clicked
                // again.
                Tick(form, "checkBoxMemoryAllocation", true);
                Click(form, "buttonDownload");
            });
            Menu("&Download Settings...");
            Assert.True(warned);

            WhenShown<UploadForm>(form => Click(form, "buttonUpload"));
            Menu("&Upload Settings...");
            // Station 42 comes back, so the second download did not send the communication
            // settings.
            Assert.Equal("42", Property(view, "this.this", "sbusstation"));
        }

        [Fact]
        public void ADeviceMadeForAFirmwareTheControllerDoesNotRunIsNotDownloaded()
        {
            // the controller runs 1.24.67 (Sload52.ini)
            NewSavedDevice(Classic, v =>
            {
                // The firmware range 1.08.0 to 1.20.0 leaves out the version the controller runs.
                Set(v, "this.this", "firmwareversion", "1.08.0");
                Set(v, "this.this", "maxfirmwareversion", "1.20.0");
            });
            bool refused = false;
            WhenShown<DownloadForm>(form =>
            {
                Click(form, "buttonDownload");
                // The button's state is read after the click, and the test expects it still
                // enabled.
                refused = form.Controls.Find("buttonDownload", true).Single().Enabled;
                form.Close();
            });
            Menu("&Download Settings...");
            Assert.True(refused);
            // No Device.5hw was written into the controller's folder.
            Assert.False(File.Exists(Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SimulatedController", "Device.5hw")));
        }

        [Fact]
        public void ADeviceWhoseSettingsStayOnThePCIsNeitherDownloadedNorUploaded()
        {
            // An xx7 device: each command shows only a message box, and the controller's folder is
            // never created.
            ViewForm view = NewSavedDevice("pcd3.controllerxx7.pcd3m6340", v => { });
            List<string> shown = new List<string>();
            foreach (string command in new[] { "&Download Settings...", "&Upload Settings..." })
            {
                WhenShown<Form>(form => { shown.Add(form.GetType().Name); form.Close(); });
                Menu(command);
            }
            Assert.Equal(new[] { "MessageBoxForm", "MessageBoxForm" }, shown);
            Assert.False(Directory.Exists(Path.Combine(LanverexLib.GetLanverexPG5ApplicationDirectory(), "SimulatedController")));
        }

        [Fact]
        public void StartedWithASettingsFileAndSconfTheControllersDeviceIsUploadedSavedAndOpened()
        {
            ViewForm view = NewSavedDevice(Classic, v =>
            {
                Insert(v, "onboardslots.slot2", "pcd3.module.pcd3w340");
                Set(v, "this.this", "sbusstation", "42");
            });
            List<string> downloaded = ModulesAndSettings(view.Document.XmlDoc);
            WhenShown<DownloadForm>(form => Click(form, "buttonDownload"));
            Menu("&Download Settings...");
            string device = view.Document.FilePath;
            view.Close();
            // The device file is deleted, so only the upload can write it again.
            File.Delete(device);

            // SDevConf52 "Plant.5hw" /sconf: Program.Main keeps the file and the command, which its
            // idle handler then runs.
            Type program = typeof(MainForm).Assembly.GetType("ElveRo.PG5.DeviceConfigurator.Program");
            // Program's fields and idle handler are private statics, so they are reached by
            // reflection, and the handler is called directly with a null sender.
            BindingFlags field = BindingFlags.NonPublic | BindingFlags.Static;
            program.GetField("filePath", field).SetValue(null, Path.ChangeExtension(device, ".5hw"));
            program.GetField("bOpenFromSconf", field).SetValue(null, true);
            program.GetMethod("Application_Idle", field).Invoke(null, new object[] { null, EventArgs.Empty });

            Assert.True(File.Exists(device));
            // The uploaded device is saved to its old path and opened as the active view.
            ViewForm opened = mainForm.ActiveView;
            Assert.Equal(device, opened.Document.FilePath);
            Assert.Equal(downloaded, ModulesAndSettings(opened.Document.XmlDoc));
        }

        [Theory]
        [InlineData("pcd1eline.controllereline.pcd1g1100", "onboardcomms.snet", "tndelay")]
        [InlineData("pcd7irm.controllerirm.irm100", "this.this", "sbusstation")]
        public void AnELineOrIRMConfigurationIsDownloadedAndUploadedAgain(string type, string slotPath, string setting)
        {
            // The setting is 7 when downloaded.
            ViewForm view = NewSavedDevice(type, v => Set(v, slotPath, setting, "7"));
            List<string> downloaded = ModulesAndSettings(view.Document.XmlDoc);
            string status = null;
            WhenShown<ElveRo.PG5.DeviceConfigurator.Main.ElineDownloadForm>(form =>
            {
                Click(form, "buttonOK");
                // The status text is read after OK returns, once the download has run.
                status = form.Controls.Find("labelStatusText", true).Single().Text;
            });
            Menu("&Download Settings...");
            Assert.Equal("Download complete", status);

            // Set to 3 on the PC, then the upload must bring back 7.
            Set(view, slotPath, setting, "3");
            WhenShown<UploadForm>(form => Click(form, "buttonUpload"));
            Menu("&Upload Settings...");
            Assert.Equal(downloaded, ModulesAndSettings(view.Document.XmlDoc));
        }
    }
}

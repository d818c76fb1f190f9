/*
 * Opens each property dialog from its row in an XmlPropertyGrid built over a template's merged
 * property XML, as the grid itself would through the row's UITypeEditor, and checks the value
 * written back into that XML. Edit arms an Application.Idle handler, then calls EditValue, which
 * blocks while the dialog is modal; the handler fills the dialog and clicks its accept button, and
 * SetValue then stores the returned value. The static fields changed and shownMessage collect the
 * grid's change events and the caption of any message box that CloseMessageBox catches; both are
 * reset before each use, and CloseMessageBox must be armed before the call that shows the box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.XmlPropertyGrid;
using Xunit;
using Editor = ElveRo.PG5.PropertyEditor.PropertyEditor;

namespace ElveRo.Tests
{
    /// <summary>
    /// The property dialogs opened from the property grid's row of the template item that names
    /// them, as the WinForms grid opens its "..." editor and writes the value back; each dialog is
    /// filled in and accepted by an idle handler, as a user would.
    /// </summary>
    // PropTool works on one static property list.
    [Collection("DevTool")]
    public class PropertyEditorTests
    {
        private static XmlNode Properties(string sObject)
        {
            // Loads the template index afresh on each call and merges the object's properties with
            // no device data, so each test starts from template values.
            return ProgramStart.Templates().MergePropertiesAndData(sObject, null);
        }

        private static XmlNode Item(XmlNode list, string sName)
        {
            // Finds the item by its name attribute in any category. For an unknown name it yields
            // null, and Value then throws.
            return list.SelectSingleNode(string.Format("Category/Item[@name='{0}']", sName));
        }

        private static string Value(XmlNode list, string sName)
        {
            return Item(list, sName).SelectSingleNode("Value").InnerText;
        }

        /// <summary>
        /// The names of the items whose change the grid reported.
        /// </summary>
        private static List<string> changed;

        private static PropertyDescriptor Row(XmlNode list, string sItem, string sDeviceFile = null)
        {
            var grid = new XmlPropertyGrid();
            // Replaced for every grid, so changed holds only the events of the row last built.
            changed = new List<string>();
            grid.PropertyValueChanged += (s, e) => changed.Add(e.PropertyName);
            grid.SetProperties("", "", list, null, sDeviceFile, false);
            // Looks up the row by item name on the inner PropertyGrid's selected object; the
            // result is null if no property of that name exists.
            return TypeDescriptor.GetProperties(grid.Controls.OfType<PropertyGrid>().Single().SelectedObject)[sItem];
        }

        /// <summary>
        /// Opens the item's dialog from its grid row and writes the value back; fill runs in the
        /// open dialog, then its OK (the form's accept button) is clicked.
        /// </summary>
        /// <returns>the item's value afterwards</returns>
        private static string Edit<T>(XmlNode list, string sItem, Action<T> fill, string sDeviceFile = null) where T : Form
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Idle fires repeatedly until a visible dialog of type T appears. The handler
                // unsubscribes before fill, so message pumping inside fill cannot run it again.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog != null)
                {
                    Application.Idle -= idle;
                    try
                    {
                        fill(dialog);
                        ((Button)dialog.AcceptButton).PerformClick();
                    }
                    finally
                    {
                        // a failed fill leaves no dialog open for the next test
                        if (dialog.Visible)
                        {
                            // Only reached with the dialog still shown when fill or the accept
                            // click threw, or when the accept did not close it.
                            dialog.Close();
                        }
                    }
                }
            };
            Application.Idle += idle;
            PropertyDescriptor row = Row(list, sItem, sDeviceFile);
            // With no context or service provider, EditValue returns the dialog's result after the
            // idle handler has accepted it. SetValue writes that result into the XML item and
            // raises the grid's change event.
            row.SetValue(null, ((UITypeEditor)row.GetEditor(typeof(UITypeEditor))).EditValue(null, null, row.GetValue(null)));
            // Read from the XML list rather than the row, so the result is what the grid actually
            // stored.
            return Value(list, sItem);
        }

        private static TControl Find<TControl>(Control parent) where TControl : Control
        {
            foreach (Control c in parent.Controls)
            {
                // Depth-first search in control order: the first control of the type wins, even
                // inside nested containers.
                TControl found = c as TControl ?? Find<TControl>(c);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static string NewFolder()
        {
            // Each call gives a new, empty folder under the temp path; nothing deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "PropertyEditorTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ModemNameIsPickedFromTheModemList()
        {
            var cpu = Properties("pcd3.cpu.pcd3m5540");
            // The third entry of the modem list is expected to be the GSM modem.
            string s = Edit<PG5.ModemDialogs.ChooseModemDialog>(cpu, "modemname", d => Find<ComboBox>(d).SelectedIndex = 2);
            Assert.Equal("GSM modem", s);
        }

        [Fact]
        public void NetworkGroupsGiveTheClientAndServerMasks()
        {
            var ethernet = Properties("pcd3.comm.ethernet");
            string s = Edit<PG5.NetworkGroupsDialog.NetworkGroupsDialog>(ethernet, "networkgroups", d =>
            {
                ListView groups = Find<ListView>(d);
                groups.Items[1].SubItems[1].Text = "C";
                groups.Items[0].SubItems[2].Text = string.Empty;
                groups.Items[3].SubItems[2].Text = "S";
            });
            // The three cell edits of the group list must come back as the two masks, in that
            // order.
            Assert.Equal("3;8", s);
        }

        [Fact]
        public void FtpServerUserIsEditedInFullAndBasicForm()
        {
            var ethernet = Properties("pcd3.comm.ethernet");
            string s = Edit<PG5.FtpServerUserNameFullDialog.FtpServerUserNameFullDialog>(ethernet, "ftpuser0", d =>
            {
                // The dialog is preloaded from the template: a 45 character limit and rights 0xFF.
                Assert.Equal(45, d.LengthMax);
                Assert.Equal(0xFF, d.RightAccess);
                d.UserName = "admin";
                d.GroupeId = 0x1F;
                d.AccessTypeReadOnly = true;
            });
            // The value lists the user name, the template's password, group id, rights and the
            // access type, comma separated.
            Assert.Equal("admin,rootpasswd,0x1F,0xFF,rd_only", s);

            s = Edit<PG5.FtpServerUserNameDialog.FtpServerUserNameDialog>(ethernet, "ftpuser1", d =>
            {
                d.Password = "secret";
                d.AccessTypeReadOnly = false;
            });
            // The basic form keeps the template's user name, group and rights, and changes only
            // the password and access.
            Assert.Equal("guest,secret,0x2,0x1", s);
        }

        [Fact]
        public void MediaAllocationKeepsToTheDeviceAndTheProgramsUse()
        {
            var cpu = Properties("pcd3.cpu.pcd3m5540");
            string sDevice = Path.Combine(NewFolder(), "Device1.saiadev");
            // The .pcd file next to the device reports 120 registers in use, which the dialog
            // shows and checks the new range against.
            File.WriteAllText(Path.ChangeExtension(sDevice, ".pcd"), "[AllocatedMedia]\nRegisters=120\n");
            // 4000-4100 can't hold the 120 registers the program uses: refused, the value stays
            shownMessage = null;
            string s = Edit<PG5.DynamicMediaAllocationDialog.MediaAllocationDialog>(cpu, "dynamicspace", d =>
            {
                Find<DataGridView>(d)[2, 0].Value = "4100";
                // Armed inside fill so the refusal's message box is caught and its caption
                // recorded.
                CloseMessageBox();
            }, sDevice);
            Assert.Equal("Dynamic media allocation", shownMessage);
            Assert.Equal(Value(cpu, "dynamicspace"), s);

            s = Edit<PG5.DynamicMediaAllocationDialog.MediaAllocationDialog>(cpu, "dynamicspace", d =>
            {
                DataGridView grid = Find<DataGridView>(d);
                // Column 3 holds the upper limit and column 4 holds the count read from the .pcd
                // file.
                Assert.Equal("16383", grid[3, 0].Value.ToString());
                Assert.Equal("120", grid[4, 0].Value.ToString());
                grid[1, 0].Value = "5000";
                grid[2, 0].Value = "5999";
            }, sDevice);
            // 5000 to 5999 gives 1000 registers, enough for the 120 in use, so the range is
            // accepted and written among the other media ranges.
            Assert.StartsWith("counters=1000-1599;timers=100-199;registers=5000-5999;volatileflags=4000-7999;", s);
            Assert.EndsWith(";timebase=100;lasttimer=199;lastvolatileflag=7999", s);
        }

        [Fact]
        public void MotionProfilesComeBackToTheirDefault()
        {
            var cpu = Properties("pcd3.cpu.pcd3m5540");
            // Preset so the test can see the dialog load the current value before Default replaces
            // it.
            Item(cpu, "motionprofiles").SelectSingleNode("Value").InnerText = "Mine,1,2,3";
            string s = Edit<PG5.MotionProfiles.MotionProfilesDialog>(cpu, "motionprofiles", d =>
            {
                Assert.Equal("Mine,1,2,3", d.MotionProfiles);
                d.Controls.Find("buttonDefault", true).OfType<Button>().Single().PerformClick();
            });
            Assert.Equal("Slow,100,50,50;Fast,1000,500,500", s);
        }

        [Fact]
        public void BACnetAutoConnectTakesAnAddressAndPort()
        {
            var ethernet = Properties("pcd3.comm.ethernet");
            string s = Edit<PG5.BACnetAutoConnectDialog.BACnetAutoConnectDialog>(ethernet, "bacnetautoconnect", d =>
            {
                Find<TextBox>(d).Text = "192.168.10.20";
            });
            // With only an address typed, the default port 47808 is appended.
            Assert.Equal("192.168.10.20:47808", s);
        }

        [Fact]
        public void TimeZoneSetsTheCodeAndTheCountry()
        {
            var cpu = Properties("pcd3.cpu.pcd3m5540");
            string s = Edit<PG5.TimeZoneDaylightSavingTimeDialog.TimeZoneDaylightSavingTimeDialog>(cpu, "rtccountryzone", d =>
            {
                Assert.Equal("UTC", d.TimeZoneName);
                d.TrySetCountryName("Switzerland");
            });
            Assert.Equal("Switzerland", s);
            // Choosing a country also writes the time zone item as a POSIX TZ rule, yet the grid
            // reports a change only for the edited item.
            Assert.Equal("CET-1CEST,M3.5.0,M10.5.0/3", Value(cpu, "rtctimezone"));
            Assert.Equal(new[] { "rtccountryzone" }, changed);
        }

        [Fact]
        public void IPAccessListIsEditedInItsItems()
        {
            var ethernet = Properties("pcd3.comm.ethernet");
            // the dialog returns "": after a first edit the item's own value no longer changes,
            // the grid learns of the edit from the dialog's update indicator
            Item(ethernet, "aclipdialog").SelectSingleNode("Value").InnerText = string.Empty;
            // a description cleared in the grid is read back from the device file as an empty Value
            Item(ethernet, "aclipdesc1").SelectSingleNode("Value").RemoveAll();
            string s = Edit<PG5.NetIPCtrlListDialog.NetIPCtrlListDialog>(ethernet, "aclipdialog", d =>
            {
                Assert.True(d.isWhiteList);
                DataGridView grid = Find<DataGridView>(d);
                grid[0, 1].Value = "10.1.0.0";
                grid[1, 1].Value = "255.255.0.0";
                grid[2, 1].Value = "Office";
            });
            // The edits land in the numbered aclip items of row 1, while row 0 keeps its template
            // address.
            Assert.Equal(string.Empty, s);
            Assert.Equal("10.1.0.0", Value(ethernet, "aclipip1"));
            Assert.Equal("255.255.0.0", Value(ethernet, "aclipmask1"));
            Assert.Equal("Office", Value(ethernet, "aclipdesc1"));
            Assert.Equal("192.168.10.0", Value(ethernet, "aclipip0"));
            Assert.Equal(new[] { "aclipdialog" }, changed);
        }

        [Fact]
        public void ChecksRefuseABadTypedValue()
        {
            var ethernet = Properties("pcd3.comm.ethernet");
            PropertyDescriptor row = Row(ethernet, "bacnetautoconnect");
            shownMessage = null;
            // Armed before SetValue, because the typed value's check shows its message box during
            // that call.
            CloseMessageBox();
            row.SetValue(null, "10.0.0.1");
            Assert.Equal("BACnet auto-connect (BBMD)", shownMessage);
            // A refused value raises no change event and leaves the item as it was.
            Assert.Empty(changed);
            row.SetValue(null, "10.0.0.1:47808");
            Assert.Equal("10.0.0.1:47808", Value(ethernet, "bacnetautoconnect"));
            shownMessage = null;
            CloseMessageBox();
            Row(ethernet, "aclipdialog").SetValue(null, "10.0.0");
            Assert.Equal("IP access list", shownMessage);
            // After the refused "10.0.0", the item still holds its template value.
            Assert.Equal("aclipdialog", Value(ethernet, "aclipdialog"));

            // The static checks accept an empty value and address:port pairs, and reject a missing
            // port, an octet above 255, port 0, too few octets or non-numeric octets.
            Assert.True(Editor.BACnetAutoConnectCheck(""));
            Assert.True(Editor.BACnetAutoConnectCheck("10.0.0.1:47808"));
            Assert.False(Editor.BACnetAutoConnectCheck("10.0.0.1"));
            Assert.False(Editor.BACnetAutoConnectCheck("10.0.0.256:47808"));
            Assert.False(Editor.BACnetAutoConnectCheck("10.0.0.1:0"));
            Assert.True(Editor.NetIPCtrlListCheck("255.255.0.0"));
            Assert.False(Editor.NetIPCtrlListCheck("10.0.0"));
            Assert.False(Editor.NetIPCtrlListCheck("10.0.0.x"));
        }

        /// <summary>
        /// Picks the file in the file dialog the S-Net dialog opens, for the device of the project.
        /// </summary>
        private static string ChooseSNetFile(XmlNode profisbus, string sDevice)
        {
            // The project folder is the parent of the device folder, e.g. temp/x for
            // temp/x/Device1/Device1.saiadev; the S-Net file is copied there from the test data.
            string sProject = Path.GetDirectoryName(Path.GetDirectoryName(sDevice));
            File.Copy("data/Network.snet", Path.Combine(sProject, "Network.snet"), true);
            return Edit<Form>(profisbus, "snetfilename", d =>
            {
                // the picker opens in the project folder
                Assert.Equal(Path.GetFileName(sProject), d.Controls.Cast<Control>().Single(c => c.GetType().Name == "DirComboBox").Text);
                // The full path is typed, and the stored value is expected to be made relative to
                // the device folder, giving ..\Network.snet.
                d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(sProject, "Network.snet");
            }, sDevice);
        }

        /// <summary>
        /// Caption of the last message box closed by CloseMessageBox; tests set it to null before
        /// arming so a stale caption cannot pass.
        /// </summary>
        private static string shownMessage;

        private static void CloseMessageBox()
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Message boxes are recognised by their form type name, since the box's class is
                // not referenced here.
                Form box = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    Application.Idle -= idle;
                    shownMessage = box.Text;
                    box.Close();
                }
            };
            Application.Idle += idle;
        }

        [Fact]
        public void SNetConfigFileIsKeptRelativeAndCopiesTheBusSettings()
        {
            var profisbus = Properties("pcd3.comm.profisbus");
            string s = ChooseSNetFile(profisbus, Path.Combine(NewFolder(), "Device1", "Device1.saiadev"));
            Assert.Equal(Path.Combine("..", "Network.snet"), s);
            Assert.Equal(new[] { "snetfilename" }, changed);
            // The bus settings are copied from the S-Net file's entry for Device1 into the
            // profisbus items.
            Assert.Equal("5", Value(profisbus, "address"));
            Assert.Equal("1", Value(profisbus, "slaveprofisbus"));
            Assert.Equal("sbus", Value(profisbus, "busprofile"));
            Assert.Equal("1500000", Value(profisbus, "baudrateprofisbus"));
            Assert.Equal("400", Value(profisbus, "slottime"));
            Assert.Equal("800", Value(profisbus, "maxtsdr"));
            Assert.Equal("2", Value(profisbus, "retries"));
        }

        [Fact]
        public void SNetConfigFileWithoutTheDeviceIsRefused()
        {
            var profisbus = Properties("pcd3.comm.profisbus");
            shownMessage = null;
            CloseMessageBox();
            string s = ChooseSNetFile(profisbus, Path.Combine(NewFolder(), "Device2", "Device2.saiadev"));
            // Device2 has no entry in the S-Net file, so the choice is refused: the value is
            // empty, no change is reported, and the address keeps its template value 0.
            Assert.Equal(string.Empty, s);
            Assert.Equal("S-Net configuration", shownMessage);
            Assert.Empty(changed);
            Assert.Equal("0", Value(profisbus, "address"));
        }
    }
}

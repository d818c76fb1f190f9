/*
 * Runs the configurator executable under mono as a child process with command-line switches and
 * checks the device files and properties it leaves in a temporary folder. Run waits for the
 * process and returns its exit code. CreateDevice writes a minimal settings file and runs /create
 * on it. CreateNetwork makes a master and a slave device whose profisbus slots both point to a
 * Network.snet copied from the test data. The last test starts one instance with no file, then
 * queries it over .NET remoting IPC to see that later starts hand their command line to it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Xml;
using ElveRo.PG5.RemoteCommunication;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The start forms of the device configurator, each run as the program itself from a shell.
    /// </summary>
    // The running instance serves the IPC port "IPCServerChannel".
    [Collection("IPCServerChannel")]
    public class StartFormTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "i11-" + Guid.NewGuid().ToString("N"));

        public StartFormTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Process Launch(params string[] args)
        {
            // Each argument is wrapped in double quotes: (path, "/create") gives SDevConf52.exe
            // "path" "/create".
            ProcessStartInfo info = new ProcessStartInfo("mono", "SDevConf52.exe \"" + string.Join("\" \"", args) + "\"");
            // The executable is looked up relative to the test's base directory.
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Without the shell the process is started directly, so the returned Process gives its
            // exit code.
            info.UseShellExecute = false;
            return Process.Start(info);
        }

        private static int Run(params string[] args)
        {
            using (Process process = Launch(args))
            {
                // After 120000 ms (2 minutes) the child is killed and the test fails instead of
                // hanging.
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    Assert.Fail("the start did not end");
                }
                return process.ExitCode;
            }
        }

        private static string DeviceType(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // The device type is the name attribute of the top Object.
            return doc.SelectSingleNode("LanverexObjectData/Object/@name").Value;
        }

        /// <summary>
        /// A device file made by /create from its settings file.
        /// </summary>
        private string CreateDevice(string name)
        {
            // The name can hold a subfolder, as with "Master/Master", so that folder is made
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name)));
            // A settings file holding only PcdType=1; /create builds the device from it, and the
            // create test expects pcd3.controller.pcd3m5540.
            File.WriteAllText(Path.Combine(folder, name + ".5hw"), "[Pcd]\r\nPcdType=1\r\n");
            string path = Path.Combine(folder, name + ".saiadev");
            Assert.Equal(0, Run(path, "/create"));
            return path;
        }

        private static XmlNode Property(XmlDocument doc, string name)
        {
            // Finds an Item by name in the object of the profisbus slot.
            return doc.SelectSingleNode("//Slot[@name='profisbus']/Object/PropertyList/Category/Item[@name='" + name + "']");
        }

        private static string Property(string path, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return Property(doc, name).InnerText;
        }

        /// <summary>
        /// The sample S-Net file's master and slave, whose Profi-S-Bus slots use it.
        /// </summary>
        private string CreateNetwork()
        {
            foreach (string name in new[] { "Master", "Device1" })
            {
                string path = CreateDevice(Path.Combine(name, name));
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                // The devices sit in their own subfolders and the network file at the folder's
                // root, hence the path one level up.
                Property(doc, "snetfilename").InnerText = "../Network.snet";
                doc.Save(path);
            }
            string network = Path.Combine(folder, "Network.snet");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "Network.snet"), network);
            return network;
        }

        [Fact]
        public void SNetUpdateGivesEachDeviceOfTheNetworkItsAddressAndTheBusSettings()
        {
            string network = CreateNetwork();
            Assert.Equal(0, Run(network, "/snetupdate"));
            Assert.Equal("1", Property(Path.Combine(folder, "Master", "Master.saiadev"), "address"));
            Assert.Equal("5", Property(Path.Combine(folder, "Device1", "Device1.saiadev"), "address"));
            Assert.Equal("1500000", Property(Path.Combine(folder, "Device1", "Device1.saiadev"), "baudrateprofisbus"));
        }

        [Fact]
        public void CreateMakesTheDeviceFileFromItselfOrItsSettingsFileElseFails()
        {
            string path = CreateDevice("Plant");
            Assert.Equal("pcd3.controller.pcd3m5540", DeviceType(path));
            // /create also writes the generated source beside the device.
            Assert.True(File.Exists(Path.Combine(folder, "__Plant.src")));

            // With the settings file gone, /create on the existing device file writes it again.
            File.Delete(Path.Combine(folder, "Plant.5hw"));
            Assert.Equal(0, Run(path, "/create"));
            Assert.True(File.Exists(Path.Combine(folder, "Plant.5hw")));

            // no device file, no settings file, no default device file
            Assert.Equal(1, Run(Path.Combine(folder, "None.saiadev"), "/create"));
            Assert.False(File.Exists(Path.Combine(folder, "None.saiadev")));
        }

        /// <summary>
        /// Waits up to a minute for what the running instance does.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            // 120 tries 500 ms apart make the minute; an exception from the condition counts as a
            // no and is tried again.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (condition())
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
                Thread.Sleep(500);
            }
            return false;
        }

        /// <summary>
        /// Asks the running instance, as CommClient does.
        /// </summary>
        private static bool IsOpenInRunningInstance(string path)
        {
            bool open;
            RemoteCommServer server = (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer");
            // IsDeviceOpen reports through its return value whether the query worked and through
            // open whether the device is open; both must be true.
            return server.IsDeviceOpen(path, out open) && open;
        }

        [Fact]
        public void ASecondStartHandsItsCommandLineToTheRunningInstance()
        {
            string network = CreateNetwork();
            string path = Path.Combine(folder, "Master", "Master.saiadev");
            string slave = Path.Combine(folder, "Device1", "Device1.saiadev");
            // this process leaves the port to the running instance
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                ChannelServices.UnregisterChannel(channel);
            }
            // A client channel only, so this process can call the instance without serving the
            // port itself.
            IpcClientChannel client = new IpcClientChannel();
            ChannelServices.RegisterChannel(client, false);
            Process first = Launch();
            try
            {
                // Getting an answer at all shows the instance is serving; the master is not open
                // yet.
                Assert.True(Eventually(() => !IsOpenInRunningInstance(path)));
                // The second start exits with 0 after handing the path to the running instance.
                Assert.Equal(0, Run(path));
                Assert.True(Eventually(() => IsOpenInRunningInstance(path)));
                // the running instance updates the open device in its view, the other in its file
                Assert.Equal(0, Run(network, "/snetupdate"));
                Assert.True(Eventually(() => Property(slave, "address") == "5"));
                // The master's file on disk keeps its address of 0 because the instance changes
                // only its open view of it.
                Assert.Equal("0", Property(path, "address"));
            }
            finally
            {
                // The instance is killed and the client channel dropped, so later tests in the
                // collection find the port and the channel list free.
                first.Kill();
                first.WaitForExit();
                ChannelServices.UnregisterChannel(client);
            }
        }
    }
}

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
    // The running instance serves the IPC port "IPCServerChannel", as RemoteCommunicationTests does.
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
            ProcessStartInfo info = new ProcessStartInfo("mono", "SDevConf52.exe \"" + string.Join("\" \"", args) + "\"");
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            return Process.Start(info);
        }

        private static int Run(params string[] args)
        {
            using (Process process = Launch(args))
            {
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
            return doc.SelectSingleNode("LanverexObjectData/Object/@name").Value;
        }

        /// <summary>
        /// A device file made by /create from its settings file.
        /// </summary>
        private string CreateDevice(string name)
        {
            File.WriteAllText(Path.Combine(folder, name + ".5hw"), "[Pcd]\r\nPcdType=1\r\n");
            string path = Path.Combine(folder, name + ".saiadev");
            Assert.Equal(0, Run(path, "/create"));
            return path;
        }

        [Fact]
        public void CreateMakesTheDeviceFileFromItselfOrItsSettingsFileElseFails()
        {
            string path = CreateDevice("Plant");
            Assert.Equal("pcd3.controller.pcd3m5540", DeviceType(path));
            Assert.True(File.Exists(Path.Combine(folder, "__Plant.src")));

            File.Delete(Path.Combine(folder, "Plant.5hw"));
            Assert.Equal(0, Run(path, "/create"));
            Assert.True(File.Exists(Path.Combine(folder, "Plant.5hw")));

            // no device file, no settings file, no default device file
            Assert.Equal(1, Run(Path.Combine(folder, "None.saiadev"), "/create"));
            Assert.False(File.Exists(Path.Combine(folder, "None.saiadev")));
        }

        /// <summary>
        /// Asks the running instance, as CommClient does, until it answers.
        /// </summary>
        private static bool IsOpenInRunningInstance(string path, bool expected)
        {
            RemoteCommServer server = (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer");
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    bool open;
                    if (server.IsDeviceOpen(path, out open) && open == expected)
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

        [Fact]
        public void ASecondStartHandsItsCommandLineToTheRunningInstance()
        {
            string path = CreateDevice("Plant");
            // this process leaves the port to the running instance
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                ChannelServices.UnregisterChannel(channel);
            }
            IpcClientChannel client = new IpcClientChannel();
            ChannelServices.RegisterChannel(client, false);
            Process first = Launch();
            try
            {
                Assert.True(IsOpenInRunningInstance(path, false));
                Assert.Equal(0, Run(path));
                Assert.True(IsOpenInRunningInstance(path, true));
            }
            finally
            {
                first.Kill();
                first.WaitForExit();
                ChannelServices.UnregisterChannel(client);
            }
        }
    }
}

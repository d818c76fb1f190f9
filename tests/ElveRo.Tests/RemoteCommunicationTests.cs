using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using ElveRo.PG5.RemoteCommunication;
using Xunit;

namespace ElveRo.Tests
{
    [Collection("IPCServerChannel")]
    public class RemoteCommunicationTests
    {
        // The running instance's side, registered as 006's CommServer does it.
        private static readonly object ServerLock = new object();
        private static bool serverStarted;

        private static RemoteCommServer ConnectAsSecondLaunch()
        {
            lock (ServerLock)
            {
                if (!serverStarted)
                {
                    IDictionary properties = new Hashtable();
                    properties["portName"] = "IPCServerChannel";
                    properties["exclusiveAddressUse"] = false;
                    ChannelServices.RegisterChannel(new IpcChannel(properties, null, null), false);
                    RemotingConfiguration.RegisterWellKnownServiceType(
                        typeof(RemoteCommServer), "RemoteCommServer", WellKnownObjectMode.Singleton);
                    serverStarted = true;
                }
            }
            // The second launch's side, as 006's CommClient does it.
            return (RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer");
        }

        [Fact]
        public void CommandLineAndDeviceQueryReachTheRunningInstance()
        {
            var proxy = ConnectAsSecondLaunch();
            string[] received = null;
            ReceiveCommandEventHandler handler = (s, e) => received = e.CommandLineArguments;
            RemoteCommServer.ReceiveCommandEvent += handler;
            RemoteCommServer.CheckIfDeviceOpen = path => path == @"C:\Project\Device1.dev";
            try
            {
                proxy.SendCommandLineArguments(new[] { @"C:\Project\Device1.dev", "/snetupdate" }, out bool sent);
                Assert.True(sent);
                Assert.Equal(new[] { @"C:\Project\Device1.dev", "/snetupdate" }, received);

                Assert.True(proxy.IsDeviceOpen(@"C:\Project\Device1.dev", out bool open));
                Assert.True(open);
                Assert.True(proxy.IsDeviceOpen(@"C:\Project\Other.dev", out open));
                Assert.False(open);
            }
            finally
            {
                RemoteCommServer.ReceiveCommandEvent -= handler;
                RemoteCommServer.CheckIfDeviceOpen = null;
            }

            // with nobody listening the second launch learns that nothing received its command
            proxy.SendCommandLineArguments(new[] { "x.dev" }, out bool unsent);
            Assert.False(unsent);
            Assert.False(proxy.IsDeviceOpen("x.dev", out bool unknown));
            Assert.False(unknown);
        }
    }
}

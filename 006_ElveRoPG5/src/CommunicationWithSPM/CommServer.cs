/*
 * Serves the running instance's side of the IPC link used by CommClient. Start points the static
 * hooks of RemoteCommServer at this object's handlers. It then registers a server channel on port
 * name "IPCServerChannel" and publishes RemoteCommServer as a singleton at "RemoteCommServer",
 * which matches the client's URI. An incoming command line is routed to UpdateSNetConfig or
 * OpenFileDelegate, and a device-open query goes to FileAlreadyOpenDelegate. The hooks are set
 * before the channel opens, so the first request already finds its handlers.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;

using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;

using ElveRo.PG5.RemoteCommunication;

namespace ElveRo.PG5.CommunicationWithSPM
{
    public class CommServer
    {
        public event UpdateSNetConfigDelegate UpdateSNetConfig;
        public event OpenFileHandlerDelegate OpenFileDelegate;
        /// <summary>
        /// Answers device-open queries. With no subscriber, every query reports the file as not
        /// open.
        /// </summary>
        public event CheckIfFileAlreadyOpenDelegate FileAlreadyOpenDelegate;

        RemoteCommServer serverCommObj = null;

        /// <summary>
        /// ReceiveCommandEvent is static, so each call to Start adds one more subscription, while
        /// CheckIfDeviceOpen is simply replaced. A command therefore reaches this handler once per
        /// Start call.
        /// </summary>
        public void Start()
        {
            // Start the IPC server

            RemoteCommServer.ReceiveCommandEvent += new ReceiveCommandEventHandler(RemoteCommServer_ReceiveCommandEvent);
            RemoteCommServer.CheckIfDeviceOpen = new CheckIfDeviceOpenDelegate (CheckIfDevOpen);
            StartServer();
        }

        void StartServer()
        {
            Trace.WriteLineIf (CW_Global.ComSPMSwitch.TraceVerbose, 
                string.Format ("Verbose: Try to start IPC CommServer (port '{0}')", "IPCServerChannel"));

            // Set the properties of the channel before registering.
            IDictionary dictChannelProperty = new Hashtable();
            dictChannelProperty["portName"] = "IPCServerChannel";
            dictChannelProperty["exclusiveAddressUse"] = false;
            // The account of the current Windows user is the one allowed to connect to the
            // channel, so client processes must run under the same user.
            dictChannelProperty["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

            try
            {
                IpcChannel regChannel = new IpcChannel(dictChannelProperty, null, null);

                if (ChannelServices.GetChannel(regChannel.ToString()) == null)
                {
                    ChannelServices.RegisterChannel(regChannel, false);
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: IPC CommServer Channel registered.");
                }

                // Singleton mode means that all client calls go to one shared RemoteCommServer
                // instance.
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemoteCommServer), "RemoteCommServer", WellKnownObjectMode.Singleton);
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Service type registered.");

                serverCommObj = ((RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer"));

                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, 
                    string.Format("Verbose: IPC CommServer started (port '{0}')", "IPCServerChannel"));
            }
            catch(Exception ex)
            {
                // A failure is only traced and Start returns normally. Clients then fail later
                // when they try to connect.
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceError, 
                    string.Format("Error: Unable to start 'CommServer' ('{0}')", ex.Message));
            }
        }

        /// <summary>
        /// With two or more arguments, a second argument of "/snetupdate" sends the first to
        /// UpdateSNetConfig, and any other second argument sends it to OpenFileDelegate. For
        /// example, {"a.5hw", "/snetupdate"} calls UpdateSNetConfig("a.5hw"). Arguments after the
        /// second are ignored, and with no subscriber the command is dropped.
        /// </summary>
        private void RemoteCommServer_ReceiveCommandEvent(object sender, CommandLineEventArgs e)
        {
            // Open the design file.
            string[] sCommandLineArg = e.CommandLineArguments;

            if (sCommandLineArg.Length > 1)
            {
                Trace.WriteLineIf (CW_Global.ComSPMSwitch.TraceVerbose, 
                    string.Format ("Verbose: Receive command event: '{0}; {1}')", sCommandLineArg[0], sCommandLineArg[1]));
                if (sCommandLineArg[1] == "/snetupdate")
                {
                    if (UpdateSNetConfig != null)
                    {
                        UpdateSNetConfig(sCommandLineArg[0]);
                        Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                    }
                }
                else
                {
                    if (OpenFileDelegate != null)
                    {
                        OpenFileDelegate(sCommandLineArg[0]);
                        Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                    }
                }
            }
            else if (sCommandLineArg.Length > 0)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, 
                    string.Format("Verbose: Receive command event: '{0}')", sCommandLineArg[0]));
                if (OpenFileDelegate != null)
                {
                    OpenFileDelegate(sCommandLineArg[0]);
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Calls the Open file delegate.");
                }
            }
            else
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Receive command event: no argument");
        }

        private bool CheckIfDevOpen (string sDeviceFilePath)
        {
            if (FileAlreadyOpenDelegate != null)
                return FileAlreadyOpenDelegate(sDeviceFilePath);

            return false;
        }

    }
}

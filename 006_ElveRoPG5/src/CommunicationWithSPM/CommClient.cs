using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Channels.Http;

using ElveRo.PG5.RemoteCommunication;

namespace ElveRo.PG5.CommunicationWithSPM
{
    public class CommClient
    {
        /// <summary>
        /// Proxy set by ConnectToServer and cleared by DisconnectServer; while it is null, both
        /// remote-call methods return false without calling anything.
        /// </summary>
        RemoteCommServer serverCommObj = null;
        /// <summary>
        /// Channel kept by ConnectToServer so that DisconnectServer can unregister it afterwards.
        /// </summary>
        IpcChannel registedChannel = null;

        public CommClient()
        {
        }

        /// <summary>
        /// Returns false when no other instance runs, so the caller handles the arguments itself.
        /// Returns true only if the connection succeeded and the remote call did not throw.
        /// DisconnectServer runs even after a failed connection.
        /// </summary>
        public bool FindInstanceAndSendCommand(string[] args)
        {
            if (!InstanceAlreadyRunning())
                 return false;

            bool success = false;
            if (ConnectToServer())
               success = SendCommandLineArguments(args);

            DisconnectServer();
            return success;
        }

        /// <summary>
        /// With no other instance it returns true and bDeviceFileOpen stays false, since no other
        /// process can hold the file. A failed connection or remote call returns false.
        /// </summary>
        public bool FindInstanceAndCheckIfDeviceOpen(string sDeviceFileName, out bool bDeviceFileOpen)
        {
            bDeviceFileOpen = false;
            if (!InstanceAlreadyRunning())
                return true;

            bool success = false;
            if (ConnectToServer())
                success = CheckIfDeviceOpen(sDeviceFileName, out bDeviceFileOpen);

            DisconnectServer();
            return success;
        }

        /// <summary>
        /// Counts the processes whose name matches this one, including this one, so a count above 1
        /// means another instance exists. For example, two launches give a count of 2 and return
        /// true. Any exception returns false, and callers then act as if they were alone.
        /// </summary>
        static private bool InstanceAlreadyRunning()
        {
            try
            {
                // Get the current process name.
                Process current = Process.GetCurrentProcess();
                int iProcessCount = Process.GetProcessesByName(current.ProcessName).Length;
                // Under Mono another program's process bears the runtime's name: an instance is
                // found by its command line, which names this program.
                if (iProcessCount < 2 && Directory.Exists("/proc"))
                {
                    // Runs only when no same-named peer was found and /proc exists. It adds every
                    // other process whose command line names "<ProcessName>.exe".
                    iProcessCount += Process.GetProcesses().Count(p => p.Id != current.Id && RunsProgram(p.Id, current.ProcessName + ".exe"));
                }

                // Verify if other process instance exists
                if (iProcessCount > 1)
                {
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Found a running instance of 'configurator'.");
                    return true;
                }

                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Running instance of 'configurator' not found.");
                return false;
            }
            catch (Exception Ex)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
                    string.Format("Info: Unable to retrieve process information ({0}).", Ex.Message));
                return false;
            }
        }

        /// <summary>
        /// /proc/&lt;pid&gt;/cmdline holds the arguments separated by NUL characters. Each
        /// argument's file-name part must match exactly. A failed read, for example because the
        /// process has exited, counts as no match.
        /// </summary>
        static private bool RunsProgram(int iProcessId, string sProgramFileName)
        {
            try
            {
                return File.ReadAllText("/proc/" + iProcessId + "/cmdline").Split('\0').Any(s => Path.GetFileName(s) == sProgramFileName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true once the proxy exists. This does not prove that a server is listening:
        /// Activator.GetObject builds the proxy without contacting the server, so a missing server
        /// only shows up as an exception in the later remote call.
        /// </summary>
        bool ConnectToServer()
        {
            try
            {
                // Create an IPC client channel
                IpcChannel regChannel = new IpcChannel("IPCClientChannel");

                // Registration is skipped when ChannelServices already holds a channel under this
                // key, because registering a duplicate channel name throws.
                if (ChannelServices.GetChannel(regChannel.ToString()) == null)
                {
                    // Register the client IPC channel.
                    ChannelServices.RegisterChannel(regChannel, false);
                    Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Communication channel registered.");
                }
               
                registedChannel = regChannel;

                serverCommObj = ((RemoteCommServer)Activator.GetObject(typeof(RemoteCommServer), "ipc://IPCServerChannel/RemoteCommServer"));

                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Instance of remote object created.");

            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
                    string.Format("Info: Unable to connect to server ({0}).", ex.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unregistering lets a later ConnectToServer register the client channel again. A failure
        /// here is only traced, and the proxy is cleared in either case.
        /// </summary>
        private void DisconnectServer()
        {
            if (registedChannel == null)
                return;

            try
            {
                ChannelServices.UnregisterChannel(registedChannel);
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceVerbose, "Verbose: Disconected from remote server.");
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
                    string.Format("Info: Unable to disconnect to server ({0}).", ex.Message));
            }

            serverCommObj = null;
        }

        bool SendCommandLineArguments(string[] sCommandLineArg)
        {
            if (serverCommObj == null)
                return false;

            bool bResult = false;
            try
            {
                serverCommObj.SendCommandLineArguments(sCommandLineArg, out bResult);

                Trace.WriteLineIf (CW_Global.ComSPMSwitch.TraceVerbose, 
                    string.Format ("Verbose: Send command line to server: '{0}'.", string.Join(" ", sCommandLineArg)));
                
                // Set after the remote call returns, so true means only that the call did not
                // throw, whatever the server wrote into bResult.
                bResult = true;
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(CW_Global.ComSPMSwitch.TraceInfo, 
                    string.Format("Info: Unable send command line argument to connect to server ({0}).", ex.Message));
            }
            return bResult;
        }

        /// <summary>
        /// Returns the server's own result together with its out value. Any exception resets both
        /// to false, so a caller never sees a half-filled answer.
        /// </summary>
        bool CheckIfDeviceOpen(string sDeviceFilePath, out bool bDeviceOpen)
        {
            bDeviceOpen = false;
            if (serverCommObj == null)
                return false;

            bool bResult = false;
            try
            {
                bResult = serverCommObj.IsDeviceOpen(sDeviceFilePath, out bDeviceOpen);
                Trace.WriteLineIf (CW_Global.ComSPMSwitch.TraceVerbose, 
                    string.Format ("Verbose: device file '{0}' open : '{1}'.", sDeviceFilePath, bDeviceOpen));
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf (CW_Global.ComSPMSwitch.TraceInfo, 
                    string.Format ("Info: Unable to check if device file already open ({0}).", ex.Message));
                bDeviceOpen = false;
                bResult = false;
            }
            return bResult;
        }
    }
}

using System;
using System.Collections.Generic;

namespace ElveRo.PG5.RemoteCommunication
{
    // this is to notify any upcoming(active) notification
    public delegate void ReceiveCommandEventHandler(object sender, CommandLineEventArgs e);
    // this delegate is for handeling check if device is open reqest.
    public delegate bool CheckIfDeviceOpenDelegate(string sDeviceFilePath);

    /// <summary>
    /// Static members hold the subscribers and the device-check delegate, so every instance created
    /// by the remoting runtime shares the same handlers.
    /// </summary>
    public class RemoteCommServer : MarshalByRefObject
    {
        // Contains references to all clients subscribed to this event
        static private ReceiveCommandEventHandler ReceiveCommand;
        // collects reference to event function
        static public event ReceiveCommandEventHandler ReceiveCommandEvent
        {
            // Delegate.Combine and Remove replace the static multicast list instead of editing it;
            // removing a handler never added leaves the list unchanged.
            add { ReceiveCommand = (ReceiveCommandEventHandler)Delegate.Combine(ReceiveCommand, value); }
            remove { ReceiveCommand = (ReceiveCommandEventHandler)Delegate.Remove(ReceiveCommand, value); }
        }
        // this delegate that client will hold for method holded by client.
        static public CheckIfDeviceOpenDelegate CheckIfDeviceOpen;

        // this remote method will invoke event function defined as delegate
        // that will notify all the client that has been subscribed.
        public void SendCommandLineArguments(string[] sCommandLineArguments, out bool bCommandSended)
        {
            var comm = new CommandLineEventArgs(sCommandLineArguments);
            // With no subscriber the call is skipped and the out flag reports false, telling the
            // second launch that no running instance received the arguments.
            if (ReceiveCommand != null)
            {
                // Subscribers run in subscription order on the remoting call's thread; an
                // exception from one stops the rest and reaches the caller, leaving the flag
                // unset.
                ReceiveCommand(this, comm);
                bCommandSended = true;
            }
            else
                bCommandSended = false;
        }
        // this is client invoke this method to call delegate method in client to find out 
        // wether device had been open.
        public bool IsDeviceOpen(string sDeviceFilePath, out bool bDeviceOpen)
        {
            // The out value is set first so it reads false whenever no checker is registered.
            bDeviceOpen = false;
            if (CheckIfDeviceOpen == null)
                return false;
            // invoke delegate method in client.
            bDeviceOpen = CheckIfDeviceOpen(sDeviceFilePath);
            // Returning true means a checker answered, separate from whether the device is open.
            return true;
        }
    }

    // this is custom class RegisterChannel need to alocate in same assembly/namespace both in server and client side
    // even though has access to it and can compiled and bulded correctly but to let end process accept our custom
    // class to be transfered as we intended we need to declear as serializable then ensure all the program run from
    // same assembly/namespace (in this case, in same assembly).
    [Serializable]
    public class CommandLineEventArgs : EventArgs
    {
        // passing string array that contains arguments submitted to client, in this case
        // it will be send to PG5 HMI instance to show.
        string[] sCommandLineArguments;
        // public constructor. server invoke this to create instance of 
        // command line event argument class. or passing instance of event argument 
        // with its construction.
        public CommandLineEventArgs(string[] sCommandLineArguments)
        {
            // The array reference is stored as given, so a null array passes through unchanged.
            this.sCommandLineArguments = sCommandLineArguments;
        }
        // "get" method to aviable MarshalByRefObject command line
        // arguments to alocated class in pg5 hmi instance reading.
        public string[] CommandLineArguments
        {
            get { return sCommandLineArguments; }
        }
    }
}

// Example of the controller web-server client ElveRo.SFtpDnld.httplib: runs each of its jobs once
// and prints the result. The controller's address and login are read from SFtpDnldExample.ini
// beside the program; as shipped it points at the stand-in stubs/ControllerWebServer on this machine.
using System;
using System.IO;
using System.Threading;
using ElveRo.Encryption;
using ElveRo.SFtpDnld;

namespace SFtpDnldExample
{
    /// <summary>
    /// Program also serves as the Progress sink that the upload job reports to.
    /// </summary>
    internal class Program : Progress
    {
        /// <summary>
        /// Run blocks on this event and the Dispatch handler sets it. Because it resets itself,
        /// each WaitOne takes exactly one completion. result carries that completion's state from
        /// the handler to Run.
        /// </summary>
        private static readonly AutoResetEvent done = new AutoResetEvent(false);
        private static MyState result;

        public int Notify(int percent, string text)
        {
            // Only the final step and steps carrying text are printed. Returning 0 lets the upload
            // continue.
            if (percent == 100 || text.Length > 0) Console.WriteLine("  progress {0}% {1}", percent, text);
            return 0;
        }

        private static void Main()
        {
            // The settings file is looked up in the program's base directory, not in the current
            // directory.
            var settings = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SFtpDnldExample.ini"), Globals.cSettings);
            string host = settings.GetString(Globals.pIpAddress);
            var dispatch = new Dispatch(null);
            // The state must be stored before Set; otherwise Run could wake up and read the
            // previous job's result.
            dispatch.Execute += (sender, e) => { result = (MyState)e.state; done.Set(); };

            // This first client logs in with the user name and password from the settings, only to
            // read the identity tags.
            var client = new httplib(dispatch, new httpParams(host, settings.GetString(Globals.pUserName), settings.GetString(Globals.pPassword), null, null));
            // The serial, salt and time read here are needed to build the service password, so a
            // failure ends the run.
            if (!Run("read identity tags", client.getTagAsync(Globals.rtags_InfoX, null))) return;
            ServiceKeyInfo info = result.serviceKeyInfo;
            // The service password is derived from the configured service key together with the
            // controller's serial, salt and time.
            string password = new ServiceKeyAuth(settings.GetString(Globals.pServiceKey), info.Serial, info.Salt, info.Time).Password;
            Console.WriteLine("service login from {0}: user {1}, password {2}", info, ServiceKeyAuth.User, password);

            // The second client is given only the derived password, with no user name.
            client = new httplib(dispatch, new httpParams(host, password, null, null));
            // Joining two tag names with '&' reads both in one request.
            Run("read two tags", client.getTagsAsync(Globals.rtag_PCDType + "&" + Globals.rtag_FWVersion, null));
            Run("stop", client.stopAsync());
            Run("wait for stop", client.waitStopAsync());
            // The first entry of the root listing is used as the device for every job that
            // follows.
            if (!Run("list devices", client.getFileEntriesAsync("/", null))) return;
            string device = ((string[])result.response)[0];
            Run("make directory", client.mkdirAsync(device, "EXAMPLE", new directoryState()));
            Run("remove directory", client.rmdirAsync(device, "EXAMPLE", new directoryState()));
            // When this job fails, Run adds the controller's error code and message copied into
            // the directoryState.
            Run("remove it again", client.rmdirAsync(device, "EXAMPLE", new directoryState()));

            string backup = Path.Combine(Path.GetTempPath(), "example.sprg");
            // A 3000-byte file of zeros in the temp folder serves as the upload source.
            File.WriteAllBytes(backup, new byte[3000]);
            var copy = new fileCopyState { srcPathName = backup, dstFileName = "example.sprg", dstDirName = device };
            Run("upload", client.copyFileAsync(copy, new Program()));
            Run("set backup location", client.setBackupLocAsync(device));
            Run("restore", client.restoreAsync("example.sprg"));
            Run("wait for restore", client.waitRestoreAsnyc());
        }

        /// <summary>
        /// A null IAsyncResult means no request was started and no completion will arrive, so Run
        /// returns instead of waiting forever.
        /// </summary>
        private static bool Run(string job, IAsyncResult started)
        {
            if (started == null)
            {
                Console.WriteLine("{0}: error: no request", job);
                return false;
            }
            done.WaitOne();
            Console.Write(job + ": ");
            // param is a directoryState only for directory and copy jobs; otherwise the bracketed
            // details are left out.
            var directory = result.param as directoryState;
            if (!result.isOk)
                Console.WriteLine("error: {0}{1}", result.errorMsg, directory == null ? "" : " (" + directory.errorCode + " " + directory.errorMsg + ")");
            else if (result.response is string[])
                Console.WriteLine(string.Join(", ", (string[])result.response));
            else if (result.response is SFtpStatus)
                Console.WriteLine("{0} {1}", ((SFtpStatus)result.response).status, ((SFtpStatus)result.response).desc);
            else
                Console.WriteLine(((string)result.response).Replace("\n", " | "));
            // Callers use this to decide whether later jobs can run.
            return result.isOk;
        }
    }
}

/*
 * Tests the controller client against a local WebServer that serves a temporary folder, plus the
 * IniFile sections and reading the service key login from an FTP welcome line. The constructor
 * asks the OS for a free loopback port and starts the server on it. It then points httplib at that
 * port through a Dispatch whose Execute handler stores the finished MyState in result and signals
 * done. Each asynchronous call is started and then handed to Wait, which blocks until that handler
 * runs. A test must wait for each reply before starting the next call, because result holds only
 * the last state delivered.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ControllerWebServer;
using ElveRo.Encryption;
using ElveRo.SFtpDnld;
using Xunit;

namespace ElveRo.Tests
{
    public class SFtpDnldTests : IDisposable
    {
        /// <summary>
        /// A new folder path per test instance, named by a GUID, so instances never share served
        /// files; Dispose deletes it with its contents.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly WebServer server;
        private readonly httplib client;
        /// <summary>
        /// Starts unsignalled and resets itself after one successful WaitOne, so each Set releases
        /// exactly one Wait.
        /// </summary>
        private readonly AutoResetEvent done = new AutoResetEvent(false);
        /// <summary>
        /// Written by the Execute handler and read by Wait only after done has been signalled.
        /// </summary>
        private MyState result;

        /// <summary>
        /// Progress callback that returns 0 on every notification, which the upload test uses for a
        /// copy that runs to the end.
        /// </summary>
        private class NoCancel : Progress
        {
            public int Notify(int percent, string text) { return 0; }
        }

        /// <summary>
        /// Returns 1 on every notification; the upload test expects a copy given this to end as
        /// failed.
        /// </summary>
        private class Cancel : Progress
        {
            public int Notify(int percent, string text) { return 1; }
        }

        public SFtpDnldTests()
        {
            // Binding to port 0 makes the OS pick a free port, which is read back from
            // LocalEndpoint and released so WebServer can bind it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            int number = ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            server = new WebServer(number, folder);
            var dispatch = new Dispatch(null);
            // The handler casts e.state to MyState, so every call made through this dispatch must
            // deliver that type.
            dispatch.Execute += (sender, e) => { result = (MyState)e.state; done.Set(); };
            client = new httplib(dispatch, new httpParams("127.0.0.1:" + number, "password", null, null));
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Asserts the call really started, then allows 10000 ms (10 s) for the reply, so a lost
        /// reply fails the test instead of hanging it.
        /// </summary>
        private MyState Wait(IAsyncResult started)
        {
            Assert.NotNull(started);
            Assert.True(done.WaitOne(10000));
            return result;
        }

        [Fact]
        public void TagsAreReadAndWrittenWithTheServiceKeyHeaders()
        {
            // The reply is newline-separated; fields 0, 3 and 4 must equal the Serial, Salt and
            // Time that the client keeps in serviceKeyInfo.
            var read = Wait(client.getTagAsync(Globals.rtags_InfoX, null));
            Assert.True(read.isOk);
            string[] values = ((string)read.response).Split('\n');
            Assert.Equal(new[] { values[0], values[3], values[4] },
                new[] { read.serviceKeyInfo.Serial, read.serviceKeyInfo.Salt, read.serviceKeyInfo.Time });
            // A comma-separated list that holds an unknown tag answers with Globals.tagNotFound as
            // the whole response.
            Assert.Equal(Globals.tagNotFound, Wait(client.getTagsAsync("NT-PCD,Missing", null)).response);

            Assert.True(Wait(client.stopAsync()).isOk);
            Assert.Equal("STOP", Wait(client.waitStopAsync()).response);
        }

        [Fact]
        public void UploadedBackupLandsInTheDeviceAndIsRestored()
        {
            // The listing of "/" is sorted before comparing, so the order in which the server
            // lists the two drives does not matter.
            Directory.CreateDirectory(Path.Combine(folder, "WEB"));
            Assert.Equal(new[] { "INTFLASH:", "M1_FLASH:" }, ((string[])Wait(client.getFileEntriesAsync("/", null)).response).OrderBy(name => name));

            Assert.True(Wait(client.mkdirAsync("M1_FLASH:", "BACKUP", new directoryState())).isOk);
            string source = Path.GetTempFileName();
            // Seed 1 gives the same 2500 bytes on every run.
            byte[] bytes = new byte[2500];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(source, bytes);
            var copy = new fileCopyState { srcPathName = source, dstFileName = "prog.sprg", dstDirName = "M1_FLASH:/BACKUP" };
            var upload = Wait(client.copyFileAsync(copy, new NoCancel()));
            Assert.True(upload.isOk, upload.errorMsg);
            // The device path M1_FLASH:/BACKUP maps onto folder/M1_FLASH/BACKUP on disk.
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(folder, "M1_FLASH", "BACKUP", "prog.sprg")));
            // a cancelled upload, and one to a controller that can't be reached, end as failed
            Assert.False(Wait(client.copyFileAsync(copy, new Cancel())).isOk);
            // Same free-port step as the constructor, but nothing listens after Stop, so a
            // connection to this address is refused.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string closed = "127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            // A second client with its own dispatch feeds the same result and done fields, so Wait
            // works for it too.
            var dispatch = new Dispatch(null);
            dispatch.Execute += (sender, e) => { result = (MyState)e.state; done.Set(); };
            Assert.False(Wait(new httplib(dispatch, new httpParams(closed, "password", null, null)).copyFileAsync(copy, new NoCancel())).isOk);

            // Restore fails until a backup location is set; after setBackupLoc, waitRestore
            // reports the restored file name.
            Assert.False(Wait(client.restoreAsync("prog.sprg")).isOk);
            Assert.True(Wait(client.setBackupLocAsync("M1_FLASH:/BACKUP")).isOk);
            Assert.True(Wait(client.restoreAsync("prog.sprg")).isOk);
            Assert.Equal("prog.sprg", Wait(client.waitRestoreAsnyc()).response);
        }

        [Fact]
        public void RemovingAMissingDirectoryReachesTheCallerAsAnError()
        {
            Assert.True(Wait(client.mkdirAsync("INTFLASH:", "TEMP", new directoryState())).isOk);
            Assert.True(Wait(client.rmdirAsync("INTFLASH:", "TEMP", new directoryState())).isOk);
            Assert.False(Directory.Exists(Path.Combine(folder, "INTFLASH", "TEMP")));

            var state = new directoryState();
            // On failure the error code and message are written into the directoryState passed in,
            // so the test keeps a reference to it.
            Assert.False(Wait(client.rmdirAsync("INTFLASH:", "TEMP", state)).isOk);
            Assert.Equal(404, state.errorCode);
            Assert.Equal("No such directory: TEMP", state.errorMsg);
        }

        [Fact]
        public void IniFileKeepsStringsNumbersAndFlagsPerSection()
        {
            string path = Path.GetTempFileName();
            // Two IniFile objects on the same file, each bound to its own section.
            var settings = new IniFile(path, Globals.cSettings);
            var other = new IniFile(path, "Other");
            settings.WriteString(Globals.pIpAddress, "127.0.0.1:8080");
            settings.SetInteger(Globals.pSlot, 3);
            settings.SetBoolean(Globals.pRemenberMe, true);
            other.WriteString(Globals.pIpAddress, "elsewhere");
            settings.WriteString(Globals.pUserName, "not a number");

            Assert.Equal("127.0.0.1:8080", settings.GetString(Globals.pIpAddress));
            Assert.Equal(3, settings.GetInteger(Globals.pSlot, 0));
            Assert.True(settings.GetBoolean(Globals.pRemenberMe, false));
            // The stored text does not parse as an integer, so the default of 7 comes back.
            Assert.Equal(7, settings.GetInteger(Globals.pUserName, 7));
            // A key that was never written returns the supplied default.
            Assert.Equal("none", settings.GetString(Globals.pPassword, "none"));

            // CleanAll empties only its own section: afterwards GetString without a default gives
            // "", while the Other section keeps its value.
            settings.CleanAll();
            Assert.Equal("", settings.GetString(Globals.pIpAddress));
            Assert.Equal("elsewhere", other.GetString(Globals.pIpAddress));
        }

        [Fact]
        public void ServiceKeyLoginIsReadFromTheWelcomeMessage()
        {
            var auth = ServiceKeyAuth.FromFtpWelcomeMessage("key",
                "220 FTP Server [48b48421;ac682ea51f7dc97903d9e3a866ae99a1;2014-03-23T13:09:16Z]");
            // The password built from the bracketed parts of the welcome line equals the one built
            // from the same three parts given directly.
            Assert.Equal(new ServiceKeyAuth("key", "48b48421", "ac682ea51f7dc97903d9e3a866ae99a1", "2014-03-23T13:09:16Z").Password, auth.Password);
            // A time that differs by one second gives a different password, so the time goes into
            // it.
            Assert.NotEqual(new ServiceKeyAuth("key", "48b48421", "ac682ea51f7dc97903d9e3a866ae99a1", "2014-03-23T13:09:17Z").Password, auth.Password);
            // A welcome line with no bracketed part is refused with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => ServiceKeyAuth.FromFtpWelcomeMessage("key", "220 FTP Server ready"));
        }
    }
}

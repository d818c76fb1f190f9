// STAND-IN for the controller's own web server, which can't be had here. It serves one simulated
// controller on http://127.0.0.1:PORT/ with the paths the client ElveRo.SFtpDnld.httplib calls:
// readVal.exe, getValues.exe and writeVal.exe read and write its tags, held in memory; ftp.json
// lists, makes and removes directories and takes uploads in a folder that stands for its file
// devices, one subfolder a device (INTFLASH and M1_FLASH are made at start). Every answer carries
// the serial, salt and time a service-key login is derived from. Logins are not checked.
// Start: ControllerWebServer PORT FOLDER
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ControllerWebServer
{
    public class WebServer : IDisposable
    {
        private const string Serial = "12ab34cd";
        private const string TagNotFound = "Tag not found";
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        private readonly Dictionary<string, string> tags;

        public WebServer(int port, string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "INTFLASH"));
            Directory.CreateDirectory(Path.Combine(folder, "M1_FLASH"));
            // like the controller, a new salt at every start
            string salt = Guid.NewGuid().ToString("N");
            // The time is read once here and nothing in the stub updates it, so X-Time and this
            // tag keep the start time unless a client writes the tag; a running controller's clock
            // keeps advancing.
            string time = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");
            tags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "SYS-Cpu,SerialNumber", Serial },
                { "CFG-ConfigNT,PCDType", "Simulated" },
                { "SYS-Cpu,FWVersion", "1.0" },
                { "CFG-PCDAuth,Salt", salt },
                { "SYS-PCDAuth,Time", time },
                { "NT-PCD,State", "RUN" },
                { "NT-PCD,BackupLoc", "" },
                { "NT-PCD,Restore", "" },
            };
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: ControllerWebServer PORT FOLDER");
                return;
            }
            using (new WebServer(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Controller stand-in on http://127.0.0.1:{0}/, file devices in {1}", args[0], Path.GetFullPath(args[1]));
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // closed
                HttpListenerResponse response = context.Response;
                try
                {
                    response.AddHeader("X-Serial", tags["SYS-Cpu,SerialNumber"]);
                    response.AddHeader("X-Salt", tags["CFG-PCDAuth,Salt"]);
                    response.AddHeader("X-Time", tags["SYS-PCDAuth,Time"]);
                    Answer(context.Request, response);
                }
                catch (Exception e)
                {
                    int code = e is FileNotFoundException || e is DirectoryNotFoundException ? 404 : e is IOException ? 409 : 500;
                    Send(response, code, Status(code, e.Message));
                }
                finally
                {
                    response.Close();
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string url = request.RawUrl;
            int query = url.IndexOf('?');
            string path = query < 0 ? url : url.Substring(0, query);
            List<string> items = (query < 0 ? "" : url.Substring(query + 1))
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToList();
            switch (path)
            {
                case "/cgi-bin/readVal.exe":
                case "/cgi-bin/getValues.exe":
                    Send(response, 200, string.Join("\n", items.Select(tag => tags.ContainsKey(tag) ? tags[tag] : TagNotFound)));
                    break;
                case "/cgi-bin/writeVal.exe":
                    Send(response, 200, string.Join("\n", items.Select(Write)));
                    break;
                case "/cgi-bin/ftp.json":
                    Send(response, 200, Ftp(items.Select(item => item.Split(new[] { '=' }, 2))
                        .ToDictionary(pair => pair[0], pair => pair.Length > 1 ? pair[1] : ""), request));
                    break;
                default:
                    throw new FileNotFoundException("Not found: " + path);
            }
        }

        // TAG=VALUE; a restore needs its file in the backup location
        private string Write(string item)
        {
            string[] pair = item.Split(new[] { '=' }, 2);
            string tag = pair[0];
            string value = pair.Length > 1 ? pair[1] : "";
            if (!tags.ContainsKey(tag)) return TagNotFound;
            if (tag.Equals("NT-PCD,Restore", StringComparison.OrdinalIgnoreCase) && !File.Exists(Local(tags["NT-PCD,BackupLoc"], value)))
                throw new FileNotFoundException("No backup " + value + " in " + tags["NT-PCD,BackupLoc"]);
            tags[tag] = value;
            return value;
        }

        private string Ftp(Dictionary<string, string> query, HttpListenerRequest request)
        {
            string pwd = Local(query["pwd"]);
            if (!Directory.Exists(pwd)) throw new DirectoryNotFoundException("No such directory: " + query["pwd"]);
            string name;
            if (query.TryGetValue("dir", out name))
            {
                string dir = Local(name);
                bool devices = dir == folder;
                return new JavaScriptSerializer().Serialize(Directory.GetFileSystemEntries(dir).Select(entry => new
                {
                    name = Path.GetFileName(entry) + (devices ? ":" : ""),
                    isDirectory = Directory.Exists(entry)
                }));
            }
            if (query.TryGetValue("mkdir", out name))
            {
                if (Directory.Exists(Path.Combine(pwd, name))) throw new IOException("Directory exists: " + name);
                Directory.CreateDirectory(Path.Combine(pwd, name));
                return Status(200, "Directory created: " + name);
            }
            if (query.TryGetValue("rmdir", out name))
            {
                if (!Directory.Exists(Path.Combine(pwd, name))) throw new DirectoryNotFoundException("No such directory: " + name);
                Directory.Delete(Path.Combine(pwd, name));
                return Status(200, "Directory removed: " + name);
            }
            using (FileStream file = File.Create(Path.Combine(pwd, query["filename"])))
            {
                request.InputStream.CopyTo(file);
                return Status(200, file.Length + " bytes written to " + query["filename"]);
            }
        }

        // a controller path such as M1_FLASH:/DIR in the folder; the device name ends in ':'
        private string Local(params string[] paths)
        {
            List<string> names = paths.SelectMany(p => p.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            if (names.Count > 0) names[0] = names[0].TrimEnd(':');
            return Path.Combine(new[] { folder }.Concat(names).ToArray());
        }

        private static string Status(int status, string desc)
        {
            return new JavaScriptSerializer().Serialize(new { status, desc });
        }

        private static void Send(HttpListenerResponse response, int code, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = code;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}

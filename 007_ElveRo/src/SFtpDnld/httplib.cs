/*
 * Sends GET and POST requests to a PCD controller's CGI endpoints and reports each result through
 * a Dispatch. Public methods fill a Globals URL template. doGET or doPOST then creates the
 * HttpWebRequest with cookie, user agent and Basic authorization headers, and a MyState travels as
 * AsyncState into a completion callback. Each completion callback reads the body, parses it as
 * text or JSON, stores the result and the header-based ServiceKeyInfo in MyState, and ends with
 * m_dispatch.Notify. GET requests are guarded by a thread-pool wait that aborts them after the
 * static timeout; uploads stream a local file before awaiting the response.
 */
using log4net;

using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using ElveRo.Encryption;

using System.Linq;

namespace ElveRo.SFtpDnld
{
      public class httplib
      {
            private static readonly ILog log = LogManager.GetLogger(typeof(httplib));
            /// <summary>
            /// Query suffix such as "&amp;usr=name,pass" built from cmd_login; it is appended to
            /// every ftp.json URL and masked by HideLogin before logging.
            /// </summary>
            private readonly string m_ftpLogin;
            private readonly string m_host;
            private readonly string m_webPassword;
            private readonly Dispatch m_dispatch;
            /// <summary>
            /// Milliseconds, shared by all instances and read when each GET starts, so a change
            /// through Timeout affects only later requests; uploads do not use it.
            /// </summary>
            private static int m_timeout = 5 * 1000;
            // base64 encoded string if portal user and password are set, otherwise empty string
            private readonly string m_portalCredential;

            public static int Timeout { set { m_timeout = value; } }

            /// <summary>
            /// DefaultConnectionLimit is process-wide and applies to service points created after
            /// it is set; the static constructor runs once before the first use of httplib, capping
            /// concurrent connections per host at 5.
            /// </summary>
            static httplib()
            {
                  ServicePointManager.DefaultConnectionLimit = 5;
            }

            public httplib(Dispatch dispatch, httpParams http_param)
            {
                  this.m_dispatch = dispatch;
                  this.m_host = http_param.Host;
                  this.m_webPassword = http_param.WebServerPassword;
                  this.m_ftpLogin = string.Format(Globals.cmd_login, http_param.FtpUsername, http_param.FtpPassword);
                  // Basic authorization value: the portal user and password joined by ':' and
                  // base64-encoded with the system default encoding. It is empty when the portal
                  // user is null or blank, which makes doGET and doPOST omit the header.
                  this.m_portalCredential = string.IsNullOrWhiteSpace(http_param.PortalUsername) ? string.Empty :
                        Convert.ToBase64String(Encoding.Default.GetBytes(http_param.PortalUsername + ":" + http_param.PortalPassword));
            }

            // removes the login credentials from a url before it is logged
            private string HideLogin(string text)
            {
                  // Both the raw and the URI-escaped forms are replaced, because callers log the
                  // URL before escaping and the request address after it. Example: with login
                  // "&usr=u,p w", both "&usr=u,p w" and "&usr=u,p%20w" become "&usr=***".
                  if (string.IsNullOrEmpty(text)) return text;
                  return text.Replace(m_ftpLogin, "&usr=***").Replace(Uri.EscapeUriString(m_ftpLogin), "&usr=***");
            }

            /// <summary>
            /// Starts an asynchronous GET and returns its IAsyncResult, or null when the URL cannot
            /// become an HttpWebRequest. On null no callback runs and Dispatch is never notified;
            /// otherwise the outcome reaches callers only through complete and Notify.
            /// </summary>
            private IAsyncResult doGET(string url, AsyncCallback complete, Type expectedResponseType, object param)
            {
                  log.DebugFormat("OriginalUriString is {0}", HideLogin(url));
                  // encode url, keep scheme and host intact
                  string escapedUrl = Uri.EscapeUriString(url);
                  HttpWebRequest req = null;
                  try
                  {
                        // EscapeUriString has already percent-encoded characters such as spaces
                        // while leaving ':', '/', '?', '&' and '=' alone. The cast yields null for
                        // a non-HTTP scheme, and Create can throw on a malformed URL; both leave
                        // req null.
                        req =
                              WebRequest.Create(escapedUrl) as HttpWebRequest;
                  }
                  catch (Exception e)
                  {
                        log.Error("doGET: WebRequest.Create", e);
                  }

                  if (req != null)
                  {
                        req.Method = "GET";
                        // A null password skips the cookie, while an empty string still sends
                        // "pwd=". The httpParams constructor for the FTP-password scheme sets it
                        // to null.
                        if (this.m_webPassword != null)
                        {
                              req.Headers.Add("Cookie", "pwd=" + m_webPassword);
                              log.Debug("Cookie = pwd=***");
                        }
                        if (!string.IsNullOrEmpty(Globals.userAgent))
                        {
                              req.UserAgent = Globals.userAgent;
                        }

                        if (!string.IsNullOrEmpty(m_portalCredential))
                        {
                              req.Headers.Add("Authorization", "Basic " + m_portalCredential);
                        }

                        // expectedResponseType tells complete_jsonAsync which type to deserialize;
                        // the other completion callbacks ignore it.
                        MyState state = new MyState() { request = req, expectedResponseType = expectedResponseType, param = param };
                        IAsyncResult response = req.BeginGetResponse(new AsyncCallback(complete), state);

                        state.asyncResult = response;
                        // Waits on the response handle on a thread-pool thread, once only. If
                        // m_timeout milliseconds pass before the response completes,
                        // TimeOutCallback aborts the request; EndGetResponse in the completion
                        // callback then throws a WebException, which is reported.
                        state.waitHandle = ThreadPool.RegisterWaitForSingleObject(
                              response.AsyncWaitHandle,
                              new WaitOrTimerCallback(TimeOutCallback),
                              state,
                              m_timeout,
                              true);

                        log.DebugFormat("doGET:BeginGetResponse: uri={0} IsCompleted={1}",
                              HideLogin(req.Address.OriginalString), response.IsCompleted);

                        return response;
                  }
                  return null;
            }

            /// <summary>
            /// Starts an upload whose body is written later by GetRequestStreamCallback. param must
            /// be a fileCopyState naming the source file, and progress must be non-null because
            /// that callback reports to it. Returns null without any notification if the request
            /// cannot be created.
            /// </summary>
            private IAsyncResult doPOST(string url, object param, Progress progress, Type expectedResponseType)
            {
                  log.DebugFormat("OriginalUriString is {0}", HideLogin(url));
                  // encode url, keep scheme and host intact
                  string escapedUrl = Uri.EscapeUriString(url);
                  HttpWebRequest req = null;
                  try
                  {
                        req =
                              WebRequest.Create(escapedUrl) as HttpWebRequest;
                  }
                  catch (Exception e)
                  {
                        log.Error("doGET: WebRequest.Create", e);
                  }

                  if (req != null)
                  {
                        req.Method = "POST";
                        req.ContentType = "application/binary";

                        if (this.m_webPassword != null)
                        {
                              req.Headers.Add("Cookie", "pwd=" + m_webPassword);
                              log.Debug("Cookie = pwd=***");
                        }
                        if (!string.IsNullOrEmpty(Globals.userAgent))
                        {
                              req.UserAgent = Globals.userAgent;
                        }

                        if (!string.IsNullOrEmpty(m_portalCredential))
                        {
                              req.Headers.Add("Authorization", "Basic " + m_portalCredential);
                        }

                        MyState state = new MyState() { request = req, expectedResponseType = expectedResponseType, param = param, progress = progress };
                        IAsyncResult response = req.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), state);

                        log.DebugFormat("doPOST:BeginGetRequestStream: uri={0} IsCompleted={1}",
                              HideLogin(req.Address.OriginalString), response.IsCompleted);

                        return response;
                  }
                  return null;
            }

            private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
            {
                  MyState myState = (MyState)asynchronousResult.AsyncState;
                  fileCopyState copyState = (fileCopyState)myState.param;

                  // End the operation
                  Stream postStream;
                  try
                  {
                        // A failure to get the request stream is reported with isOk false and the
                        // exception message before any file is opened.
                        postStream = myState.request.EndGetRequestStream(asynchronousResult);
                  }
                  catch (Exception e)
                  {
                        log.Error("GetRequestStreamCallback:", e);
                        myState.isOk = false;
                        myState.errorMsg = e.Message;
                        m_dispatch.Notify(myState);
                        return;
                  }

                  // Copies the file in 1 KB chunks; totBytes comes from seeking to the end before
                  // rewinding. Example: after 2048 of 4096 bytes, 2048.0 / 4096.0 * 100 gives 50.
                  // A non-zero return from progress.Notify stops the loop, and an empty file ends
                  // at the first zero-byte read before any division.
                  byte[] buf = new byte[1024];

                  log.DebugFormat("GetRequestStreamCallback Read data from {0}", copyState.srcPathName);
                  var fileStream = File.OpenRead(copyState.srcPathName);
                  var totBytes = fileStream.Seek(0, SeekOrigin.End);
                  long uploadedBytes = 0;
                  fileStream.Seek(0, SeekOrigin.Begin);
                  int doCancel = myState.progress.Notify(0, "Start Download");
                  while (doCancel == 0)
                  {
                        var bytesRead = fileStream.Read(buf, 0, buf.Length);
                        if (bytesRead == 0) break;
                        postStream.Write(buf, 0, bytesRead);
                        uploadedBytes += bytesRead;
                        doCancel = myState.progress.Notify(Convert.ToInt32(Convert.ToDouble(uploadedBytes) / Convert.ToDouble(totBytes) * 100.0), "");
                  }
                  // Resets the progress display to 0 after the loop, whether it finished or was
                  // cancelled.
                  myState.progress.Notify(0, "");

                  fileStream.Close();
                  postStream.Close();

                  // On cancel the request is aborted instead of awaited, and Dispatch gets isOk
                  // false with no errorMsg.
                  if (doCancel != 0)
                  {
                        // we abort the send operation
                        myState.request.Abort();
                        myState.isOk = false;
                        m_dispatch.Notify(myState);
                        return;
                  }

                  // The server's reply is parsed by complete_jsonAsync into the type copyFileAsync
                  // passed in, SFtpStatus.
                  IAsyncResult response = myState.request.BeginGetResponse(
                        new AsyncCallback(complete_jsonAsync), myState);

                  myState.asyncResult = response;
                  // A timeout of -1 waits indefinitely, so uploads are never aborted here;
                  // TimeOutCallback only unregisters the wait once the response completes.
                  myState.waitHandle = ThreadPool.RegisterWaitForSingleObject(
                        response.AsyncWaitHandle,
                        new WaitOrTimerCallback(TimeOutCallback),
                        myState,
                        -1,
                        true);

                  log.DebugFormat("GetRequestStreamCallback: BeginGetResponse: uri={0} IsCompleted={1}",
                        HideLogin(myState.request.Address.OriginalString), response.IsCompleted);
            }

            /// <summary>
            /// Reads the whole body as ASCII text in 8 KB chunks until Read returns 0. With a
            /// state, it first clears response and isOk, sets isOk only after a full read, and
            /// stores whatever text was read even if reading failed. Returns an empty string when
            /// there is no stream.
            /// </summary>
            static private string GetStringResponse(WebResponse response, MyState state)
            {
                  if (state != null)
                  {
                        state.response = null;
                        state.isOk = false;
                  }

                  StringBuilder sb = new StringBuilder();
                  Stream stream = response.GetResponseStream();

                  if (stream != null)
                  {
                        try
                        {
                              byte[] buf = new byte[8192];
                              int count;
                              do
                              {
                                    count = stream.Read(buf, 0, buf.Length);
                                    if (count > 0)
                                          sb.Append(Encoding.ASCII.GetString(buf, 0, count));
                              } while (count > 0);

                              if (state != null)
                                    state.isOk = true;
                        }
                        catch (Exception e)
                        {
                              log.Error("GetStringResponse:", e);
                              if (state != null)
                                    state.errorMsg = e.Message;
                        }
                        finally
                        {
                              stream.Close();
                              if (state != null)
                                    state.response = sb.ToString();
                        }
                  }
                  return sb.ToString();
            }


            /// <param name="tagname">'&'-separated tag list </param>
            /// <param name="param">optionnal state object</param>
            public IAsyncResult getTagAsync(string tagname, object param)
            {
                  String url = String.Format(Globals.cmd_readVal, m_host, tagname);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, param);
            }

            public IAsyncResult getTagsAsync(string tagname, object param)
            {
                  // Same flow as getTagAsync, sent to getValues.exe instead of readVal.exe.
                  String url = String.Format(Globals.cmd_getValues, m_host, tagname);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, param);
            }

            /// <summary>
            /// Shared completion for every tag read and write. A non-OK status returns early, but
            /// the finally block still closes the response and notifies with isOk false.
            /// </summary>
            private void complete_getTagAsync(IAsyncResult r)
            {
                  MyState r_state = (MyState)r.AsyncState;
                  HttpWebRequest webReq = r_state.request;
                  HttpWebResponse response = null;
                  r_state.isOk = false;

                  try
                  {
                        response = (HttpWebResponse)webReq.EndGetResponse(r);

                        if (response.StatusCode != HttpStatusCode.OK)
                              return;

                        string str = GetStringResponse(response, r_state);
                        // A body starting with "<html>", compared case-insensitively, is a page
                        // rather than tag data, so its text is replaced by an empty response and
                        // an error message.
                        if (str.StartsWith("<html>", StringComparison.CurrentCultureIgnoreCase))
                        {
                              log.DebugFormat("complete_getTagDispatchAsync : Received <html>...");
                              r_state.errorMsg = "Invalid response from the PCD";
                              str = "";
                        }
                        else
                        {
                              r_state.isOk = true;
                              log.DebugFormat("complete_getTagDispatchAsync : {0}", str);
                        }
                        r_state.response = str;
                        // The X-headers are captured on every OK response, whether or not the body
                        // was HTML.
                        r_state.serviceKeyInfo = ServiceKeyInfo.Parse(response);
                        log.DebugFormat("complete_getTagDispatchAsync : X-Header: {0}", r_state.serviceKeyInfo);
                  }
                  catch (WebException we)
                  {
                        log.Error("complete_getTagDispatchAsync:", we);
                        r_state.errorMsg = we.Message;
                        r_state.isOk = false;
                        // The error response holds its own connection resources and is closed
                        // here, separately from response.
                        if (we.Response != null)
                              we.Response.Close();
                  }
                  finally
                  {
                        if (response != null) response.Close();
                        // Runs on every path, including the early return on a non-OK status, so
                        // each tag request produces one notification.
                        m_dispatch.Notify(r_state);
                  }
            }

            public IAsyncResult getFileEntriesAsync(string path, object param)
            {
                  String url = String.Format(Globals.cmd_getFile,
                        m_host,
                        path,
                        path,
                        m_ftpLogin);

                  return doGET(url, new AsyncCallback(complete_getFileEntriesAsync), null, param);
            }

            private void complete_getFileEntriesAsync(IAsyncResult r)
            {
                  MyState r_state = (MyState)r.AsyncState;
                  HttpWebRequest webReq = r_state.request;
                  HttpWebResponse response = null;
                  // Records whether the inner finally has already notified, so the outer finally
                  // does not notify a second time.
                  bool dispatched = false;
                  r_state.isOk = false;

                  try
                  {
                        response = (HttpWebResponse)webReq.EndGetResponse(r);

                        if (response.StatusCode != HttpStatusCode.OK)
                              return;

                        // Passing null leaves r_state.response untouched; it is set only after
                        // JSON parsing succeeds.
                        string str = GetStringResponse(response, null);
                        if (str.StartsWith("<html>", StringComparison.CurrentCultureIgnoreCase))
                        {
                              log.DebugFormat("complete_getTagDispatchAsync : Received <html>...");
                              r_state.errorMsg = "Invalid response from the PCD";
                              str = "";
                        }
                        else
                        {
                              log.DebugFormat("complete_readTagAsyn : {0}", str);
                        }

                        r_state.serviceKeyInfo = ServiceKeyInfo.Parse(response);
                        log.DebugFormat("complete_readTagAsyn : X-Header: {0}", r_state.serviceKeyInfo);

                        // An empty body, or one emptied by the HTML check, skips parsing and
                        // leaves isOk false; the outer finally then sends the notification.
                        if (str.Length > 0)
                        {
                              MemoryStream mem = null;
                              try
                              {
                                    // The arguments are a root name, no known types,
                                    // maxItemsInObjectGraph int.MaxValue,
                                    // ignoreExtensionDataObject true, no surrogate and
                                    // alwaysEmitTypeInformation false, for a JSON array of
                                    // SFileEntry.
                                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<SFileEntry>),
                                          "root", null, int.MaxValue, true, null, false);

                                    List<string> filesAndDirList = new List<string>();

                                    mem = new MemoryStream(Encoding.ASCII.GetBytes(str));
                                    var list = (ser.ReadObject(mem)) as List<SFileEntry>;
                                    if (list != null)
                                    {
                                          // Keeps only directories whose names start with M1_,
                                          // M2_, SL or INTFLASH and end with ':'. Example:
                                          // directory "M1_FLASH:" is kept; "M1_FLASH" without the
                                          // colon, or a non-directory entry named "SL0:", is
                                          // dropped.
                                          filesAndDirList.AddRange(from entry in list
                                                                   where
                                                         entry.isDirectory &&
                                                               (
                                                                        entry.name.StartsWith("M1_") ||
                                                                        entry.name.StartsWith("M2_") ||
                                                                        entry.name.StartsWith("SL") ||
                                                                        entry.name.StartsWith("INTFLASH")
                                                               ) && entry.name.EndsWith(":")
                                                                   select
                                                         entry.name);
                                          r_state.isOk = true;
                                          // Stored as string[]; an empty array still counts as
                                          // success.
                                          r_state.response = filesAndDirList.ToArray();
                                          log.DebugFormat("File entries found: {0}",
                                                (r_state.response as string[]).Length == 0 ? "None" : string.Join(" | ", filesAndDirList));
                                    }
                              }
                              catch (Exception e)
                              {
                                    log.ErrorFormat("Invalid Json data: {0}", e.Message);
                                    // Malformed JSON leaves isOk false and response unset.
                                    r_state.errorMsg = "Invalid response from the PCD";
                              }
                              finally
                              {
                                    if (mem != null) mem.Close();
                                    dispatched = true;
                                    m_dispatch.Notify(r_state);
                              }
                        }
                  }
                  catch (WebException we)
                  {
                        log.Error("complete_getFileEntriesAsync:", we);
                        // Any WebException here, including the abort caused by a timeout, is
                        // reported with the fixed message "Invalid Password".
                        r_state.errorMsg = "Invalid Password";
                        if (we.Response != null)
                              we.Response.Close();
                  }
                  finally
                  {
                        if (response != null) response.Close();
                        if (!dispatched) m_dispatch.Notify(r_state);
                  }
            }

            public IAsyncResult mkdirAsync(string parentdir, string dir, directoryState state)
            {
                  // parentdir and dir become the pwd and mkdir query values. The reply is
                  // deserialized as SFtpStatus; on an HTTP error, its desc and status are copied
                  // into state.
                  String url = String.Format(Globals.cmd_mkDir, m_host, dir, parentdir, m_ftpLogin);
                  log.DebugFormat("mkdirAsync: {0}", HideLogin(url));
                  return doGET(url, new AsyncCallback(complete_jsonAsync), typeof(SFtpStatus), state);
            }

            public IAsyncResult rmdirAsync(string parentdir, string dir, directoryState state)
            {
                  String url = String.Format(Globals.cmd_rmDir, m_host, dir, parentdir, m_ftpLogin);
                  log.DebugFormat("rmdirAsync: {0}", HideLogin(url));
                  return doGET(url, new AsyncCallback(complete_jsonAsync), typeof(SFtpStatus), state);
            }

            public IAsyncResult copyFileAsync(fileCopyState state, Progress progress)
            {
                  // Posts to ftp.json with filename set to dstFileName and pwd set to dstDirName,
                  // followed by the FTP login.
                  String url = String.Format(Globals.cmd_sendFile, m_host, state.dstFileName, state.dstDirName, m_ftpLogin);
                  log.DebugFormat("copyFileAsync: {0}", HideLogin(url));
                  return doPOST(url, state, progress, typeof(SFtpStatus));
            }

            public IAsyncResult setBackupLocAsync(string locName)
            {
                  // Example: locName "X" gives the query "NT-PCD,BackupLoc=X" on writeVal.exe. The
                  // URL carries no FTP login, so it is logged unmasked; locName comes back to the
                  // handler as MyState.param.
                  String url = String.Format(Globals.cmd_writeVal, m_host, String.Format(Globals.wtag_BackupLoc, locName));
                  log.DebugFormat("restoreAsync: {0}", url);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, locName);
            }

            public IAsyncResult restoreAsync(string fileToRestore)
            {
                  String url = String.Format(Globals.cmd_writeVal, m_host, String.Format(Globals.wtag_Restore, fileToRestore));
                  log.DebugFormat("restoreAsync: {0}", url);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, fileToRestore);
            }

            public IAsyncResult waitRestoreAsnyc()
            {
                  // Issues a single read of NT-PCD,Restore with no param; the method does not wait
                  // by itself.
                  String url = String.Format(Globals.cmd_readVal, m_host, Globals.rtag_Restore);
                  log.DebugFormat("waitRestoreAsnyc: {0}", url);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, null);
            }

            public IAsyncResult stopAsync()
            {
                  // Writes NT-PCD,State=STOP through writeVal.exe.
                  String url = String.Format(Globals.cmd_writeVal, m_host, String.Format(Globals.wtag_state, "STOP"));
                  log.DebugFormat("stopAsync: {0}", url);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, null);
            }

            public IAsyncResult waitStopAsync()
            {
                  String url = String.Format(Globals.cmd_readVal, m_host, Globals.rtag_state);
                  log.DebugFormat("waitStopAsync: {0}", url);
                  return doGET(url, new AsyncCallback(complete_getTagAsync), null, null);
            }

            /// <summary>
            /// Deserializes an OK body into expectedResponseType. Exceptions other than
            /// WebException, such as malformed JSON, are logged and reported with a fixed message,
            /// and the finally block notifies once on every path.
            /// </summary>
            private void complete_jsonAsync(IAsyncResult r)
            {
                  MyState r_state = (MyState)r.AsyncState;
                  HttpWebRequest webReq = r_state.request;
                  r_state.isOk = false;
                  HttpWebResponse response = null;

                  try
                  {
                        response = (HttpWebResponse)webReq.EndGetResponse(r);

                        if (response.StatusCode != HttpStatusCode.OK)
                              return;

                        string str = GetStringResponse(response, r_state);

                        log.DebugFormat("complete_jsonAsync : {0}", str);

                        r_state.serviceKeyInfo = ServiceKeyInfo.Parse(response);
                        log.DebugFormat("complete_jsonAsync : Header has: {0}", r_state.serviceKeyInfo);

                        MemoryStream mem = new MemoryStream(Encoding.ASCII.GetBytes(str));

                        DataContractJsonSerializer ser = new DataContractJsonSerializer(r_state.expectedResponseType,
                              "root", null, int.MaxValue, true, null, false);

                        r_state.response = ser.ReadObject(mem);
                        r_state.isOk = true;
                  }
                  catch (WebException we)
                  {
                        log.Error(@"error: complete_jsonAsync:", we);
                        r_state.errorMsg = we.Message;
                        if (we.Response != null)
                        {
                              // On an HTTP error status the body is still read and tried as
                              // SFtpStatus. When it parses, its desc and status go into the
                              // request's param as a directoryState; a non-JSON body leaves only
                              // the WebException message.
                              string str = GetStringResponse(we.Response, null);
                              log.ErrorFormat(@"{0}", str);

                              // read json and fill ErrorCode description and code
                              DataContractJsonSerializer serSFtpStatus = new DataContractJsonSerializer(typeof(SFtpStatus), "root", null, int.MaxValue, true, null, false);
                              MemoryStream memSFtpStatus = new MemoryStream(Encoding.ASCII.GetBytes(str));
                              SFtpStatus ss = null;
                              try
                              {
                                    ss = (serSFtpStatus.ReadObject(memSFtpStatus)) as SFtpStatus;
                              }
                              catch (Exception e)
                              {
                                    log.Error("complete_jsonAsync: error response is not json", e);
                              }
                              if (ss != null)
                                    (r_state.param as directoryState).errorMsg = ss.desc;
                              if (ss != null)
                                    (r_state.param as directoryState).errorCode = ss.status;
                              we.Response.Close();
                        }
                  }
                  catch (Exception e)
                  {
                        log.Error("unexpected response in complete_jsonAsync", e);
                        r_state.errorMsg = "Invalid response from PCD";
                  }
                  finally
                  {
                        if (response != null) response.Close();
                        m_dispatch.Notify(r_state);
                  }
            }

            /// <summary>
            /// Runs once, either when the request's wait handle signals (timedOut false) or when
            /// the timeout elapses (timedOut true). It unregisters the wait in both cases and
            /// aborts only on timeout; the abort surfaces in the completion callback as a
            /// WebException.
            /// </summary>
            static private void TimeOutCallback(object state, bool timedOut)
            {
                  log.DebugFormat("TimeOutCallback completed: timedOut={0}", timedOut);
                  MyState myState = state as MyState;
                  if (myState == null)
                  {
                        log.Error("TimeOutCallback: no state provided");
                        return;
                  }

                  if (myState.waitHandle != null) myState.waitHandle.Unregister(null);
                  if (!timedOut) return;
                  myState.request.Abort();
                  log.ErrorFormat("TimeOutCallback request aborted {0:x}", myState.request.GetHashCode());
            }
      }

      /// <summary>
      /// Exception that records whether its message has been read: every read of Message sets
      /// bReported, while bCancelled is left for callers to set.
      /// </summary>
      public class CError : Exception
      {

            public CError(string message)
                  : base(message)
            {
                  this.bReported = false;
                  this.bCancelled = false;
            }

            public CError(string message, Exception inner)
                  : base(message, inner)
            {
                  this.bReported = false;
                  this.bCancelled = false;
            }

            public CError(Exception inner)
                  : base(inner.Message, inner)
            {
                  this.bReported = false;
                  this.bCancelled = false;
            }

            public bool bReported { get; private set; }
            public bool bCancelled { get; set; }

            public override string Message { get { this.bReported = true; return base.Message; } }
      }

      public static class Globals
      {
            public static readonly string DevConfSettings = "DevConfSettings";
            public static readonly string devConf_DeviceName = "devConf_DeviceName";
            public static readonly string backupDirName = "PCD_BACKUP";
            public static readonly string cmd_sendFile = @"http://{0}/cgi-bin/ftp.json?filename={1}&pwd={2}{3}";
            public static readonly string cmd_getFile = @"http://{0}/cgi-bin/ftp.json?dir={1}&pwd={2}{3}";
            public static readonly string cmd_mkDir = @"http://{0}/cgi-bin/ftp.json?mkdir={1}&pwd={2}{3}";
            public static readonly string cmd_rmDir = @"http://{0}/cgi-bin/ftp.json?rmdir={1}&pwd={2}{3}";
            public static readonly string cmd_readVal = @"http://{0}/cgi-bin/readVal.exe?{1}";
            public static readonly string cmd_getValues = @"http://{0}/cgi-bin/getValues.exe?{1}";
            public static readonly string cmd_writeVal = @"http://{0}/cgi-bin/writeVal.exe?{1}";
            public static readonly string cmd_login = "&usr={0},{1}";
            /// <summary>
            /// Same tags as rtags_Info plus the salt and time tags, joined by '&amp;' so one
            /// readVal request returns all five.
            /// </summary>
            public static readonly string rtags_InfoX = @"SYS-Cpu,SerialNumber&CFG-ConfigNT,PCDType&SYS-Cpu,FWVersion&CFG-PCDAuth,Salt&SYS-PCDAuth,Time";
            public static readonly string rtags_Info = @"SYS-Cpu,SerialNumber&CFG-ConfigNT,PCDType&SYS-Cpu,FWVersion";
            public static readonly string rtag_SerialNumber = @"SYS-Cpu,SerialNumber";
            public static readonly string rtag_PCDType = @"CFG-ConfigNT,PCDType";
            public static readonly string rtag_FWVersion = @"SYS-Cpu,FWVersion";
            public static readonly string wtag_Restore = @"NT-PCD,Restore={0}";
            public static readonly string rtag_Restore = @"NT-PCD,Restore";
            public static readonly string rtag_BackupLoc = @"NT-PCD,BackupLoc";
            public static readonly string wtag_BackupLoc = @"NT-PCD,BackupLoc={0}";
            public static readonly string wtag_devCompress = @"NT-FileSys,StartDeviceCompression[{0}]+1";
            public static readonly string rtag_state = @"NT-PCD,State";
            public static readonly string wtag_state = @"NT-PCD,State={0}";
            public static readonly string wtag = @"{0}={1}";
            public static readonly string tagNotFound = "Tag not found";

            /// <summary>
            /// Unlike the other members this field is not readonly, so it can be reassigned at run
            /// time.
            /// </summary>
            public static string cSettings = @"SFtpDnld";
            public static readonly string pPCDPathName = "PCDPathName";
            public static readonly string pIpAddress = "IpAddress";
            public static readonly string pRemenberMe = "RememberMe";
            public static readonly string pPassword = "Password";
            public static readonly string pUserName = "UserName";
            public static readonly string pUseServiceKey = "UseServiceKey";
            public static readonly string pServiceKey = "ServiceKey";
            public static readonly string pWebPassword = "WebPassword";
            public static readonly string pUsePortal = "UsePortal";
            public static readonly string pPortalUserName = "PortalUserName";
            public static readonly string pPortalPassword = "PortalPassword";
            public static readonly string pPcdSerialNumber = "PcdSerialNumber";
            public static readonly string pPcdType = "PcdType";
            public static readonly string pSlot = "Slot";
            public static readonly string pSlots = "Slots";

            public static readonly string cFTPServer = "FTPServer";
            public static readonly string pFTPRemoveDefaultUser = "FTPRemoveDefaultUser";
            public static readonly string pUserNamea = "UserNamea";

            public static readonly string cConfigNt = "ConfigNT";
            public static readonly string pPCDType = "PCDType";

            public static readonly string cPcd = "Pcd";
            public static readonly string pSerialNumber = "SerialNumber";

            public static readonly string cHttpDirect = "HttpDirect";
            public static readonly string pEnable1 = "Enable";
            public static readonly string pPort1 = "Port";
            public static readonly string pEnable2 = "CmdEnable";
            public static readonly string pPort2 = "CmdPort";

            public static readonly string filterFileOpen = "PCD file (*.pcd)|*.pcd|Backup files (*.sprg)|*.sprg";

            /// <summary>
            /// Non-empty, so doGET and doPOST send it as the User-Agent of every request.
            /// </summary>
            public static readonly string userAgent = "HTTPDNLD/1.0";
      }
}

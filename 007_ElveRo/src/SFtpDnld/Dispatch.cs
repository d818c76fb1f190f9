/*
 * Carries the outcome of asynchronous HTTP work back to subscribers. Notify wraps a state object
 * in a DispatchEventArg and raises Execute. When a SynchronizationContext was given, the call is
 * posted there so handlers run on that context's thread; otherwise they run directly on the
 * calling thread. MyState is the per-request record that travels as AsyncState through httplib's
 * HttpWebRequest callbacks and is finally handed to Notify. ServiceKeyInfo holds the serial, salt
 * and time read from response headers.
 */
using log4net;

using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;

namespace ElveRo.SFtpDnld
{
      public class DispatchEventArg : EventArgs
      {
            public DispatchEventArg(object value)
            {
                  this.state = value;
            }

            public object state { get; private set; }
      }

      public class Dispatch
      {
            /// <summary>
            /// Null means handlers run synchronously on whatever thread calls Notify, which for
            /// httplib is a thread-pool or I/O callback thread.
            /// </summary>
            private readonly SynchronizationContext m_context;
            public event DispatchEventHandler Execute;

            public Dispatch(SynchronizationContext context)
            {
                  this.m_context = context;
            }

            /// <summary>
            /// Returns without work when nobody subscribed. Post is asynchronous: Notify returns
            /// before the handlers run, and the same DispatchEventArg instance reaches them later.
            /// </summary>
            protected virtual void OnDispatch(DispatchEventArg e)
            {
                  if (this.Execute == null) return;
                  if (m_context != null)
                  {
                        m_context.Post(x => Execute(this, e), null);
                  }
                  else
                  {
                        Execute(this, e);
                  }
            }

            public void Notify(object state)
            {
                  this.OnDispatch(new DispatchEventArg(state));
            }
      }

      internal class MyState
      {
            internal HttpWebRequest request { get; set; }
            internal object response { get; set; }
            internal Type expectedResponseType { get; set; }
            internal bool isOk { get; set; }
            internal string errorMsg { get; set; }
            internal object param { get; set; }
            internal Progress progress { get; set; }
            internal IAsyncResult asyncResult { get; set; }
            internal RegisteredWaitHandle waitHandle { get; set; }
            internal ServiceKeyInfo serviceKeyInfo { get; set; }

            internal MyState()
            {
                  request = null;
                  progress = null;
                  asyncResult = null;
                  waitHandle = null;
                  serviceKeyInfo = null;
            }
      }

      public class ServiceKeyInfo
      {
            public string Serial { get; private set; }
            public string Salt { get; private set; }
            public string Time { get; private set; }

            private ServiceKeyInfo(string serial, string salt, string time)
            {
                  this.Serial = serial;
                  this.Salt = salt;
                  this.Time = time;
            }

            /// <summary>
            /// Reads the X-Serial, X-Salt and X-Time headers, the same three values the
            /// ServiceKeyAuth constructor takes as serial number, salt and time.
            /// </summary>
            public static ServiceKeyInfo Parse(HttpWebResponse response)
            {
                  return new ServiceKeyInfo(
                        response.GetResponseHeader("X-Serial"),
                        response.GetResponseHeader("X-Salt"),
                        response.GetResponseHeader("X-Time"));
            }

            public static ServiceKeyInfo Parse(string serial, string salt, string time)
            {
                  return new ServiceKeyInfo(serial, salt, time);
            }

            public override string ToString()
            {
                  return string.Format("Serial=\"{0}\" Salt=\"{1}\" Time=\"{2}\"",
                        this.Serial, this.Salt, this.Time);
            }
      }
}

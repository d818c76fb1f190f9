/*
 * Holds the connection settings httplib reads: host, portal credentials, FTP login and web server
 * password. Each httpParams constructor fixes one Scheme and fills in only the fields that scheme
 * needs.
 */
namespace ElveRo.SFtpDnld
{
      public class httpParamsBase
      {
            public string Host { get; set; }
            public string PortalUsername { get; set; }
            public string PortalPassword { get; set; }

            public httpParamsBase(string host, string portalUsername, string portalPassword)
            {
                  this.Host = host;
                  this.PortalUsername = portalUsername;
                  this.PortalPassword = portalPassword;
            }
      }

      public class httpParams : httpParamsBase
      {
            public string FtpUsername { get; set; }
            public string FtpPassword { get; set; }
            public string WebServerPassword { get; set; }
            public Scheme Scheme { get; private set; }

            /// <summary>
            /// Starts false in every constructor; nothing here sets it to true.
            /// </summary>
            public bool ServiceKeyOk { get; set; }

            /// <summary>
            /// Service key scheme: ServiceKeyAuth.User serves as both the FTP user name and the web
            /// server password, and the given password becomes the FTP password. httplib therefore
            /// sends a pwd cookie and embeds both values in the usr query.
            /// </summary>
            public httpParams(string host, string serviceKeyPassword, string portalUsername, string portalPassword)
                  : base(host, portalUsername, portalPassword)
            {
                  this.Scheme = Scheme.UseServiceKey;
                  this.FtpPassword = serviceKeyPassword;
                  this.FtpUsername = ElveRo.Encryption.ServiceKeyAuth.User;
                  this.WebServerPassword = ElveRo.Encryption.ServiceKeyAuth.User;
                  this.ServiceKeyOk = false;
            }

            public httpParams(string host, string ftpusername, string ftppassword, string webServerPassword, string portalUsername, string portalPassword)
                  : base(host, portalUsername, portalPassword)
            {
                  this.Scheme = Scheme.UseWebPassword;
                  this.FtpUsername = ftpusername;
                  this.FtpPassword = ftppassword;
                  this.WebServerPassword = webServerPassword;
                  this.ServiceKeyOk = false;
            }

            /// <summary>
            /// FTP password scheme: WebServerPassword is null, so httplib sends no pwd cookie.
            /// </summary>
            public httpParams(string host, string ftpusername, string ftppassword, string portalUsername, string portalPassword)
                  : base(host, portalUsername, portalPassword)
            {
                  this.Scheme = Scheme.UseFtpPassword;
                  this.FtpUsername = ftpusername;
                  this.FtpPassword = ftppassword;
                  this.ServiceKeyOk = false;
                  this.WebServerPassword = null;
            }
      }
}

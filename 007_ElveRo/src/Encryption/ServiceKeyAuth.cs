using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;

using log4net;

namespace ElveRo.Encryption
{
      /// <summary>
      /// Provides password generation for authentification of FTP connections to PCD controllers.
      /// 
      /// The PCD controller creates a new salt on every start. FTP clients can retrieve the 
      /// password parameters from the FTP welcome message:
      /// 
      ///     220 PCD FTP Server [48b48421;ac75ac5b9a7b7ef20d8bc7aad6ebadaf;2014-03-23T13:09:16Z]
      ///     
      /// These parameters are combined with the Service Key to generate the FTP password.
      /// 
      /// @param   serviceKey   Service Key
      /// @param   serialNo     PCD Serial No (hexstring), first value in FTP welcome message
      /// @param   salt         Salt, second value in FTP welcome message
      /// @param   time         Time, third value in FTP welcome message
      ///
      /// The username for Service Key authentification is provided by User.
      ///
      /// </summary>
      public class ServiceKeyAuth
      {
            private static readonly ILog log = LogManager.GetLogger(typeof(ServiceKeyAuth));
            private const string SERVICE_USER = "$.Lanverex";
            /// <summary>
            /// Iteration count and key size feed every derived password, so changing either changes
            /// every password this class produces.
            /// </summary>
            private const int PBKDF2_ITERATIONS = 100000;
            private const int PBKDF2_KEY_SIZE = 32;

            private readonly string serviceKey;
            private readonly string serialNo;
            private readonly string time;
            private readonly string salt;
            private string password;

            public static string User
            {
                  get
                  {
                        return ServiceKeyAuth.SERVICE_USER;
                  }
            }

            public string Password
            {
                  get
                  {
                        // The password is computed on first read and cached; all inputs are
                        // readonly, so later reads return the same string.
                        if (password == null)
                        {
                              // calculate a "user secret key" by using the PBKDF2 algorithm as hashing function 
                              // to generate a user and time specific hash based on the Service Key and the PCD serial number.
                              string uKey = GenerateUKey(serviceKey, salt);

                              // concatenate serial number ukey and time to prepare for hashing
                              string text2Hash = serialNo + " " + uKey + " " + time;
                              // Example: serial "48b48421", a 64-character hex uKey and time
                              // "2014-03-23T13:09:16Z" give "48b48421 <uKey>
                              // 2014-03-23T13:09:16Z". An empty service key leaves two adjacent
                              // spaces.
                              byte[] text2HashBytes = Encoding.UTF8.GetBytes(text2Hash);

                              // calculate the SHA1 hash
                              SHA1 sha1 = SHA1.Create();
                              // The return value is not kept; the digest is read from sha1.Hash
                              // below instead.
                              sha1.ComputeHash(text2HashBytes);

                              // convert the hash to a valid base64-url
                              this.password = ToUrlSaveBase64WithoutPadding(sha1.Hash);
                        }

                        return this.password;
                  }
            }


            /// <summary>
            /// Constructor to be used, if serial, salt and time are already known.
            /// </summary>
            public ServiceKeyAuth(string serviceKey, string serialNo, string salt, string time)
            {
                  this.serviceKey = serviceKey;
                  this.serialNo = serialNo;
                  this.salt = salt;
                  this.time = time;
                  this.password = null;
            }

            /// <summary>
            /// Constructor to extract serial, salt and time from a given FTP welcome message.
            /// </summary>
            /// <example>
            /// The welcome message of a PCD controller is:
            /// 
            ///   220 PCD FTP Server [48b48421;ac75ac5b9a7b7ef20d8bc7aad6ebadaf;2014-03-23T13:09:16Z]
            ///   220 PCD FTP Server V7.03 [124001aa;cf18fe8c5f28a185b87f995ca3297be3;2014-09-29T12:15:54Z]
            /// </example>     
            public static ServiceKeyAuth FromFtpWelcomeMessage(string serviceKey, string welcomeMessage)
            {
                  // analyse welcome string via regular expression                  
                  Regex regex = new Regex(@"^220 .*\[(?<serial>[a-fA-F0-9]+);(?<salt>[a-fA-F0-9]*);(?<time>.*)\]");
                  // The line must start with "220 ". The serial needs at least one hex digit, the
                  // salt may be empty, and the time is everything up to the closing bracket. Text
                  // such as "V7.03" before the bracket is allowed.
                  Match match = regex.Match(welcomeMessage);
                  if (!match.Success)
                  {
                        // A welcome line without the bracketed serial;salt;time block cannot be
                        // used to build a password.
                        throw new NotSupportedException("The target does not support Service Key authentification.");
                  }
                  // For the first example message this gives serial "48b48421", salt
                  // "ac75ac5b9a7b7ef20d8bc7aad6ebadaf" and time "2014-03-23T13:09:16Z".
                  string serialNo = match.Groups["serial"].Value;
                  string salt = match.Groups["salt"].Value;
                  string time = match.Groups["time"].Value;

                  // construct
                  ServiceKeyAuth auth = new ServiceKeyAuth(serviceKey, serialNo, salt, time);
                  return auth;
            }


            /// <summary>
            /// Generates a user and time specific hash based on the secret password.
            /// Hash algorithm based on PBKDF2.
            /// </summary>
            private static string GenerateUKey(string secretKey, string salt)
            {
                  // A null or empty key skips PBKDF2, and the password is then derived from serial
                  // and time alone.
                  if (string.IsNullOrEmpty(secretKey))
                  {
                        return string.Empty;
                  }

                  // generate a binary key with 32 bytes length with PBKDF2
                  byte[] pbkdf2Salt = Encoding.UTF8.GetBytes(salt);
                  // Rfc2898DeriveBytes throws on salts shorter than 8 bytes, so an empty or short
                  // salt string is replaced by eight zero bytes.
                  if (pbkdf2Salt.Length < 8)
                  {
                        pbkdf2Salt = new byte[8];
                  }

                  Rfc2898DeriveBytes pbkdf2Sha1 = new Rfc2898DeriveBytes(secretKey, pbkdf2Salt, PBKDF2_ITERATIONS);
                  // 32 bytes become 64 lowercase hex characters below.
                  byte[] key = pbkdf2Sha1.GetBytes(PBKDF2_KEY_SIZE);

                  // create Hex string from binary key by using the internal ToString() function
                  // to be compatible with Java version.
                  // http://stackoverflow.com/questions/7028378/hex-string-representation-of-byte-array-from-c-sharp-and-compatibility-with-ja
                  StringBuilder sb = new StringBuilder();
                  foreach (byte b in key)
                  {
                        // "x2" always writes two lowercase digits, e.g. 10 becomes "0a". The exact
                        // casing and padding are part of the hashed text.
                        sb.Append(b.ToString("x2"));
                  }

                  return sb.ToString();
            }

            /// <summary>
            /// Converts a byte array to URL save base64 data without padding (removed at the end of the string).
            /// ('+' and '/' switched to '-' and '_' and no '=' padding at the end)  
            /// </summary>            
            static string ToUrlSaveBase64WithoutPadding(byte[] bytes)
            {
                  // A 20-byte SHA1 digest gives 28 base64 characters ending in one '='. The
                  // password is therefore 27 characters long.
                  string base64urlReps = Convert.ToBase64String(bytes);
                  base64urlReps = base64urlReps.Replace("=", "");
                  base64urlReps = base64urlReps.Replace("+", "-");
                  base64urlReps = base64urlReps.Replace("/", "_");
                  return base64urlReps;
            }
      }
}

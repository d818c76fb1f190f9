using System.Runtime.Serialization;

namespace ElveRo.SFtpDnld
{
      public delegate void DispatchEventHandler(object sender, DispatchEventArg e);

      /// <summary>Shows the progress of an upload; Notify returns 0 to go on, non-zero to cancel.</summary>
      public interface Progress
      {
            int Notify(int percent, string text);
      }

      public enum Scheme
      {
            UseServiceKey,
            UseWebPassword,
            UseFtpPassword
      }

      /// <summary>State of a directory job; an error answer of the controller is copied here.</summary>
      public class directoryState
      {
            public string errorMsg { get; set; }
            public int errorCode { get; set; }
      }

      public class fileCopyState : directoryState
      {
            public string srcPathName { get; set; }
            public string dstFileName { get; set; }
            public string dstDirName { get; set; }
      }

      /// <summary>The controller's JSON answer to a directory or upload job.</summary>
      [DataContract]
      public class SFtpStatus
      {
            [DataMember]
            public string desc { get; set; }
            [DataMember]
            public int status { get; set; }
      }

      /// <summary>One entry of the controller's JSON directory listing.</summary>
      [DataContract]
      public class SFileEntry
      {
            [DataMember]
            public string name { get; set; }
            [DataMember]
            public bool isDirectory { get; set; }
      }
}

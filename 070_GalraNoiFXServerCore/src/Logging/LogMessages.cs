using System.Runtime.Serialization;

namespace GalraNo.iFX.Server.Logging
{
    /// <summary>
    /// Asks for a log file by name or pattern; empty means the first *.log file.
    /// </summary>
    [DataContract(Namespace = "GalraNo.iFX.Server.Logging")]
    public class LogRequest
    {
        [DataMember]
        public string LogName { get; set; }
    }

    /// <summary>
    /// A log file's deflate-compressed content; empty when none could be read.
    /// </summary>
    [DataContract(Namespace = "GalraNo.iFX.Server.Logging")]
    public class LogResponse
    {
        public LogResponse()
        {
        }

        public LogResponse(byte[] content)
        {
            Content = content;
        }

        [DataMember]
        public byte[] Content { get; set; }
    }
}

using System.Diagnostics;

namespace GalraNo.Core
{
    /// <summary>
    /// Names the running process; database clients are opened on behalf of this instance.
    /// </summary>
    public sealed class InstanceMgr
    {
        private InstanceMgr()
        {
        }

        private static readonly string processInstance = Process.GetCurrentProcess().ProcessName + ":" + Process.GetCurrentProcess().Id;

        public static string ProcessInstance
        {
            get { return processInstance; }
        }
    }
}

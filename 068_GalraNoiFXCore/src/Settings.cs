using System.Configuration;

namespace GalraNo.iFX.Core
{
    /// <summary>
    /// The process settings, read from the program's App.config (appSettings).
    /// </summary>
    public static class Settings
    {
        public static string MainDbDriver
        {
            get { return ConfigurationManager.AppSettings["MainDbDriver"]; }
        }

        public static string MainDbConnectionString
        {
            get { return ConfigurationManager.AppSettings["MainDbConnectionString"]; }
        }
    }
}

/*
 * Service operations that report on the running mobile server: a database reachability probe, a
 * constant empty reply, version, site and license details read from the main database and assembly
 * metadata, and listing or fetching of log files under the application's Logs folder. Each
 * operation that touches the database opens its own DatabaseClient from the shared Settings
 * connection values and disposes it before returning, so no connection is held between calls. The
 * log operations resolve paths from the AppDomain base directory, so their results depend on where
 * the host process runs.
 */
namespace GalraNo.Manager.Mobile.ApplicationInfo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using GalraNo.Contract.Mobile.ApplicationInfo;
    using GalraNo.iFX.Contract;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;
    using GalraNo.iFX.Server.Logging;
    using GalraNo.Core;
    using GalraNo.Data;

    [IntranetServiceBehavior]
    public class ApplicationInfoManager : ServiceBase, IApplicationInfoManager
    {
        /// <summary>
        /// Holds nothing to release, because every database client is created and disposed inside
        /// the method that uses it.
        /// </summary>
        [IntranetOperationBehavior(false)]
        public void Dispose()
        {
        }

        /// <summary>
        /// Return true if the database is up.  False otherwise.
        /// </summary>
        [IntranetOperationBehavior(false)]
        public bool GetDatabaseStatus()
        {
            using (DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // just run a select.
                DBCommand cmd = dbClient.CreateDBCommand("SELECT 4 * 2");
                cmd.CommandType = System.Data.CommandType.Text;
                try
                {
                    object o = cmd.ExecuteScalar();
                    // The returned value is not compared with anything, so any non-DBNull result
                    // counts as up.
                    return !(o is DBNull);
                }
                catch
                {
                    // Any exception raised while executing the command is reported as the database
                    // being down.
                    return false;
                }
            }
        }
        /// <summary>
        /// Return true as an empty response.
        /// </summary>
        [IntranetOperationBehavior(false)]
        public bool GetEmptyResponse()
        {
            return true;
        }

        /// <summary>
        /// Return this mobile application's info.
        /// </summary>
        /// <returns>ApplicationInformaiton</returns>
        [IntranetOperationBehavior(false)]
        public ApplicationInformation GetApplicationInfo()
        {
            ApplicationInformation appInfo = new ApplicationInformation();
            // Reported as the DB component version when the version table has no matching row.
            string dbVersion = "0.0.0.0";

            using (DatabaseClient dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            {
                // The newest non-deleted 'PKG' row, ordered by create_timestamp, supplies the
                // database version.
                string query = @"Select TOP 1 version from version where product_id = 'PKG' and delete_ind = 'N' order by create_timestamp desc";
                using (SmartDataTable versionTable = new SmartDataTable(query, dbClient))
                {
                    if (versionTable.Count > 0)
                    {
                        dbVersion = ((NGValue)versionTable[0][0]).GetString();
                    }
                }

                // Find this version's site id
                query = @"SELECT TOP 1 option_value FROM configuration_options WHERE app_name = 'Mobile' AND key_name = 'SiteID'";
                DBCommand cmd = dbClient.CreateDBCommand(query);
                cmd.CommandType = System.Data.CommandType.Text;
                object o = cmd.ExecuteScalar();
                // SiteID and LicenseKey keep their defaults when their query yields null or
                // DBNull.
                if ((null != o) && !(o is DBNull))
                {
                    // The Guid constructor throws a FormatException if option_value is not GUID
                    // text, and nothing here catches it.
                    appInfo.SiteID = new Guid(o.ToString());
                }

                query = @"SELECT license_key FROM license_mstr WHERE product_id = 'MOBILE';";
                cmd = dbClient.CreateDBCommand(query);
                cmd.CommandType = System.Data.CommandType.Text;
                o = cmd.ExecuteScalar();
                if ((null != o) && !(o is DBNull))
                {
                    appInfo.LicenseKey = o.ToString();
                }
            }

            // Copy the server version to the release version
            appInfo.ReleaseVersion = Resources.MobileReleaseVersion.ToString();

            // The informational version is preferred, and the Mobile entry falls back to the
            // assembly's numeric version when the attribute is absent or its text is empty.
            object[] attrs = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);
            string mobileVersion = string.Empty;

            if (attrs.Length > 0)
            {
                AssemblyInformationalVersionAttribute attr = attrs[0] as AssemblyInformationalVersionAttribute;
                mobileVersion = attr.InformationalVersion;
            }

            // Three entries in a fixed order: the assembly that defines SourceApplication, this
            // assembly, and the database version read above.
            appInfo.ComponentVersions = new ComponentVersion[]
            {   
                new ComponentVersion() { Name = "iFX", Version = System.Reflection.Assembly.GetAssembly(typeof(SourceApplication)).GetName().Version.ToString() },
                new ComponentVersion() { Name = "Mobile", Version = string.IsNullOrEmpty(mobileVersion) ? System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() : mobileVersion },
                new ComponentVersion() { Name = "DB", Version = dbVersion } 
            };

            return appInfo;
        }

        /// <summary>
        /// Reply with all logs.
        /// </summary>
        [IntranetOperationBehavior(false)]
        public IEnumerable<FileVersion> Logs()
        {
            string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"));
            var directory = new DirectoryInfo(path);
            return directory.GetFiles("*.log", SearchOption.AllDirectories)
                    .Aggregate(new List<FileVersion>(),
                        (agg, n) =>
                        {
                            string value = string.Empty;
                            // Files in a folder whose name ends in Logs report only their file
                            // name, and any other file reports its path relative to the Logs root,
                            // so Logs\sub\a.log becomes sub\a.log.
                            if (n.DirectoryName.EndsWith("Logs"))
                            {
                                value = n.Name;
                            }
                            else
                            {
                                value = n.FullName.Replace(path + "\\", "");
                            }

                            agg.Add(new FileVersion(value, FileVersionInfo.GetVersionInfo(n.FullName).FileVersion, n.LastWriteTime, n.Length));
                            return agg;
                        });
        }

        [IntranetOperationBehavior(false)]
        public LogResponse Log(LogRequest request)
        {
            try
            {
                // With no name given, the *.log pattern matches every log, and the first match is
                // returned.
                var log = string.IsNullOrEmpty(request.LogName) ? "*.log" : request.LogName;

                string path = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs"));
                // The trailing separator makes the prefix check accept only paths inside Logs, not
                // sibling folders such as LogsOld.
                string root = path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // This overload of Directory.GetFiles searches only the top directory, and file is
                // null if no resolved path stays under root.
                string file = Directory.GetFiles(path, log)
                    .Select(f => Path.GetFullPath(f))
                    .FirstOrDefault(f => f.StartsWith(root, StringComparison.OrdinalIgnoreCase));

                return new LogResponse(Compression.Deflate(file));
            }
            catch (Exception)
            {
                // Any failure, such as a missing folder or an invalid pattern, returns an empty
                // LogResponse instead of raising an error.
                return new LogResponse();
            }
        }
    }
}

/*
 * Reads the SureScripts account and sending-software settings from the database into one
 * SureScriptsSettings object. Its one operation opens its own connection and runs a fixed query
 * with no filter. It maps the first row returned, or gives a new SureScriptsSettings when the
 * query returns none.
 */
using System.Linq;
using System.ServiceModel;
using GalraNo.Core;
using GalraNo.Data;
using GalraNo.iFX.Core;
using GalraNo.iFX.Server.Core;

namespace GalraNo.DataAccess.Erx
{
    /// <summary>
    /// The SureScripts settings, from the table surescripts_settings.
    /// </summary>
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface ISureScriptsSettingsDataAccess
    {
        [OperationContract]
        SureScriptsSettings GetSettings();
    }

    [InProcServiceBehavior]
    public class SureScriptsSettingsDataAccess : InProcServiceBase, ISureScriptsSettingsDataAccess
    {
        /// <summary>
        /// The settings row; empty settings when there is none.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public SureScriptsSettings GetSettings()
        {
            using (var dbClient = new DatabaseClient(InstanceMgr.ProcessInstance, Settings.MainDbDriver, Settings.MainDbConnectionString))
            using (var table = new SmartDataTable("SELECT login_id, password, vendor_name, app_name, app_version, test_message_ind FROM surescripts_settings", dbClient))
            {
                // First runs inside both using blocks, so the row is read before the table and the
                // connection are disposed. The query has no ORDER BY, so when there are several
                // rows, whichever comes back first wins. TestMessageInd is true only for the exact
                // text Y.
                return table.Cast<SmartRow>().Select(r => new SureScriptsSettings
                {
                    LoginId = r["login_id"].GetString(),
                    Password = r["password"].GetString(),
                    VendorName = r["vendor_name"].GetString(),
                    AppName = r["app_name"].GetString(),
                    AppVersion = r["app_version"].GetString(),
                    TestMessageInd = r["test_message_ind"].GetString() == "Y"
                }).DefaultIfEmpty(new SureScriptsSettings()).First();
            }
        }
    }
}

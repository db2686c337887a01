/*
 * Loads a database-version-specific driver assembly and creates objects from it. Initialize reads
 * the "DBVersionProvider" configuration section and fills a table that maps each provider name to
 * the assembly named in its type string. Instantiate takes SystemDBVersion.CurrentVersion and
 * finds the longest prefix of it that is a provider name. It then loads that assembly's DLL from
 * the folder of the executing assembly and creates an instance of the type whose simple name
 * matches the requested type. Instantiate relies on Initialize having filled the table first.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Configuration;
using System.Configuration.Provider;
using System.IO;


using GalraNo.Core.ExceptionHandling;



namespace GalraNo.DataAccess.DBVersionProvider
{
    public static class DBVersionHelper
    {
        #region Private Data

        /// <summary>
        /// Set only after the table is filled, so a failed Initialize can be retried by a later
        /// call.
        /// </summary>
        private static bool _isInitialized = false;
        private static DBVersionProviderCollection _providers = null;
        /// <summary>
        /// Keys are trimmed provider names; values are trimmed assembly names without the ".dll"
        /// extension.
        /// </summary>
        private static Hashtable _driverAssemblies = new Hashtable();

        #endregion

        #region public

        public static void Initialize()
        {
            try
            {
                if (!_isInitialized)
                {
                    DBVersionProviderConfig theConfig = 
                        (DBVersionProviderConfig)ConfigurationManager.GetSection("DBVersionProvider");

                    if (theConfig == null)
                    {
                        throw new ConfigurationErrorsException(
                            "No DB Versions are configured in App.config to be used with this application");
                    }
                    else
                    {
                        _providers = new DBVersionProviderCollection();

                        foreach (ProviderSettings settings in theConfig.Providers)
                        {
                            // A type string such as "Ns.Cls, DriverAsm" splits into two parts;
                            // entries with no comma or with extra comma-separated parts are
                            // skipped.
                            string[] res = settings.Type.Split(Convert.ToChar(","));
                            if (res.Length == 2)
                            {
                                // Hashtable.Add throws on a duplicate provider name, which lands
                                // in the catch below.
                                _driverAssemblies.Add(settings.Name.Trim(), res[1].Trim());
                            }
                        }

                        _isInitialized = true;
                    }
                }
            }
            catch (Exception theException)
            {
                ExceptionHandler.HandleException(theException);
                throw theException;
            }
        }


        public static object Instantiate(Type inType)
        {
            try
            {
                string currentVersion = SystemDBVersion.CurrentVersion;

                string driverAssembly = ""; 




                // The version is trimmed one character at a time until a provider name matches:
                // with "3.2.1" and a provider named "3.2", it tries "3.2.1", then "3.2.", then
                // "3.2".
                while (currentVersion.Length > 0)
                {
                    if ( _driverAssemblies.ContainsKey(currentVersion) )
                    {
                        driverAssembly = _driverAssemblies[currentVersion].ToString();
                        if (driverAssembly != "")
                            currentVersion = "";
                    }
                    else
                        currentVersion = currentVersion.Substring(0, currentVersion.Length - 1);
                }

                string executePath = Assembly.GetExecutingAssembly().Location;

                executePath = Path.GetDirectoryName(executePath);

                string driverAssemblyPath = Path.Combine(executePath, driverAssembly + ".dll");


                Assembly thedriverAssembly = Assembly.LoadFile(driverAssemblyPath);

                Type[] assemblyTypes = thedriverAssembly.GetTypes();

                object tempObj = null;
                foreach (Type tempType in assemblyTypes)
                {
                    // Only the simple name is compared, so the namespace is ignored; the first
                    // match wins, and null is returned when no type matches.
                    if (inType.Name == tempType.Name)
                    {
                        // Creates the object through its public parameterless constructor, using
                        // the type's full name.
                        tempObj = thedriverAssembly.CreateInstance(tempType.ToString());
                        break;
                    }
                }
                return tempObj; 
            }
            catch (Exception theException)
            {
                throw theException;
            }

            
        }

        #endregion

    }
}

/*
 * Supplies the collection type that DBVersionHelper.Initialize creates; it adds nothing to
 * ProviderCollection.
 */
using System.Configuration.Provider;


namespace GalraNo.DataAccess.DBVersionProvider
{
    public class DBVersionProviderCollection : ProviderCollection
    {
        public DBVersionProviderCollection()
        { }
    }


}

/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace GalraNo.DataAccess.DBVersionProvider
{
    public class DBVersionProvider
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DBVersionProvider()
        { }

        #endregion

    }
}

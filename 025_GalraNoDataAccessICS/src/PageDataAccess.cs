/*
 * Publishes page operations as a WCF contract: reading, saving, inserting and deleting a page by
 * ID, setting its lock, and updating its file name, location and sub-location. Each method
 * initialises DBVersionHelper, obtains a PageDataAccess from DBVersionHelper.Instantiate, casts it
 * and calls the same virtual method with the arguments unchanged. No method here catches
 * exceptions.
 */
namespace GalraNo.DataAccess.ICS
{
    using System;
    using System.ServiceModel;
    using GalraNo.Contract.ICS;
    using GalraNo.Data;
    using GalraNo.DataAccess.DBVersionProvider;
    using GalraNo.iFX.Core;
    using GalraNo.iFX.Server.Core;
   
#region PageDataAccess : class, Class
    [InProcServiceBehavior]
    public class PageDataAccess : InProcServiceBase, IPageDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void UpdatePageLocation(Guid pageId, string fileName, string location,string subLocation)
        {
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            // All four values go to the delegate unchecked; null or empty strings are not filtered
            // here.
            dataAccess.UpdatePageLocation(pageId, fileName, location, subLocation);
        }  

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Page GetByID(Guid pageID)
        {
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            return dataAccess.GetByID(pageID);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual void Save(Page page)
        {
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            dataAccess.Save(page);
        }

		[OperationBehavior(TransactionScopeRequired = false)]
		public virtual bool DeleteByID(Guid pageID)
		{
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            // The bool comes straight from the delegate; this method gives true and false no
            // meaning of its own.
            return dataAccess.DeleteByID(pageID);
		}


        [OperationBehavior(TransactionScopeRequired = false)]
        public virtual Page Insert(Page page)
        {
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            return dataAccess.Insert(page);
        }

		[OperationBehavior(TransactionScopeRequired = false)]
		public virtual void SetLock(Page page, string stationID, int productID, bool lockON)
		{
            DBVersionHelper.Initialize();
            PageDataAccess dataAccess = (PageDataAccess)DBVersionHelper.Instantiate(typeof(PageDataAccess));
            // Unlike the batch lock, this one takes a station ID string and a product ID rather
            // than a user ID; lockON is passed through as is.
            dataAccess.SetLock(page, stationID, productID, lockON);
		}
	}

    /// <summary>
    /// The contract is published under the name PageDataAccess in the GalraNo.DataAccess.ICS
    /// namespace.
    /// </summary>
    [ServiceContract(Namespace = "GalraNo.DataAccess.ICS", Name = "PageDataAccess")]
    public interface IPageDataAccess
    {
        [OperationContract]
        Page GetByID(Guid pageID);

        [OperationContract]
        void Save(Page page);

		[OperationContract]
		bool DeleteByID(Guid pageID);

        [OperationContract]
        Page Insert(Page page);

		[OperationContract]
		void SetLock(Page page, string stationID, int productID, bool lockON);

		[OperationContract]
		void UpdatePageLocation(Guid pageId, string fileName,string location,  string subLocation);
    }
#endregion PageDataAccess
}

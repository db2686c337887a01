using System;
using System.Collections.Generic;
using GalraNo.Contract.ICS;
using GalraNo.Data;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// The pages of scanned documents in table page. A deleted page keeps its row, marked by
    /// delete_ind; a locked page names the station and product that hold the lock.
    /// </summary>
    public class PageDataAccess : ICS.PageDataAccess
    {
        private const string Columns = "page_id, document_id, sequence_nbr, location, sub_location, file_name, lock_station_id, lock_product_id";

        public override void UpdatePageLocation(Guid pageId, string fileName, string location, string subLocation)
        {
            Db.Execute("update page set file_name = @fileName, location = @location, sub_location = @subLocation where page_id = @pageID",
                new SmartParam("@fileName", fileName), new SmartParam("@location", location),
                new SmartParam("@subLocation", subLocation), new SmartParam("@pageID", pageId));
        }

        public override Page GetByID(Guid pageID)
        {
            return Db.First(Select("page_id = @pageID", new SmartParam("@pageID", pageID)), "Page", pageID);
        }

        public override void Save(Page page)
        {
            Db.Execute("update page set document_id = @documentID, sequence_nbr = @sequenceNbr, location = @location, " +
                       "sub_location = @subLocation, file_name = @fileName, lock_station_id = @lockStationID, " +
                       "lock_product_id = @lockProductID where page_id = @pageID", Parameters(page));
        }

        /// <summary>
        /// Marks the page deleted; false when there is no such page not deleted yet.
        /// </summary>
        public override bool DeleteByID(Guid pageID)
        {
            return Db.Execute("update page set delete_ind = 'Y' where page_id = @pageID and delete_ind <> 'Y'",
                new SmartParam("@pageID", pageID)) > 0;
        }

        /// <summary>
        /// Writes a new page, under a new id when it has none, stamped with the time; returns it
        /// with its id.
        /// </summary>
        public override Page Insert(Page page)
        {
            if (page.PageID == Guid.Empty)
            {
                page.PageID = Guid.NewGuid();
            }

            Db.Execute("insert into page (" + Columns + ", delete_ind, create_timestamp) values (@pageID, @documentID, @sequenceNbr, " +
                       "@location, @subLocation, @fileName, @lockStationID, @lockProductID, 'N', getdate())", Parameters(page));
            return page;
        }

        /// <summary>
        /// Locks the page for the station and product, or clears its lock.
        /// </summary>
        public override void SetLock(Page page, string stationID, int productID, bool lockON)
        {
            Db.Execute("update page set lock_station_id = @stationID, lock_product_id = @productID where page_id = @pageID",
                new SmartParam("@stationID", lockON ? stationID : null),
                new SmartParam("@productID", lockON ? (object)productID : null),
                new SmartParam("@pageID", page.PageID));
        }

        /// <summary>
        /// The pages that the condition picks, in their order.
        /// </summary>
        internal static List<Page> Select(string where, params SmartParam[] parameters)
        {
            return Db.Select("select " + Columns + " from page where " + where + " order by sequence_nbr",
                r => new Page
                {
                    PageID = r["page_id"].GetSysGuid(),
                    DocumentID = r["document_id"].GetSysGuidSafe(),
                    SequenceNbr = r["sequence_nbr"].GetInt32Safe(),
                    Location = r["location"].GetString(),
                    SubLocation = r["sub_location"].GetString(),
                    FileName = r["file_name"].GetString(),
                    LockStationID = r["lock_station_id"].GetString(),
                    LockProductID = r["lock_product_id"].ConvertTo<int?>()
                }, parameters);
        }

        private static SmartParam[] Parameters(Page page)
        {
            return new[]
            {
                new SmartParam("@pageID", page.PageID),
                new SmartParam("@documentID", page.DocumentID),
                new SmartParam("@sequenceNbr", page.SequenceNbr),
                new SmartParam("@location", page.Location),
                new SmartParam("@subLocation", page.SubLocation),
                new SmartParam("@fileName", page.FileName),
                new SmartParam("@lockStationID", page.LockStationID),
                new SmartParam("@lockProductID", page.LockProductID)
            };
        }
    }
}

using System;
using System.Collections.Generic;
using GalraNo.Contract.ICS;
using GalraNo.Data;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// Scanned documents in table document. A deleted document keeps its row, marked by
    /// delete_ind; the person it belongs to is in its index values.
    /// </summary>
    public class DocumentDataAccess : ICS.DocumentDataAccess
    {
        private const string Columns = "document_id, enterprise_id, practice_id, doc_type_id, doc_number, description, delete_ind, batch_id";

        public override Document GetByID(Guid ID)
        {
            return Db.First(Select("document_id = @documentID", new SmartParam("@documentID", ID)), "Document", ID);
        }

        public override void Save(Document document)
        {
            Db.Execute("update document set enterprise_id = @enterpriseID, practice_id = @practiceID, doc_type_id = @docTypeID, " +
                       "doc_number = @docNumber, description = @description, delete_ind = @deleteInd, batch_id = @batchID " +
                       "where document_id = @documentID", Parameters(document));
        }

        /// <summary>
        /// Marks the document deleted; false when there is no such document not deleted yet.
        /// </summary>
        public override bool DeleteByID(Guid documentID)
        {
            return Db.Execute("update document set delete_ind = 'Y' where document_id = @documentID and delete_ind = 'N'",
                new SmartParam("@documentID", documentID)) > 0;
        }

        /// <summary>
        /// Writes a new document, under a new id when it has none and not deleted unless it says
        /// so; returns it as written.
        /// </summary>
        public override Document Insert(Document document)
        {
            if (document.DocumentID == Guid.Empty)
            {
                document.DocumentID = Guid.NewGuid();
            }

            if (string.IsNullOrEmpty(document.DeleteInd))
            {
                document.DeleteInd = "N";
            }

            Db.Execute("insert into document (" + Columns + ") values (@documentID, @enterpriseID, @practiceID, @docTypeID, " +
                       "@docNumber, @description, @deleteInd, @batchID)", Parameters(document));
            return document;
        }

        /// <summary>
        /// The document's pages that are not deleted, in their order.
        /// </summary>
        public override List<Page> GetPages(Guid ID)
        {
            return PageDataAccess.Select("document_id = @documentID and delete_ind <> 'Y'", new SmartParam("@documentID", ID));
        }

        public override IEnumerable<IndexValue> GetIndexeValuesForDoc(Guid documentID)
        {
            return IndexValueDataAccess.Select("document_id = @documentID", new SmartParam("@documentID", documentID));
        }

        /// <summary>
        /// The documents of the type that are filed under the person and not deleted.
        /// </summary>
        public override IEnumerable<Document> GetDocumentByPersonID_DocTypeID(Guid personID, Guid docTypeID)
        {
            return Select("document_id in (select document_id from index_value where person_id = @personID) " +
                          "and doc_type_id = @docTypeID and delete_ind = 'N'",
                new SmartParam("@personID", personID), new SmartParam("@docTypeID", docTypeID));
        }

        /// <summary>
        /// The documents that the condition picks, by number. The enterprise and practice ids are
        /// numbers in table document (ECLPatientDataAccess compares them unquoted), so they are
        /// read back at the fixed widths of the ids: "00042" and "0042".
        /// </summary>
        internal static List<Document> Select(string where, params SmartParam[] parameters)
        {
            return Db.Select("select " + Columns + " from document where " + where + " order by doc_number",
                r => new Document
                {
                    DocumentID = r["document_id"].GetSysGuid(),
                    EnterpriseID = r["enterprise_id"].GetString().PadLeft(5, '0'),
                    PracticeID = r["practice_id"].GetString().PadLeft(4, '0'),
                    DocTypeID = r["doc_type_id"].GetSysGuidSafe(),
                    DocNumber = r["doc_number"].GetInt32Safe(),
                    Description = r["description"].GetString(),
                    DeleteInd = r["delete_ind"].GetString(),
                    BatchID = r["batch_id"].ConvertTo<Guid?>()
                }, parameters);
        }

        private static SmartParam[] Parameters(Document document)
        {
            return new[]
            {
                new SmartParam("@documentID", document.DocumentID),
                new SmartParam("@enterpriseID", document.EnterpriseID),
                new SmartParam("@practiceID", document.PracticeID),
                new SmartParam("@docTypeID", document.DocTypeID),
                new SmartParam("@docNumber", document.DocNumber),
                new SmartParam("@description", document.Description),
                new SmartParam("@deleteInd", document.DeleteInd),
                new SmartParam("@batchID", document.BatchID)
            };
        }
    }
}

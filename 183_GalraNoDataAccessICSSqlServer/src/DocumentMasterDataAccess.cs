using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.Contract.ICS;
using GalraNo.Data;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// Document types in table doc_type_mstr. A type's indexes are the fields that the index
    /// values of its documents fill.
    /// </summary>
    public class DocumentMasterDataAccess : ICS.DocumentMasterDataAccess
    {
        /// <summary>
        /// The document types of the enterprise and practice, by description.
        /// </summary>
        public override IEnumerable<DocumentMaster> GetDocMaster(string entID, string pracID)
        {
            return Select("enterprise_id = @entID and practice_id = @pracID", new SmartParam("@entID", entID), new SmartParam("@pracID", pracID));
        }

        public override DocumentMaster GetByID(Guid docMstrID)
        {
            return Db.First(Select("doc_type_id = @docMstrID", new SmartParam("@docMstrID", docMstrID)), "Document type", docMstrID);
        }

        public override DocumentMaster GetByDescription(string docMstrDescription)
        {
            return Db.First(Select("description = @description", new SmartParam("@description", docMstrDescription)), "Document type", docMstrDescription);
        }

        public override DocumentMaster GetByNbr(int docMstrNbr)
        {
            return Db.First(Select("doc_type_nbr = @docMstrNbr", new SmartParam("@docMstrNbr", docMstrNbr)), "Document type", docMstrNbr);
        }

        /// <summary>
        /// The field of the document type, as an index value that names only the field.
        /// </summary>
        public override IndexValue GetDocIndex(Guid docMstrID, Guid docFieldID)
        {
            return Db.First(GetDocIndexes(docMstrID).Where(i => i.DocFieldID == docFieldID).ToList(), "Index field", docFieldID);
        }

        /// <summary>
        /// The fields that the index values of the type's documents fill, each as an index value
        /// that names only the field.
        /// </summary>
        public override IEnumerable<IndexValue> GetDocIndexes(Guid docMstrID)
        {
            return Db.Select("select distinct iv.doc_field_id from index_value iv inner join document d on d.document_id = iv.document_id " +
                             "where d.doc_type_id = @docMstrID and iv.doc_field_id is not null order by iv.doc_field_id",
                r => new IndexValue { DocFieldID = r["doc_field_id"].GetSysGuid() }, new SmartParam("@docMstrID", docMstrID));
        }

        /// <summary>
        /// The document types whose documents have index values of any of the fields; none for no
        /// fields.
        /// </summary>
        public override IEnumerable<DocumentMaster> GetDocumentMasterList(IEnumerable<Guid> fieldIDs)
        {
            SmartParam[] fields = (fieldIDs ?? Enumerable.Empty<Guid>()).Select((id, i) => new SmartParam("@field" + i, id)).ToArray();
            if (fields.Length == 0)
            {
                return new List<DocumentMaster>();
            }

            return Select("doc_type_id in (select d.doc_type_id from document d inner join index_value iv on iv.document_id = d.document_id " +
                          "where iv.doc_field_id in (" + string.Join(", ", fields.Select(f => f.Name)) + "))", fields);
        }

        private static List<DocumentMaster> Select(string where, params SmartParam[] parameters)
        {
            return Db.Select("select doc_type_id, doc_type_nbr, description, enterprise_id, practice_id from doc_type_mstr where " + where + " order by description",
                r => new DocumentMaster
                {
                    DocTypeID = r["doc_type_id"].GetSysGuid(),
                    DocTypeNbr = r["doc_type_nbr"].GetInt32Safe(),
                    Description = r["description"].GetString(),
                    EnterpriseID = r["enterprise_id"].GetString(),
                    PracticeID = r["practice_id"].GetString()
                }, parameters);
        }
    }
}

using System;
using System.Collections.Generic;
using GalraNo.Contract.ICS;
using GalraNo.Data;

namespace GalraNo.DataAccess.ICS.SqlServer
{
    /// <summary>
    /// The index values of documents in table index_value, one for each document and field, and
    /// the persons that indexing finds by their person number, medical record number or encounter
    /// number.
    /// </summary>
    public class IndexValueDataAccess : ICS.IndexValueDataAccess
    {
        /// <summary>
        /// Files the document under the person and encounter for the index value's field: updates
        /// the document's value of that field, or adds it.
        /// </summary>
        public override void Save(IndexValue iVal, Guid document_id, Guid person_id, Guid? encId)
        {
            SmartParam[] parameters =
            {
                new SmartParam("@documentID", document_id),
                new SmartParam("@docFieldID", iVal.DocFieldID),
                new SmartParam("@personID", person_id),
                new SmartParam("@encID", encId)
            };
            if (Db.Execute("update index_value set person_id = @personID, enc_id = @encID where document_id = @documentID and doc_field_id = @docFieldID", parameters) == 0)
            {
                Db.Execute("insert into index_value (document_id, doc_field_id, person_id, enc_id) values (@documentID, @docFieldID, @personID, @encID)", parameters);
            }
        }

        /// <summary>
        /// The person of the person number; Guid.Empty when there is none.
        /// </summary>
        public override Guid GetPersonIDByPersonNum(string personNum)
        {
            return PersonID("select top 1 person_id from person where person_nbr = @number", personNum);
        }

        /// <summary>
        /// The patient of the medical record number; Guid.Empty when there is none.
        /// </summary>
        public override Guid GetPersonIDByMRN(string mrn)
        {
            return PersonID("select top 1 person_id from patient where med_rec_nbr = @number", mrn);
        }

        /// <summary>
        /// The patient of the encounter number; Guid.Empty when there is none.
        /// </summary>
        public override Guid GetPersonIDByEncNum(string encNum)
        {
            return PersonID("select top 1 person_id from patient_encounter where enc_nbr = @number", encNum);
        }

        /// <summary>
        /// The index values that the condition picks.
        /// </summary>
        internal static List<IndexValue> Select(string where, params SmartParam[] parameters)
        {
            return Db.Select("select document_id, doc_field_id, person_id, enc_id from index_value where " + where,
                r => new IndexValue
                {
                    DocumentID = r["document_id"].GetSysGuidSafe(),
                    DocFieldID = r["doc_field_id"].GetSysGuidSafe(),
                    PersonID = r["person_id"].GetSysGuidSafe(),
                    EncID = r["enc_id"].ConvertTo<Guid?>()
                }, parameters);
        }

        private static Guid PersonID(string sql, string number)
        {
            List<Guid> ids = Db.Select(sql, r => r["person_id"].GetSysGuid(), new SmartParam("@number", number));
            return ids.Count == 0 ? Guid.Empty : ids[0];
        }
    }
}

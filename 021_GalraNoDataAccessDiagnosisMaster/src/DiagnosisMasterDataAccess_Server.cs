/*
 * Searches cached diagnosis codes for the current session's practice, behind a service contract
 * hosted in-process. Search joins diagnosis codes to ICD9 codes on their ICD9 id. It keeps
 * undeleted rows from the practice's default code library, matches the phrase against code,
 * description or ICD9 id, and orders the results by description.
 */
using GalraNo.Contract.DiagnosisMaster;
using GalraNo.iFX.Server.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.iFX.Cache;
using System.ServiceModel;


namespace GalraNo.DataAccess.DiagnosisMaster
{
    #region Interface

    [ServiceContract(Namespace = "http://www.galrano.example")]
    public interface IDiagnosisMasterDataAccess
    {
        [OperationContract]
        IEnumerable<Contract.DiagnosisMaster.DiagnosisMaster> Search(string searchPhrase, bool startWith);
    }

    #endregion

    [InProcServiceBehavior]
    public class DiagnosisMasterDataAccess : InProcServiceBase, IDiagnosisMasterDataAccess
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Contract.DiagnosisMaster.DiagnosisMaster> Search(string searchPhrase, bool startWith)
        {

            // Only the description is upper-cased before comparing, so the upper-cased phrase
            // makes description matches case-insensitive; a null phrase throws here.
            string temp = searchPhrase.ToUpper();
            // SingleOrDefault throws if two practice groups share the session's PracticeId.
            Guid codeLibId = PreferenceCache.Groups.Practice.Where(p => p.PracticeId == Session.PracticeId).SingleOrDefault().Preference<Guid>(PracticePreferenceKey.DefaultCodeSet);

            // For example, phrase "50" matches code "250.00" only in this else branch's Contains
            // search, not as a prefix.
            if (startWith)
            {
                // The returned query is deferred, so the caches are read only when the caller
                // enumerates it.
                return ListCache.Lists.DiagnosisCodes.Join(ListCache.Lists.ICD9Codes, dcm => dcm.ICD9CodeId, icd => icd.ICD9CodeId,
                    (dcm, icd) => new { dcm, icd }).Where(p => (p.dcm.DeleteIndicator == 'N' && p.icd.DeleteIndicator == 'N' && p.dcm.CodeLibraryId == codeLibId) &&
                   (p.dcm.CodeId.StartsWith(temp) || (p.dcm.Description.ToUpper().StartsWith(temp)) || p.dcm.ICD9CodeId.StartsWith(temp)))
                   .OrderBy(p => p.dcm.Description).Select(p => new Contract.DiagnosisMaster.DiagnosisMaster(p.dcm.ICD9CodeId, p.dcm.CodeId, p.dcm.Description, p.dcm.UserDescription, p.icd.RiskAdjustCodeIndicator));
            }
            else
            {
                return ListCache.Lists.DiagnosisCodes.Join(ListCache.Lists.ICD9Codes, dcm => dcm.ICD9CodeId, icd => icd.ICD9CodeId,
                    (dcm, icd) => new { dcm, icd }).Where(p => (p.dcm.DeleteIndicator == 'N' && p.icd.DeleteIndicator == 'N' && p.dcm.CodeLibraryId == codeLibId) &&
                   (p.dcm.CodeId.Contains(temp) || (p.dcm.Description.ToUpper().Contains(temp)) || p.dcm.ICD9CodeId.Contains(temp)))
                   .OrderBy(p => p.dcm.Description).Select(p => new Contract.DiagnosisMaster.DiagnosisMaster(p.dcm.ICD9CodeId, p.dcm.CodeId, p.dcm.Description, p.dcm.UserDescription, p.icd.RiskAdjustCodeIndicator));
            }
        }
    }
}

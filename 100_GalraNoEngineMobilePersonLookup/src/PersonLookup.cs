/*
 * Turns a mobile person-lookup request into the person data layer's filter criteria, and turns the
 * person rows that search returns into mobile lookup results. The two operations keep no state and
 * do not depend on each other, so they may be called in either order. Neither needs a transaction
 * scope because each one only copies fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using GalraNo.Contract.Mobile.PersonLookup;
using GalraNo.DataAccess.PersonLookup;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Engine.Mobile.PersonLookup
{
    [ServiceContract(Namespace = "http://www.services.example")]
    public interface IPersonLookup
    {
        [OperationContract]
        FilterCriteria PopulateFilterCriteria(LookupFilter lookupFilter);

        [OperationContract]
        IEnumerable<LookupResult> PopulateSearchResults(PersonRow[] persons);
    }

    /// <summary>
    /// Translates between the mobile app's search and the database's.
    /// </summary>
    [InProcServiceBehavior]
    public class PersonLookup : InProcServiceBase, IPersonLookup
    {
        [OperationBehavior(TransactionScopeRequired = false)]
        public FilterCriteria PopulateFilterCriteria(LookupFilter lookupFilter)
        {
            // Copies the six filter values one by one, SSN included. A null lookupFilter throws
            // NullReferenceException at the first property read.
            return new FilterCriteria
            {
                LastName = lookupFilter.LastName,
                FirstName = lookupFilter.FirstName,
                MiddleName = lookupFilter.MiddleName,
                DateOfBirth = lookupFilter.DateOfBirth,
                HomePhone = lookupFilter.HomePhone,
                SSN = lookupFilter.SSN
            };
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<LookupResult> PopulateSearchResults(PersonRow[] persons)
        {
            // ToArray runs the projection during this call, so every row is read before the method
            // returns. SSN is not carried into the results. An empty array gives an empty result,
            // and a null array makes Select throw ArgumentNullException.
            return persons.Select(p => new LookupResult
            {
                PersonId = p.PersonId,
                LastName = p.LastName,
                FirstName = p.FirstName,
                MiddleName = p.MiddleName,
                DateOfBirth = p.DateOfBirth,
                HomePhone = p.HomePhone
            }).ToArray();
        }
    }
}

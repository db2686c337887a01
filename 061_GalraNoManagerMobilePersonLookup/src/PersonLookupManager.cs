/*
 * Handles a mobile person search. The filter must name at least one criterion. The engine converts
 * it into database criteria, and the session adds the caller's privacy level and two permission
 * flags. The criteria are audited, then searched together with rules fetched for those same
 * criteria. At most 50 hits are converted back into contract results. Each call opens its
 * in-process services in using blocks, so they are disposed whether the search returns or throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;

using GalraNo.Contract.Mobile.PersonLookup;
using GalraNo.DataAccess.PersonAccessibility;
using GalraNo.DataAccess.PersonLookup;
using GalraNo.Engine.Mobile.PersonLookup;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Client.Audit;
using GalraNo.iFX.Contract;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Manager.Mobile.PersonLookup
{
    /// <summary>Manages the person lookup process using the person rules</summary>
    [IntranetServiceBehavior]
    public class PersonLookupManager : ServiceBase, IPersonLookupManager, IService
    {
        /// <summary>
        ///     Frees all resources requested by the service.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public override void Dispose()
        {
            // Guards so a repeated Dispose call does not run base.Dispose a second time.
            if (!this.Disposed)
            {
                base.Dispose();
            }
        }

        /// <summary>
        ///     Find records according to specific lookup criteria.
        /// </summary>
        /// <param name="lookupFilter">Represents the criteria to search.</param>
        /// <returns>Found records according to criteria.</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<LookupResult> Find(LookupFilter lookupFilter)
        {
            using (var personRules = new InProcService<PersonRules, IPersonRules>())
            using (var person = new InProcService<GalraNo.DataAccess.PersonLookup.PersonLookup, GalraNo.DataAccess.PersonLookup.IPersonLookup>())
            {
                // Validation runs after the two outer services are created, so a rejected filter
                // still creates and disposes them.
                if (!ValidateFilter(lookupFilter))
                {
                    // The message comes from the localized resources formatted with the current UI
                    // culture; nothing is searched.
                    throw new ApplicationException(String.Format(CultureInfo.CurrentUICulture, Resources.ExceptionPersonLookupFindCriteria));
                }

                using (var personLookup = new InProcService<GalraNo.Engine.Mobile.PersonLookup.PersonLookup, GalraNo.Engine.Mobile.PersonLookup.IPersonLookup>())
                {
                    // Translate the lookup filter to the Database Model.
                    var filterCriteria = personLookup.Proxy.PopulateFilterCriteria(lookupFilter);
                    // Set here regardless of what the incoming filter asked for.
                    filterCriteria.ReturnPatientsOnly = true;
                    // The privacy level comes from the cached user list entry whose UserId matches
                    // the session user.
                    filterCriteria.PrivacyLevel = ListCache.Lists.Users.Where(u => u.UserId == this.Session.User.UserId).SingleOrDefault().PrivacyLevel;
                    // Both permission flags are read from the session user and travel inside the
                    // criteria to the data-access search.
                    filterCriteria.HasSecureLookupPermission = this.Session.User.HasPermission(GalraNo.iFX.PermissionSets.PermissionType.Secure, GalraNo.iFX.PermissionSets.PermissionTokenType.Secure, 167);
                    filterCriteria.HasAdd2InclusionPermission = this.Session.User.HasPermission(GalraNo.iFX.PermissionSets.PermissionType.Add, GalraNo.iFX.PermissionSets.PermissionTokenType.Secure, 511);
                    // The criteria are written to the session's system audit before the search
                    // runs, so a failing search is still audited.
                    AuditLog.Context[this.Session.SessionId].SystemAudit.PersonLookupSearchCriteria(filterCriteria.ToDataTrail());

                    // ToArray materializes the capped result while the data-access and rules
                    // services are still open.
                    var searchResults = person.Proxy.Find(filterCriteria, personRules.Proxy.Get(filterCriteria))
                                            .Select(p => p)
                                            .Take(50)
                                            .ToArray();

                    // The engine maps the stored records back into the contract's LookupResult
                    // shape.
                    return personLookup.Proxy.PopulateSearchResults(searchResults);
                }
            }
        }

        /// <summary>
        /// Validate the filter data and verifies future usage of filter object.
        /// </summary>
        /// <param name="lookupFilter">Filter criteria to lookup.</param>
        /// <returns>Indicates whether the filter data is valid or not.</returns>
        private bool ValidateFilter(GalraNo.Contract.Mobile.PersonLookup.LookupFilter lookupFilter)
        {
            // Returns true if any one field is set, checked in order and stopping at the first
            // hit. For example, a filter with only SSN set falls through to the last branch and
            // passes, while an all-empty filter returns false.
            bool isValid = false;
            if (!string.IsNullOrEmpty(lookupFilter.LastName))
            {
                isValid = true;
            }
            else if (!string.IsNullOrEmpty(lookupFilter.FirstName))
            {
                isValid = true;
            }
            else if (!string.IsNullOrEmpty(lookupFilter.MiddleName))
            {
                isValid = true;
            }
            else if (lookupFilter.DateOfBirth.Ticks > 0)
            {
                // A default DateTime has zero Ticks, so an unset birth date does not count as a
                // criterion.
                isValid = true;
            }
            else if (!string.IsNullOrEmpty(lookupFilter.HomePhone))
            {
                isValid = true;
            }
            else if (!string.IsNullOrEmpty(lookupFilter.SSN))
            {
                isValid = true;
            }

            return isValid;
        }
    }
}

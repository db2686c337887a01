/*
 * Searches the cached pharmacy list by partial, case-insensitive matches on name, both address
 * lines, city and phone. Each call returns a result that holds either the matches or validation
 * errors. Both operations first run ValidateSearchCriteria, which fills the result's Errors and
 * also lowercases the criteria in place. Succeeded is then set from the error count, and a failed
 * result is returned before any filtering. Search applies only the text matches. SearchERX also
 * requires a current network enrollment window, a mail-order flag chosen by its boolean argument,
 * and a delete flag of "n".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using GalraNo.Contract.Pharmacies;
using GalraNo.Engine.Pharmacies.Properties;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.Core;

namespace GalraNo.Engine.Pharmacies
{
    [InProcServiceBehavior]
    public class PharmacyEngine : InProcServiceBase, IPharmacyEngine
    {
        #region IService Members

        /// <summary>
        /// Empty: the engine holds nothing of its own that needs releasing here.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        [OperationBehavior(TransactionScopeRequired = false)]
        public PharmacySearchResult Search(PharmacySearchCriteria filter)
        {
            var pharResult = new PharmacySearchResult();
            ValidateSearchCriteria(filter, pharResult);

            // Success means validation added no message at all; any error returns the result with
            // Errors filled and no pharmacy list set.
            pharResult.Succeeded = (pharResult.Errors.Count() == 0);

            if (!pharResult.Succeeded)
            {
                return pharResult;
            }

            // Each criterion is tested with Contains against the lowercased record field, so an
            // empty criterion matches every record. For example, City "bos" with the other fields
            // empty keeps a record whose City is "Boston". The matching relies on the criteria
            // having been lowercased by the validation call above. Matches are copied into the
            // contract Pharmacy shape, with Phone, AlternatePhone and AltPhoneDesc mapped to
            // PhoneNumber, AlternatePhoneNumber and AlternatePhoneNumberDescription.
            var pharmList =
                ListCache.Lists.Pharmacies.Where(
                    pl =>
                    pl.Name.ToLower().Contains(filter.Name) && pl.AddressLine1.ToLower().Contains(filter.AddressLine1) &&
                    pl.AddressLine2.ToLower().Contains(filter.AddressLine2) && 
                    pl.City.ToLower().Contains(filter.City) &&
                    pl.Phone.ToLower().Contains(filter.PhoneNumber)).Select(pl => new GalraNo.Contract.Pharmacies.Pharmacy()
                                                                                      {
                                                                                          PharmacyId = pl.PharmacyId,
                                                                                          Name = pl.Name,
                                                                                          AddressLine1 = pl.AddressLine1,
                                                                                          AddressLine2 = pl.AddressLine2,
                                                                                          City = pl.City,
                                                                                          State = pl.State,
                                                                                          Zip = pl.Zip,
                                                                                          PhoneNumber = pl.Phone,
                                                                                          AlternatePhoneNumber = pl.AlternatePhone,
                                                                                          AlternatePhoneNumberDescription = pl.AltPhoneDesc,
                                                                                          Fax = pl.Fax,
                                                                                          NcpdpId = pl.NcpdpId,
                                                                                          ChiefPharmName = pl.ChiefPharmName
                                                                                      });
            
            pharResult.Pharmacies = pharmList;
            return pharResult;
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public PharmacySearchResult SearchERX(PharmacySearchCriteria filter, bool includeMailOrder)
        {
            var pharResult = new PharmacySearchResult();
            // Same validation and early return as Search, so both operations reject criteria
            // identically and both receive lowercased criteria.
            ValidateSearchCriteria(filter, pharResult);

            pharResult.Succeeded = (pharResult.Errors.Count() == 0);

            if (!pharResult.Succeeded)
            {
                return pharResult;
            }
            IEnumerable<GalraNo.Contract.Pharmacies.Pharmacy> pharmList = null;
            // The flag picks one of two disjoint sets: records with MailOrderInd "y" or records
            // with MailOrderInd "n", in either letter case. Both sets exclude records whose
            // DeleteInd is not "n".
            if (includeMailOrder)
            {
                // Enrollment windows are inclusive at both ends against today's date, and either
                // network suffices. For example, a pharmacy whose Surescripts window ended
                // yesterday but whose Rxhub window runs through today is still returned.
                pharmList = ListCache.Lists.Pharmacies.Where(
                    pl =>
                    pl.Name.ToLower().Contains(filter.Name) && pl.AddressLine1.ToLower().Contains(filter.AddressLine1) &&
                    pl.AddressLine2.ToLower().Contains(filter.AddressLine2) &&
                    pl.City.ToLower().Contains(filter.City) &&
                    pl.Phone.ToLower().Contains(filter.PhoneNumber) &&
                    ((pl.SurescriptsEnrollDate <= DateTime.Today && pl.SurescriptsUnenrollDate >= DateTime.Today) ||
                    (pl.RxhubEnrollDate <= DateTime.Today && pl.RxhubUnenrollDate >= DateTime.Today)) &&
                    pl.MailOrderInd.ToLower() == "y" &&
                    pl.DeleteInd.ToLower() == "n").Select(pl => new GalraNo.Contract.Pharmacies.Pharmacy()
                                                                    {
                                                                        PharmacyId = pl.PharmacyId,
                                                                        Name = pl.Name,
                                                                        AddressLine1 = pl.AddressLine1,
                                                                        AddressLine2 = pl.AddressLine2,
                                                                        City = pl.City,
                                                                        State = pl.State,
                                                                        Zip = pl.Zip,
                                                                        PhoneNumber = pl.Phone,
                                                                        AlternatePhoneNumber = pl.AlternatePhone,
                                                                        AlternatePhoneNumberDescription = pl.AltPhoneDesc,
                                                                        Fax = pl.Fax,
                                                                        NcpdpId = pl.NcpdpId,
                                                                        ChiefPharmName = pl.ChiefPharmName
                                                                    });
            }
            else
            {
                // Only the Surescripts window counts here, so a non-mail-order pharmacy enrolled
                // solely through Rxhub is left out.
                pharmList = ListCache.Lists.Pharmacies.Where(
                    pl =>
                    pl.Name.ToLower().Contains(filter.Name) && pl.AddressLine1.ToLower().Contains(filter.AddressLine1) &&
                    pl.AddressLine2.ToLower().Contains(filter.AddressLine2) &&
                    pl.City.ToLower().Contains(filter.City) &&
                    pl.Phone.ToLower().Contains(filter.PhoneNumber) &&
                    pl.SurescriptsEnrollDate <= DateTime.Today && pl.SurescriptsUnenrollDate >= DateTime.Today &&
                    pl.MailOrderInd.ToLower() == "n" &&
                    pl.DeleteInd.ToLower() == "n").Select(pl => new GalraNo.Contract.Pharmacies.Pharmacy()
                                                                    {
                                                                        PharmacyId = pl.PharmacyId,
                                                                        Name = pl.Name,
                                                                        AddressLine1 = pl.AddressLine1,
                                                                        AddressLine2 = pl.AddressLine2,
                                                                        City = pl.City,
                                                                        State = pl.State,
                                                                        Zip = pl.Zip,
                                                                        PhoneNumber = pl.Phone,
                                                                        AlternatePhoneNumber = pl.AlternatePhone,
                                                                        AlternatePhoneNumberDescription = pl.AltPhoneDesc,
                                                                        Fax = pl.Fax,
                                                                        NcpdpId = pl.NcpdpId,
                                                                        ChiefPharmName = pl.ChiefPharmName
                                                                    });
            }

            if (pharmList != null)
            {
                // ToList runs the filter at this point and stores a materialized list in the
                // result.
                pharResult.Pharmacies = pharmList.ToList();
            }

            return pharResult;
        }

        /// <summary>
        /// Builds the error list for the criteria, stores it on result.Errors, and lowercases the
        /// five criteria fields on the caller's filter object. Two rules apply: at least one of the
        /// five fields must be non-empty, and every non-empty field needs at least 3 characters.
        /// </summary>
        private void ValidateSearchCriteria(PharmacySearchCriteria filter, PharmacySearchResult result)
        {
            var errors = new List<string>();
            // Starts at the number of searchable fields; each field that is supplied decrements
            // it, so the count still being 5 at the end means nothing was given.
            int ATLEASTONEFIELD = 5; //Name, Address1,Address2,city, Phone
            
            switch (ATLEASTONEFIELD)
            {
                    
                // The switch has only a default label, so every check below runs whatever the
                // counter holds.
                default:
                    // Only string.Empty counts as missing. A value of " " counts as supplied, and
                    // because it is shorter than 3 characters it produces an error. A null field
                    // also passes this test and reaches Length, so callers must send empty strings
                    // rather than null.
                    if (filter.Name != string.Empty)
                    {
                        ATLEASTONEFIELD--;
                        //Validate Name
                        if (filter.Name.Length < 3)
                        {
                            var detailMessage = new StringBuilder();
                            // FIELD_REQUIRED is formatted with the field's name and the minimum
                            // length of 3, giving one message per short field.
                            detailMessage.AppendFormat(Resources.FIELD_REQUIRED, "Name", 3);
                            errors.Add(detailMessage.ToString());
                        }
                    }
                    if(filter.AddressLine1 != string.Empty)
                    {
                        ATLEASTONEFIELD--;
                        if (filter.AddressLine1.Length < 3)
                        {
                            var detailMessage = new StringBuilder();
                            detailMessage.AppendFormat(Resources.FIELD_REQUIRED, "AddressLine1", 3);
                            errors.Add(detailMessage.ToString());
                        }
                    }
                    if (filter.AddressLine2 != string.Empty)
                    {
                        ATLEASTONEFIELD--;
                        if (filter.AddressLine2.Length < 3)
                        {
                            var detailMessage = new StringBuilder();
                            detailMessage.AppendFormat(Resources.FIELD_REQUIRED, "AddressLine2", 3);
                            errors.Add(detailMessage.ToString());
                        }
                    }
                    if (filter.City != string.Empty)
                    {
                        ATLEASTONEFIELD--;
                        if (filter.City.Length < 3)
                        {
                            var detailMessage = new StringBuilder();
                            detailMessage.AppendFormat(Resources.FIELD_REQUIRED, "City", 3);
                            errors.Add(detailMessage.ToString());
                        }
                    }

                    if (filter.PhoneNumber != string.Empty)
                    {
                        ATLEASTONEFIELD--;
                        if (filter.PhoneNumber.Length < 3)
                        {
                            var detailMessage = new StringBuilder();
                            detailMessage.AppendFormat(Resources.FIELD_REQUIRED, "PhoneNumber", 3);
                            errors.Add(detailMessage.ToString());
                        }
                    }

                    // Example: Name "ab" and City "Boston" leave the counter at 3 and add one Name
                    // message. All five fields empty leave it at 5 and add CRITERIA_REQUIRED as
                    // the only message.
                    if (ATLEASTONEFIELD == 5)
                    {
                        errors.Add(Resources.CRITERIA_REQUIRED);
                    }
                    break;
            }
            // Lowercasing runs even when errors were found, and it changes the caller's filter.
            // Within this engine it is what makes the lowercase Contains comparisons in the
            // searches case-insensitive.
            filter.Name = (filter.Name).ToLower();
            filter.AddressLine1 = (filter.AddressLine1).ToLower();
            filter.AddressLine2 = (filter.AddressLine2).ToLower();
            filter.City = (filter.City).ToLower();
            filter.PhoneNumber = (filter.PhoneNumber).ToLower();

            // The result receives an empty list when every check passes, which is the state the
            // callers treat as success.
            result.Errors = errors;
        }
    }
}

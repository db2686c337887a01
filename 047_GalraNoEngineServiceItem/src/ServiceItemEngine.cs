/*
 * Resolves and prices the billable service items (Sim records) for a patient procedure. GetSimInfo
 * fills a missing location and service date from the encounter and sets the practice's SIM library
 * id. It then expands the item into its group members, or uses the item alone when there are none.
 * SetupSim reads each SIM row, applies exception overrides chosen by GetSimExceptionId's fallback
 * chain, settles the place of service and picks the facility or non-facility price. The procedure
 * object carries ids and dates between these steps, so its fields must be set before the lookups
 * that read them.
 */
namespace GalraNo.Engine.ServiceItem
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using GalraNo.Contract.ClinicalChart;
    using GalraNo.Contract.ServiceItem;
    using GalraNo.DataAccess.ServiceItem;
    using GalraNo.iFX.Cache;
    using GalraNo.iFX.Server.Core;


    [InProcServiceBehavior]
    public class ServiceItemEngine : InProcServiceBase, IServiceItemEngine
    {
        /// <summary>
        /// Get all the service items to bill the service procedure perfomed
        /// </summary>
        /// <param name="procedure">Procedure with list of patient dx performed</param>
        /// <param name="encounter">Encounter</param>
        /// <returns>SIM information</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        public IEnumerable<Sim> GetSimInfo(PatientProcedure procedure, PatientEncounter encounter)
        {
            try
            {
                // ValidateParms must run first because it fills LocationId and ServiceDate, which
                // GetSimGroup, GetSim and the exception lookups all read from the procedure.
                this.ValidateParms(procedure, encounter);
                var simlist = new List<Sim>();

                // do practice pref look up always from practice and not from session until we release practice service.
                procedure.ServiceItemLibId = this.GetPracPrefSimLibId();

                // GetSimGroup reads ServiceItemLibId, so this must follow the library assignment
                // above; the result is copied into a list before the loop starts changing the
                // procedure.
                var simgroup = new List<SimGroupMember>(this.GetSimGroup(procedure));
                foreach (var group in simgroup)
                {
                    // SetupSim looks up and prices the procedure's ServiceItemId, so it is set to
                    // the member's item first.
                    procedure.ServiceItemId = group.ServiceItemId;
                    // Because the same procedure object is reused, its ServiceItemId holds the
                    // last member's id after the loop, not the caller's; the fallback below runs
                    // only when the loop never ran, so it still sees the original id.
                    var smg = this.SetupSim(procedure);
                    // The member's quantity becomes the default quantity, and SimGroupMember marks
                    // the entry as produced by group expansion rather than as the requested item
                    // itself.
                    smg.DefQuantity = group.Quantity;
                    smg.SimGroupMember = true;
                    simlist.Add(smg);
                }

                // An empty group means the requested item is billed on its own; SetupSim returns
                // null when no SIM row exists, and that null is what gets added here.
                if (simlist.Count == 0)
                {
                    var sim = this.SetupSim(procedure);
                    simlist.Add(sim);
                }

                return simlist;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rejects a procedure with no ServiceItemId and fills missing context from the encounter,
        /// changing the procedure in place. A LocationId of Guid.Empty or a ServiceDate of
        /// DateTime.MinValue counts as unset; values already supplied are kept.
        /// </summary>
        private void ValidateParms(PatientProcedure procedure, PatientEncounter encounter)
        {
            if (string.IsNullOrEmpty(procedure.ServiceItemId))
            {
                throw new ApplicationException("serviceItemId is missing and is a required parameter.");
            }

            // The preference is read even when LocationId is already set, so a missing or
            // duplicated practice preference record throws here in every case.
            var derivePos = this.GetPracPrefEncDerivePosInd();

            // get the location id to be used in service item get
            // if the practice preference encounter_derive_pos_ind = 'Y' and the encounter has a facility location,
            // use the facility_location_id from the encounter else use location_id
            if (procedure.LocationId == Guid.Empty)
            {
                // Example: with the indicator "Y" but FacilityLocationId equal to Guid.Empty, the
                // else branch assigns encounter.LocationId instead.
                if (derivePos && encounter.FacilityLocationId != Guid.Empty)
                {
                    procedure.LocationId = encounter.FacilityLocationId;
                }
                else
                {
                    procedure.LocationId = encounter.LocationId;
                }
            }

            if (procedure.ServiceDate == DateTime.MinValue)
            {
                // The encounter's billable timestamp becomes the service date that dates every
                // later SIM, group and exception lookup.
                procedure.ServiceDate = encounter.BillableTimestamp;
            }
        }

        /// <summary>
        /// Get the Sim Library ID for the Service Item SIM to use
        /// </summary>
        /// <returns>SimLibId</returns>
        private Guid GetPracPrefSimLibId()
        {
            try
            {
                PracticePreference pracpref = null;

                // Filters the cached practice preference group to the session's practice; exactly
                // one match is required, so zero or several both throw. The query is enumerated
                // once for Count and again for First.
                var practicePrefs = PreferenceCache.Groups.Practice.Where(s => s.PracticeId == this.Session.PracticeId);

                if (practicePrefs.Count() != 1)
                {
                    throw new ApplicationException("PracticePrefernce record not found or wrong count for practice_id (" + this.Session.PracticeId + ").");
                }

                pracpref = practicePrefs.First();

                // Reads the SimLibId preference as a Guid from that single record.
                return pracpref.Preference<Guid>(PracticePreferenceKey.SimLibId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the EncounterDerivesPos preference is exactly "Y"; "N", lowercase
        /// "y", null or any other value gives false. Uses the same single-record rule as
        /// GetPracPrefSimLibId.
        /// </summary>
        private bool GetPracPrefEncDerivePosInd()
        {
            try
            {
                PracticePreference pracpref = null;

                var practicePrefs = PreferenceCache.Groups.Practice.Where(s => s.PracticeId == this.Session.PracticeId);
                if (practicePrefs.Count() != 1)
                {
                    throw new ApplicationException("PracticePrefernce record not found or wrong count for practice_id (" + this.Session.PracticeId + ").");
                }

                pracpref = practicePrefs.First();
                var ind = pracpref.Preference<string>(PracticePreferenceKey.EncounterDerivesPos);
                if (ind == "Y")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the SIM Master row for the corresponding Service Item Id
        /// </summary>
        /// <returns>Sim record</returns>
        private Sim GetSim(PatientProcedure procedure)
        {
            try
            {
                Sim sim = null;

                // Each lookup opens its own in-process data access client and disposes it on
                // leaving the using block. The result is returned as given, including null when no
                // row matches, which SetupSim checks.
                using (var client = new InProcService<ServiceItemDataAccess, IServiceItemDataAccess>())
                {
                    // The one service date is passed for both date arguments.
                    sim = client.Proxy.GetSim(procedure.ServiceItemId, procedure.ServiceItemLibId, procedure.ServiceDate, procedure.ServiceDate);
                }

                return sim;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Gets the SIM group information based on Service Item Id
        /// </summary>
        /// <returns>list of Sim Group member records</returns>
        private IEnumerable<SimGroupMember> GetSimGroup(PatientProcedure procedure)
        {
            try
            {
                IEnumerable<SimGroupMember> simGroup = new List<SimGroupMember>();
                using (var client = new InProcService<SimGroupDataAccess, ISimGroupDataAccess>())
                {
                    // When a location/payer group definition exists for this library and item, it
                    // takes precedence and is filtered by PayerId and LocationId; otherwise the
                    // plain member list for the library and item is returned.
                    if (client.Proxy.SimGroupLocationPayerExists(procedure.ServiceItemLibId, procedure.ServiceItemId))
                    {
                        simGroup = client.Proxy.GetSimGroupLocationPayer(procedure.ServiceItemLibId, procedure.ServiceItemId, procedure.PayerId, procedure.LocationId);
                    }
                    else
                    {
                        simGroup = client.Proxy.GetSimGroupMembers(procedure.ServiceItemLibId, procedure.ServiceItemId);
                    }
                }
                
                return simGroup;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the SIM Exception record based on Service Item Id
        /// </summary>
        /// <returns>SIM Exception record</returns>
        private SimException GetSimException(PatientProcedure procedure)
        {
            try
            {
                SimException simex = null;
                // An empty resolved id means no exception applies, so null is returned without
                // opening a second data access client.
                Guid simexid = this.GetSimExceptionId(procedure);
                if (simexid != Guid.Empty)
                {
                    using (var client = new InProcService<SimExceptionDataAccess, ISimExceptionDataAccess>())
                    {
                        // The exception row is fetched by its resolved id together with library,
                        // item and the service date passed for both date arguments.
                        simex = client.Proxy.GetSimException(
                            simexid,
                            procedure.ServiceItemLibId,
                            procedure.ServiceItemId,
                            procedure.ServiceDate,
                            procedure.ServiceDate);
                    }
                }

                return simex;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the SIM Exception id for the practice, provider, location and payer
        /// </summary>
        /// <returns>SIM Exception id</returns>
        private Guid GetSimExceptionId(PatientProcedure procedure)
        {
            try
            {
                // Tries four lookups from most to least specific, each only while no id has been
                // found: location and payer, then location with default payer, then payer with
                // default location, then both defaults. A step that needs a location or payer is
                // skipped when that id is Guid.Empty.
                Guid simex = Guid.Empty;
                using (var client = new InProcService<SimExceptionDataAccess, ISimExceptionDataAccess>())
                {
                    // get the simid
                    if (procedure.PayerId != Guid.Empty && procedure.LocationId != Guid.Empty)
                    {
                        simex = client.Proxy.GetSimExceptionId(
                            this.Session.PracticeId,
                            procedure.ProviderId,
                            procedure.LocationId,
                            procedure.PayerId,
                            procedure.ServiceDate,
                            procedure.ServiceDate);
                    }

                    // Example: with PayerId empty and LocationId set, the first step is skipped
                    // and this one runs; if it finds nothing, the next is skipped for lack of a
                    // payer and the last one runs.
                    if (simex == Guid.Empty && procedure.LocationId != Guid.Empty)
                    {
                        simex = client.Proxy.GetDefaultPayerSimExceptionId(
                            this.Session.PracticeId,
                            procedure.ProviderId,
                            procedure.LocationId,
                            procedure.ServiceDate,
                            procedure.ServiceDate);
                    }

                    if (simex == Guid.Empty && procedure.PayerId != Guid.Empty)
                    {
                        simex = client.Proxy.GetDefaultLocationSimExceptionId(
                            this.Session.PracticeId,
                            procedure.ProviderId,
                            procedure.PayerId,
                            procedure.ServiceDate,
                            procedure.ServiceDate);
                    }

                    // The last step has no id condition, so it runs whenever nothing matched
                    // earlier; it can still return Guid.Empty.
                    if (simex == Guid.Empty)
                    {
                        simex = client.Proxy.GetDefaultPayerDefaultLocationSimExceptionId(
                            this.Session.PracticeId,
                            procedure.ProviderId,
                            procedure.ServiceDate,
                            procedure.ServiceDate);
                    }
                }

                return simex;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the encounter
        /// </summary>
        /// <param name="encounterId">Encounter Id</param>
        /// <returns>Return encounter</returns>
        [OperationBehavior(TransactionScopeRequired = false)]
        private Encounter GetEncounter(Guid encounterId)
        {
            try
            {
                Encounter encounter = null;

                using (var client = new InProcService<EncounterDataAccess, IEncounterDataAccess>())
                {
                    encounter = client.Proxy.GetEncounter(encounterId);
                }

                // A null encounter from the data layer becomes an ApplicationException naming the
                // requested id.
                if (encounter == null)
                {
                    throw new ApplicationException("Encounter is missing for Encounter ID " + encounterId);
                }

                return encounter;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the place of service of the location
        /// </summary>
        /// <param name="locationId">locationId</param>
        /// <returns>Return PlaceOfService</returns>
        private string GetLocationMstrPos(Guid locationId)
        {
            try
            {
                var pos = string.Empty;
                using (var client = new InProcService<LocationMstrDataAccess, ILocationMstrDataAccess>())
                {
                    pos = client.Proxy.GetLocationPos(locationId);
                }

                // An empty place of service throws with the location id, so SetupSim cannot go on
                // to price without one.
                if (pos == string.Empty)
                {
                    throw new ApplicationException("Place Of Service is missing for Location ID " + locationId);
                }

                return pos;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the code table's facility indicator for the place of service is
        /// exactly "Y"; any other value makes SetupSim use the non-facility price.
        /// </summary>
        private bool GetCodeTablesFacilityInd(string placeOfService)
        {
            try
            {
                var ind = string.Empty;
                using (var client = new InProcService<CodeTablesDataAccess, ICodeTablesDataAccess>())
                {
                    ind = client.Proxy.GetPosFacilityInd(placeOfService);
                }

                if (ind == "Y")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Setup the SIM and also check for exceptions.
        /// </summary>
        /// <param name="procedure">Procedure object</param>
        /// <returns>SIM</returns>
        private Sim SetupSim(PatientProcedure procedure)
        {
            // Stays null when GetSim finds no row, and the exception, place of service and price
            // steps are then all skipped.
            Sim sim = null;
            try
            {
                sim = this.GetSim(procedure);
                if (sim != null)
                {
                    // Exception values replace the SIM row's only where they are non-empty; null
                    // or empty fields leave the SIM's own values.
                    SimException simexception = this.GetSimException(procedure);
                    if (simexception != null)
                    {
                        // return sim price is there was no Sim Exception price override
                        if (!string.IsNullOrEmpty(simexception.NonFacilityPrice))
                        {
                            // Exception prices are held as text and converted with decimal.Parse,
                            // which uses the current culture and throws FormatException on
                            // non-numeric text.
                            sim.NonFacilityPrice = decimal.Parse(simexception.NonFacilityPrice);
                        }

                        // return sim price is there was no Sim Exception price override
                        if (!string.IsNullOrEmpty(simexception.FacilityPrice))
                        {
                            sim.FacilityPrice = decimal.Parse(simexception.FacilityPrice);
                        }

                        // check for POS override from Sim Exception table
                        if (!string.IsNullOrEmpty(simexception.PlaceOfService))
                        {
                            sim.PlaceOfService = simexception.PlaceOfService;
                        }

                        if (!string.IsNullOrEmpty(simexception.ModifierId1))
                        {
                            sim.ModifierId1 = simexception.ModifierId1;
                        }

                        if (!string.IsNullOrEmpty(simexception.ModifierId2))
                        {
                            sim.ModifierId2 = simexception.ModifierId2;
                        }
                    }

                    // Place of service precedence: the procedure's own value, then the
                    // exception's, then the SIM row's, and only when all are empty is the
                    // location's value fetched. Example: an exception value with none on the
                    // procedure is kept, and no location lookup happens.
                    if (!string.IsNullOrEmpty(procedure.PlaceOfService))
                    {
                        sim.PlaceOfService = procedure.PlaceOfService;
                    }

                    if (string.IsNullOrEmpty(sim.PlaceOfService))
                    {
                        sim.PlaceOfService = this.GetLocationMstrPos(procedure.LocationId);
                    }

                    // check to see if you need to use the NonFacilityPrice or FacilityPrice
                    bool facilityind = this.GetCodeTablesFacilityInd(sim.PlaceOfService);
                    // The facility and non-facility prices read here already include any exception
                    // overrides, so an exception price flows into sim.Price.
                    if (facilityind)
                    {
                        sim.Price = sim.FacilityPrice;
                    }
                    else
                    {
                        sim.Price = sim.NonFacilityPrice;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return sim;
        }
    }
}

/*
 * Holds the mobile session's location, provider and person ids, along with the kind of item being
 * confirmed and its messages. The Location and Provider properties resolve their ids against
 * ListCache on first read and keep the result, looking up again only when the id changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraNo.iFX.Cache;
using GalraNo.iFX.Server.SessionManagement;

namespace GalraNo.Contract.Mobile
{
    #region ContextBag
    public enum ConfirmationItemType
    {
        None = 0,
        Allergy,
        Diagnosis,
        Medication,
        Procedure,
        /// <summary>
        /// PatientProcedure shares Procedure's value, and Unknown shares None's value of 0.
        /// </summary>
        PatientProcedure = Procedure,
        Unknown = None
    }
    public class MobileContext
    {
        #region Private Members
        private GalraNo.iFX.Cache.Location m_location;
        private GalraNo.iFX.Cache.Provider m_provider;
        #endregion
        #region Public Members
        public Guid LocationId { get; set; }
        public Guid ProviderId { get; set; }
        public Guid PersonId { get; set; }
        public GalraNo.iFX.Cache.Location Location
        {
            get
            {
                // This reloads when an id is set but nothing is cached, or when the cached entry
                // has a different id. For example, changing the id from A to B makes the next read
                // look up B, and setting it to Guid.Empty clears the cache to null.
                if ((m_location == null && LocationId != Guid.Empty) || (m_location != null && LocationId != m_location.LocationId))
                {
                    if (LocationId == Guid.Empty)
                    {
                        m_location = null;
                    }
                    else
                    {
                        // SingleOrDefault returns null when no location has this id and throws
                        // when more than one does.
                        m_location = ListCache.Lists.Locations.Where(ll => ll.LocationId == LocationId).SingleOrDefault();
                    }
                }
                return m_location;
            }
        }
        public Provider Provider
        {
            get
            {
                if ((m_provider == null && ProviderId != Guid.Empty) || (m_provider != null && ProviderId != m_provider.ProviderId))
                {
                    if (ProviderId == Guid.Empty)
                    {
                        m_provider = null;
                    }
                    else
                    {
                        m_provider = ListCache.Lists.Providers.Where(pl => pl.ProviderId == ProviderId).SingleOrDefault();
                    }
                }
                return m_provider;
            }
        }
        #endregion
        public ConfirmationItemType ConfirmationItemType { get; set; }
        public IEnumerable<ConfirmationMessage> ConfirmationMessages { get; set; }
        /// <summary>
        /// This constructor leaves ConfirmationMessages null. Only the private constructor starts
        /// it as an empty list.
        /// </summary>
        public MobileContext() { }
        private MobileContext(Session session)
        {
            ConfirmationItemType = ConfirmationItemType.None;
            ConfirmationMessages = new List<ConfirmationMessage>();
        }
    }
    #endregion
}

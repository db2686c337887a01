/*
 * Holds the data contract returned by IUserSettingsManager.Get. It carries each chosen enterprise,
 * practice, location and provider as an id paired with a display name, plus two time zone strings.
 */
using System;
using System.Runtime.Serialization;

namespace GalraNo.Contract.Mobile.UserSettings
{
    [DataContract(Namespace = "GalraNo.Contract.Mobile.UserSettings")]
    public class UserSettings
    {
        [DataMember]
        public string EnterpriseId { get; set; }

        [DataMember]
        public string EnterpriseName { get; set; }

        [DataMember]
        public string PracticeId { get; set; }

        [DataMember]
        public string PracticeName { get; set; }

        /// <summary>
        /// This is a Guid like Location.LocationId, whereas the enterprise and practice ids are
        /// strings.
        /// </summary>
        [DataMember]
        public Guid LocationId { get; set; }

        [DataMember]
        public string LocationName { get; set; }

        /// <summary>
        /// Has the same type as Provider.ProviderId from GetProviders.
        /// </summary>
        [DataMember]
        public Guid ProviderId { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public string TimeZoneName { get; set; }

        [DataMember]
        public string WindowsTimeZone { get; set; }
    }
}

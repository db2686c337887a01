namespace GalraNo.iFX.Cache
{
    /// <summary>
    /// How patients are shared with a user; None means every patient is visible.
    /// </summary>
    public enum PatientShareType
    {
        None = 0,
        Usual,
        Provider,
        ProviderAndGroup,
        ProviderOrGroup,
        ExcludeAll,
        ExcludeSensitive
    }

    public static class UserFilterHelper
    {
        /// <summary>
        /// The user's patient share type in the enterprise and practice: the user preference
        /// PatientShareType, None when unset.
        /// </summary>
        public static PatientShareType GetPatientShareType(string enterpriseId, string practiceId, int userId)
        {
            return PreferenceHelper.GetUserPreference(PatientShareType.None, "PatientShareType", enterpriseId, practiceId, userId);
        }
    }
}

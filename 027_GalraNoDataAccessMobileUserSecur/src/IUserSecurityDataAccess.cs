/*
 * Declares the service contract for mobile user security: checking a login and encrypted password,
 * with or without a practice, loading a user's permission strings for a practice, changing a
 * password, and checking practice access.
 */
using System.Collections.Generic;
using System.ServiceModel;


namespace GalraNo.DataAccess.Mobile.UserSecurity
{
    [ServiceContract(Namespace = "http://www.galrano.com")]
    public interface IUserSecurityDataAccess
    {
        [OperationContract]
        int AuthenticateUser(string loginId, string encryptedPassword);
        
        [OperationContract]
        int AuthenticateUserPractice(string loginId, string encryptedPassword, string practiceId);

        [OperationContract]
        IEnumerable<string> LoadPermissions(int userId, string practiceId);

        /// <summary>
        /// Both password arguments are already encrypted, so the comparison and the stored value
        /// use the encrypted form.
        /// </summary>
        [OperationContract]
        void UpdatePassword(int userId, string originalEncyptedPassword, string updatedEncryptedPassword);

        [OperationContract]
        bool ValidateSelectPractice(int userId, string practiceId);
    }
}

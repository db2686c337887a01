/*
 * WCF service contract for the mobile user-security service: two logins, one of which also takes
 * the practice settings, plus choosing settings, logout and password change.
 */
using System;
using System.ServiceModel;
using GalraNo.iFX.Contract;

namespace GalraNo.Contract.Mobile.UserSecurity
{
    /// <summary>
    /// Log in and out of the mobile app, choose the enterprise and practice, change the password.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example")]
    public interface IUserSecurityManager : IService
    {
        /// <summary>
        /// WCF requires each operation in a contract to have a distinct name, so this overload is
        /// exposed as LoginPractice.
        /// </summary>
        [OperationContract(Name = "LoginPractice")]
        bool Login(string loginId, string encryptedPassword, string enterpriseId, string practiceId, Guid locationId, Guid providerId, string timeZone);

        /// <summary>
        /// SelectSettings takes the same five settings that this overload leaves out.
        /// </summary>
        [OperationContract]
        bool Login(string loginId, string encryptedPassword);

        [OperationContract]
        bool SelectSettings(string enterpriseId, string practiceId, Guid locationId, Guid providerId, string timeZone);

        [OperationContract]
        void Logout();

        [OperationContract]
        void UpdatePassword(string originalEncryptedPassword, string updatedEncryptedPassword);
    }
}

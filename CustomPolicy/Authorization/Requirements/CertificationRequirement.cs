using Microsoft.AspNetCore.Authorization;

namespace CustomPolicy.Authorization.Requirements
{
    // Adding custom requirement
    // A cert requirement that holds the name of the certification claim
    public class CertificationRequirement : IAuthorizationRequirement
    {
        /// <summary>
        /// The certification name is used as the claim type to look up, and its value is read as
        /// the expiry date.
        /// </summary>
        string _certificationName;

        public CertificationRequirement(string certificationName)
        {
            _certificationName = certificationName;
        }

        public string CertificationName
        {
            get { return _certificationName; }
        }
    }

}

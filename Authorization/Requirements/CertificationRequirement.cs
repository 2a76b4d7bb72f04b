/*
 * Carries a certification name, which CertificationHandler matches against a claim type. The class
 * holds no checking logic of its own.
 */
using Microsoft.AspNetCore.Authorization;

namespace Authorization.Requirements
{
    public class CertificationRequirement : IAuthorizationRequirement
    {
        string _certificationName;

        public CertificationRequirement(string certificationName)
        {
            _certificationName = certificationName;
        }

        public string CertificationName { get => _certificationName; }
    }
}

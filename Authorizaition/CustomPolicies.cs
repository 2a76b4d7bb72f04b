/*
 * Builds a policy that is met only when the user satisfies both a NetworkingCert certification
 * requirement and a height requirement bounded by 12 and 120.
 */
using Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;

namespace Authorizaition
{
    public static class CustomPolicies
    {
        public static AuthorizationPolicy GetServerPolicy()
        {
            AuthorizationPolicyBuilder builder = new AuthorizationPolicyBuilder();

            builder.AddRequirements(
                new CertificationRequirement("NetworkingCert"),
                new HeightRequirement(12, 120)
            );
            return builder.Build();
        }
    }
}

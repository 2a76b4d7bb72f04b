using CustomPolicy.Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;

namespace CustomPolicy.Authorizaition
{
    public static partial class CustomPolicies
    {
        /// <summary>
        /// This string is also the claim type the certification handler looks for.
        /// </summary>
        const string _certificationName = "NetworkingCert";

        /// <summary>
        /// Static method to create an Auth Policy and return it
        /// </summary>
        /// <returns>Policy object for use in auth </returns>
        public static AuthorizationPolicy GetServerPolicy()
        {
            // Pass in the certifcation name to the requirement
            var requirements = new IAuthorizationRequirement[] {
                new CertificationRequirement(_certificationName), new HeightRequirement(12, 120)
            };

            // Every requirement must succeed for the policy to pass, so the user needs both a
            // current certification and a height between the limits.
            return new AuthorizationPolicyBuilder().AddRequirements(requirements).Build();
        }
    }
}

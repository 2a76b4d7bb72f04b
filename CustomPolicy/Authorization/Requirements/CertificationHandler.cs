using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;

namespace CustomPolicy.Authorization.Requirements
{
    /// <summary>
    /// Succeeds only when the trusted issuer's claim of that type holds a date later than now in
    /// UTC; any other outcome leaves the requirement unmet.
    /// </summary>
    public class CertificationHandler : AuthorizationHandler<CertificationRequirement>
    {
        // Set requirement up so that cert _must_ not be expired.  
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, CertificationRequirement requirement)
        {
            // Does the user have the requirement?
            if (!context.User.HasClaim(c => c.Type == requirement.CertificationName && 
                    c.Issuer == "https://issuer.example"))
            {
                // If not then return failure
                return Task.CompletedTask;
            }

            // Is the user's date vaild?
            DateTime certValidTo = Convert.ToDateTime(
                       context.User.FindFirst(c => c.Type == requirement.CertificationName 
                       && c.Issuer == "https://issuer.example").Value);

            // If not return failure
            if (certValidTo > DateTime.UtcNow)
            {
                // A value that fails to parse throws rather than failing quietly, and only the
                // first matching claim is read.
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }
}

/*
 * Grants a CertificationRequirement when the user holds a claim from the fixed issuer whose type
 * equals the requirement's certification name and whose value, read as a date, is later than the
 * current UTC time.
 */
using Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;

namespace Authorizaition.Handlers
{
    public class CertificationHandler : AuthorizationHandler<CertificationRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, CertificationRequirement requirement)
        {
            if (!context.User.HasClaim(c => c.Type == requirement.CertificationName 
                                  && c.Issuer == "https://issuer.example"))
            {
                // Without a matching claim, the requirement is left unmet rather than failed.
                return Task.CompletedTask;
            }

            // Only the first matching claim is read, and a value that is not a parsable date makes
            // Convert.ToDateTime throw.
            var certValidTo = Convert.ToDateTime(context.User.FindFirst(c => c.Type == requirement.CertificationName
                                                                        && c.Issuer == "https://issuer.example").Value);
            if (certValidTo > DateTime.UtcNow)
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }
}

using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CustomPolicy.Authorization.Requirements
{
    // Requirement is to pick height of a user who is joining the minimum height requirement team.
    // So they need to be taller than something!
    // You could use this to create the sort of auth for a domain where employer-specific requirements are needed to
    // authorise users.
    public class HeightRequirement : AuthorizationHandler<HeightRequirement>, IAuthorizationRequirement
    {
        /// <summary>
        /// Both bounds are exclusive, so with 12 and 120 a height of 12 or 120 fails and 13 to 119
        /// pass.
        /// </summary>
        int _min = 0;
        int _max = 0;

        // Height of the user _must_ be between, but not including the min & max numbers.
        public HeightRequirement(int min, int max)
        {
            _min = min;
            _max = max;
        }

        // Verify the height of a user
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, HeightRequirement requirement)
        {
            // Does the user have the requirement of having height claim from our server and has it been populated
            if (!context.User.HasClaim(c => c.Type == "Height" && c.Issuer == "https://issuer.example"))
            {
                // Returning without calling Succeed leaves the requirement unmet, so a missing or
                // untrusted height claim denies access.
                return Task.CompletedTask;
            }

            // Read the height claim
            int height = Convert.ToInt32(
                       context.User.FindFirst(c => c.Type == "Height"
                       && c.Issuer == "https://issuer.example").Value);

            // The instance's own bounds are compared, not those of the requirement argument; the
            // two are the same object because this class handles itself.
            if ((height > _min) && (height < _max))
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }
}

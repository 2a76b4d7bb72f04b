/*
 * Serves as both a requirement and its own handler. It succeeds when the user's Height claim from
 * the fixed issuer, read as an integer, lies strictly between the bounds given at construction.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Authorization.Requirements;


namespace Authorizaition
{
    public class HeightRequirement: AuthorizationHandler<HeightRequirement>, IAuthorizationRequirement
    {
        /// <summary>
        /// These are exclusive bounds for the Height claim.
        /// </summary>
        int _min;
        int _max;

        public HeightRequirement(int min, int max)
        {
            _min = min;
            _max = max;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, HeightRequirement requirement)
        {
            if (!context.User.HasClaim(c => c.Type == "Height"
                                           && c.Issuer == "https://issuer.example"))
            {
                return Task.CompletedTask;
            }

            // A non-numeric claim value makes Convert.ToInt32 throw a FormatException.
            var height = Convert.ToInt32(context.User.FindFirst(c => c.Type == "Height"
                                                                && c.Issuer == "https://issuer.example").Value);
            // The bounds come from this instance, not from the requirement argument. With 12 and
            // 120, heights 13 to 119 pass, while 12 and 120 fail.
            if (height > _min && height < _max)
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }
    }
}

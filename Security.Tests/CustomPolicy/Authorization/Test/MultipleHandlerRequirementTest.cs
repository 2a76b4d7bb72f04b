/*
 * Checks that authorization of the "Custom" policy does not succeed when a FailHandler, a
 * SucceedHandler and a NothingHandler are all registered for one MultipleHandlerRequirement.
 */
using CustomPolicy.Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using Xunit;

namespace CustomPolicy.Authorization.Test
{
    public class MultipleHandlerRequirementTest : RequirementTestBase
    {
        private IAuthorizationService _authService;

        public MultipleHandlerRequirementTest()
        {
            _authService = BuildAuthorizationService((services) =>
            {
                services.AddSingleton<IAuthorizationRequirement, MultipleHandlerRequirement>();
                // With the default evaluator, a single Fail call on the context makes the whole
                // result fail even if another handler calls Succeed. The order of these three
                // registrations therefore does not change that outcome.
                services.AddSingleton<IAuthorizationHandler, FailHandler>();
                services.AddSingleton<IAuthorizationHandler, SucceedHandler>();
                services.AddSingleton<IAuthorizationHandler, NothingHandler>();
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy =>
                        policy.Requirements.Add(new MultipleHandlerRequirement()));
                });
            });
        }

        private ClaimsPrincipal GetNewClaimsPrincipal()
        {
            // Passing "Custom" as the authentication type makes the identity authenticated. The
            // single "Height" claim of 7 is the same for every test here.
            var claimsIdentity = new ClaimsIdentity(new Claim[] 
            {
                new Claim("Height", "7", "Int32", "https://issuer.example")
            },
            "Custom");
            return new ClaimsPrincipal(claimsIdentity);
        }

        [Fact]
        public async Task ThisShouldFailBecauseAHandlerAlwaysCallsFail()
        {
            var claimsPrincipal = GetNewClaimsPrincipal();
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");
            
            Assert.False(authorizationResult.Succeeded);
        }
    }
}

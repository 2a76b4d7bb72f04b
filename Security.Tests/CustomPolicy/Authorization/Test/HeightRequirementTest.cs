/*
 * Checks that the "Custom" policy, holding a HeightRequirement built with 12 and 120, rejects
 * principals whose "Height" claim is 9 or 140 and accepts 72. Unlike the certification test, the
 * setup registers no separate IAuthorizationHandler, only the requirement type in the container.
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
    public class HeightRequirementTest : RequirementTestBase
    {
        private IAuthorizationService _authService;

        /// <summary>
        /// xUnit creates a new instance for each test, so this constructor builds a fresh container
        /// and service every time.
        /// </summary>
        public HeightRequirementTest()
        {
            _authService = BuildAuthorizationService((services) =>
            {
                services.AddSingleton<IAuthorizationRequirement, HeightRequirement>();
                services.AddAuthorization(options =>
                {
                    // The test heights are chosen around 12 and 120: 9 sits below the first, 140
                    // above the second and 72 between them.
                    options.AddPolicy("Custom", policy =>
                        policy.Requirements.Add(new HeightRequirement(12, 120)));
                });
            });
        }

        /// <summary>
        /// The height is written with int.ToString and tagged with the XML Schema integer type,
        /// giving one claim per principal.
        /// </summary>
        private ClaimsPrincipal GetNewClaimsPrincipal(int height)
        {
            var claimsIdentity = new ClaimsIdentity(new Claim[]
            {
                new Claim("Height", height.ToString(), "http://www.w3.org/2001/XMLSchema#integer32", "https://issuer.example")
            },
            "Custom");
            return new ClaimsPrincipal(claimsIdentity);
        }

        [Fact]
        public async Task TooShortForHeightRequirement()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(9);
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.False(authorizationResult.Succeeded);
        }

        [Fact]
        public async Task TooTallForHeightRequirement()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(140);
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.False(authorizationResult.Succeeded);
        }

        [Fact]
        public async Task AcceptableHeightRequirement()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(72);
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.True(authorizationResult.Succeeded);
        }
    }
}

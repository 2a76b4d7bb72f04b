/*
 * Checks a "Custom" policy built from HeightRequirement(12, 120) against principals that carry a
 * single "Height" claim. xUnit creates a new instance for each test, so the constructor builds a
 * fresh authorization service each time through the base class helper. GetNewClaimsPrincipal wraps
 * a height in that claim. The tests expect 9 and 140 to fail and 72 to succeed.
 */
using Authorizaition;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Xunit;

namespace Authorization.Test
{
    public class HeightRequirementTest : RequirementTestBase
    {

        private IAuthorizationService _authService;

        public HeightRequirementTest()
        {

            _authService = BuildAuthorizationService(services =>
            {
                services.AddTransient<IAuthorizationRequirement, HeightRequirement>();
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy => policy.Requirements.Add(new HeightRequirement(12, 120)));
                });
            });

        }

        private ClaimsPrincipal GetNewClaimsPrincipal(int height)
        {
            // The height is stored as its decimal string with value type "Int32". The identity is
            // authenticated because it has the "Custom" authentication type.
            return new ClaimsPrincipal(new ClaimsIdentity(new Claim[] { new Claim("Height", height.ToString(), "Int32", "https://issuer.example") }, "Custom"));
        }

        [Fact]
        public async Task TooShortForHeightRequirement()
        {
            // Arrange
            var principal = GetNewClaimsPrincipal(9);
            // Act
            var result = await _authService.AuthorizeAsync(principal, "Custom");

            // 9 is below the lower bound of 12, so authorization is expected to fail.
            Assert.False(result.Succeeded);
        }
        [Fact]
        public async Task TooTallForHeightRequirement()
        {
            // Arrange
            var principal = GetNewClaimsPrincipal(140);
            // Act
            var result = await _authService.AuthorizeAsync(principal, "Custom");

            // 140 is above the upper bound of 120, so this also fails.
            Assert.False(result.Succeeded);
        }
        [Fact]
        public async Task AcceptableHeightRequirement()
        {
            // Arrange
            var principal = GetNewClaimsPrincipal(72);
            // Act
            var result = await _authService.AuthorizeAsync(principal, "Custom");

            // 72 lies between 12 and 120, so the policy succeeds.
            Assert.True(result.Succeeded);
        }
    }
}

/*
 * Tests that the "Custom" policy accepts a principal whose "NetworkingCert" claim holds a future
 * date, and rejects one whose date has passed or who has no claim at all. The policy is built from
 * a CertificationRequirement, with CertificationHandler registered. The constructor builds a fresh
 * authorization service per test through the shared base, and GetNewClaimsPrincipal shapes each
 * principal.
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
    public class CertificationRequirementTest : RequirementTestBase
    {
        private IAuthorizationService _authService;
        /// <summary>
        /// Shared by the policy requirement and the claim type in GetNewClaimsPrincipal, so
        /// changing it here keeps both in step.
        /// </summary>
        private string _certName = "NetworkingCert";

        public CertificationRequirementTest()
        {
            _authService = BuildAuthorizationService((services) =>
            {
                services.AddSingleton<IAuthorizationRequirement, CertificationRequirement>();
                services.AddSingleton<IAuthorizationHandler, CertificationHandler>();
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy =>
                        policy.Requirements.Add(new CertificationRequirement(_certName)));
                });
            });
        }

        /// <summary>
        /// The claim value is the UTC expiry formatted by DateTime.ToString with the current
        /// culture. A negative expiresInDays puts it in the past, so -1 gives a time one day ago.
        /// </summary>
        private ClaimsPrincipal GetNewClaimsPrincipal(int expiresInDays = 1)
        {
            // The expiry is one day ahead of now in UTC by default, so the certificate is still
            // valid when the test runs.
            var claimsIdentity = new ClaimsIdentity(new Claim[]
            {
                new Claim(_certName, DateTime.UtcNow.AddDays(expiresInDays).ToString(), "http://www.w3.org/2001/XMLSchema#dateTime", "https://issuer.example")
            },
            "Custom");
            return new ClaimsPrincipal(claimsIdentity);
        }
    
        [Fact]
        public async Task MissingNetworkingCertFails()
        {
            // A principal with no identities carries no claims, so the certification claim is
            // absent.
            var claimsPrincipal = new ClaimsPrincipal();
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.False(authorizationResult.Succeeded);
        }

        [Fact]
        public async Task NetworkingCert()
        {
            var claimsPrincipal = GetNewClaimsPrincipal();
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.True(authorizationResult.Succeeded);
        }

        [Fact]
        public async Task ExpiredNetworkingCertFails()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(-1);
            var authorizationResult = await _authService.AuthorizeAsync(claimsPrincipal, "Custom");

            Assert.False(authorizationResult.Succeeded);
        }
    }
}

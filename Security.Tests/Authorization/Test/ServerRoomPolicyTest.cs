/*
 * Checks the server policy, registered as "Custom", against principals that hold a height claim
 * and a certificate claim expiring one day ahead. The constructor builds the service through the
 * base class, and each test authorizes one principal by policy name, expecting a height of 4 to
 * fail and 72 to pass.
 */
using Authorizaition;
using Authorizaition.Handlers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Xunit;

namespace Authorization.Test
{
    public class ServerRoomPolicyTest : RequirementTestBase
    {

        private IAuthorizationService _authService;


        public ServerRoomPolicyTest()
        {

            // The certification handler is registered; the height requirement handles itself.
            _authService = BuildAuthorizationService(services =>
            {
                services.AddTransient<IAuthorizationHandler, CertificationHandler>();
                services.AddAuthorization(options =>
                {
                    // AddPolicy with a built policy object stores it as is, so the tests exercise
                    // exactly the requirements GetServerPolicy returns.
                    options.AddPolicy("Custom", CustomPolicies.GetServerPolicy());
                });
            });

        }

        private ClaimsPrincipal GetNewClaimsPrincipal(int height)
        {
            // The certificate claim expires one day ahead, so only the height value can make a
            // test fail.
            return new ClaimsPrincipal(new ClaimsIdentity(new Claim[] { new Claim("Height", height.ToString(), "Int32", "https://issuer.example"),
                new Claim("NetworkingCert", DateTime.UtcNow.AddDays(1).ToString(), "DateTime", "https://issuer.example") }, "Custom"));
        }

        [Fact]
        public async Task TooShortForHeightRequirement()
        {
            // Arrange
            var principal = GetNewClaimsPrincipal(4);
            // Act
            var result = await _authService.AuthorizeAsync(principal, "Custom");

            Assert.False(result.Succeeded);
        }

        [Fact]
        public async Task AcceptableHeightWithValidCertPasses()
        {
            var result = await _authService.AuthorizeAsync(GetNewClaimsPrincipal(72), "Custom");

            // Authorization passes only when every requirement in the policy succeeds, so 72 must
            // clear the height check and the certificate claim must be accepted.
            Assert.True(result.Succeeded);
        }

    }
}

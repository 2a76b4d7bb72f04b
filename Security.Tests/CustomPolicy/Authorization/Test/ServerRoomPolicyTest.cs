/*
 * Checks two policies in one service. "CanEnterServerRoom" needs a Security or Engineer role, the
 * certificate, an allowed height and a safe room passed as the resource, while "Server" needs only
 * the certificate and the height. Principals get a height, an unexpired certificate and an
 * optional role, and tests either compare the two policies or check one room before and after it
 * is set on fire.
 */
using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using CustomPolicy.Authorizaition;
using CustomPolicy.Authorization.Requirements;
using CustomPolicy.Authorization.Resources;

namespace CustomPolicy.Authorization.Test
{
    public class ServerRoomPolicyTest : RequirementTestBase
    {
        IAuthorizationService _authService;
        
        public ServerRoomPolicyTest()
        {   
            // One service per test instance; xUnit builds a new instance for each test, so nothing
            // is shared between tests.
            _authService = BuildAuthorizationService( services => {
                services.AddSingleton<IAuthorizationHandler, CertificationHandler>();
                services.AddSingleton<IAuthorizationHandler, SmokeDetectorHandler>();
                services.AddSingleton<IAuthorizationHandler, TemperatureHandler>();

                services.AddAuthorization( options => {
                    options.AddPolicy( "CanEnterServerRoom", CustomPolicies.EnterServerRoomPolicy() );
                    options.AddPolicy( "Server", CustomPolicies.GetServerPolicy() );
                });
            });
        }

        /// <summary>
        /// The certificate claim is always one day ahead of now, so only the height and the role
        /// decide the outcome.
        /// </summary>
        private ClaimsPrincipal GetNewClaimsPrincipal(int height, string role = null)
        {
            var claimsIdentity = new ClaimsIdentity(
                new [] {
                    new Claim("Height", height.ToString(),"Int32", "https://issuer.example"),
                    new Claim("NetworkingCert",DateTime.UtcNow.AddDays(1).ToString(),"DateTime", "https://issuer.example"),
                }, "CanEnterServerRoom");
            // The identity's default role claim type is ClaimTypes.Role, so this claim is what
            // IsInRole finds in the role assertion; without it the room policy fails.
            if (role != null)
                claimsIdentity.AddClaim(new Claim(ClaimTypes.Role, role, "string", "https://issuer.example"));
            return new ClaimsPrincipal(claimsIdentity);
        }

        /// <summary>
        /// No role and no room are given here, so the role assertion fails as well as the height of
        /// 4, which lies below the exclusive lower bound of 12.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task TooShortForHeightRequirement()
        {
            // Arrange
            var claimsPrincipal = GetNewClaimsPrincipal(4);

            // Act
            var result = await _authService.AuthorizeAsync(claimsPrincipal, "CanEnterServerRoom");

            // Assert
            Assert.False(result.Succeeded);
        }

        [Fact]
        public async System.Threading.Tasks.Task QualifiedEngineerEntersOnlyASafeServerRoom()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(72, "Engineer");
            var serverRoom = new ServerRoom("S1");

            Assert.True((await _authService.AuthorizeAsync(claimsPrincipal, serverRoom, "CanEnterServerRoom")).Succeeded);

            // The same principal and room instance are reused, so only the room's state changes
            // between the two checks.
            serverRoom.SetOnFire();
            Assert.False((await _authService.AuthorizeAsync(claimsPrincipal, serverRoom, "CanEnterServerRoom")).Succeeded);
        }

        [Fact]
        public async System.Threading.Tasks.Task UserWithoutARoleCannotEnterButPassesServerPolicy()
        {
            var claimsPrincipal = GetNewClaimsPrincipal(72);

            Assert.False((await _authService.AuthorizeAsync(claimsPrincipal, new ServerRoom("S1"), "CanEnterServerRoom")).Succeeded);
            // The Server policy has no role assertion and no room requirement, so the same
            // principal passes it without a resource.
            Assert.True((await _authService.AuthorizeAsync(claimsPrincipal, "Server")).Succeeded);
        }
    }
}

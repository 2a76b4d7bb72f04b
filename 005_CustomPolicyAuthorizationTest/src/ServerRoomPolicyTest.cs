using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using CustomPolicy.Authorizaition;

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

                services.AddAuthorization( options => {
                    options.AddPolicy( "CanEnterServerRoom", CustomPolicies.EnterServerRoomPolicy() );
                });
            });
        }

        /// <summary>
        /// The certificate claim is always one day ahead of now, so only the height decides the
        /// outcome.
        /// </summary>
        private ClaimsPrincipal GetNewClaimsPrincipal(int height)
        {
            return new ClaimsPrincipal(new ClaimsIdentity(
                new [] {
                    new Claim("Height", height.ToString(),"Int32", "https://issuer.example"),
                    new Claim("NetworkingCert",DateTime.UtcNow.AddDays(1).ToString(),"DateTime", "https://issuer.example"),
                }, "CanEnterServerRoom"));
        }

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
    }
}

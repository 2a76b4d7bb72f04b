/*
 * Tests a custom authorization policy by building an authorization service with one handler and
 * one policy named Custom, then asking it whether a principal may act on a server room. Each test
 * creates a principal carrying only a name claim and checks the expected outcome for that name
 * against room S1.
 */
using System;
using System.Security.Claims;
using CustomPolicy.Authorization.Requirements;
using CustomPolicy.Authorization.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace CustomPolicy.Authorization.Test
{
    public class ServerRoomManagerRequirementTest : RequirementTestBase
    {
        private IAuthorizationService _authService;

        public ServerRoomManagerRequirementTest()
        {
            // xUnit creates a new instance for each fact, so every test gets its own service.
            _authService = BuildAuthorizationService(services =>
            {
                services.AddTransient<IAuthorizationHandler, ServerRoomManagerHandler>();

                services.AddAuthorization(options => 
                {
                    // This name must match the string passed to AuthorizeAsync, or the tests would
                    // not exercise the requirement at all.
                    options.AddPolicy("Custom", policy => 
                        policy.Requirements.Add(new ServerRoomManagerRequirement()));
                }); 
            });
        }

        private ClaimsPrincipal GetNewClaimsPrincipal(string name)
        {
            // A non-empty authentication type makes the identity authenticated, so the name claim
            // is the only thing that differs between tests.
            return
                new ClaimsPrincipal(new ClaimsIdentity(
                        new[] {
                            new Claim(ClaimTypes.Name,name, "string", "https://issuer.example")
                        }, "Custom"));
        }

        [Fact]
        public async System.Threading.Tasks.Task UserIsAServerRoomManager()
        {
            var claimsPrincipal = GetNewClaimsPrincipal("Sally");
            var serverRoom = new ServerRoom("S1");
            
            // The room is passed as the resource so the handler can judge the user against it.
            var result = await _authService.AuthorizeAsync(claimsPrincipal, serverRoom, "Custom");

            Assert.True(result.Succeeded);
            
        }

        [Fact]
        public async System.Threading.Tasks.Task UserWhoIsNotAnOwnerFails()
        {
            // The room is the same as in the passing test, so a failure here comes from the name
            // alone.
            var result = await _authService.AuthorizeAsync(GetNewClaimsPrincipal("Bob"), new ServerRoom("S1"), "Custom");

            Assert.False(result.Succeeded);
        }
    }
}

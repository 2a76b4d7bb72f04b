/*
 * Checks a "Custom" policy holding a CertificationRequirement for "NetworkingCert", evaluated by
 * the registered CertificationHandler. The tests expect it to fail without the claim and to fail
 * with a past date, and to succeed with a future date. Each test builds its own container through
 * the local helper, adds the requirement, handler and policy, then checks Succeeded from
 * AuthorizeAsync.
 */
using Authorization.Requirements;
using Authorizaition.Handlers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;
using System.Threading.Tasks;
using Xunit;

namespace Authorization.Test
{
    public class CertificationRequirementTest
    {
        /// <summary>
        /// Builds a new container on each call, so registrations and policies never carry over
        /// between tests. The callback runs after the default authorization, logging and options
        /// services are added, so what it registers is added on top of them.
        /// </summary>
        private IAuthorizationService BuildAuthorizationService(Action<IServiceCollection> setupServices = null)
        {
            var services = new ServiceCollection();

            services.AddAuthorization();
            services.AddLogging();
            services.AddOptions();

            if (setupServices != null)
            {
                setupServices(services);
            }

            return services.BuildServiceProvider().GetRequiredService<IAuthorizationService>();
        }

        [Fact]
        public async Task MissingNetworkingCertFails()
        {
            // Arrange
            var authService = BuildAuthorizationService(services =>
            {
                services.AddTransient<IAuthorizationRequirement, CertificationRequirement>();
                services.AddTransient<IAuthorizationHandler, CertificationHandler>();
                // The helper already registered the authorization services, so this second
                // AddAuthorization call is what supplies the "Custom" policy.
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy => policy.Requirements.Add(new CertificationRequirement("NetworkingCert")));
                });
            });
            // This principal has no identities and no claims, so the policy is expected to fail.
            var principal = new ClaimsPrincipal();

            // Act
            var result = await authService.AuthorizeAsync(principal, "Custom");

            // Assert
         
            Assert.False(result.Succeeded);
        }


        [Fact]
        public async Task NetworkingCert()
        {
            // Arrange
            var authService = BuildAuthorizationService(services =>
            {
                services.AddTransient<IAuthorizationRequirement, CertificationRequirement>();
                services.AddTransient<IAuthorizationHandler, CertificationHandler>();
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy => policy.Requirements.Add(new CertificationRequirement("NetworkingCert")));
                });
            });
            // The claim value is tomorrow's UTC time, written in current-culture DateTime.ToString
            // format, with value type "DateTime". Giving the identity an authentication type makes
            // it authenticated.
            var principal = new ClaimsPrincipal(new ClaimsIdentity(new Claim[] { new Claim("NetworkingCert", DateTime.UtcNow.AddDays(1).ToString(), "DateTime", "https://issuer.example") },"Custom"));

            // Act
            var result = await authService.AuthorizeAsync(principal, "Custom");

            // Assert

            Assert.True(result.Succeeded);

            // A certificate that expired one day ago no longer counts.
            var expired = new ClaimsPrincipal(new ClaimsIdentity(new Claim[] { new Claim("NetworkingCert", DateTime.UtcNow.AddDays(-1).ToString(), "DateTime", "https://issuer.example") }, "Custom"));
            Assert.False((await authService.AuthorizeAsync(expired, "Custom")).Succeeded);
        }

    }
}

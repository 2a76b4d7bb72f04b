/*
 * Builds an IAuthorizationService from a new service collection with authorization, logging and
 * options registered. Each test adds its own handlers and policies before the provider is built.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace CustomPolicy.Authorization.Test
{
    public class RequirementTestBase
    {
        protected IAuthorizationService BuildAuthorizationService(Action<IServiceCollection> setupServices = null)
        {
            var services = new ServiceCollection();
            services.AddAuthorization();
            services.AddLogging();
            services.AddOptions();

            // Runs after the defaults, so a caller's AddAuthorization policy setup adds to the
            // same options.
            setupServices?.Invoke(services);

            return services.BuildServiceProvider().GetRequiredService<IAuthorizationService>();
        }
    }
}

/*
 * Shared helper for requirement tests: builds a new service provider with authorization, logging
 * and options services, lets the caller add its requirements and policies, then resolves
 * IAuthorizationService.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System;
using Xunit;

namespace Authorization.Test
{
    public class RequirementTestBase
    {
        protected IAuthorizationService BuildAuthorizationService(Action<IServiceCollection> setupServices = null)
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

    }
}

/*
 * Checks that LoggedHandler writes a log message but leaves its requirement unsatisfied. The base
 * class's BuildAuthorizationService wires a recording logger, the handler and a "Custom" policy
 * holding only LoggedRequirement. A principal carrying one name claim is then authorized, and both
 * the result and the captured messages are checked.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using CustomPolicy.Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace CustomPolicy.Authorization.Test
{
    public class LoggedRequirementTest : RequirementTestBase
    {
        /// <summary>
        /// Records every message logged through the service's logger factory.
        /// </summary>
        private class RecordingLoggerProvider : ILoggerProvider, ILogger
        {
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Returning itself for every category sends messages from all loggers into one list.
            /// </summary>
            public ILogger CreateLogger(string categoryName) => this;

            public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

            /// <summary>
            /// Every level is enabled, so nothing is filtered out before Log.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
                => Messages.Add(formatter(state, exception));

            public void Dispose() { }
        }

        [Fact]
        public async System.Threading.Tasks.Task LoggedHandlerLogsButDoesNotSucceed()
        {
            var loggerProvider = new RecordingLoggerProvider();
            var authorizationService = BuildAuthorizationService(services =>
            {
                // Registering this instance lets the test read back the messages through the
                // object it holds.
                services.AddSingleton<ILoggerProvider>(loggerProvider);
                services.AddSingleton<IAuthorizationHandler, LoggedHandler>();
                services.AddAuthorization(options =>
                {
                    options.AddPolicy("Custom", policy =>
                        policy.Requirements.Add(new LoggedRequirement()));
                });
            });

            var claimsPrincipal = new ClaimsPrincipal(new ClaimsIdentity(
                new[] { new Claim(ClaimTypes.Name, "Sally", "string", "https://issuer.example") }, "Custom"));
            var result = await authorizationService.AuthorizeAsync(claimsPrincipal, "Custom");

            // No other handler is registered to succeed LoggedRequirement, so the policy fails.
            Assert.False(result.Succeeded);
            // List Contains needs an element exactly equal to "Info", not a substring.
            Assert.Contains("Info", loggerProvider.Messages);
        }
    }
}

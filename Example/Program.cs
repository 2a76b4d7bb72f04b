/*
 * Each argument of the form Type=Value becomes a claim on one principal, and a malformed argument
 * ends the run with exit code 1 before any service is built. The principal is then checked against
 * one server room under each named policy, and each result is printed. After that loop the room is
 * set on fire and EnterServerRoom is checked again, so that policy's outcome can be compared
 * before and after the resource changes.
 */
using CustomPolicy.Authorization.Requirements;
using CustomPolicy.Authorization.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Example
{
    /// <summary>
    /// Does the host's part: registers the library's handlers and policies with the authorization
    /// service, then authorizes a user made from the arguments against each policy.
    /// </summary>
    public class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Each Type=Value argument becomes a claim from the issuer the handlers trust.
            var claims = new List<Claim>();
            foreach (var arg in args)
            {
                // A limit of 2 keeps any further '=' in the value, so "Note=a=b" gives type "Note"
                // and value "a=b". An argument with no '=' yields one element.
                var pair = arg.Split('=', 2);
                if (pair.Length != 2)
                {
                    Console.WriteLine("usage: Example Type=Value ... (for example Height=72 NetworkingCert=2030-01-01 Role=Engineer Name=Sally)");
                    return 1;
                }
                claims.Add(new Claim(pair[0], pair[1], ClaimValueTypes.String, "https://issuer.example"));
            }
            // Passing "Name" and "Role" as the name and role claim types makes Identity.Name and
            // IsInRole read those claims. The non-empty authentication type marks the identity
            // authenticated, even when no arguments were given.
            var user = new ClaimsPrincipal(new ClaimsIdentity(claims, "Example", "Name", "Role"));

            var services = new ServiceCollection();
            services.AddLogging(logging => logging.AddConsole());
            // The default authorization service runs every registered handler for each
            // requirement, and each handler picks the requirement types it acts on. A singleton
            // instance serves every call.
            services.AddSingleton<IAuthorizationHandler, CertificationHandler>();
            services.AddSingleton<IAuthorizationHandler, SmokeDetectorHandler>();
            services.AddSingleton<IAuthorizationHandler, TemperatureHandler>();
            services.AddSingleton<IAuthorizationHandler, ServerRoomManagerHandler>();
            services.AddSingleton<IAuthorizationHandler, LoggedHandler>();
            services.AddSingleton<IAuthorizationHandler, FailHandler>();
            services.AddSingleton<IAuthorizationHandler, SucceedHandler>();
            services.AddSingleton<IAuthorizationHandler, NothingHandler>();
            // This CertificationHandler is a different type from the one registered above, so both
            // are in effect.
            services.AddSingleton<IAuthorizationHandler, Authorizaition.Handlers.CertificationHandler>();
            services.AddAuthorization(options =>
            {
                options.AddPolicy("Server", CustomPolicy.Authorizaition.CustomPolicies.GetServerPolicy());
                // The two server policies come from two different CustomPolicies classes, so the
                // loop compares them for the same user.
                options.AddPolicy("Authorizaition.Server", Authorizaition.CustomPolicies.GetServerPolicy());
                options.AddPolicy("ServerRoomQualified", CustomPolicy.Authorizaition.CustomPolicies.ServerRoomQualified());
                options.AddPolicy("EnterServerRoom", CustomPolicy.Authorizaition.CustomPolicies.EnterServerRoomPolicy());
                // Inline policies hold a single requirement, so their outcome rests only on the
                // handlers for that requirement.
                options.AddPolicy("ServerRoomManager", policy => policy.Requirements.Add(new ServerRoomManagerRequirement()));
                options.AddPolicy("Logged", policy => policy.Requirements.Add(new LoggedRequirement()));
                options.AddPolicy("MultipleHandler", policy => policy.Requirements.Add(new MultipleHandlerRequirement()));
            });

            // Disposing the provider flushes the console logger before the program ends.
            using (var serviceProvider = services.BuildServiceProvider())
            {
                var authService = serviceProvider.GetRequiredService<IAuthorizationService>();
                var serverRoom = new ServerRoom("S1");
                // Every name must match a registered policy, or AuthorizeAsync throws
                // InvalidOperationException.
                foreach (var policy in new[] { "Server", "Authorizaition.Server", "ServerRoomQualified", "EnterServerRoom",
                                               "ServerRoomManager", "Logged", "MultipleHandler" })
                {
                    // A policy succeeds only when every requirement was marked succeeded by some
                    // handler and no handler called Fail.
                    var result = await authService.AuthorizeAsync(user, serverRoom, policy);
                    Console.WriteLine($"{policy}: {result.Succeeded}");
                }

                // This changes the same room object, so only the evaluation that follows sees the
                // fire.
                serverRoom.SetOnFire();
                var onFire = await authService.AuthorizeAsync(user, serverRoom, "EnterServerRoom");
                Console.WriteLine($"EnterServerRoom (on fire): {onFire.Succeeded}");
            }
            // The exit code reflects only argument parsing, not whether any policy succeeded.
            return 0;
        }
    }
}

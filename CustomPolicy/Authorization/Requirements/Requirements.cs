/*
 * Defines ASP.NET Core authorization requirements and the handlers that judge them. The framework
 * passes each requirement to every matching handler. By default, a requirement is met when some
 * handler calls Succeed and no handler calls Fail. SucceedHandler, FailHandler and NothingHandler
 * share MultipleHandlerRequirement and show how success, failure and no action combine. The
 * ServerRoom handlers read the room passed in as the resource: one checks ownership, and two
 * jointly decide whether the room is safe.
 */
using CustomPolicy.Authorization.Resources;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace CustomPolicy.Authorization.Requirements
{
    /// <summary>
    /// Empty marker that carries no data, so handlers are matched to it by its type alone.
    /// </summary>
    public class LoggedRequirement : IAuthorizationRequirement
    {
        public LoggedRequirement()
        { }
    }

    public class LoggedHandler : AuthorizationHandler<LoggedRequirement>
    {
        ILogger _logger;
        public LoggedHandler(ILoggerFactory loggerFactory)
        {
            // The logger category is the runtime type's full name, so a subclass would log under
            // its own name.
            _logger = loggerFactory.CreateLogger(this.GetType().FullName);
        }
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            LoggedRequirement requirement)
        {
            // Only logs; it never calls Succeed, so this requirement stays unmet unless another
            // handler satisfies it.
            _logger.LogInformation("Info");
            return Task.CompletedTask;
        }
    }

    public class MultipleHandlerRequirement : IAuthorizationRequirement
    {
        public MultipleHandlerRequirement()
        {

        }
    }

    /// <summary>
    /// FailHandler, SucceedHandler and NothingHandler all handle the same requirement type, so the
    /// evaluation collects the effects of all three.
    /// </summary>
    public class FailHandler : AuthorizationHandler<MultipleHandlerRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MultipleHandlerRequirement requirement)
        {
            // Fail marks the whole evaluation failed even when SucceedHandler also succeeds this
            // requirement.
            context.Fail();
            return Task.CompletedTask;
        }
    }
    
    public class SucceedHandler : AuthorizationHandler<MultipleHandlerRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MultipleHandlerRequirement requirement)
        {
            // This marks only this requirement as met; other requirements in the same policy still
            // need their own success.
            context.Succeed(requirement);
            return Task.CompletedTask;
        }
    }

    public class NothingHandler : AuthorizationHandler<MultipleHandlerRequirement>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MultipleHandlerRequirement requirement)
        {
            // Neither succeeds nor fails, leaving the outcome to the other handlers.
            return Task.CompletedTask;
        }
    }

    public class ServerRoomManagerRequirement : IAuthorizationRequirement
    {
        public ServerRoomManagerRequirement()
        {
        }
    }

    /// <summary>
    /// The second type argument makes this handler act only when authorization is invoked with a
    /// ServerRoom resource; with any other resource it does nothing.
    /// </summary>
    public class ServerRoomManagerHandler : AuthorizationHandler<ServerRoomManagerRequirement, ServerRoom>
    {
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            ServerRoomManagerRequirement requirement,
            ServerRoom resource)
        {
            // An unauthenticated user has a null name, which matches no owner.
            if (resource.IsOwner(context.User.Identity.Name))
                context.Succeed(requirement);
            return Task.CompletedTask;
        }
    }

    public class ServerRoomSafeRequirement : IAuthorizationRequirement
    {
        public ServerRoomSafeRequirement()
        {
            // no work to do
        }
    }

    /// <summary>
    /// The room counts as safe only when neither this handler nor TemperatureHandler fails. For
    /// example, no alarm at 25 degrees passes, while no alarm at 250 degrees fails through
    /// TemperatureHandler.
    /// </summary>
    public class SmokeDetectorHandler : AuthorizationHandler<ServerRoomSafeRequirement, ServerRoom>
    {
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            ServerRoomSafeRequirement requirement,
            ServerRoom serverRoom)
        {
            // Fails outright when alarmed, so TemperatureHandler succeeding cannot make the room
            // count as safe.
            if (!serverRoom.SmokeDetectorAlarm)
                context.Succeed(requirement);
            else
                context.Fail();
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// It calls Fail instead of leaving the requirement pending, so a room that is too hot or too
    /// cold denies access even when SmokeDetectorHandler succeeded.
    /// </summary>
    public class TemperatureHandler : AuthorizationHandler<ServerRoomSafeRequirement, ServerRoom>
    {
        protected override Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            ServerRoomSafeRequirement requirement,
            ServerRoom serverRoom)
        {
            // Both bounds are exclusive: -9 through 199 pass; the 400 set by SetOnFire fails.
            if (serverRoom.CurrentTemperature < 200 && serverRoom.CurrentTemperature > -10)
                context.Succeed(requirement);
            else
                context.Fail();
            return Task.CompletedTask;
        }
    }
}

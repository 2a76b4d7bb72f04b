/*
 * Builds authorization policies for the server room: the qualification policy joins a
 * certification and height requirement with a Security-or-Engineer role check, and the entry
 * policy reuses those requirements and adds a room-safety requirement.
 */
using CustomPolicy.Authorization.Requirements;
using Microsoft.AspNetCore.Authorization;
using System.Linq;

namespace CustomPolicy.Authorizaition
{
    public static partial class CustomPolicies
    {
        public static AuthorizationPolicy EnterServerRoomPolicy()
        {
            // Copying the qualified policy's requirements, role assertion included, makes entry
            // demand every qualification plus safety.
            return new AuthorizationPolicyBuilder()
                .AddRequirements(ServerRoomQualified().Requirements.ToArray())
                .AddRequirements(new ServerRoomSafeRequirement())
                .Build();
        }
        public static AuthorizationPolicy ServerRoomQualified()
        {
            var rolePolicy = new AuthorizationPolicyBuilder()
            .RequireAssertion(context => context.User.IsInRole("Security") || context.User.IsInRole("Engineer")).Build();
            
            IAuthorizationRequirement[] requirements = { new CertificationRequirement(_certificationName), new HeightRequirement(12, 120) };
            // Combine merges the role assertion in, so all three checks must pass.
            return new AuthorizationPolicyBuilder()
            .AddRequirements(requirements)
            .Combine(rolePolicy).Build();
        }
    }
}

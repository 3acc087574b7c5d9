/*
 * Describes a request to connect a source application instance to a target, with how long to wait
 * for the target to connect and whether the target may be launched.
 */
using System;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ApplicationConnectionRequest
    {
        public ApplicationConnectionRequest(
            IApplicationInstanceReference source, 
            IApplicationInstanceReference target, 
            TimeSpan timeout,
            LaunchBehaviour launchBehaviour = default(LaunchBehaviour))
        {
            Source = source;
            Target = target;
            Timeout = timeout;
            // Only a default target reference keeps the caller's launch behaviour. Any other
            // target is forced to DoNotLaunchTarget, so such a request never starts a launch of
            // its own.
            LaunchBehaviour = target.IsDefault ? launchBehaviour : LaunchBehaviour.DoNotLaunchTarget;
        }

        public IApplicationInstanceReference Source { get; }
        public IApplicationInstanceReference Target { get; }
        public TimeSpan Timeout { get; }
        public LaunchBehaviour LaunchBehaviour { get; }

        public override string ToString()
        {
            return $"{nameof(Source)}: {Source}, {nameof(Target)}: {Target}, {nameof(Timeout)}: {Timeout}, {nameof(LaunchBehaviour)}: {LaunchBehaviour}";
        }
    }
}

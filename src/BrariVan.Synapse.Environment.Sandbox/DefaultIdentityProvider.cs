/*
 * Gives the process an identity made of a random Guid and the host's machine name, both fixed once
 * per instance.
 */
using System;
using BrariVan.Synapse.Environment.Environment;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public sealed class DefaultIdentityProvider : IIdentityProvider
    {
        public Guid Id { get; } = Guid.NewGuid();

        public string MachineName { get; } = System.Environment.MachineName;
    }
}

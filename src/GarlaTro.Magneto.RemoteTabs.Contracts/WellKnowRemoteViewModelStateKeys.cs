/*
 * Fixed state keys, each pairing a state type with version 1 and a Guid. The version and Guid
 * literals make up each key, so editing them yields a different key.
 */
using System;

using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public static class WellKnowRemoteViewModelStateKeys
    {
        public static readonly StateKey<RemoteViewModelState> RemoteViewModelStateKeyV1 = new StateKey<RemoteViewModelState>(1, Guid.Parse("FB8F1D33-A482-4E0C-9EEC-0336791961AF"));
        public static readonly StateKey<DockableDto> DockableWindowContentStateKeyV1 = new StateKey<DockableDto>(1, Guid.Parse("548B061F-8A15-41FB-B3A6-4BAD21E3A7D5"));
    }
}

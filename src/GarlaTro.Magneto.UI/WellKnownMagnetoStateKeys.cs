using System;
using GarlaTro.Magneto.UI.Windows;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.Magneto.UI;

/// <summary>
/// Provides well-known state keys for magneto window and tab component state serialization.
/// </summary>
internal static class WellKnownMagnetoStateKeys {
    /// <summary>
    /// The state key for version 1 of <see cref="MagnetoWindowComponentState"/>.
    /// </summary>
    public static readonly StateKey<MagnetoWindowComponentState> MagnetoWindowV1 = new(1, Guid.Parse("E2EDA39F-2BE1-4CE1-B74E-2E00D35EB7A6"));

    /// <summary>
    /// The state key for version 1 of <see cref="DefaultMagnetoTabLessContainerViewModelState"/>.
    /// </summary>
    public static readonly StateKey<DefaultMagnetoTabLessContainerViewModelState> DefaultTabLessMagnetoWindowContentStateV1 = new(1, Guid.Parse("C8220F2A-EE6F-40E1-B458-EF47F097AE90"));

    /// <summary>
    /// The state key for version 1 of <see cref="DefaultMagnetoTabbedContainerViewModelState"/>.
    /// </summary>
    public static readonly StateKey<DefaultMagnetoTabbedContainerViewModelStateV1> DefaultTabbedMagnetoWindowContentStateV1 = new(1, Guid.Parse("1D04CA7D-374B-4ACE-A96B-716FFD5D6450"));

    /// <summary>
    /// The state key for version 2 of <see cref="DefaultMagnetoTabbedContainerViewModelState"/>.
    /// </summary>
    public static readonly StateKey<DefaultMagnetoTabbedContainerViewModelStateV2> DefaultTabbedMagnetoWindowContentStateV2 = new(2, Guid.Parse("1D04CA7D-374B-4ACE-A96B-716FFD5D6450"));

    /// <summary>
    /// The state key for version 1 of <see cref="MagnetoWindowTabState"/>.
    /// </summary>
    public static readonly StateKey<MagnetoWindowTabState> MagnetoWindowTabV1 = new(1, Guid.Parse("50C1F70B-5EA9-4971-BA4C-0C4015CD642C"));

    /// <summary>
    /// The state key for version 1 of <see cref="TabControlRegionComponent"/>.
    /// </summary>
    public static readonly StateKey<TabControlRegionComponentState> TabControlRegionV1 = new(1, Guid.Parse("293CE50E-E71E-4CFB-9DD0-7AA4A0DAE097"));
}

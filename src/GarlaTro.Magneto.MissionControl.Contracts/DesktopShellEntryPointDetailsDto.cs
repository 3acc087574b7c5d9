/*
 * Display details for an entry point: name, display name, description, version, icon bytes and two
 * startup flags. The constructor stores every argument as given, without checks.
 */
using System;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellEntryPointDetailsDto
    {
        public DesktopShellEntryPointDetailsDto(string name, string displayName, string description, string version, byte[] iconData, bool startMaximized, bool skipSplashScreen)
        {
            Name = name;
            DisplayName = displayName;
            Description = description;
            // The icon array is kept by reference, so later writes to the caller's array show
            // through IconData.
            IconData = iconData;
            StartMaximized = startMaximized;
            Version = version;
            SkipSplashScreen = skipSplashScreen;
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public string Description { get; private set; }

        public byte[] IconData { get; private set; }

        /// <summary>
        /// The only member with a public setter; every other value is fixed after construction.
        /// </summary>
        public bool StartMaximized { get; set; }

        public string Version { get; private set; }

        /// <summary>Whether splash screen (if any) should be skipped for this entry point.</summary>
        public bool SkipSplashScreen { get; }

        public override string ToString()
        {
            // Only Name appears in the text.
            return $"Name: {Name}";
        }
    }
}

/*
 * Exposes the remote dock manager mode, read from a string setting whose default is the Disabled
 * name, and an enabled flag derived from that mode.
 */
using GarlaTro.Application.Contracts.Settings;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Application.Settings;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public static class WellKnownRemoteTabsPrerequisites
    {
        public static readonly Prerequisite<RemoteDockManagerMode> RemoteDockManagerMode =
            new SettingsValuePrerequisite<string>(
                new StringSettingsKey("magneto.remoteDockManagerMode",
                    Contracts.RemoteDockManagerMode.Disabled.ToString())).Select(ParseRemoteDockManagerMode);

        private static RemoteDockManagerMode ParseRemoteDockManagerMode(string value)
        {
            // Blank values map to Disabled. An unparsable value leaves result at the enum's zero
            // value, because the failure reported by TryParse is ignored.
            if (string.IsNullOrWhiteSpace(value))
            {
                return Contracts.RemoteDockManagerMode.Disabled;
            }

            RemoteDockManagerMode result;
            System.Enum.TryParse(value, out result);
            
            return result;
        }

        /// <summary>
        /// Declared after RemoteDockManagerMode because static fields initialize in textual order.
        /// Moved above it, this line would call Select on null.
        /// </summary>
        public static readonly Prerequisite<bool> RemoteDockManagerEnabled =
            RemoteDockManagerMode.Select(x => x != Contracts.RemoteDockManagerMode.Disabled);
    }
}

/*
 * Identifies one running application by an application id and an instance id, and compares and
 * hashes on both strings.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Toolbar.Foundation;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellApplicationInstanceDto : IEquatable<DesktopShellApplicationInstanceDto>
    {
        public DesktopShellApplicationInstanceDto(string applicationId, string applicationInstanceId)
        {
            Argument.RequireNotNullOrEmpty(applicationId, "applicationId");
            Argument.RequireNotNullOrEmpty(applicationInstanceId, "applicationInstanceId");

            ApplicationId = applicationId;
            ApplicationInstanceId = applicationInstanceId;
        }

        /// <summary>
        /// Sets ApplicationInstanceId to string.Empty and stores applicationId without the checks
        /// the other constructor applies. That constructor rejects an empty instance id, so an
        /// object made here never equals one made there with the same application id.
        /// </summary>
        public DesktopShellApplicationInstanceDto(string applicationId)
        {
            ApplicationId = applicationId;
            ApplicationInstanceId = string.Empty;
        }

        public string ApplicationId { get; }

        public string ApplicationInstanceId { get; }

        public bool Equals(DesktopShellApplicationInstanceDto other)
        {
            if (other == null)
            {
                return false;
            }

            // String == compares ordinally by value, and two null ApplicationIds from the
            // one-argument constructor count as equal.
            return other.ApplicationId == ApplicationId && other.ApplicationInstanceId == ApplicationInstanceId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DesktopShellApplicationInstanceDto);
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(ApplicationId, ApplicationInstanceId);
        }

        public override string ToString()
        {
            return $"ApplicationId: {ApplicationId}, ApplicationInstanceId: {ApplicationInstanceId}";
        }
    }
}

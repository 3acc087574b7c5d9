/*
 * Three data contracts that carry app-level analytic events: RAM usage figures, an app launch and
 * an app close. All members are public read-write with no checks. DataContractSerializer uses the
 * property names as element names, so renaming one changes what the other side reads.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.WebBrowsers.Contracts.Analytic
{
    // Analytic events that a browser host reports to the toolbar.

    [DataContract]
    public class RamUsageStatInfoDto
    {
        [DataMember] public string ReportType { get; set; }
        [DataMember] public string AppInstanceId { get; set; }
        [DataMember] public string AppKey { get; set; }
        /// <summary>
        /// Both keys and values are int, and the serializer writes the dictionary as key-value
        /// pairs. A missing member arrives as null.
        /// </summary>
        [DataMember] public Dictionary<int, int> Percentiles { get; set; }
    }

    [DataContract]
    public class AppLaunchEventDto
    {
        [DataMember] public string AppKey { get; set; }
        [DataMember] public string AppName { get; set; }
        [DataMember] public string AppInstanceId { get; set; }
        [DataMember] public string AppLocation { get; set; }
        [DataMember] public string AppLocationUrl { get; set; }
        [DataMember] public string Referrer { get; set; }
        /// <summary>
        /// Referrer and ReferrerAppKey are plain strings, so no values are enforced here.
        /// </summary>
        [DataMember] public string ReferrerAppKey { get; set; }
    }

    [DataContract]
    public class AppClosedEventDto
    {
        [DataMember] public string AppKey { get; set; }
        [DataMember] public string AppName { get; set; }
        [DataMember] public string AppInstanceId { get; set; }
        /// <summary>
        /// A bool that defaults to false when the sender leaves it out.
        /// </summary>
        [DataMember] public bool Shutdown { get; set; }
    }
}

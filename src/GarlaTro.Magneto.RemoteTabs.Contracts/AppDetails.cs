/*
 * Carries an application's type, display name and two WPF icon images to a client. Each sent
 * property is a data member with a lower-camel JSON name.
 */
using System.Runtime.Serialization;
using System.Windows.Media;
using Newtonsoft.Json;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Used to send application details to client.
    /// </summary>
    [DataContract]
    public class AppDetails : IAppInfo
    {
        /// <summary>
        /// This property has neither DataMember nor JsonProperty, so under the class's
        /// data-contract opt-in it is left out of both serializers' output.
        /// </summary>
        public byte[] IconBytes { get; set; }

        [JsonProperty(PropertyName = "appType")]
        [DataMember]
        public string AppType { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        [DataMember]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "icon")]
        [DataMember]
        public ImageSource Icon { get; set; }

        [JsonProperty(PropertyName = "grayscaleIcon")]
        [DataMember]
        public ImageSource GrayscaleIcon { get; set; }
    }
}

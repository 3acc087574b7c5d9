/*
 * Serializable data for a warning before close: text, an icon string and an active flag.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts {
  using System.Runtime.Serialization;

  [DataContract]
  public class OnBeforeCloseWarningDto {
    [DataMember]
    public string Text { get; set; }

    [DataMember]
    public string Icon { get; set; }

    [DataMember]
    public bool Active { get; set; }
  }
}

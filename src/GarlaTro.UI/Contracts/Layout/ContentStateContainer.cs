/*
 * Data contracts that carry a component's saved state in a layout: ContentStateContainer pairs the
 * content's StateData with a JSON parameter object, and ParameterStateContainer holds only the
 * parameter object.
 */
namespace GarlaTro.UI.Contracts.Layout {
  using System.Runtime.Serialization;
  using Newtonsoft.Json.Linq;
  using GarlaTro.UI.Contracts.StateSerialization;

  [DataContract(Namespace = "WADK", Name = "ContentStateContainer")]
  public class ContentStateContainer {
    StateData _contentState;
    JObject _parameterState;

    public ContentStateContainer(StateData contentState, JObject parameterState) {
      this._parameterState = parameterState;
      this._contentState = contentState;
    }

    /// <summary>
    /// Marked required, so deserializing data that lacks contentState fails, while parameterState
    /// may be absent and then stays null.
    /// </summary>
    [DataMember(Name = "contentState", IsRequired = true, Order = 0)]
    public StateData ContentState {
      get { return this._contentState; }
      set { this._contentState = value; }
    }

    [DataMember(Name = "parameterState", IsRequired = false, Order = 1)]
    public JObject ParameterState {
      get { return this._parameterState; }
      set { this._parameterState = value; }
    }
  }

  /// <summary>
  /// Uses the same contract name and namespace as ContentStateContainer but declares only
  /// parameterState, so it reads that member from the same serialized shape. _isConverted is not a
  /// data member and is set only through the constructor.
  /// </summary>
  [DataContract(Namespace = "WADK", Name = "ContentStateContainer")]
  public class ParameterStateContainer {
    [DataMember(Name = "parameterState", IsRequired = false, Order = 0)]
    readonly JObject _parameterState;

    readonly bool _isConverted;

    public ParameterStateContainer(JObject parameterState, bool isConverted) {
      this._parameterState = parameterState;
      this._isConverted = isConverted;
    }

    public bool IsConverted => this._isConverted;

    public JObject ParameterState => this._parameterState;
  }
}

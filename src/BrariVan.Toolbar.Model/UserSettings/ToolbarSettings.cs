/*
 * Last login state and the applications to reopen, stored by YAXLib as attributes and a delimited
 * list.
 */
namespace BrariVan.Toolbar.Model.UserSettings
{
  using global::BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
  using YAXLib;

  [YAXSerializableType]
  public struct ToolbarSettings {
    [YAXAttributeForClass]
    public string LastUserName { get; set; }

    /// <summary>
    /// Written under the name LoginType rather than the property name, so readers must look for
    /// that attribute.
    /// </summary>
    [YAXSerializeAs("LoginType")]
    [YAXAttributeForClass]
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
    [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
    public LoginType? LastLoginType { get; set; }

    [YAXAttributeForClass]
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
    [YAXCustomSerializer(typeof(LoginTypeCustomSerializer))]
    public LoginType? LastTwoFALoginType { get; set; }

    /// <summary>
    /// Entries are joined with semicolons into one value, so an entry containing a semicolon would
    /// come back split into two.
    /// </summary>
    [YAXCollection(YAXCollectionSerializationTypes.Serially, SeparateBy = ";", IsWhiteSpaceSeparator = false)]
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
    public string[] ApplicationsToRestore
    {
      // A missing value reads as a fresh empty array, so changes made to that array are not kept
      // unless it is assigned back.
      get { return _applicationsToRestore ?? new string[0]; }
      set { this._applicationsToRestore = value; }
    }

    [YAXAttributeForClass]
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)]
    public bool HasWebSsoLessApplications { get; set; }

    [YAXAttributeForClass]
    [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]
    [YAXCustomSerializer(typeof(DontSerializeEmptyStringSerializer))]
    public string FeatureBranchKey { get; set; }

    private string[] _applicationsToRestore;
  }
}

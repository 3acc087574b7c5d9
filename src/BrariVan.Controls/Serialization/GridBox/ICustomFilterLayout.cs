namespace BrariVan.Controls.Serialization.GridBox
{
    /// <summary>
    /// The layout of a custom filter: the filter's own serialized layout, kept as one text value.
    /// </summary>
    internal interface ICustomFilterLayout : ISerializableLayout
    {
        string Value { get; set; }
    }
}

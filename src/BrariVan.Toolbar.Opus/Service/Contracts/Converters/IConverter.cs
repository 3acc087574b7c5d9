/*
 * Contract for turning one string value into another, used by primitive setters through their
 * Converter property.
 */
namespace BrariVan.Toolbar.Opus.Service.Contracts.Converters
{
  public interface IConverter
  {
    string Convert(string value);
  }
}

/*
 * Immutable pair of a report's file path and its text, both set once by the constructor.
 */
namespace BrariVan.Toolbar.Foundation.Model.ClientDiagnostics
{
    public class ReportInfo
    {
        public ReportInfo(string filePath, string text)
        {
            Text = text;
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
        public string Text { get; private set; }
    }
}

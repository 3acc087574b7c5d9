/*
 * Carries the result of the area-to-app-key mapping check for one window and renders it as
 * readable text.
 */
using System.Text;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;

public class StorableWindowMappingsValidationResult
{
    public StorableWindowMappingsValidationResult(string windowId, string? title, string[] missingRunning, string[] missingSaved)
    {
        WindowId = windowId;
        Title = title;
        MissingRunning = missingRunning;
        MissingSaved = missingSaved;
        // Valid only when both missing lists are null or empty. For example, zero running and one
        // saved missing id gives false.
        IsValid = (missingRunning == null || missingRunning.Length == 0) && (missingSaved == null || missingSaved.Length == 0);
    }

    public string WindowId { get; }
    public string? Title { get; }
    public string[] MissingRunning { get; }
    public string[] MissingSaved { get; }
    public bool IsValid { get; }

    /// <summary>
    /// Rebuilt on each read.
    /// </summary>
    public string StringView => GetStringView();

    private string GetStringView()
    {
        if (IsValid)
        {
            return "Mappings are valid";
        }

        // The header has no line break of its own, so AppendLine ends it. Each non-empty section
        // then adds a tab-indented heading and one bulleted line per area id.
        var builder = new StringBuilder($"Missing Area Id to App Key mappings for window {WindowId}");
        builder.AppendLine();
        // The null-conditional checks tolerate null lists, which the constructor lets through
        // despite the non-nullable parameter types.
        if (MissingRunning?.Length > 0)
        {
            builder.AppendLine("\tRunning:");
            foreach (var runningMapping in MissingRunning)
            {
                builder.AppendLine($"\t* {runningMapping}");
            }
        }

        if (MissingSaved?.Length > 0)
        {
            builder.AppendLine("\tSaved:");
            foreach (var savedMapping in MissingSaved)
            {
                builder.AppendLine($"\t* {savedMapping}");
            }
        }

        return builder.ToString();
    }
}

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrariVan.Toolbar.WebBrowsers.Contracts
{
    /// <summary>
    /// Launch request exchanged as JSON. The wire names come from the JsonProperty attributes, so
    /// C# properties can be renamed freely, but changing an attribute string breaks existing
    /// callers.
    /// </summary>
    public class LaunchAppParameters
    {
        /// <summary>
        /// <see cref="Io.LocationsEntry"/> for shorthand format. e.g. Io.ls('app:myAppName')
        /// </summary>
        [JsonProperty("appLocationName")]
        public string LocationName { get; set; }

        /// <summary>
        /// Url location where app can be launched from. File Urls and Http both possible. e.g. "http://someserver.example/someapplication.exe" or "file://C:\myapplication\1.0.2\bin\myapplication.exe"
        /// </summary>
        [JsonProperty("locationUrl")]
        public string LocationUrl { get; set; }

        /// <summary>
        /// Application parameters. e.g. "/param=a /param2=b"
        /// </summary>
        [JsonProperty("appParameters")]
        public string AppParameters { get; set; }

        /// <summary>
        /// Used to determine whether app launched in same process. Valid values are "Process" "AppDomain" "Task" "Async" If not specified, will default to value from the app's manifest.
        /// </summary>
        [JsonProperty("launchMode")]
        public string LaunchMode { get; set; }

        /// <summary>
        /// Environment variables to append to the child app's environment for the duration of this launch and that of its
        /// children.
        /// </summary>
        [JsonProperty("environmentVariables")]
        public Dictionary<string, string> EnvironmentVariables { get; set; }

        /// <summary>
        /// Whether to launch the app in the topmost position with respect to z-index in the TOP layer.
        /// </summary>
        [JsonProperty("isTopmost")]
        public bool IsTopmost { get; set; }

        /// <summary>
        /// Width can be explicitly defined when, for example, launching an Electron app.
        /// </summary>
        [JsonProperty("width")]
        public int? Width { get; set; }

        /// <summary>
        /// Height can be explicitly defined when, for example, launching an Electron app.
        /// </summary>
        [JsonProperty("height")]
        public int? Height { get; set; }

        /// <summary>
        /// Produces a single-line diagnostic summary. Every field ends with ", ", so the result
        /// always has a trailing separator.
        /// </summary>
        public override string ToString()
        {
            // Null strings concatenate as empty, so an unset LocationName appears as
            // "LocationName: , " with no "null" marker.
            var builder = new StringBuilder()
                .Append("LocationName: " + LocationName + ", ")
                .Append("AppParameters: " + AppParameters + ", ")
                .Append("LaunchMode: " + LaunchMode + ", ");

            // A null dictionary omits the whole section. An empty one still prints
            // "EnvironmentVariables: {  }, ", which tells "not supplied" apart from "supplied but
            // empty".
            if (EnvironmentVariables != null)
            {
                // Each pair is written as "{ KEY, VALUE }". Keys and values are not escaped, so a
                // value containing ", " or "}" makes the output ambiguous.
                builder.Append(nameof(EnvironmentVariables))
                    .Append(": { ")
                    .Append(string.Join(", ", EnvironmentVariables.Select(p => "{ " + p.Key + ", " + p.Value + " }")))
                    .Append(" }, ");
            }

            // A null Width or Height formats as an empty string, e.g. "Width: , ". A value of 800
            // gives "Width: 800, ".
            builder
                .Append(string.Format("{0}: {1}, ", nameof(Width), Width))
                .Append(string.Format("{0}: {1}, ", nameof(Height), Height))
                .Append(string.Format("{0}: {1}, ", nameof(IsTopmost), IsTopmost))
                .Append("LaunchMode: " + LaunchMode + ", ");

            return builder.ToString();
        }
    }
}

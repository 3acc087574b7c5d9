/*
 * Builds the inner-layout string sent with an entry-point launch. Non-web launch messages pass
 * their provided layout through unchanged. For web launch messages the layout is wrapped twice
 * into JSON state records, first as a browser-panel state and then as the content of a
 * content-state container, and the outer record is serialized. Each record pairs a key (id, type
 * name, version) with a data part holding a hasValue flag and the value.
 */
using System;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle
{
    internal sealed class MagnetoViewInnerLayoutFormatter: IMagnetoViewInnerLayoutFormatter
    {
        public string FormatInnerLayout(IMagnetoAppLaunchMessage launchMessage)
        {
            var providedInnerLayout = launchMessage.ProvidedInnerLayout;

            // Chooses by runtime type. Only IWebAppLaunchMessage is wrapped, so a null layout on
            // any other message comes back as null.
            switch (launchMessage)
            {
                case IWebAppLaunchMessage _:
                    return WrapInnerWebLayout(providedInnerLayout);
                default:
                    return providedInnerLayout;
            }
        }

        /// <summary>
        /// Output shape:
        /// {"key":{"version":1,"id":&lt;ContentStateContainerKeyId&gt;,"stateObjectTypeFullName":&lt;container
        /// type&gt;},"data":{"value":{"contentState":{...inner browser-panel
        /// record...}},"hasValue":true}}. The inner record's data value is
        /// {"contentState":"&lt;layout&gt;"}.
        /// </summary>
        private static string WrapInnerWebLayout(string providedInnerLayout)
        {
            var payloadState = CreateMagnetoWebAppStateDto(providedInnerLayout);
            var contentState = CreateContentStateDto(payloadState);
            return JsonConvert.SerializeObject(contentState);
        }

        private static StateDto CreateContentStateDto(StateDto payloadState)
        {
            var contentStateMessage = new ContentStateContainerDto { ContentState = payloadState };

            return new StateDto
            {
                StateKey = new StateKeyDto
                {
                    Id = ContentStateContainerKeyId,
                    StateObjectTypeFullName = "GarlaTro.UI.Contracts.Layout.ContentStateContainer, GarlaTro.UI.Contracts",
                    Version = 1
                },
                Data = new StateDataDto
                {
                    HasValue = true,
                    Value = JObject.FromObject(contentStateMessage)
                }
            };
        }

        /// <summary>
        /// The layout is stored as a JSON string value, not parsed, so any JSON in it is escaped in
        /// the output.
        /// </summary>
        private static StateDto CreateMagnetoWebAppStateDto(string innerLayout)
        {
            return new StateDto
            {
                StateKey = new StateKeyDto
                {
                    Id = Guid.Empty,
                    StateObjectTypeFullName = "BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.BrowserPanelState, BrariVan.Toolbar.WebBrowsers.LightweightPopup",
                    Version = 1
                },
                Data = new StateDataDto
                {
                    HasValue = true,
                    Value = JObject.FromObject(new BrowserPanelStateDto { ContentState = innerLayout })
                }
            };
        }

        /// <summary>
        /// Id for the outer container record's key; the inner browser-panel record uses Guid.Empty.
        /// </summary>
        private static readonly Guid ContentStateContainerKeyId = Guid.Parse("e5f26412-7e4b-41a9-a7bc-574a0bf125ce");

        /// <summary>
        /// The JsonProperty names set the wire field names; renaming the C# properties does not
        /// change the output.
        /// </summary>
        [JsonObject]
        private sealed class StateKeyDto
        {
            [JsonProperty("version")]
            public int Version { get; set; }
            [JsonProperty("id")]
            public Guid Id { get; set; }
            [JsonProperty("stateObjectTypeFullName")]
            public string StateObjectTypeFullName { get; set; }
        }

        [JsonObject]
        private sealed class StateDto
        {
            [JsonProperty("key")]
            public StateKeyDto StateKey { get; set; }
            [JsonProperty("data")]
            public StateDataDto Data { get; set; }
        }

        [JsonObject]
        private sealed class StateDataDto
        {
            [JsonProperty("value")]
            public JToken Value { get; set; }
            [JsonProperty("hasValue")]
            public bool HasValue { get; set; }
        }

        [JsonObject]
        private sealed class ContentStateContainerDto
        {
            [JsonProperty("contentState")]
            public StateDto ContentState { get; set; }
        }

        [JsonObject]
        private sealed class BrowserPanelStateDto
        {
            [JsonProperty("contentState")]
            public string ContentState { get; set; }
        }
    }
}

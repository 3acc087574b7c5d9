/*
 * Reads a polymorphic DockableDto from JSON. It looks at which keys the object has, creates the
 * matching subclass and lets the serializer fill that instance. Writing is left to Newtonsoft's
 * default serialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts.Serialization
{
    public class DockableDtoJsonConverter : JsonConverter
    {
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new InvalidOperationException("Use default serialization.");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            DockableDto dockableDto = null;

            var obj = JObject.Load(reader);

            // A "dockables" key wins over "tabs" when both are present, so such an object becomes
            // a DockingAreaDto.
            var hasDockables = obj["dockables"] != null;
            var hasTabs = obj["tabs"] != null;

            if (hasDockables)
            {
                dockableDto = new DockingAreaDto();
            }
            else if (hasTabs) 
            {
                dockableDto = new TabsAreaDto();
            }
        
            // Populate fills the instance created above. Nested children are typed as the base
            // DockableDto, so each one comes back through this converter.
            serializer.Populate(obj.CreateReader(), dockableDto);

            return dockableDto;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DockableDto);
        }
    }
}

/*
 * Converts the XML intents map DTOs into model objects, from the map down through actions and
 * messages to their setters. References are split from a dotted full name plus a separate numeric
 * version. Each setter DTO is handed to a SetterObjectVisitor to build its model setter.
 */
using System;
using System.Linq;

using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;
using BrariVan.Toolbar.Opus.Service.Model;
using Dto = BrariVan.Toolbar.Intents.Service.Xml.IntentsMap;

namespace BrariVan.Toolbar.Opus.Service.Xml.Conversion {
    #region Public Members

    internal static class IntentsMapConverter {
        #region Methods

        public static IApplicationReference Convert(Dto.ApplicationReference dto) {

            return ConvertReference(dto.FullName, dto.Version, (namespaceName, nameReference) => new ApplicationReference(namespaceName, nameReference));
        }

        public static IActionReference Convert(Dto.ActionReference dto) {

            return ConvertReference(dto.FullName, dto.Version, (namespaceName, nameReference) => new ActionReference(namespaceName, nameReference, null));
        }

        public static IMessageReference Convert(Dto.MessageReference dto) {

            return ConvertReference(dto.FullName, dto.Version, (namespaceName, nameReference) => new MessageReference(namespaceName, nameReference));
        }

        public static IAction Convert(Dto.Action dto) {

            return new Model.Action(Convert(dto.ActionReference), Convert(dto.ApplicationReference), dto.Description,
                                    dto.Messages.Select(Convert));

        }

        public static IMessage Convert(Dto.Message dto) {
            return new Model.Message(Convert(dto.MessageReference), dto.Setters.Select(Convert));

        }

        public static IIntentsMap Convert(Dto.IntentsMap dto) {
            // A map with no Items yields an empty map rather than failing.
            return new Model.IntentsMap((dto.Items ?? new Dto.Action[0]).Select(Convert));
        }


        #endregion

        #region Implementation

        private static ISetter Convert(object dto) {

            // A setter DTO that does not implement ISetterObject fails this cast with
            // InvalidCastException.
            ISetterObject setterObject = (ISetterObject)dto;

            var setterObjectVisitor = new SetterObjectVisitor();

            setterObject.Accept(setterObjectVisitor);

            return setterObjectVisitor.Setter;

        }

        private static TReference ConvertReference<TReference>(string fullName, string version, Func<string, INameReference, TReference> creator)
            where TReference : IStrongReference {

            // The split is at the last dot, so "Sales.Orders.Create" gives namespace
            // "Sales.Orders" and name "Create". A name with no dot (index -1) is rejected, and so
            // is one whose last dot is its first character (index 0).
            int i = fullName.LastIndexOf('.');

            if (i < 1 || i > fullName.Length - 1) {
                throw new OpusException(string.Format("FullName {0} does not match format: Namespace.Name.Version", fullName));

            }

            var nameReference = new NameReference(fullName.Substring(i + 1), ConvertVersion(version));

            string namespaeName = fullName.Substring(0, i);

            return creator(namespaeName, nameReference);
        }

        private static int ConvertVersion(string version) {
            // Versions must be plain integers; int.Parse throws on any other text.
            return int.Parse(version);
        }

        #endregion
    }

    #endregion
}

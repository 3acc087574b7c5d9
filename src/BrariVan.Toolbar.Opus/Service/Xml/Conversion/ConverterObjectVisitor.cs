/*
 * Flattens a chain of converter DTOs into model converters. Each Visit adds the converter for its
 * DTO and then visits the nested Item, so an outer Concat holding a Substring gives the list
 * Concat, Substring. A null Item ends the chain.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;

using BrariVan.Toolbar.Opus.Service.Contracts.Converters;
using BrariVan.Toolbar.Intents.Service.Xml.IntentsMap;

#endregion

namespace BrariVan.Toolbar.Opus.Service.Xml.Conversion {

    #region Public Members

    #region Classes

    internal sealed class ConverterObjectVisitor : IConverterObjectVisitor {

        #region ctors

        public ConverterObjectVisitor() {

            _converters = new List<IConverter>();
        }

        #endregion

        #region Properties

        public IConverter Converter {
            get {
                // No converters gives an empty composite, one converter is returned as is, and
                // several are wrapped in a composite in visiting order.
                if (_converters.Count == 0) {
                    return new Model.Converters.CompositeConverter();

                }
                if (_converters.Count == 1) {
                    return _converters.First();

                }
                return new Model.Converters.CompositeConverter(_converters);
            }
        }

        #endregion

        #region Methods

        public void Visit(ConcatConverter dto) {

            _converters.Add(new Model.Converters.ConcatConverter(dto.Prefix, dto.Suffix));

            Visit(dto.Item);
        }

        public void Visit(SubstringConverter dto) {

            // Start defaults to 0 when absent. Start and Length both go through int.Parse, which
            // throws on non-numeric text, and an absent Length is passed as Int32.MaxValue.
            int start = int.Parse(dto.Start ?? "0");

            if (dto.Length != null) {
                int length = int.Parse(dto.Length);

                _converters.Add(new Model.Converters.SubstringConverter(start, length));

            } else {

                _converters.Add(new Model.Converters.SubstringConverter(start, Int32.MaxValue));
            }

            Visit(dto.Item);

        }

        public void Visit(BaseConverter dto) {

            if (dto == null) {
                return;

            }
            ((IConverterObject)dto).Accept(this);
        }

        #endregion

        #region Implementation

        private readonly List<IConverter> _converters;

        #endregion

    }

    #endregion

    #endregion
}

/*
 * Bridges model fields and their XML DTO objects with visitors. Convert runs a FieldConverter over
 * the field and returns its Result, and ConvertFieldDto does the reverse with a
 * FieldObjectConverter.
 */
using System;
using BrariVan.Synapse.Model.Fields;
using BrariVan.Synapse.Model.Visitors;
using BrariVan.Synapse.Model.Xml.MetadataRepository;
using BrariVan.Synapse.Model.Xml.Visitors;

namespace BrariVan.Synapse.Model.Xml.Extensions
{
    public static class FieldExtensions
    {
        public static object Convert(this IField field)
        {
            if (field == null)
            {
                return null;
            }

            var visitor = new FieldConverter();
            field.Accept(visitor);
            return visitor.Result;
        }

        public static IField ConvertFieldDto(this object field)
        {
            // An object that is not an IFieldObject throws InvalidCastException here; only null
            // passes the cast and then gets the ArgumentException.
            IFieldObject fieldObject = (IFieldObject) field;
            if (fieldObject == null)
            {
                throw new ArgumentException("field");
            }

            var visitor = new FieldObjectConverter();
            fieldObject.Accept(visitor);
            return visitor.Result;
        }
    }
}

/*
 * Implements IFieldVisitor with an empty Visit overload for each of the eleven field kinds. These
 * run from the boolean and numeric fields through the string, enum, message, collection, date-time
 * and blob fields.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.Visitors;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseFieldVisitorContract : IFieldVisitor
    {
        /// <summary>
        /// Each overload is an explicit IFieldVisitor member, so the compiler chooses among them by
        /// the static field type at the call site.
        /// </summary>
        void IFieldVisitor.Visit(IBooleanField field)
        {
        }

        void IFieldVisitor.Visit(IDoubleField field)
        {
        }

        void IFieldVisitor.Visit(IIntegerField field)
        {
        }

        void IFieldVisitor.Visit(ILongField field)
        {
        }

        void IFieldVisitor.Visit(IByteField field)
        {
        }

        void IFieldVisitor.Visit(IStringField field)
        {
        }

        void IFieldVisitor.Visit(IEnumField field)
        {
        }

        void IFieldVisitor.Visit(IMessageField field)
        {
        }

        void IFieldVisitor.Visit(ICollectionField field)
        {
        }

        void IFieldVisitor.Visit(IDateTimeField field)
        {
        }

        void IFieldVisitor.Visit(IBlobField field)
        {
        }
    }
}

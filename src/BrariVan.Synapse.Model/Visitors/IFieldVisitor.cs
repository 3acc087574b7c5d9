using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Model.Visitors
{
    /// <summary>
    /// Visits fields
    /// </summary>
    public interface IFieldVisitor
    {
        /// <summary>
        /// Visit <see cref="IBooleanField"/>
        /// </summary>
        void Visit(IBooleanField field);

        /// <summary>
        /// Visit <see cref="IDoubleField"/>
        /// </summary>
        void Visit(IDoubleField field);

        /// <summary>
        /// Visit <see cref="IIntegerField"/>
        /// </summary>
        void Visit(IIntegerField field);

        /// <summary>
        /// Visit <see cref="ILongField"/>
        /// </summary>
        void Visit(ILongField field);

        /// <summary>
        /// Visit <see cref="IByteField"/>
        /// </summary>
        void Visit(IByteField field);

        /// <summary>
        /// Visit <see cref="IStringField"/>
        /// </summary>
        void Visit(IStringField field);

        /// <summary>
        /// Visit <see cref="IEnumField"/>
        /// </summary>
        void Visit(IEnumField field);

        /// <summary>
        /// Visit <see cref="IMessageField"/>
        /// </summary>
        void Visit(IMessageField field);

        /// <summary>
        /// Visit <see cref="ICollectionField"/>
        /// </summary>
        void Visit(ICollectionField field);

        /// <summary>
        /// Visit <see cref="IDateTimeField"/>
        /// </summary>
        void Visit(IDateTimeField field);

        /// <summary>
        /// Visit <see cref="IBlobField"/>
        /// </summary>
        void Visit(IBlobField field);
    }
}

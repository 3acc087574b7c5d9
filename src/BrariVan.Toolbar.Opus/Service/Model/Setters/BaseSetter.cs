/*
 * Common root of all setters: stores the field name that identifies the setter and leaves visitor
 * dispatch to each subclass.
 */
using BrariVan.Toolbar.Opus.Service.Contracts.Setters;

namespace BrariVan.Toolbar.Opus.Service.Model.Setters
{
    internal abstract class BaseSetter : ISetter
    {
        public string FieldName { get; private set; }

        public abstract void Accept(ISetterVisitor visitor);

        protected BaseSetter(string fieldName)
        {
            FieldName = fieldName;
        }
    }
}

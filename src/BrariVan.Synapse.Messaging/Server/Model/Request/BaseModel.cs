/*
 * Abstract base for request models that keeps a Guid id, set once in the constructor, and prints
 * it with the runtime type name for logging.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Request;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal abstract class BaseModel : IModel
    {
        private readonly Guid _id;
        protected BaseModel(Guid id)
        {
            _id = id;
        }

        public Guid Id
        {
            get { return _id; }
        }

        public override string ToString()
        {
            return string.Format("[{0} id={1}]", GetType().Name, Id);
        }
    }
}

/*
 * Strong reference to an action that also carries an optional description.
 */
namespace BrariVan.Synapse.Model.References
{
    public sealed class ActionReference : BaseStrongReference, IActionReference
    {
        private readonly string _description;

        public ActionReference(string @namespace, INameReference name, string description = null) : base(@namespace, name)
        {
            _description = description;
        }

        /// <summary>
        /// Description takes no part in equality or hashing, which both come from
        /// BaseStrongReference.
        /// </summary>
        public string Description { get { return _description; } }
    }
}

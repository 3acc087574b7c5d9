/*
 * Holds the configured actions and finds the one matching an application and action reference
 * pair.
 */
using System.Collections.Generic;
using System.Linq;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;

namespace BrariVan.Toolbar.Opus.Service.Model
{
    internal class IntentsMap: IIntentsMap
    {
        /// <summary>
        /// Builds an empty map, on which every MapAction call throws.
        /// </summary>
        public IntentsMap(): this(Enumerable.Empty<IAction>())
        {
        }

        public IntentsMap(IEnumerable<IAction> actionMap)
        {
            Actions = actionMap.ToArray();
        }

        public IEnumerable<IAction> Actions { get; private set; }

        public IAction MapAction(IApplicationReference applicationReference, IActionReference actionReference)
        {
            // A linear scan that returns the first match, so if two actions share both references
            // the earlier one wins; no match throws OpusException naming both references.
            var action = Actions.FirstOrDefault(x => x.ApplicationReference.Equals(applicationReference) && x.ActionReference.Equals(actionReference));
            if (action == null)
            {
                throw new OpusException($"Cannot find matching action model for {applicationReference}::{actionReference}");
            }

            return action;
        }
    }
}

/*
 * Decides whether a component is permitted and records the answer on its IPermissionComponentPart.
 * The permission from the metadata is merged with a default set at creation. Unless the merged
 * expression is the shared true prerequisite, the prerequisite repository is asked to evaluate it.
 * The result selects the permitted or prohibited path on the task factory, and a prohibited
 * component yields FaultedStep rather than only a false flag.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using BrariVan.Shell.Contracts.Modularity.MetadataReaders;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///         Represents <see cref="BaseComponentPartBuilder" /> for <see cref="IPermissionComponentPart" />.
    ///     </summary>
    public sealed class PermissionComponentPartBuilder : BaseComponentPartBuilder
    {
        /// <summary>
        /// Combined with the metadata permission in GetPermission; TruePrerequisite.Value here
        /// means no extra requirement.
        /// </summary>
        private readonly BasePrerequisiteExpression _defaultPermission;

        /// <summary>
        /// Null only when created by the parameterless Create; in that case the permission is still
        /// evaluated but no part is updated.
        /// </summary>
        private readonly Func<IUiComponent, IPermissionComponentPart> _partFactory;

        private PermissionComponentPartBuilder(Func<IUiComponent, IPermissionComponentPart> partFactory, BasePrerequisiteExpression defaultPermission)
        {
            _partFactory = partFactory;
            _defaultPermission = defaultPermission;
        }

        public static PermissionComponentPartBuilder Create()
        {
            return new PermissionComponentPartBuilder(null, TruePrerequisite.Value);
        }
        
        public static PermissionComponentPartBuilder Create<TComponent>() where TComponent : IPermissionComponentPart
        {
            return new PermissionComponentPartBuilder(component => (TComponent) component, TruePrerequisite.Value);
        }

        /// <summary>
        /// The given default is combined with any metadata permission by the &amp; operator in
        /// GetPermission.
        /// </summary>
        public static PermissionComponentPartBuilder Create<TComponent>(BasePrerequisiteExpression defaultPermission) where TComponent : IPermissionComponentPart
        {
            return new PermissionComponentPartBuilder(component => (TComponent)component, defaultPermission);
        }


        public static PermissionComponentPartBuilder Create(Func<IUiComponent, IPermissionComponentPart> partFactory)
        {
            Guard.ArgumentIsNotNull(partFactory, nameof(partFactory));

            return new PermissionComponentPartBuilder(partFactory, TruePrerequisite.Value);
        }

        #region Overrides of BaseComponentPartFactory

        ///	<summary>
        ///     	Called by <see cref="BaseComponentPartBuilder.ExecuteAsync" /> when
        ///         processing needs to be done.
        ///     </summary>
        /// <param name="context"> Specifies the <see cref="ComponentContext" /> instance containing the event data. </param>
        ///	<param name="component"> Specifies the <see cref="IUiComponent" />. </param>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context, IUiComponent component)
        {
            var taskFactory = GetTaskFactory(context);
            var permission = GetPermission(context);
            
            // Reference equality with the shared true instance is the shortcut that skips the
            // repository call; an equivalent but distinct always-true expression still goes
            // through GetIsPermittedAsync. If the repository task faults, reading Result throws
            // and the continuation's task faults with it, without involving the exception
            // strategy.
            return ReferenceEquals(permission, TruePrerequisite.Value)
                       ? taskFactory.StartNew(() => ProcessPermitted(component))
                       : context.PrerequisiteRepository.GetIsPermittedAsync(permission)
                                .ContinueWith(
                                    permissionTask => permissionTask.Result
                                                          ? ProcessPermitted(component)
                                                          : ProcessProhibitted(component),
                                    taskFactory);
        }

        #endregion
        
        private BasePrerequisiteExpression GetPermission(ComponentContext context)
        {
            var permission = MetadataReaderExtensions.ReadPermission(context.Metadata);
            // Examples: default True with metadata P gives P, and default D with metadata True
            // gives D. Default D with metadata P gives D & P. True with True returns the
            // metadata's True, which keeps the shortcut in ProcessAsync.
            if (ReferenceEquals(_defaultPermission, TruePrerequisite.Value))
            {
                return permission;
            }
            if (ReferenceEquals(permission, TruePrerequisite.Value))
            {
                return _defaultPermission;
            }
            return _defaultPermission & permission;
        }

        private IPostCreateComponentStep ProcessPermitted(IUiComponent component)
        {
            SetPermissionPartValue(component, true);
            return SucceededStep;
        }
        
        private IPostCreateComponentStep ProcessProhibitted(IUiComponent component)
        {
            SetPermissionPartValue(component, false);
            // Prohibition is reported as a failed step after the part has been told it is not
            // permitted.
            return FaultedStep;
        }

        private void SetPermissionPartValue(IUiComponent component, bool isPermitted)
        {
            if (_partFactory == null)
            {
                return;
            }
            
            _partFactory(component).IsPermitted = isPermitted;
        }
    }
}

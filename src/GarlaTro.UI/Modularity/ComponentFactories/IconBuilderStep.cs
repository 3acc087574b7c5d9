/*
 * Builds a component's icon after the component is created. The metadata is scanned for an icon
 * prerequisite and an optional parameter type and value. The prerequisite is resolved to an icon
 * factory, which creates the ImageSource from the component and the parameter, and the supplied
 * build action applies that icon. When the metadata carries no icon prerequisite the step does
 * nothing. Failures in resolving, creating or applying the icon are passed to the context's
 * exception strategy.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    ///	<summary>
    ///     	Represents a post-create component build step, that builds the icon.
    ///     </summary>
    public sealed class IconBuilderStep : IPostCreateComponentStep
    {
        /// <summary>
        /// Every build action is stored in the asynchronous form, so ExecuteAsync has a single
        /// path; the synchronous constructor wraps its delegate into this shape.
        /// </summary>
        private readonly Func<ComponentContext, IUiComponent, ImageSource, Task> _buildAction;
        
        ///    <summary>
        ///        Initializes a new <see cref="IconBuilderStep" />.
        ///    </summary>
        ///    <exception cref="ArgumentNullException">
        ///        <para>
        ///            <paramref name="buildAction" /> is <see langword="null" />.
        ///        </para>
        ///    </exception>
        public IconBuilderStep(Action<IUiComponent, ImageSource> buildAction)
        {
            Guard.ArgumentIsNotNull(buildAction, nameof(buildAction));
            
            // Adapts the synchronous action: the context is ignored and the action runs inline
            // before TrueTask is returned. An exception from the action therefore throws straight
            // out of the call at the point of use, where the catch block in BuildIconAsync
            // receives it.
            _buildAction = (context, component, icon) =>
            {
                buildAction.Invoke(component, icon);
                return ThreadingExtensions.TrueTask;
            };
        }

        ///    <summary>
        ///        Initializes a new <see cref="IconBuilderStep" />.
        ///    </summary>
        ///    <exception cref="ArgumentNullException">
        ///        <para>
        ///            <paramref name="buildAction" /> is <see langword="null" />.
        ///        </para>
        ///    </exception>
        public IconBuilderStep(Func<ComponentContext, IUiComponent, ImageSource, Task> buildAction)
        {
            Guard.ArgumentIsNotNull(buildAction, nameof(buildAction));
            
            _buildAction = buildAction;
        }

        #region IPostCreateComponentStep Members

        ///	<summary>
        ///     	Executes part creation step for given arguments.
        ///     </summary>
        /// <param name="context"> Specifies the <see cref="ComponentContext" /> instance containing the event data. </param>
        ///	<param name="component"> Specifies the current <see cref="IUiComponent" />. </param>
        public Task ExecuteAsync(ComponentContext context, IUiComponent component)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));
            Guard.ArgumentIsNotNull(component, nameof(component));

            return BuildIconAsync(context, component);
        }

        #endregion

        private Task BuildIconAsync(ComponentContext context, IUiComponent component)
        {
            // The visitor only records values; whether any work is scheduled depends solely on the
            // icon prerequisite it finds.
            var reader = new MetadataVisitor();
            context.Metadata.Accept(reader);

            // Without an icon prerequisite the component gets no icon and the step ends at once.
            return reader.Prerequisite != null
                       ? BuildIconAsync(context, component, reader)
                       : ThreadingExtensions.TrueTask;
        }

        private Task BuildIconAsync(ComponentContext context, IUiComponent component, MetadataVisitor reader)
        {
            // Resolves the prerequisite to an icon factory, then continues on the context's task
            // factory. The continuation itself returns a task, which Unwrap flattens, so the
            // caller's task ends only after the build action's own continuation has run.
            return context.PrerequisiteRepository.GetValueAsync(reader.Prerequisite)
                          .ContinueWith(
                              task =>
                              {
                                  try
                                  {
                                      // A cancelled lookup carries no exception, so it ends
                                      // quietly, while a faulted one reports its
                                      // AggregateException first. In both cases no icon is
                                      // created.
                                      if (task.IsFaulted || task.IsCanceled)
                                      {
                                          if (task.Exception != null)
                                          {
                                              context.ExceptionStrategy.HandleError(task.Exception);
                                          }
                                          return ThreadingExtensions.TrueTask;
                                      }
                                      var controller = task.Result;
                                      // The parameter comes from the same metadata pass; for
                                      // example, a declared value type with no value yields that
                                      // type's default, as GetParameterValue shows.
                                      var icon = controller.Create(component, reader.GetParameterValue());

                                      return _buildAction(context, component, icon)
                                             .ContinueWith(
                                                 buildTask =>
                                                 {
                                                     // Errors from an asynchronous build action are
                                                     // handed to HandleError here, not rethrown by this
                                                     // continuation.
                                                     if (buildTask != null && buildTask.Exception != null)
                                                     {
                                                         context.ExceptionStrategy.HandleError(buildTask.Exception);
                                                     };
                                                 },
                                                 context.TaskFactory);
                                  }
                                  catch (Exception ex)
                                  {
                                      // Catches synchronous failures, such as a throwing factory
                                      // Create or a throwing synchronous build action;
                                      // HandleOrRethrow decides whether the exception escapes the
                                      // continuation.
                                      context.ExceptionStrategy.HandleOrRethrow(ex);
                                  }
                                  return ThreadingExtensions.TrueTask;
                              },
                              context.TaskFactory)
                          .Unwrap(context.TaskFactory.Scheduler);
        }

        /// <summary>
        /// Shallow visitor that gathers the three kinds of icon metadata; if one kind is visited
        /// more than once, the last visit wins.
        /// </summary>
        private sealed class MetadataVisitor : BaseShallowMetadataVisitor
        {
            private Type _parameterType;
            private object _parameterValue;

            public Prerequisite<IFactory<IController, object, ImageSource>> Prerequisite { get; private set; }

            #region Overrides of BaseShallowMetadataVisitor

            /// <inheritdoc />
            public override void Visit(IconMetadata metadata)
            {
                Prerequisite = metadata.Prerequisite;
            }

            /// <inheritdoc />
            public override void Visit(ParameterTypeMetadata metadata)
            {
                _parameterType = metadata.ParameterType;
            }

            /// <inheritdoc />
            public override void Visit(ParameterValueMetadata metadata)
            {
                _parameterValue = metadata.ParameterValue;
            }

            #endregion

            #region Methods

            public object GetParameterValue()
            {
                if (_parameterType == null)
                {
                    return null;
                }
                // For example, type int with no value gives 0 from Activator.CreateInstance, and
                // type string with no value gives null. An explicit value is returned as is, but
                // with no type at all even an explicit value is dropped.
                return _parameterValue ?? (_parameterType.IsValueType ? Activator.CreateInstance(_parameterType) : null);
            }

            #endregion
        }
    }
}

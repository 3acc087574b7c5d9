/*
 * Creates a component's command from its metadata: a command prerequisite plus an optional
 * parameter type and value. The prerequisite is resolved asynchronously from the context's
 * repository. A continuation on the builder's task factory then asks the resolved factory to build
 * the ICommand for this component and parameter.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentParts;
using IUiComponent = BrariVan.Shell.Core.Modularity.IUiComponent;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    public class CommandComponentPartBuilder : BaseCommandComponentPartBuilder
    {
        protected override Task<ICommand> CreateCommandAsync(ComponentContext context, IUiComponent component)
        {
            var reader = new CommandPartMetadataReader();
            context.Metadata.Accept(reader);
            var taskFactory = GetTaskFactory(context);
            // commandTask.Result rethrows a failed lookup as an AggregateException inside the
            // continuation, so the returned task faults instead of yielding a command.
            return context.PrerequisiteRepository
                          .GetValueAsync(reader.CommandPrerequisite)
                          .ContinueWith(commandTask => commandTask.Result.Create(component, reader.GetParameterValue()),
                                        taskFactory);
        }

        private sealed class CommandPartMetadataReader : BaseShallowMetadataVisitor
        {
            private Type _parameterType;
            private object _parameterValue;
            public Prerequisite<IFactory<IController, object, ICommand>> CommandPrerequisite { get; private set; }

            public override void Visit(ParameterTypeMetadata metadata) => _parameterType = metadata.ParameterType;

            public override void Visit(ParameterValueMetadata metadata) => _parameterValue = metadata.ParameterValue;

            public override void Visit(CommandMetadata metadata) => CommandPrerequisite = metadata.Prerequisite;

            /// <summary>
            /// Chooses the argument for the command factory. For example, a parameter type of int
            /// with no value gives 0 through Activator.CreateInstance, and a string type with no
            /// value gives null. A value from metadata is returned without checking it against the
            /// type.
            /// </summary>
            public object GetParameterValue()
            {
                if (_parameterType == null)
                {
                    // no parameter, short cut here
                    return null;
                }

                if (_parameterValue != null)
                {
                    // If value is not null, assume value type is compatible with _parameterType
                    return _parameterValue;
                }

                if (_parameterType.IsValueType)
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    return Activator.CreateInstance(_parameterType);
                }
                else
                {
                    return null;
                }
            }
        }
    }
}

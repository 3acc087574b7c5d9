using System;
using System.Collections.Generic;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using System.Threading.Tasks;

namespace GarlaTro.Contracts.Builders
{
    /// <summary>
    /// Interface for pre-requisite builder.
    /// </summary>
    public interface IPrerequisiteProviderMetadataBuilder
    {
        /// <summary>   Requires. </summary>
        ///
        /// <param name="expression">   The prerequisite. </param>
        ///
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder Requires(BasePrerequisiteExpression expression);

        /// <summary>   Requires. </summary>
        ///
        /// <param name="prerequisites">    The prerequisites. </param>
        ///
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithRequiredPrerequisites(IEnumerable<RequiredPrerequisite> prerequisites);

        /// <summary>   Defines. </summary>
        ///
        /// <param name="prerequisite">  The requirement. </param>
        ///
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithProvidedPrerequisite(BasePrerequisite prerequisite);

        /// <summary>
        /// Sets the default provided owner pre-requisite.
        ///
        /// Owner pre-requisites can be used as a key for keyed pre-requisites but are not
        /// provided as a pre-requisite. Own pre-requisites are always 'pull' pre-requisites.
        /// </summary>
        /// <param name="prerequisites">   The owner. </param>
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithDefaultProvidedPrerequisite(BasePrerequisite prerequisites);

        /// <summary>   Sets the scheduler pre-requisite. </summary>
        ///
        /// <param name="schedulerPrerequisite">   The scheduler prerequisite. </param>
        ///
        /// <returns>   A IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithScheduler(Prerequisite<TaskScheduler> schedulerPrerequisite);

        /// <summary>   Sets the pre-requisite context. </summary>
        ///
        /// <param name="contextFunc">  The context function. </param>
        ///
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithContext(Func<IPrerequisiteCallbackContext, object> contextFunc);

        /// <summary>
        /// Sets the instance factory.
        /// </summary>
        /// <param name="instanceFunc">The instance function.</param>
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithInstance(Func<object, object> instanceFunc);

        /// <summary>
        /// Sets the instance factory.
        /// </summary>
        /// <param name="instanceFactory">The instance factory.</param>
        /// <returns>
        /// A IPrerequisiteProviderMetadataBuilder.
        /// </returns>
        IPrerequisiteProviderMetadataBuilder WithInstance(Func<object, Func<object, object>, object> instanceFactory);

        /// <summary>
        /// Defines explicit the instance type of the pre-requisite metadata.
        /// The instance type must implement the provided pre-requisite.
        /// </summary>
        /// <param name="instanceType">    The instance type. </param>
        /// <returns>A IPrerequisiteProviderMetadataBuilder.</returns>
        IPrerequisiteProviderMetadataBuilder WithInstanceType(Type instanceType);

        /// <summary>   Sets the pre-requisite context. </summary>
        ///
        /// <param name="context">   The context. </param>
        ///
        /// <returns>   An IPrerequisiteProviderMetadataBuilder. </returns>
        IPrerequisiteProviderMetadataBuilder WithMetadataContext(BaseMetadataContext context);

        /// <summary>
        /// Defines the default instance context used to resolve all required pre-requisites.
        /// </summary>
        /// <param name="instanceContextKey">   The instance context key. </param>
        /// <returns>A IPrerequisiteProviderMetadataBuilder.</returns>
        IPrerequisiteProviderMetadataBuilder WithDefaultContextKey(
            InstanceContextKey instanceContextKey);

        /// <summary>
        /// Sets the metadata type of this pre-requisite to be a disposing prerequisite.
        /// </summary>
        /// <returns>
        /// The instance of this prerequisite builder instance.
        /// </returns>
        IPrerequisiteProviderMetadataBuilder WithDisposingInstance();

        /// <summary>
        /// Sets the flags to always create a new instance when resolving
        /// the prerequisite.
        /// </summary>
        /// <returns>The instance of this metadata provider builder instance.</returns>
        IPrerequisiteProviderMetadataBuilder WithPerResolveInstance();

        /// <summary>   Clones metadata builder. </summary>
        ///
        /// <returns>   A new Instance of <see cref="IPrerequisiteProviderMetadataBuilder"/>. </returns>
        IPrerequisiteProviderMetadataBuilder Clone();

        /// <summary>   Creates a specific metadata instance from this builder. </summary>
        ///
        /// <returns>   A new PrerequisiteProviderMetadata instance based on this builder. </returns>
        PrerequisiteProviderMetadata Build();
    }
}

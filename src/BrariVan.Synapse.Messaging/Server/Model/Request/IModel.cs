/*
 * Gives each model object a Guid identity through its Id property.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal interface IModel
    {
        Guid Id { get; }
    }
}

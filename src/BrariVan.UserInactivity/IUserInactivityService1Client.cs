using System;
using System.CodeDom.Compiler;

using BrariVan.Synapse.Client;

namespace BrariVan.UserInactivity
{
    /// <summary>
    /// The client side of the user inactivity service. The service calls no other application, so
    /// the client adds nothing to the Synapse connection it wraps.
    /// </summary>
    [ApplicationAttribute("BrariVan.UserInactivity.UserInactivityService.1")]
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.2.0.0")]
    [ImplementationAttribute(typeof(UserInactivityService1Client))]
    public interface IUserInactivityService1Client : ISynapseClient, IDisposable
    {
    }
}

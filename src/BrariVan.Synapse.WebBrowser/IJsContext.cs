/*
 * Contract for a JavaScript host: binds .NET objects or object factories under a name, and runs or
 * evaluates script asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.WebBrowser
{
    public interface IJsContext
    {
        Task RegisterJsObject(string name, object objectToBind);
        Task RegisterJsObjectFactory(string name, Func<object> objectFactory);
        Task ExecuteScript(string script);
        Task<object> EvaluateScript(string script);
    }
}

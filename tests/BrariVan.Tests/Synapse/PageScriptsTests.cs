/*
 * Runs the JavaScript bridge against a Jint engine in place of a browser. ScriptPage turns every
 * object the bridge registers into a script object whose functions call the CLR methods by
 * reflection. The tests initialize the bridge, drive the page with scripts and read results back
 * through EvaluateScript. Every use of the engine holds a lock on it, so registrations and script
 * runs from different threads never interleave.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BrariVan.Synapse.WebBrowser;
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Interop;
using Xunit;

namespace BrariVan.Tests.Synapse
{
    /// <summary>
    /// A page of the test's own: a script engine in which the public methods of the objects that the
    /// bridge registers are page functions, as the WebView2 host binds them.
    /// </summary>
    internal sealed class ScriptPage : IJsContext
    {
        public Engine Engine { get; } = new Engine();

        public Task RegisterJsObject(string name, object objectToBind)
        {
            lock (Engine)
            {
                Bind(Scope(name), objectToBind);
            }
            return Task.FromResult(0);
        }

        public Task RegisterJsObjectFactory(string name, Func<object> objectFactory)
        {
            // The last dot splits the name into the scope path and the function name, so
            // A.B.Create sets Create on A.B. A name with no dot gives -1, and Substring(0, -1)
            // throws ArgumentOutOfRangeException.
            var dot = name.LastIndexOf('.');
            lock (Engine)
            {
                // Each call of the script function runs the factory and binds the new object's
                // methods onto a fresh script object, so every call gets its own instance.
                Scope(name.Substring(0, dot)).Set(name.Substring(dot + 1),
                    new ClrFunction(Engine, name, (self, args) => Bind(new JsObject(Engine), objectFactory())));
            }
            return Task.FromResult(0);
        }

        public Task ExecuteScript(string script)
        {
            lock (Engine)
            {
                Engine.Execute(script);
            }
            return Task.FromResult(0);
        }

        public Task<object> EvaluateScript(string script)
        {
            lock (Engine)
            {
                // ToObject turns the script value into a CLR value, such as a string or a bool,
                // which the tests cast or compare.
                return Task.FromResult(Engine.Evaluate(script).ToObject());
            }
        }

        /// <summary>
        /// Walks a dotted name from the global object, making an empty object for any part that is
        /// missing or not an object. So "a.b" creates a if needed and returns b. Existing objects
        /// are reused, which lets several registrations share one scope.
        /// </summary>
        private ObjectInstance Scope(string name)
        {
            ObjectInstance scope = Engine.Global;
            foreach (var part in name.Split('.'))
            {
                var value = scope.Get(part);
                if (!value.IsObject())
                {
                    value = new JsObject(Engine);
                    scope.Set(part, value);
                }
                scope = value.AsObject();
            }
            return scope;
        }

        private ObjectInstance Bind(ObjectInstance target, object bound)
        {
            // IsSpecialName drops property accessors and operators, so only ordinary methods
            // become functions, including those inherited from object. Overloads share a name, and
            // the last one set replaces the others.
            foreach (var method in bound.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(x => !x.IsSpecialName))
            {
                target.Set(method.Name, new ClrFunction(Engine, method.Name,
                    (self, args) => JsValue.FromObject(Engine, method.Invoke(bound, args.Select(x => x.ToObject()).ToArray()))));
            }
            return target;
        }
    }

    public class PageScriptsTests : IDisposable
    {
        /// <summary>
        /// Uses the repository and service map of ServerHandshakeTests, which supply the Demo.Apps
        /// metadata that the page reads.
        /// </summary>
        private readonly ServerTestEnvironment _environment = new ServerTestEnvironment(ServerHandshakeTests.Repository, ServerHandshakeTests.ServiceMap);
        private readonly ScriptPage _page = new ScriptPage();
        private readonly SynapseJsBridge _bridge;

        public PageScriptsTests()
        {
            // No broker listens at the endpoint, so a context's connection fails after a second.
            _bridge = new SynapseJsBridge(_page, new SynapseJsOptions("unused", _environment.MetadataDirectory,
                () => Task.FromResult("page-1"), TimeSpan.FromSeconds(1)));
        }

        public void Dispose()
        {
            _bridge.Dispose();
            _environment.Dispose();
        }

        private async Task<string> Evaluate(string script)
        {
            return (string)await _page.EvaluateScript(script);
        }

        [Fact]
        public async Task The_page_gets_synapse_and_the_messaging_facade_whose_Initialize_completes_synapse()
        {
            await _bridge.Initialize();
            Assert.Equal("object object", await Evaluate("typeof synapse + ' ' + typeof messagingFacade"));

            // synapse exists as an object before this call, but its functions and its initialized
            // flag are checked only after the facade's Initialize runs.
            await _page.ExecuteScript("messagingFacade.Initialize()");

            Assert.Equal("function function function function", await Evaluate(
                "[typeof synapse.populate, typeof synapse.configure, typeof synapse.getMetadataXml, typeof synapse.Subject].join(' ')"));
            Assert.Contains("Demo.Apps", await Evaluate("synapse.getMetadataXml()"));
            Assert.Equal(true, await _page.EvaluateScript("synapse.initialized"));
        }

        [Fact]
        public async Task A_configured_page_context_gets_proxies_for_its_imports_and_the_answer_to_its_request()
        {
            var answered = new TaskCompletionSource<string>();
            await _bridge.Initialize();
            // report lets the script hand a string back to the test across the engine boundary.
            _page.Engine.SetValue("report", new Action<string>(x => answered.TrySetResult(x)));

            await _page.ExecuteScript(@"
                messagingFacade.Initialize();
                var context = synapse.configure({ name: 'Demo.Apps.Caller', version: 1 });
                context.configuration.subscribe({ onError: function (error) {
                    report(Object.keys(context.proxies).sort().join() + ' ' + (synapse.contexts[context.id] === context));
                } });");

            // onError fires once the configuration fails. By then the proxies for the two imports
            // already exist, and synapse.contexts holds the context under its own id.
            Assert.True(answered.Task.Wait(TimeSpan.FromSeconds(20)), "The page's Configure request got no answer");
            Assert.Equal("Demo.Apps.Echo,Demo.Apps.Ticks true", answered.Task.Result);
        }
    }
}

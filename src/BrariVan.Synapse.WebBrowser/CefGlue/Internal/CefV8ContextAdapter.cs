/*
 * Wraps one CEF V8 context so code on any thread can expose .NET objects and factory functions to
 * JavaScript and run scripts in it. Each public operation is queued onto the renderer thread
 * through ChromiumTask.Run. Inside that callback it checks for disposal first. The script and
 * registration calls then enter the V8 context for the duration of their work. Disposal is marked
 * only by clearing the context reference, so later calls log a warning and do nothing, or yield
 * null for evaluation. Bound-object handlers are kept until disposal, which disposes each of them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal
{
    internal sealed class CefV8ContextAdapter : IJsContext, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CefV8ContextAdapter));

        /// <summary>
        /// Null after disposal. This null check is the only disposed flag, and it is read and
        /// written inside renderer-thread callbacks.
        /// </summary>
        private CefV8Context _cefContext;
        /// <summary>
        /// Built as "browserId:frameId", so browser 3 and frame 7 give "3:7". It is used only to
        /// tag log messages.
        /// </summary>
        private readonly string _contextName;
        /// <summary>
        /// Handlers are kept here so Dispose can release them. The concurrent bag allows Add and
        /// TryTake without extra locking.
        /// </summary>
        private readonly ConcurrentBag<JsBoundObjectHandler> _boundObjects = new ConcurrentBag<JsBoundObjectHandler>();

        public CefV8ContextAdapter(CefV8Context cefContext)
        {
            _cefContext = cefContext;
            _contextName = $"{cefContext.GetBrowser().Identifier}:{cefContext.GetFrame().Identifier}";
        }

        public Task RegisterJsObject(string name, object objectToBind)
        {
            return ChromiumTask.Run(CefThreadId.Renderer, "Register JS object", () =>
            {
                if (CheckDisposed())
                {
                    return;
                }

                Log.DebugFormat("Context {0} Registering JS object {1} of type {2}", _contextName, name, objectToBind.GetType().Name);

                using (EnterContext())
                {
                    var global = _cefContext.GetGlobal();
                    // The object starts empty and is attached to the global before its handler is
                    // created, so the handler gets the same instance that scripts see under name.
                    // Registering the same name again replaces the global property, but the
                    // earlier handler stays in the bag until disposal.
                    var jsObject = CefV8Value.CreateObject(null, null);
                    global.SetValue(name, jsObject, CefV8PropertyAttribute.None);

                    var boundObject = new JsBoundObjectHandler(name, objectToBind, jsObject);

                    boundObject.Initialize();

                    _boundObjects.Add(boundObject);
                }
            });
        }

        public Task RegisterJsObjectFactory(string name, Func<object> objectFactory)
        {
            return ChromiumTask.Run(CefThreadId.Renderer, "Register JS object factory", () =>
            {
                if (CheckDisposed())
                {
                    return;
                }

                Log.DebugFormat("Context {0} Registering JS object factory {1}", _contextName, name);

                using (EnterContext())
                {
                    // For "app.tools.create" the loop walks global, then app, then tools, creating
                    // any missing object on the way, and then sets the function create on tools. A
                    // name without a dot puts the function directly on the global.
                    var objectFullName = name.Split('.');
                    var currentScope = _cefContext.GetGlobal();

                    for (var index = 0; index < objectFullName.Length - 1; index++)
                    {
                        var objectName = objectFullName[index];

                        if (!currentScope.HasValue(objectName))
                        {
                            var newScope = CefV8Value.CreateObject(null, null);
                            currentScope.SetValue(objectName, newScope, CefV8PropertyAttribute.None);
                            currentScope = newScope;
                            continue;
                        }

                        // An existing property is reused as it is, whatever its type.
                        currentScope = currentScope.GetValue(objectName);
                    }

                    var shortName = objectFullName.Last();
                    // Each JavaScript call of this function is served by an ObjectFactoryV8Handler
                    // built from shortName and the factory.
                    var factoryName = CefV8Value.CreateFunction(shortName, new ObjectFactoryV8Handler(shortName, objectFactory));

                    currentScope.SetValue(shortName, factoryName, CefV8PropertyAttribute.None);
                }
            });
        }

        public Task ExecuteScript(string script)
        {
            return ChromiumTask.Run(CefThreadId.Renderer, "Execute Script", () =>
            {
                if (CheckDisposed())
                {
                    return;
                }

                Log.Trace(f => f("Context {0} Executing JS:\n{1}", _contextName, script.TruncateLongString(500)));

                using (EnterContext())
                {
                    // A failed evaluation faults the returned task with an
                    // InvalidOperationException carrying the V8 message and the first 100
                    // characters of the script. The evaluated result is not used.
                    if (!_cefContext.TryEval(script, null, 0, out var result, out var exception))
                    {
                        throw new InvalidOperationException($"Context {_contextName} Exception while executing javascript: {exception?.Message}\n{script.TruncateLongString(100)}");
                    }
                }
            });
        }

        public Task<object> EvaluateScript(string script)
        {
            return ChromiumTask.Run<object>(CefThreadId.Renderer, "Evaluate Script", () =>
            {
                if (CheckDisposed())
                {
                    return null;
                }

                Log.Trace(f => f("Context {0} Evaluating JS:\n{1}", _contextName, script.TruncateLongString(500)));

                using (EnterContext())
                {
                    if (!_cefContext.TryEval(script, null, 0, out var result, out var exception))
                    {
                        throw new InvalidOperationException($"Context {_contextName} Exception while evaluating javascript: {exception?.Message}\n{script.TruncateLongString(100)}");
                    }

                    // Undefined, null, and values that no type mapping accepts all come back as
                    // null.
                    return result.ToNativeValue();
                }
            });
        }

        public void Dispose()
        {
            // Blocks the caller until the renderer-thread callback finishes, so every handler is
            // released before Dispose returns. A second Dispose only logs the disposed warning.
            ChromiumTask.Run(CefThreadId.Renderer, "Disposing", () =>
            {
                if (CheckDisposed())
                {
                    return;
                }

                Log.InfoFormat("Context {0} Disposing", _contextName);

                while (_boundObjects.TryTake(out var boundObject))
                {
                    boundObject.Dispose();
                }

                _cefContext = null;
                Log.InfoFormat("Context {0} Disposed", _contextName);
            }).GetAwaiter().GetResult();
        }

        private IDisposable EnterContext()
        {
            // Exit runs only when Enter succeeded, which keeps enter and exit paired. Callers wrap
            // this in using, so the exit also happens when the work throws.
            var entered = _cefContext.Enter();

            return new Disposable(() =>
            {
                if (entered)
                {
                    _cefContext.Exit();
                }
            });
        }

        /// <summary>
        /// Returns true and logs a warning once the context is gone, and each caller then returns
        /// early.
        /// </summary>
        private bool CheckDisposed()
        {
            if (_cefContext != null)
            {
                return false;
            }

            Log.WarnFormat("Context {0} Trying to access disposed Cef V8 context", _contextName);
            return true;
        }

        /// <summary>
        /// Runs the given action on each Dispose call, which lets EnterContext be used in a using
        /// statement.
        /// </summary>
        private class Disposable : IDisposable
        {
            private readonly Action _action;

            public Disposable(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action();
            }
        }
    }
}

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BrariVan.Toolbar.Foundation.Configuration;

namespace BrariVan.Tests.Foundation
{
    /// <summary>
    /// Command-line arguments for a test: the named switches are on; every other member gives its
    /// type's default.
    /// </summary>
    internal sealed class CommandLineSwitches : RealProxy
    {
        private readonly string[] _switches;

        private CommandLineSwitches(string[] switches) : base(typeof(ICommandLineArguments))
        {
            _switches = switches;
        }

        public static ICommandLineArguments On(params string[] switches)
        {
            return (ICommandLineArguments)new CommandLineSwitches(switches).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var returnType = ((MethodInfo)call.MethodBase).ReturnType;
            object value = null;
            if (returnType == typeof(bool))
            {
                // For a property getter the name is matched without its "get_" part. The match is
                // exact and case-sensitive, since Contains uses the default string comparison.
                value = _switches.Contains(call.MethodName.Replace("get_", ""));
            }
            else if (returnType.IsValueType && returnType != typeof(void))
            {
                value = Activator.CreateInstance(returnType);
            }

            // Returns no out arguments, only the value.
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}

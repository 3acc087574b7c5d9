/*
 * Turns a proxy type into the action description the client needs. It finds the type's
 * IActionProxy<,> or IStreamingActionProxy<,> form, maps both generic arguments to message
 * references, and reads the optional Action and Timeout attributes. Results are cached for each
 * type.
 */
namespace BrariVan.Synapse.Client.Internal
{
using System;
using System.Collections.Concurrent;
using System.Linq;

internal sealed class ActionTypeMapper : IActionTypeMapper
{
    private readonly IMessageTypeMapper _messageTypeMapper;
    private readonly ConcurrentDictionary<Type, ActionInfo> _cache = new ConcurrentDictionary<Type, ActionInfo>();

    public ActionTypeMapper(IMessageTypeMapper messageTypeMapper)
    {
        this._messageTypeMapper = messageTypeMapper;
    }

    public ActionInfo Map(Type actionType)
    {
        // ConcurrentDictionary.GetOrAdd may run the factory more than once when threads race on
        // the same new type, but only one result is stored.
        return this._cache.GetOrAdd(actionType, this.GetActionInfoFromType);
    }

    private ActionInfo GetActionInfoFromType(Type actionType)
    {
        // The type itself is tested first, so a closed IActionProxy<X,Y> maps directly. Otherwise
        // the first matching interface in GetInterfaces order is used, and that order decides
        // which one wins if both kinds are implemented.
        Type actionInterface = new[] { actionType }.Concat(actionType.GetInterfaces())
                                                   .FirstOrDefault(
                                                       x =>
                                                       x.IsGenericType && (x.GetGenericTypeDefinition() == typeof(IActionProxy<,>) ||
                                                                           x.GetGenericTypeDefinition() == typeof(IStreamingActionProxy<,>)));
        if (actionInterface == null)
        {
            throw new NotSupportedException($"Cannot map type {actionType} to Synapse action.");
        }

        // Argument 0 is the input message type and argument 1 is the output message type.
        var actionTypeArguments = actionInterface.GetGenericArguments();
        var inputMessageReference = this._messageTypeMapper.Map(actionTypeArguments[0]);
        var outputMessageReference = this._messageTypeMapper.Map(actionTypeArguments[1]);

        var actionAttribute = actionType.GetCustomAttributes(typeof(ActionAttribute), true).OfType<ActionAttribute>().FirstOrDefault();
        // Without the attribute the action reference is null. Inherited attributes count because
        // the lookup passes true.
        ActionReference actionReference = actionAttribute != null ? new ActionReference(actionAttribute.Name) : null;

        var timeoutAttribute = actionType.GetCustomAttributes(typeof(TimeoutAttribute), true).OfType<TimeoutAttribute>().FirstOrDefault();
        TimeSpan? timeout = timeoutAttribute?.Value;

        // An IActionProxy<,> match gives RequestResponse, and an IStreamingActionProxy<,> match
        // gives RequestStreaming.
        return new ActionInfo(
            actionReference,
            inputMessageReference,
            outputMessageReference,
            timeout,
            actionInterface.GetGenericTypeDefinition() == typeof(IActionProxy<,>) ? ActionKind.RequestResponse : ActionKind.RequestStreaming);
    }
}
}

/*
 * Event dispatch: Publish calls, on every live subscriber, its public HandleEvent method whose
 * parameter is exactly the event's type. Destroyed Unity objects are dropped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public static class NotificationSystem
{
    /// <summary>
    /// Only destroyed UnityEngine.Object subscribers are ever dropped, and only during Publish.
    /// </summary>
    private static List<object> _subscribers = new List<object>();
    /// <summary>
    /// Handler cache keyed by (subscriber type, event type); a null entry records that no handler
    /// exists, so reflection is not repeated.
    /// </summary>
    private static Dictionary<(Type, Type), MethodInfo> _handlers = new Dictionary<(Type, Type), MethodInfo>();

    public static void Subscribe(object p_subscriber)
    {
        if (!_subscribers.Contains(p_subscriber))
        {
            _subscribers.Add(p_subscriber);
        }
    }

    public static void Publish(object p_event)
    {
        Type l_eventType = p_event.GetType();
        // Iterates a copy so that handlers may subscribe, and dead entries be removed, during the
        // loop.
        foreach (object l_subscriber in _subscribers.ToArray())
        {
            if (l_subscriber is UnityEngine.Object l_object && l_object == null)
            {
                _subscribers.Remove(l_subscriber);
                continue;
            }
            (Type, Type) l_key = (l_subscriber.GetType(), l_eventType);
            if (!_handlers.TryGetValue(l_key, out MethodInfo l_method))
            {
                // ExactBinding means a HandleEvent taking a base type or interface of the event is
                // not matched.
                l_method = l_key.Item1.GetMethod("HandleEvent", BindingFlags.Public | BindingFlags.Instance | BindingFlags.ExactBinding, null, new[] { l_eventType }, null);
                _handlers[l_key] = l_method;
            }
            // DoNotWrapExceptions lets a handler's exception surface as itself, which also stops
            // delivery to the remaining subscribers.
            l_method?.Invoke(l_subscriber, BindingFlags.DoNotWrapExceptions, null, new[] { p_event }, null);
        }
    }
}

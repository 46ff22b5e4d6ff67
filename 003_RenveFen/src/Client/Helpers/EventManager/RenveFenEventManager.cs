using System;
using System.Collections.Generic;
using RenveFen.Data.Enumerations;

namespace RenveFen.Client.Helpers.EventManager
{

    /// <summary>
    /// Handlers are kept per exact event type, so publishing a derived event never reaches
    /// subscribers of its base type. The shared dictionary has no locking, so all calls need to
    /// come from one thread.
    /// </summary>
    public static class RenveFenEventManager
    {
        // Dictionary to hold event handlers
        // The key is the event type (T), and the value is a list of delegates for that type
        // Each delegate is an action that takes an argument of type T
        // This allows for type-safe event handling
        private static readonly Dictionary<Type, List<Delegate>> eventHandlers = new Dictionary<Type, List<Delegate>>();

        // Method to subscribe to an event
        public static void Subscribe<T>(Action<T> handler) where T : IRenveFenEvent
        {
            Type type = typeof(T);

            // Add the handler to the list for the specific event type
            if (!eventHandlers.ContainsKey(type))
            {
                eventHandlers[type] = new List<Delegate>();
            }

            // Nothing stops a handler from being added twice. If it is, each publish calls it
            // twice, and one unsubscribe removes only one copy.
            eventHandlers[type].Add(handler);
        }

        // Method to unsubscribe from an event
        public static void Unsubscribe<T>(Action<T> handler) where T : IRenveFenEvent
        {
            Type type = typeof(T);

            if (eventHandlers.ContainsKey(type))
            {
                // Delegates are matched by equality, so the same method on the same target
                // unsubscribes even when it comes from a different delegate instance.
                eventHandlers[type].Remove(handler);

                // Clean up the dictionary if no handlers are left
                if (eventHandlers[type].Count == 0)
                {
                    // Once the last handler is gone the key is dropped, so the presence of a key
                    // always means there is at least one handler.
                    eventHandlers.Remove(type);
                }
            }
        }

        // Method to publish an event to all of its subscribers
        public static void Publish<T>(T commandOrEvent) where T : IRenveFenEvent
        {
            // The type comes from the generic argument, not the runtime object, so a value passed
            // as a base or interface type reaches that type's subscribers only.
            Type commandOrEventType = typeof(T);

            // If there are handlers for this event type, invoke them
            if (eventHandlers.ContainsKey(commandOrEventType))
            {
                // This iterates a snapshot of the list, so a handler that subscribes or unsubscribes
                // for the same type during publish does not disturb the loop.
                foreach (var handler in eventHandlers[commandOrEventType].ToArray())
                {
                    // Cast to Action<T> and invoke it
                    (handler as Action<T>)?.Invoke(commandOrEvent);
                }
            }
        }
    }

    public static class RenveFenEvents
    {
        // Event Classes

        public class ActiveAuthenticationProvidersChangedEvent : IRenveFenEvent
        {
            public List<AuthenticationProviders> ActivatedAuthenticationProviders { get; set; } = new List<AuthenticationProviders>();
        }

        public class AuthenticationProviderLinkedEvent : IRenveFenEvent
        {
            public AuthenticationProviders ActhenticationProviderLinked { get; set; }
        }

        public class AuthenticationProviderUnlinkedEvent : IRenveFenEvent
        {
            public List<AuthenticationProviders> UnlinkedAuthenticationProviders { get; set; } = new List<AuthenticationProviders>();
        }
    }
}

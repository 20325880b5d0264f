/*
 * Holds one shared registry from event names to handler lists: AddEvent appends, RemoveEvent takes
 * a handler out, and DispatchEvent calls the handlers listed under a CEvent's name in the order
 * they were added, passing its args.
 */
using System;
using System.Collections.Generic;

namespace calvadorGame
{
    /// <summary>
    /// The game's event hub: handlers are added under an event name and called with the event's arguments.
    /// </summary>
    public class Facade
    {
        public static readonly Facade instance = new Facade();

        readonly Dictionary<string, List<Func<object[], bool>>> handlers = new Dictionary<string, List<Func<object[], bool>>>();

        public void AddEvent(string name, Func<object[], bool> handler)
        {
            List<Func<object[], bool>> list;
            // The first handler for a name creates its list; adding the same handler twice lists
            // it twice, so it runs twice per dispatch.
            if (!handlers.TryGetValue(name, out list))
            {
                list = new List<Func<object[], bool>>();
                handlers.Add(name, list);
            }
            list.Add(handler);
        }

        public void RemoveEvent(string name, Func<object[], bool> handler)
        {
            List<Func<object[], bool>> list;
            if (handlers.TryGetValue(name, out list))
            {
                // Removes only the first matching entry; an emptied list stays in the dictionary.
                list.Remove(handler);
            }
        }

        public void DispatchEvent(CEvent e)
        {
            List<Func<object[], bool>> list;
            if (handlers.TryGetValue(e.name, out list))
            {
                // Runs over a copy, so a handler may add or remove handlers without breaking the
                // loop; such changes take effect from the next dispatch. Each handler's bool
                // result is ignored, and an exception from one skips the rest.
                foreach (Func<object[], bool> handler in list.ToArray())
                {
                    handler(e.args);
                }
            }
        }
    }

    public class CEvent
    {
        public readonly string name;
        public readonly object[] args;

        public CEvent(string name, params object[] args)
        {
            this.name = name;
            this.args = args;
        }
    }
}

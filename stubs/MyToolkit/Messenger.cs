// Stand-in for the Messenger of the MyToolkit package, which no registry here serves. It holds
// only the members that USBCreator calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyToolkit.Messaging
{
    /// <summary>
    /// Passes messages to the actions registered for their type.
    /// </summary>
    public class Messenger
    {
        private static readonly Messenger mDefault = new Messenger();
        private readonly List<Tuple<object, Type, Delegate>> mRegistrations = new List<Tuple<object, Type, Delegate>>();

        public static Messenger Default
        {
            get { return mDefault; }
        }

        public void Register<T>(object receiver, Action<T> action)
        {
            lock (mRegistrations)
            {
                mRegistrations.Add(Tuple.Create(receiver, typeof(T), (Delegate)action));
            }
        }

        public void Deregister<T>(object receiver)
        {
            lock (mRegistrations)
            {
                mRegistrations.RemoveAll(registration => registration.Item1 == receiver && registration.Item2 == typeof(T));
            }
        }

        /// <summary>
        /// Calls the actions registered when the send began. A receiver that registers while the
        /// message is passed on does not get it.
        /// </summary>
        public void Send<T>(T message)
        {
            List<Action<T>> actions;
            lock (mRegistrations)
            {
                actions = mRegistrations
                    .Where(registration => registration.Item2 == typeof(T))
                    .Select(registration => (Action<T>)registration.Item3)
                    .ToList();
            }

            foreach (Action<T> action in actions)
            {
                action(message);
            }
        }
    }
}

/*
 * Maps each SignalR connection ID to a caller key of type T in a concurrent dictionary; adding an
 * existing ID replaces its key.
 */
using System.Collections.Concurrent;

namespace ClinicInTheClouds.Hubs
{
    public class SignalRConnectionManager<T>
    {
        readonly ConcurrentDictionary<string, T> _connections = new ConcurrentDictionary<string, T>();

        public void Add(T key, string connectionId)
        {
            _connections[connectionId] = key;
        }

        public void Remove(T key, string connectionId)
        {
            _connections.TryRemove(connectionId, out _);
        }
    }
}

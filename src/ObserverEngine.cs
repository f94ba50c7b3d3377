using System.Collections.Generic;

/// <summary>
/// Message bus of the game: listeners register on a channel by name, and a message sent on that
/// channel reaches each of them once, in the order they registered. Reach it through
/// SingletonTemplate&lt;ObserverEngine&gt;.instance.
/// </summary>
public class ObserverEngine : SingletonTemplate<ObserverEngine>
{
    public interface ObserverListener
    {
        void Receive(ObserverMessage message);
    }

    /// <summary>
    /// A message names what happened in key; data carries its values in numbered slots (each
    /// sender and receiver agree on the slot numbers).
    /// </summary>
    public class ObserverMessage
    {
        public string key;
        public Dictionary<int, object> data = new Dictionary<int, object>();

        public ObserverMessage(string _key)
        {
            key = _key;
        }
    }

    private Dictionary<string, List<ObserverListener>> channels = new Dictionary<string, List<ObserverListener>>();

    /// <summary>
    /// Registering the same listener twice on a channel keeps one registration, so it still gets
    /// each message once.
    /// </summary>
    public void AddListener(string channel, ObserverListener listener)
    {
        if (!channels.TryGetValue(channel, out List<ObserverListener> listeners))
        {
            listeners = new List<ObserverListener>();
            channels.Add(channel, listeners);
        }
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
        }
    }

    /// <summary>
    /// Delivers the message to the channel's listeners. A listener that is a destroyed engine
    /// object (its scene was unloaded) is dropped instead; listeners added while the message is
    /// delivered get the next one.
    /// </summary>
    public void SendGameMessage(string channel, ObserverMessage message)
    {
        if (!channels.TryGetValue(channel, out List<ObserverListener> listeners))
        {
            return;
        }
        foreach (ObserverListener listener in listeners.ToArray())
        {
            if (listener is UnityEngine.Object engineObject && engineObject == null)
            {
                listeners.Remove(listener);
                continue;
            }
            listener.Receive(message);
        }
    }
}

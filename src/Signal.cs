/*
 * Typed UnityEvent subclasses with overloads that let one event forward its calls to another.
 */
using UnityEngine.Events;

public class SignalPlayer : Signal<Player> {
}

public class SignalPlayerShort : Signal<PlayerShort> {
}

public class SignalSocialFriend : Signal<SocialFriend> {
}

public class Signal<T> : UnityEvent<T> {
    /// <summary>
    /// Registers the other event's Invoke, so firing this one also fires the other with the same
    /// argument.
    /// </summary>
    public void AddListener(Signal<T> other) {
        this.AddListener(other.Invoke);
    }
}

public class SignalVoid : UnityEvent {
    public void AddListener(SignalVoid other) {
        this.AddListener(other.Invoke);
    }
}

public class SignalInt : UnityEvent<int> {
}

public static class ExtendUnityEvent {
    public static void AddListener(UnityEvent from, UnityEvent to) {
        from.AddListener(to.Invoke);
    }
}

using UnityEngine.Events;

public class SignalPlayer : Signal<Player> {
}

public class SignalPlayerShort : Signal<PlayerShort> {
}

public class SignalSocialFriend : Signal<SocialFriend> {
}

public class Signal<T> : UnityEvent<T> {
    public void AddListener(Signal<T> other) {
        this.AddListener(other.Invoke);
    }
}

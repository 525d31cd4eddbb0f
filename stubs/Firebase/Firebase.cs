// Stand-in for the Firebase Unity SDK (Firebase.App, Firebase.Analytics, Firebase.Messaging), written for
// this project's callers (Launcher.cs, Statistics2_Firebase.cs): the calls are accepted and the analytics
// events kept in memory. Messaging gives the app its registration token (one a run) as soon as it
// listens for it, as the SDK does once set up; no push service exists here, so no message ever arrives.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventLevelUp = "level_up";
        public const string ParameterLevel = "level";

        // Every logged event with its parameters, in order; tests may read it.
        public static readonly List<KeyValuePair<string, Parameter[]>> Events = new List<KeyValuePair<string, Parameter[]>>();
        public static string UserId { get; private set; }

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            lock (Events)
                Events.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From { get; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }

        internal TokenReceivedEventArgs(string token)
        {
            Token = token;
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        static readonly string token = Guid.NewGuid().ToString("N");

        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add => value?.Invoke(null, new TokenReceivedEventArgs(token));
            remove { }
        }
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}

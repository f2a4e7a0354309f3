// Stand-in for Android.Content.BroadcastReceiver, BroadcastReceiverAttribute, IntentFilter, Context.RegisterReceiver
// and UnregisterReceiver, and the Intent's action and extras (Mono.Android): a broadcast reaches each receiver
// registered with a filter that has its action.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    public class IntentFilter
    {
        internal readonly string action;

        public IntentFilter(string action)
        {
            this.action = action;
        }
    }

    public partial class Intent
    {
        internal readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public object GetParcelableExtra(string name)
        {
            return extras.TryGetValue(name, out object value) ? value : null;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            return extras.TryGetValue(name, out object value) && value is bool ? (bool)value : defaultValue;
        }
    }

    public partial class Context
    {
        private static readonly List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> receivers = new List<(Context, BroadcastReceiver, IntentFilter)>();

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
                receivers.Add((this, receiver, filter));
            // This stub always returns null; Android returns a sticky intent that matches the
            // filter.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
                receivers.RemoveAll(registered => registered.receiver == receiver);
        }

        /// <summary>
        /// What the system does with a broadcast.
        /// </summary>
        internal static void sendBroadcast(Intent intent)
        {
            List<(Context context, BroadcastReceiver receiver, IntentFilter filter)> matching;
            lock (receivers)
                matching = receivers.FindAll(registered => registered.filter.action == intent.Action);
            foreach (var registered in matching)
            {
                registered.receiver.OnReceive(registered.context, intent);
            }
        }
    }
}

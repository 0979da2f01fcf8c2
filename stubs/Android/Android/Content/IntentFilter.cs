// Stand-in for Mono.Android's Android.Content.IntentFilter: the actions a receiver listens for.
using System.Collections.Generic;

namespace Android.Content
{
    public class IntentFilter
    {
        private readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            AddAction(action);
        }

        public void AddAction(string action)
        {
            // Duplicates are kept; Android adds each action once.
            _actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return _actions.Contains(action);
        }
    }
}

// Stand-in for Mono.Android's Android.Content.Intent: an action with named extras.
using System.Collections.Generic;
using Android.OS;

namespace Android.Content
{
    public class Intent
    {
        private readonly Dictionary<string, IParcelable> _extras = new Dictionary<string, IParcelable>();

        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; set; }

        public Intent PutExtra(string name, IParcelable value)
        {
            // This stores the reference; Android parcels broadcast extras, so receivers get
            // copies.
            _extras[name] = value;
            return this;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            IParcelable value;
            return _extras.TryGetValue(name, out value) ? value : null;
        }
    }
}

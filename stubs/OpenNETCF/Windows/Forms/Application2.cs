// Stand-in for OpenNETCF.Windows.Forms.Application2: message filters over the WinForms message loop, and DoEvents.
using System.Collections.Generic;
using Message = Microsoft.WindowsCE.Forms.Message;

namespace OpenNETCF.Windows.Forms
{
    public interface IMessageFilter
    {
        /// <summary>
        /// Returns true to keep the message from being dispatched.
        /// </summary>
        bool PreFilterMessage(ref Message m);
    }

    public static class Application2
    {
        private static readonly Dictionary<IMessageFilter, Filter> _filters = new Dictionary<IMessageFilter, Filter>();

        public static void AddMessageFilter(IMessageFilter filter)
        {
            var adapter = new Filter(filter);
            _filters[filter] = adapter;
            System.Windows.Forms.Application.AddMessageFilter(adapter);
        }

        public static void RemoveMessageFilter(IMessageFilter filter)
        {
            Filter adapter;
            if (_filters.TryGetValue(filter, out adapter))
            {
                _filters.Remove(filter);
                System.Windows.Forms.Application.RemoveMessageFilter(adapter);
            }
        }

        /// <summary>
        /// Handles the messages waiting in the queue, passing each through the filters first.
        /// </summary>
        public static void DoEvents()
        {
            System.Windows.Forms.Application.DoEvents();
        }

        private class Filter : System.Windows.Forms.IMessageFilter
        {
            private readonly IMessageFilter _filter;

            public Filter(IMessageFilter filter)
            {
                _filter = filter;
            }

            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                var message = new Message { Msg = m.Msg };
                return _filter.PreFilterMessage(ref message);
            }
        }
    }
}

// Stand-in for the collection coclasses of the receiver library (satellite details, RTC corrections).
using System.Collections;
using System.Collections.Generic;

namespace Interop.ActiveGNSS
{
    public class SVDetailCollection : ISVDetailCollection
    {
        private readonly List<SVDetails> _items = new List<SVDetails>();

        public int Count { get { return _items.Count; } }
        public SVDetails this[int Index] { get { return _items[Index]; } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public void Add(SVDetails pVal) { _items.Add(pVal); }
        public void Remove(int Index) { _items.RemoveAt(Index); }
        public void RemoveAll() { _items.Clear(); }
    }

    public class RTCCorrectionCollection : IRTCCorrectionCollection
    {
        private readonly List<RTCCorrectionEntry> _items = new List<RTCCorrectionEntry>();

        public int Count { get { return _items.Count; } }
        public RTCCorrectionEntry this[int Index] { get { return _items[Index]; } }
        public IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public void Add(RTCCorrectionEntry pVal) { _items.Add(pVal); }
        public void Remove(int Index) { _items.RemoveAt(Index); }
        public void RemoveAll() { _items.Clear(); }
        public int InUseCount { get; set; }
        public int CorrectedInUseCount { get; set; }
        public double PercentageCorrected { get; set; }
    }
}

// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System.ComponentModel;
using System.Threading;

namespace Knx.Ets.Sdk
{
    /// <summary>
    /// Base of every object of the stand-in's object model. Each object gets an Id that is unique in the
    /// process and never changes.
    /// </summary>
    public class DomObject : INotifyPropertyChanged
    {
        private static int s_nLastNumber;

        /// <summary>
        /// A null _root makes the object its own root (only Root does that). A null _sId draws a new unique id.
        /// </summary>
        protected DomObject(Root _root, string _sId = null)
        {
            RunningNumber = Interlocked.Increment(ref s_nLastNumber);
            Root = _root ?? (Root)this;
            Id = _sId ?? string.Format("{0}-{1}", GetType().Name, RunningNumber);
        }

        public string Id { get; }
        public Root Root { get; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Unique running number of this object; the Puid of the objects that have one.
        /// </summary>
        internal int RunningNumber { get; }
    }
}

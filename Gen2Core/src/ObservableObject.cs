using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Gen2Core
{
    /// <summary>
    /// Base of the view models and state objects: raises PropertyChanged on the calling thread
    /// (no dispatcher; bindings marshal themselves).
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null or empty name tells listeners that every property changed. Without an argument,
        /// the name of the calling property is used.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

using System.ComponentModel;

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
        /// A null or empty name tells listeners that every property changed.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

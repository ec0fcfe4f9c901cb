using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Gen2Core
{
    /// <summary>
    /// A list that tells its listeners when items are added, removed or cleared.
    /// </summary>
    public interface IObservableCollectionEx<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    public class ObservableCollectionEx<T> : ObservableCollection<T>, IObservableCollectionEx<T>
    {
    }
}

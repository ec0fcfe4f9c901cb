/*
 * Explorer tree items expose a display name and raise property changes; parent items also refresh
 * themselves from a RuntimeContext.
 */
using System.ComponentModel;
using ProtocolEditor;

namespace Gen2Controller
{
	public interface IInstrumentExplorerItem : INotifyPropertyChanged
	{
		string DisplayName
		{
			get;
		}
	}

    public interface IInstrumentExplorerParentItem : IInstrumentExplorerItem, INotifyPropertyChanged
    {
        void UpdateFromRuntimeContext(RuntimeContext context);
    }
}

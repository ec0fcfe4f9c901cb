using System;
using System.ComponentModel;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Change notices of the protocol model's parts; the handlers are not saved with them.
	/// </summary>
	[Serializable]
	public abstract class C1ProtocolNotifier : INotifyPropertyChanged
	{
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}

using System;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// What the versions, scripts, steps and reagents of a protocol share: a name that lists
	/// show, and change notices.
	/// </summary>
	[Serializable]
	public abstract class C1ProtocolNamedItem : C1ProtocolNotifier
	{
		protected string name = string.Empty;

		public string Name
		{
			get { return name; }
			set { name = value; OnPropertyChanged("Name"); }
		}

		/// <summary>
		/// The name, as lists show it.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}

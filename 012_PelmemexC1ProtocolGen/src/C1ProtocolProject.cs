using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// A protocol project: the versions of one protocol. Saved whole with BinaryFormatter.
	/// </summary>
	[Serializable]
	public class C1ProtocolProject : C1ProtocolNotifier
	{
		private List<C1ProtocolVersion> versions = new List<C1ProtocolVersion>();

		public C1ProtocolProject()
		{
		}

		public C1ProtocolVersion[] Versions
		{
			get { return versions.ToArray(); }
		}

		/// <summary>
		/// The latest version.
		/// </summary>
		public C1ProtocolVersion CurrentVersion
		{
			get { return versions.LastOrDefault(); }
		}

		public void AddVersion(C1ProtocolVersion version)
		{
			versions.Add(version);
			OnPropertyChanged("Versions");
		}

		public void ReplaceVersion(C1ProtocolVersion oldVersion, C1ProtocolVersion newVersion)
		{
			int index = versions.IndexOf(oldVersion);
			if (index < 0)
			{
				versions.Add(newVersion);
			}
			else
			{
				versions[index] = newVersion;
			}
			OnPropertyChanged("Versions");
		}

		/// <summary>
		/// Fix-up after loading: restores the back references and gives versions without a chip
		/// family the default one.
		/// </summary>
		public void Deserialize(string defaultChipFamily)
		{
			foreach (C1ProtocolVersion version in versions)
			{
				if (string.IsNullOrWhiteSpace(version.ChipFamily))
				{
					version.ChipFamily = defaultChipFamily;
				}
				version.RestoreLinks();
			}
		}
	}
}

/*
 * Editor contract: build into a host control, load document data, update, apply and save, with
 * optional font resizing.
 */
using System.Windows.Controls;

namespace Gen2Controller
{
	public interface IDocumentEditor
	{
        bool IsDocumentWindowHosted { get; }
		void Create(ContentControl host);
		void Load(DocumentData data);
		void Update();
		void Apply();
		void Save();

		bool CanChangeFont { get; }
		void IncreaseFontSize();
		void DecreaseFontSize();
	}
}

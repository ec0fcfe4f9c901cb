/*
 * Hosts a data-acquisition editor control in a content control and fills its graph with a
 * document's items. Create must run before Load, because Load uses the graph that Create takes
 * from the control. The control is built once and reused by later Create calls.
 */
using Direct2D;
using Gen2UI;
using System.Windows.Controls;

namespace Gen2Controller
{
    public class DataAcquisitionDocumentEditor : IDataAcquisitionDocumentEditor, IDocumentEditor
    {
        Gen2Graph graph;
        DataAcquisitionEditorControl editor;
        DataAcquisitionDocumentData data;
        
        public bool IsDocumentWindowHosted { get { return true; } }

        public void Create(ContentControl host)
        {
            if (editor == null)
            {
                editor = new DataAcquisitionEditorControl();
            }

            host.Content = editor;

            graph = editor.Graph;
        }

        public void Load(DocumentData dataDoc)
        {
            // A document of another type makes this null, and the next line then throws
            // NullReferenceException.
            data = dataDoc as DataAcquisitionDocumentData;

            // Items are added without clearing the graph, so calling Load again adds them a second
            // time.
            if (data.DataContainer.FloatDataItems != null)
            {
                foreach (var item in data.DataContainer.FloatDataItems)
                {
                    graph.GraphItems.Add(item);
                }
            }

            if (data.DataContainer.MultiFloatDataItems != null)
            {
                foreach (var item in data.DataContainer.MultiFloatDataItems)
                {
                    graph.GraphItems.Add(item);
                }
            }

            graph.TriggerUpdate();
        }

        public void Update()
        {
            if (graph != null)
            {
                graph.TriggerUpdate();
            }
        }

        public void Apply() { }
        public void Save() { }

        #region Font
        public bool CanChangeFont { get { return false; } }
        public void IncreaseFontSize() { }
        public void DecreaseFontSize() { }
        #endregion
    }
}

/*
 * Supplies WPF editors for text and script documents, plus a converter for document titles. The
 * base class owns one TextBox. Load and Update copy a document's content into it through the
 * subclass's GetContent, edits flag the document for saving, and Apply or Save copy the text back
 * through SetContent. Create must run before Load, Update, the font methods or SetReadOnlyMode,
 * since they all use the text box it makes.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Gen2Controller
{
    /// <summary>
    /// Adds no members; it only marks a kind of editor.
    /// </summary>
    public interface ITextDocumentEditor : IDocumentEditor
    {
    }

    public interface IDataAcquisitionDocumentEditor : IDocumentEditor
    {
    }

    /// <summary>
    /// Plain text editor shared by text and script documents: a monospaced TextBox. Edits mark the
    /// document as needing saving; Apply copies the text back into the document.
    /// </summary>
    public abstract class PlainTextDocumentEditorBase : IDocumentEditor
    {
        protected TextBox textBox;
        /// <summary>
        /// Null until Load; while it is null, Update and Apply do nothing and edits mark nothing.
        /// </summary>
        protected DocumentData data;

        public bool IsDocumentWindowHosted { get { return true; } }

        public void Create(ContentControl host)
        {
            // Repeat calls reuse the same box, so the TextChanged handler is attached only once
            // and the text carries over to a new host.
            if (textBox == null)
            {
                textBox = new TextBox
                {
                    AcceptsReturn = true,
                    AcceptsTab = true,
                    FontFamily = new FontFamily("Consolas, Courier New"),
                    FontSize = 12,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                };
                // The loading check keeps text set by Load or Update from marking the document as
                // unsaved.
                textBox.TextChanged += (s, e) => { if (data != null && !loading) data.NeedsSaving = true; };
            }
            host.Content = textBox;
        }

        private bool loading;

        public void Load(DocumentData dataDoc)
        {
            data = dataDoc;
            loading = true;
            textBox.Text = GetContent() ?? string.Empty;
            loading = false;
        }

        protected abstract string GetContent();
        protected abstract void SetContent(string content);

        /// <summary>
        /// Reloads from the document, which discards any edits in the box that were not applied.
        /// </summary>
        public void Update()
        {
            if (data != null)
            {
                loading = true;
                textBox.Text = GetContent() ?? string.Empty;
                loading = false;
            }
        }

        public void Apply()
        {
            if (data != null)
                SetContent(textBox.Text);
        }

        public void Save()
        {
            Apply();
        }

        public bool CanChangeFont { get { return true; } }
        /// <summary>
        /// Steps by one point, up to at most 72. DecreaseFontSize stops at 6, so a size of 6 stays
        /// 6.
        /// </summary>
        public void IncreaseFontSize() { textBox.FontSize = Math.Min(72, textBox.FontSize + 1); }
        public void DecreaseFontSize() { textBox.FontSize = Math.Max(6, textBox.FontSize - 1); }
    }

    public class TextDocumentEditor : PlainTextDocumentEditorBase, ITextDocumentEditor
    {
        /// <summary>
        /// The cast throws InvalidCastException if the editor was loaded with anything other than
        /// TextDocumentData.
        /// </summary>
        protected override string GetContent() { return ((TextDocumentData)data).Content; }
        protected override void SetContent(string content) { ((TextDocumentData)data).Content = content; }
    }

    /// <summary>Editor of scripts and script libraries (ScriptDocumentData).</summary>
    public class ScriptDocumentEditor : PlainTextDocumentEditorBase, IScriptDocumentEditor
    {
        protected override string GetContent() { return ((ScriptDocumentData)data).Content; }
        protected override void SetContent(string content) { ((ScriptDocumentData)data).Content = content; }

        /// <summary>A plain text box cannot show white space marks; the setting is kept.</summary>
        public void SetSpaceVisibility(bool state)
        {
            spaceVisible = state;
        }
        private bool spaceVisible;

        public void SetReadOnlyMode()
        {
            textBox.IsReadOnly = true;
        }
    }

    /// <summary>Shows a document's Title (with the unsaved-changes mark).</summary>
    public class DocumentDataToTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DocumentData data = value as DocumentData;
            // A null value or any other type shows an empty title.
            return data == null ? string.Empty : data.Title;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Leaves the bound source unchanged when the target changes.
            return Binding.DoNothing;
        }
    }
}

/*
 * Hosts a protocol editor and its thumbnail view, routing the editor's edit, delete and refresh
 * events to the UIContext's input and operation dialogs. Setting CurrentProtocol resets and sizes
 * the editor, refreshes it, and then attaches the thumbnail to it. After that, each RefreshDone
 * event pushes the protocol to the thumbnail again. Values entered in dialogs are applied back to
 * the slice, segment or protocol control that raised the event. Delete and save set an operation
 * mode on the runtime's PclManager before the operation runs or a dialog opens.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ProtocolEditor;

namespace Gen2Controller
{
  /// <summary>
  /// Interaction logic for ProtocolEditorControl.xaml
  /// </summary>
  public partial class ProtocolEditorControl
  {
    private UIContext ui;
    private Protocol currentProtocol;

    public ProtocolEditorControl(UIContext ui)
    {
      this.InitializeComponent();
      this.ui = ui;
      // XAML bindings resolve against the editor's helper object, not against this control.
      this.DataContext = this.MainProtocolEditor.helper;
      this.MainProtocolEditor.AvailableRampRates = ui.Runtime.RampRatesConfiguration.Rates;
      this.MainProtocolEditor.TextEdit += new EventHandler<ProtocolTextEditEventArgs>(MainProtocolEditor_TextEdit);
      this.MainProtocolEditor.NumEdit += new EventHandler<ProtocolNumEditEventArgs>(MainProtocolEditor_NumEdit);
      this.MainProtocolEditor.DeleteConfirmation += new EventHandler<ProtocolOperateConfirmEventArgs>(MainProtocolEditor_DeleteConfirmation);
      this.MainProtocolEditor.RefreshDone += new EventHandler<ProtocolOperateConfirmEventArgs>(MainProtocolEditor_RefreshDone);
    }

    void MainProtocolEditor_RefreshDone(object sender, ProtocolOperateConfirmEventArgs e)
    {
      // Keeps the thumbnail in step with the editor after each editor refresh.
      this.ProtocolThumbnail.CurrentProtocol = this.CurrentProtocol;        
    }

    void MainProtocolEditor_NumEdit(object sender, ProtocolNumEditEventArgs e)
    {
      if (sender is ProtocolSliceControl)
      {
        // Mode 1 edits the temperature, bounded 0 to 100, and the value is passed on without
        // conversion. Any other mode edits the duration, bounded 1 to 99999 and cast to int.
        var name = e.Mode == 1 ? "Edit Slice Temperature" : "Edit Slice Duration";

        if (e.Mode == 1)
        {
          // The dialog callback is queued through this control's Dispatcher with BeginInvoke, so
          // the change is applied later on the UI thread.
          ui.EditNumber(name, true, e.Number, v => this.Dispatcher.BeginInvoke((Action)delegate { (sender as ProtocolSliceControl).ChangeTemperature(v); }), 0, 100);
        }
        else
        {
          ui.EditNumber(name, false, e.Number, v => this.Dispatcher.BeginInvoke((Action)delegate { (sender as ProtocolSliceControl).ChangeDuration((int)v); }), 1, 99999);
        }
      }

      // This is a separate check rather than an else, so a segment sender is tested even after the
      // slice branch.
      if (sender is ProtocolSegControl)
      {
        ui.EditNumber("Edit Segment Repeats", false, e.Number, v => this.Dispatcher.BeginInvoke((Action)delegate { (sender as ProtocolSegControl).ChangeRepeats((int)v); }), 1, 99999);
      }
    }

    void MainProtocolEditor_TextEdit(object sender, ProtocolTextEditEventArgs e)
    {
      if (sender is ProtocolSliceControl)
      {
        ui.EditText("Edit Slice Name", e.Content, v => this.Dispatcher.BeginInvoke((Action)delegate { (sender as ProtocolSliceControl).ChangeName(v); }));
      }
      else if (sender is ProtocolSegControl)
      {
        ui.EditText("Edit Segment Name", e.Content, v => this.Dispatcher.BeginInvoke((Action)delegate { (sender as ProtocolSegControl).ChangeName(v); }));
      }
      else
      {
        // Any sender that is neither a slice nor a segment control is cast to ProtocolControl and
        // treated as the protocol itself.
        ui.EditText("Edit Protocol Name", e.Content, v => this.Dispatcher.BeginInvoke((Action)delegate { ((ProtocolControl)sender).ChangeName(v); }));
      }
    }

    public Protocol CurrentProtocol
    {
      get
      {
        return this.currentProtocol;
      }
      set
      {
        this.currentProtocol = value;
        this.MainProtocolEditor.CurrentProtocol = value;
        // The editor is reset and given a fixed 200-pixel slice width before it is resized and
        // refreshed.
        this.MainProtocolEditor.Reset();
        this.MainProtocolEditor.IsFixSliceWidth = true;
        this.MainProtocolEditor.FixedSliceWidth = 200;
        // The editor's outer size stays within a fixed budget, with height set by the screen ratio
        // mode. For example, in mode 1 with top and bottom margins of 10 each, the height is 550 -
        // 10 - 10 = 530.
        if (ui.Runtime.HwSettings.ScreenRatioMode == 1)
        {
          this.MainProtocolEditor.Height = 550 - this.MainProtocolEditor.Margin.Bottom - this.MainProtocolEditor.Margin.Top;
        }
        else
        {
          this.MainProtocolEditor.Height = 450 - this.MainProtocolEditor.Margin.Bottom - this.MainProtocolEditor.Margin.Top;
        }
        this.MainProtocolEditor.Width = 1024 - this.MainProtocolEditor.Margin.Left - this.MainProtocolEditor.Margin.Right;
        this.MainProtocolEditor.Refresh();
        // The thumbnail is attached only after the refresh, so it sees the sized editor.
        this.ProtocolThumbnail.AttachProtocolControl(this.MainProtocolEditor);
        this.ProtocolThumbnail.CurrentProtocol = value;
      }
    }

    void MainProtocolEditor_DeleteConfirmation(object sender, ProtocolOperateConfirmEventArgs e)
    {
      // A sender of neither type leaves the existing operation mode unchanged. The segment and
      // slice are still recorded and the dialog is still shown.
      if (sender is ProtocolSegmentInfo)
      {
        this.ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.DeleteSegment;
      }
      else if (sender is ProtocolSliceInfo)
      {
        this.ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.DeleteSlice;
      }
      // The target is stored on PclManager's own current protocol, while the dialog receives this
      // control's protocol.
      this.ui.Runtime.PclManager.CurrentProtocol.CurrentSegment = e.Segment;
      this.ui.Runtime.PclManager.CurrentProtocol.CurrentSlice = e.Slice;
      this.ui.ShowProtocolOperationDialog(this.CurrentProtocol, e);
    }

    private void InsertModeSlider_Click(object sender, RoutedEventArgs e)
    {
      bool? isChecked = this.InsertModeSlider.IsChecked;
      // A null (indeterminate) check state leaves edit mode as it was.
      if (isChecked.HasValue)
      {
        this.MainProtocolEditor.IsEditMode = this.InsertModeSlider.IsChecked.Value;
      }
    }

    private void UndoButton_Click(object sender, RoutedEventArgs e)
    {
      this.MainProtocolEditor.Undo();

    }

    private void RedoButton_Click(object sender, RoutedEventArgs e)
    {
      this.MainProtocolEditor.Redo();
    }
    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
      if (this.CurrentProtocol.IsNewlyCreated)
      {
        // A newly created protocol's file is renamed to its Name plus the protocol extension, and
        // it stays in the same directory.
        this.CurrentProtocol.Filename = Path.Combine(Path.GetDirectoryName(this.CurrentProtocol.Filename), this.CurrentProtocol.Name + FolderManager.ProtocolFileExtenson);
      }
      this.ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.Save;

      // If no file exists at that path, the save runs at once; if one exists, the operation dialog
      // is shown instead.
      if (!File.Exists(this.CurrentProtocol.Filename))
      {
        this.ui.Runtime.OperateProtocol();
      }
      else
      {
        this.ui.ShowProtocolOperationDialog(this.ui.Runtime.PclManager.CurrentProtocol, null);
      }
    }

    private void ExitButton_Click(object sender, RoutedEventArgs e)
    {
      // The editor is reset before navigating back to protocol management.
      this.MainProtocolEditor.Reset();
      this.ui.NavigateToProtocolManagement();
    }
  }
}

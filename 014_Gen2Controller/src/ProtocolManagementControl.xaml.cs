/*
 * A WPF user control that lists protocols from either the local collection or the USB-drive
 * collection, as chosen by ui.Runtime.DisplayProtocolMode, and starts operations on them.
 * RefreshProtocolThumbnails moves to the UI thread, builds a thumbnail for each protocol and
 * refills TagInfos. Button handlers record the chosen protocol and operation in
 * ui.Runtime.PclManager, then hand control to UIContext: navigating, showing the operation dialog,
 * or starting a copy through ui.Runtime.CopyAllProtocols. The copy handlers build ItemFileSyncStep
 * entries whose WillOverwrite flag depends on whether a matching file already exists in the folder
 * being searched.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Gen2Core;
using ProtocolEditor;
using Gen2UI;

namespace Gen2Controller
{
    public partial class ProtocolManagementControl : UserControl
    {
        /// <summary>
        /// Shared context supplying the runtime, the protocol manager and navigation; it is set
        /// once in the constructor.
        /// </summary>
        private UIContext ui;

        public IObservableCollectionEx<TagInfo> TagInfos
        {
            get { return tagInfos; }
        }
        /// <summary>
        /// The same instance is refilled rather than replaced, so anything bound through TagInfos
        /// stays attached.
        /// </summary>
        private IObservableCollectionEx<TagInfo> tagInfos = new ObservableCollectionEx<TagInfo>();


        public ProtocolManagementControl(UIContext ui)
        {
            this.InitializeComponent();
            this.ui = ui;
        }

        /// <summary>
        /// Runs d synchronously: directly when already on the control's dispatcher thread,
        /// otherwise through Dispatcher.Invoke, which blocks until d has run on the UI thread.
        /// </summary>
        private void DispatchAction(Action d)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(d);
                return;
            }
            else
            {
                d();
            }
        }

        public void RefreshProtocolThumbnails()
        {
            // The whole refresh runs on the UI thread because it creates WPF controls and changes
            // a collection the UI may be bound to.
            DispatchAction(() =>
            {
                IObservableCollectionEx<Protocol> proto;
                // External mode shows the USB list (ExtProtocols); any other mode shows the local
                // list.
                if (ui.Runtime.DisplayProtocolMode == ListItemMode.External)
                {
                    proto = ui.Runtime.PclManager.ExtProtocols;
                }
                else
                {
                    proto = ui.Runtime.PclManager.Protocols;
                }

                foreach (Protocol currProtocol in proto)
                {
                    // Each protocol gets its own 374 by 100 viewer, rendered by Refresh and stored
                    // on the protocol as its Thumbnail.
                    ProtocolThumbnailViewer thumbCtrl = new ProtocolThumbnailViewer();
                    thumbCtrl.CurrentProtocol = currProtocol;
                    thumbCtrl.Height = 100;
                    thumbCtrl.Width = 374;

                    thumbCtrl.Refresh();

                    currProtocol.Thumbnail = thumbCtrl;
                }

                // Tags are rebuilt from the same list whose thumbnails were just made.
                tagInfos.Clear();
                foreach (TagInfo tag in ui.Runtime.PclManager.BuildProtocolTags(proto))
                    tagInfos.Add(tag);
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the bound protocol; if it is not a Protocol,
            // CurrentProtocol becomes null before the editor opens.
            ui.Runtime.PclManager.CurrentProtocol = ((Control)e.Source).DataContext as Protocol;
            ui.NavigateToProtocolEditor();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Resets the display mode, operation mode and manager state before returning to the
            // operation selection screen.
            ui.Runtime.DisplayProtocolMode = ListItemMode.Normal;
            ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.None;
            ui.Runtime.PclManager.State = ProtocolManagerState.Ready;
            ui.NavigateToSelectProtocolOperation();
        }

        private void CopyAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied unless a thumb drive is found; otherwise the user sees a message.
            if (FolderManager.SearchForThumbdrive() == true)
            {
                // Only the first entry of AllProtocols supplies the protocols to copy.
                List<ProtocolInfo> protoInfoList = ui.Runtime.AllProtocols[0].Protocols;
                string sourcePath = null;
                // The searched folder is the opposite of the list on display: ProtocolPath when
                // showing the USB list, ExternalProtocol otherwise. A file found there is marked
                // as one the copy will overwrite. In any other mode sourcePath stays null,
                // Directory.Exists returns false, and pclArray stays null.
                switch (ui.Runtime.DisplayProtocolMode)
                {
                    case ListItemMode.External:
                        sourcePath = FolderManager.ProtocolPath;
                        break;
                    case ListItemMode.Normal:
                        sourcePath = FolderManager.ExternalProtocol;
                        break;
                    default:
                        break;
                }
                string[] pclArray = null;
                if (System.IO.Directory.Exists(sourcePath))
                {
                    pclArray = System.IO.Directory.GetFiles(sourcePath, "*" + FolderManager.ProtocolFileExtenson, System.IO.SearchOption.AllDirectories);
                }

                List<ItemFileSyncStep> syncSteps = new List<ItemFileSyncStep>();
                foreach (ProtocolInfo info in protoInfoList)
                {
                    // A match gives the path of an existing file, whose last write time is shown
                    // and which is flagged for overwriting; no match gives an empty date and
                    // WillOverwrite false.
                    string pclName = ui.Runtime.PclManager.FindProtocol(pclArray, info);
                    ItemFileSyncStep syncStep = new ItemFileSyncStep();
                    syncStep.SourceFileName = info.Filename;
                    syncStep.DesName = System.IO.Path.GetFileName(info.Filename);
                    syncStep.DesDescription = info.Name;
                    if (pclName != null)
                    {
                        syncStep.LastModifyDate = System.IO.File.GetLastWriteTime(pclName).ToString();
                        syncStep.WillOverwrite = true;
                    }
                    else
                    {
                        syncStep.WillOverwrite = false;
                        syncStep.LastModifyDate = "";
                    }
                    syncSteps.Add(syncStep);
                }

                // With no protocols the handler returns before touching the manager's state, so no
                // copy starts.
                if (syncSteps.Count == 0)
                {
                    return;
                }

                // The manager receives the full step list with the first step active and
                // DoNotAskAgain reset to false before CopyAllProtocols runs.
                ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.CopyAll;
                ui.Runtime.PclManager.DoNotAskAgain = false;
                ui.Runtime.PclManager.CurrentSynSteps = syncSteps;
                ui.Runtime.PclManager.ActiveSynStep = syncSteps[0];
                ui.Runtime.CopyAllProtocols();
            }
            else
            {
                ui.ShowMessage("USB key is not available");
            }
        }

        private void CopyToUSBButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive() == true)
            {
                // Takes the protocol from the sender's DataContext and builds a single step in the
                // same way as CopyAllButton_Click, still under the CopyAll operation mode.
                Protocol proto = (sender as Control).DataContext as Protocol;
                List<ItemFileSyncStep> syncSteps = new List<ItemFileSyncStep>();
                string sourcePath = null;
                switch (ui.Runtime.DisplayProtocolMode)
                {
                    case ListItemMode.External:
                        sourcePath = FolderManager.ProtocolPath;
                        break;
                    case ListItemMode.Normal:
                        sourcePath = FolderManager.ExternalProtocol;
                        break;
                    default:
                        break;
                }
                string[] pclArray = null;
                if (System.IO.Directory.Exists(sourcePath))
                {
                    pclArray = System.IO.Directory.GetFiles(sourcePath, "*" + FolderManager.ProtocolFileExtenson, System.IO.SearchOption.AllDirectories);
                }

                ItemFileSyncStep syncStep = new ItemFileSyncStep();
                syncStep.SourceFileName = proto.Filename;
                syncStep.DesName = System.IO.Path.GetFileName(proto.Filename);
                syncStep.DesDescription = proto.Name;
                string pclName = ui.Runtime.PclManager.FindProtocol(pclArray, proto);
                if (pclName != null)
                {
                    syncStep.LastModifyDate = System.IO.File.GetLastWriteTime(pclName).ToString();
                    syncStep.WillOverwrite = true;
                }
                else
                {
                    syncStep.WillOverwrite = false;
                    syncStep.LastModifyDate = "";
                }
                syncSteps.Add(syncStep);

                ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.CopyAll;
                ui.Runtime.PclManager.DoNotAskAgain = false;
                ui.Runtime.PclManager.CurrentSynSteps = syncSteps;
                ui.Runtime.PclManager.ActiveSynStep = syncSteps[0];
                ui.Runtime.CopyAllProtocols();
            }
            else
            {
                ui.ShowMessage("USB key is not available");
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // No deletion happens here; the protocol and Delete mode are recorded, and
            // ShowProtocolOperationDialog is opened for that protocol.
            ui.Runtime.PclManager.CurrentProtocol = ((Control)e.Source).DataContext as Protocol;
            ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.Delete;
            ui.ShowProtocolOperationDialog(ui.Runtime.PclManager.CurrentProtocol, null);
        }

        public void SetCopyAllButton()
        {
            // The label depends on the display mode, so this must be called again after
            // DisplayProtocolMode changes.
            if (ui.Runtime.DisplayProtocolMode == ListItemMode.External)
            {
                // on the USB drive screen
                CopyAllButton.Content = "Install All";
            }
            else
            {
                CopyAllButton.Content = "Copy All to USB";
            }
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            // The new protocol becomes the current one so the editor opens on it.
            Protocol proto = ui.Runtime.CreateNewProtocol();
            ui.Runtime.PclManager.CurrentProtocol = proto;
            ui.NavigateToProtocolEditor();
        }
    }
}

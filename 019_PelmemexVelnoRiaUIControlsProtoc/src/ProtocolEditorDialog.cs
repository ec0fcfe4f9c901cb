using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;

namespace Pelmemex.VelnoRia.UIControls.ThermalProtocolEditor
{
    /// <summary>
    /// Shows a thermal protocol in a ProtocolControl; unless read-only, a double click on a slice
    /// or segment edits it through its property form. The dialog works on a copy of Template, so
    /// Cancel leaves the caller's template as it was; OK validates the protocol first.
    /// </summary>
    public class ProtocolEditorDialog : Form
    {
        private ProtocolModelTemplate template;
        private ProtocolControl protocolControl;
        private Button buttonOK;
        private Button buttonCancel;

        public ProtocolEditorDialog(bool readOnly)
        {
            protocolControl = new ProtocolControl();
            protocolControl.Name = "protocolControl";
            protocolControl.Dock = DockStyle.Fill;
            protocolControl.BorderStyle = BorderStyle.FixedSingle;
            protocolControl.TempMin = 0;
            protocolControl.TempMax = 100;
            protocolControl.SliceSizeMin = 30;
            protocolControl.AllowEdit = !readOnly;
            protocolControl.Zoom = ProtocolControl.FitTypeEnum.ZoomToFit;

            buttonOK = new Button { Name = "buttonOK", Text = "OK", Enabled = !readOnly };
            buttonCancel = new Button { Name = "buttonCancel", Text = readOnly ? "Close" : "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += buttonOK_Click;
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 36 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOK);

            Text = "Thermal Protocol";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(640, 320);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            Controls.Add(protocolControl);
            Controls.Add(buttons);
        }

        public ProtocolModelTemplate Template
        {
            get { return template; }
            set
            {
                template = value == null ? null : Copy(value);
                protocolControl.LoadProtocol(template);
            }
        }

        /// <summary>
        /// A serialised round trip copies every member, including those the copy constructor
        /// leaves out (description, tags, hold temperature, segment groups).
        /// </summary>
        private static ProtocolModelTemplate Copy(ProtocolModelTemplate source)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                stream.Position = 0;
                return (ProtocolModelTemplate)formatter.Deserialize(stream);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (new ProtocolValidator(template).ValidateProtocol())
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}

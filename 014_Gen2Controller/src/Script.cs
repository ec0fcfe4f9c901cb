using System;
using System.Collections.Generic;

namespace Gen2Controller
{
    /// <summary>
    /// A script as stored (file, content) and as described by its own info() function, which fills
    /// the metadata through the "script" variable, e.g. script.Name = "Prime",
    /// script.CommonScriptNames.Add("lib1"), script.RequiredFiles.Add("ThermalProtocols\\p.pclc").
    /// </summary>
    public class Script
    {
        private readonly List<string> tags = new List<string>();
        private readonly List<string> commonScriptNames = new List<string>();
        private readonly List<Script> commonScripts = new List<Script>();
        private readonly List<string> requiredFiles = new List<string>();
        private readonly List<ScriptParameter> parameters = new List<ScriptParameter>();
        private readonly List<string> barcodePrefixes = new List<string>();
        private readonly List<string> macs = new List<string>();
        private readonly List<string> chipNames = new List<string>();

        public Script()
        {
            Type = ScriptType.Normal;
        }

        /// <summary>Full path of the file the script came from.</summary>
        public string StorageReference { get; set; }
        /// <summary>File name without folder and extension.</summary>
        public string ShortStorageReference { get; set; }
        /// <summary>Name the script source is compiled under (for error locations).</summary>
        public string ReferenceID { get; set; }
        public string Content { get; set; }
        public DateTime ModifiedDateTime { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public ScriptType Type { get; set; }
        public string CarrierName { get; set; }

        public List<string> Tags { get { return tags; } }
        /// <summary>Names of the common (library) scripts this script needs.</summary>
        public List<string> CommonScriptNames { get { return commonScriptNames; } }
        /// <summary>The common scripts resolved from CommonScriptNames.</summary>
        public List<Script> CommonScripts { get { return commonScripts; } }
        /// <summary>Files, relative to the script folder, that must exist to run the script.</summary>
        public List<string> RequiredFiles { get { return requiredFiles; } }
        public List<ScriptParameter> Parameters { get { return parameters; } }
        /// <summary>Chip barcodes the script applies to (prefix match); empty means any.</summary>
        public List<string> BarcodePrefixes { get { return barcodePrefixes; } }
        /// <summary>Instrument MAC addresses the script is licensed for; empty means any.</summary>
        public List<string> Macs { get { return macs; } }
        public List<string> ChipNames { get { return chipNames; } }

        public bool HasBeenSimulated { get; set; }

        /// <summary>A hidden script's source is not shown.</summary>
        public bool IsHidden { get; private set; }

        public void hide()
        {
            IsHidden = true;
        }
    }
}

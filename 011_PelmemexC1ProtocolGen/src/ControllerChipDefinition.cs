/*
 * Loads chip definitions from XML files named ChipDefinition.xm*, which may be plain or encoded.
 * LoadChipDefinitions searches a tree for such files and reports progress to an optional
 * BackgroundWorker. LoadChipDefinition parses a single family directory.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using System.IO;
using System.ComponentModel;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
    public static class ControllerChipDefinition
    {
        public static List<C1ProtocolChipDefinition> LoadChipDefinitions(string path, BackgroundWorker backgroundWorker)
        {
            List<C1ProtocolChipDefinition> chipDefinitions = new List<C1ProtocolChipDefinition>();
            if (backgroundWorker != null)
            {
                backgroundWorker.ReportProgress(0, "Loading chip definitions");
                Thread.Sleep(100);
            }
            DirectoryInfo dir = new DirectoryInfo(path);
            
            // The search is recursive, and each file found causes its containing directory to be
            // loaded through LoadChipDefinition.
            FileInfo[] chipDefinitionFiles = dir.GetFiles("ChipDefinition.xm*", SearchOption.AllDirectories);
            for (int chipDefinitionFilesIdx = 0; chipDefinitionFilesIdx < chipDefinitionFiles.Length; chipDefinitionFilesIdx++)
            {
                FileInfo file = chipDefinitionFiles[chipDefinitionFilesIdx];
                chipDefinitions.Add(LoadChipDefinition(file.DirectoryName));
                if (backgroundWorker != null)
                {
                    // The percentage is files done over total. With 3 files this reports 33, 66,
                    // then 100. The pause after each report happens only when a worker is given.
                    backgroundWorker.ReportProgress((int)((((float)(chipDefinitionFilesIdx + 1)) / ((float)chipDefinitionFiles.Length)) * 100.0F), "Loading chip definitions");
                    Thread.Sleep(100);
                }
            }
            return chipDefinitions;
        }

        public static C1ProtocolChipDefinition LoadChipDefinition(string familyDirectory)
        {
            C1ProtocolChipDefinition chipDef = null;
            if (!Directory.Exists(familyDirectory))
            {
                throw new Exception("Chip Family path does not exist");
            }
            else
            {
                DirectoryInfo chipDir = new DirectoryInfo(familyDirectory);
                // Only the top directory is searched. The break after the first file means only
                // the first match is parsed, and the method returns null when nothing matches.
                FileInfo[] chipDefinitionFiles = chipDir.GetFiles("ChipDefinition.xm*", SearchOption.TopDirectoryOnly);

                foreach (FileInfo file in chipDefinitionFiles)
                {
                    try
                    {
                        string xmlChipDefinition = string.Empty;
                        // Files with the .xmx extension (any case) are decoded through Cipher. All
                        // other files are read as plain text.
                        if (file.Extension.ToUpper() == ".XMX")
                        {
                            xmlChipDefinition = Cipher.ReadEncodedFile(file.FullName, Cipher.Scheme.TopazScheme);
                        }
                        else
                        {
                            xmlChipDefinition = File.ReadAllText(file.FullName);
                        }
                        XElement root = XElement.Parse(xmlChipDefinition, LoadOptions.None);
                        chipDef = C1ProtocolChipDefinition.ReadXMLTemplate(root, familyDirectory);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    break;
                }
                
            }
            return chipDef;
        }
    }
}

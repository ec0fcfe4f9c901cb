/*
 * Builds the generator's folder paths from one base path. The template, chip-definition,
 * system-config and test-data folders sit beside the base folder, one level up, and the two family
 * paths add the chip family as a subfolder. Every path is recomputed on each read, so a change to
 * BasePath or ChipFamily shows up at once.
 */
using System.IO;

namespace Pelmemex.C1.ProtocolGen 
{
    public class DirectoryStructure
    {
        private string basePath;
        private string chipFamily;

        public DirectoryStructure(string basePath)
        {
            this.basePath = basePath;
        }

        public string BasePath
        {
            get { return basePath; }
            set { basePath = value; }
        }

        public string ChipFamily
        {
            get { return chipFamily; }
            set { chipFamily = value; }
        }

        public string FamilyProtocolTemplatePath
        {
            // ChipFamily must be set first, because Path.Combine throws on a null part.
            get { return Path.Combine(ProtocolTemplatePath, chipFamily); }
        }

        public string ProtocolTemplatePath
        {
            get
            {
                // The ".." is kept as written, not resolved. For example, "Gen\bin" gives
                // "Gen\bin\..\ProtocolTemplates", which the file system opens as
                // Gen\ProtocolTemplates.
                return Path.Combine(basePath, "..\\ProtocolTemplates");
            }
        }

        public string FamilyChipDefinitionPath
        {
            get { return Path.Combine(ChipDefinitionsPath, chipFamily); }
        }

        public string ChipDefinitionsPath
        {
            get
            {
                return Path.Combine(basePath, "..\\ChipDefinitions");
            }
        }

        public string SystemConfigurationPath
        {
            get
            {
                return Path.Combine(basePath, "..\\SystemConfig");
            }
        }

        public string TestDataPath
        {
            get
            {
                  return Path.Combine(basePath, "..\\TestData");
            }
        }

    }
}

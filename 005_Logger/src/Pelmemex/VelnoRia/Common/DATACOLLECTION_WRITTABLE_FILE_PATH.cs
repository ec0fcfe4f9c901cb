using System;
using System.IO;


namespace Pelmemex.VelnoRia.Common
{
    /*****************************************************************************/
    /*  Name: DATACOLLECTION_WRITTABLE_FILE_PATH Class                            */
    /*                                                                           */
    /*  Description - Provides the paths of the writable data folders            */
    /*****************************************************************************/

  public class DATACOLLECTION_WRITTABLE_FILE_PATH
  {
    //NOTE:  These files/folders need to be Writtable.  This is true because
    //       anytime somebody puts in new labels, new plate mapping
    //       or project settings, we will need to write it into a local files.
    //       If your system administrator copy folder "ApplicationData" under
    //       "Pelmemex\\DataCollection\\ApplicationData", then data collection can
    //       read this under vista.  This is only to overcome the window vista security
    //       restriction. Under all the other windows platform, this will be in the
    //       application folder.

    public static string ProjectSettingsPath
    {
      get
      {
          // From major version 6 on, the folder sits under the machine-wide application data
          // folder so it stays writable. Earlier versions keep it under the install folder.
          if (Environment.OSVersion.Version.Major >= 6)
            {
                string a = Path.Combine(Environment.GetFolderPath(
                                        Environment.SpecialFolder.CommonApplicationData),
                                        @"Pelmemex\DataCollection");
                return Path.Combine(a, projectSettingsPath);
            }
            else
            {
                // If ApplicationFolderPath is still empty, Path.Combine returns only the relative
                // part, which then resolves against the current directory.
                return Path.Combine(DATA_FILE_PATH.ApplicationFolderPath, projectSettingsPath);
            }
      }
    }

    public static string GenoTypeLabelPath
    {
      get
      {
          if (Environment.OSVersion.Version.Major >= 6)
            {
                string a = Path.Combine(Environment.GetFolderPath(
                                        Environment.SpecialFolder.CommonApplicationData),
                                        @"Pelmemex\DataCollection");
                return Path.Combine(a, genotypeLabelPath);
            }
            else
            {
                // Falls back to the same relative folder under DATA_FILE_PATH's application
                // folder.
                return DATA_FILE_PATH.DefaultGenoTypeLabelDirectory;
            }
      }
    }

    public static string ApplicationTemplatePath
    {
      get
      {
          if (Environment.OSVersion.Version.Major >= 6)
          {
              string a = Path.Combine(Environment.GetFolderPath(
                                      Environment.SpecialFolder.CommonApplicationData),
                                      @"Pelmemex\DataCollection");
              return Path.Combine(a, applicationTemplatePath);
          }
          else
          {
              return DATA_FILE_PATH.DefaultApplicationTemplateDirectory;
          }
      }
    }

    #region private members

    /// <summary>
    /// These are relative, with no leading or trailing separator, so Path.Combine joins them
    /// cleanly. Results carry no trailing backslash, and callers must add one before a file name.
    /// </summary>
    private static string projectSettingsPath = "ApplicationData\\ChipRunSettings";
    private static string genotypeLabelPath = "ApplicationData\\GenotypeLabel";
    private static string applicationTemplatePath = "ApplicationData\\ApplicationTemplates";
    #endregion

  }
}

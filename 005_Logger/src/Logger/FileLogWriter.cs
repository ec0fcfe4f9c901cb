/*
 * Opens a file stream for StreamLogWriter from the processed configuration, then marks the writer
 * open through the base Open. ProcessedConfigurations must be set before Open, since it starts
 * null. If the main path cannot be opened, Open tries "alternatepath" or a random name; if that
 * also fails, the writer stays closed and Flush does nothing.
 */
using System.IO;
using Pelmemex.VelnoRia.Common;

namespace Logger
{
  public class FileLogWriter : StreamLogWriter
  {
    bool append;
    public bool Append
    {
      get { return append; }
      set { append = value; }
    }

    public override void Open()
    {
      // Appends unless "mode" is exactly "overwrite"; the key lookup ignores case but this value
      // comparison does not.
      bool append = true;
      string mode;
      if (ProcessedConfigurations.TryGetValue("mode", out mode) && mode == "overwrite")
        append = false;

      string filename;
      // Without a "path" entry a random file name plus ".txt" is used, and as a relative name it
      // lands under ConfigPrefixPath.
      if (!ProcessedConfigurations.TryGetValue("path", out filename))
        filename = Path.GetRandomFileName() + ".txt";
      string logdir = GetLogDirectory(filename);
      Directory.CreateDirectory(logdir);
      try
      {
        // A relative filename is opened in the directory created for it.
        sw = new StreamWriter(Path.Combine(logdir, Path.GetFileName(filename)), append);
            }
      catch
      {
        // Could not use main path, try alternate
        if (!ProcessedConfigurations.TryGetValue("alternatepath", out filename))
          filename = Path.GetRandomFileName() + "-Log.txt";
        logdir = GetLogDirectory(filename);
        Directory.CreateDirectory(logdir);
        try
        {
          sw = new StreamWriter(Path.Combine(logdir, Path.GetFileName(filename)), append);
        }
        catch 
        { 
          // we failed to write to both paths.
          base.Close();
          return;
        }
      }
      base.Open();
    }

    /// <summary>
    /// Makes a relative destination absolute under XML_FILE_PATH.ConfigPrefixPath and returns its
    /// directory part, so "logs/run.txt" gives the "logs" folder under that prefix.
    /// </summary>
    private string GetLogDirectory(string destination)
    {
        string path = destination;
        if (!Path.IsPathRooted(destination))
        {
            path = Path.GetFullPath(Path.Combine(XML_FILE_PATH.ConfigPrefixPath,destination));
        }

        return Path.GetDirectoryName(path);
    }

    public override void Close()
    {
      if (IsOpen)
        base.Close();
      if (sw != null)
        sw.Close();
    }

    public override void Flush()
    {
      if (IsOpen == true && sw != null)
        sw.Flush();
    }
  }
}

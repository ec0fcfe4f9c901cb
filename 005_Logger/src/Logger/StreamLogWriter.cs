/*
 * Formats each LogEvent as one separator-joined line and each LogHeader as an asterisk-framed
 * block. Both are written to the protected StreamWriter, which a subclass must open before either
 * Write runs, and each write is flushed because the static alwaysFlush is true.
 */
using System;
using System.Text;
using System.IO;

namespace Logger
{
  /// <summary>
  /// Writes one line per event, for example "[2024-01-02@03:04:05]; Error; Code; Ctx.A.B:Other; Src;
  /// Name; 12; k; v" (the code only when the event has one).
  /// </summary>
  public class StreamLogWriter : LogWriter
  {
    private string separator = "; ";
    protected StreamWriter sw;

    public string Separator
    {
      get { return separator; }
      set { separator = value; }
    }

    public override void Write(LogEvent ev)
    {
      StringBuilder buffer = new StringBuilder();
      buffer.Append(ev.Time.ToString("[yyyy-MM-dd@HH:mm:ss]"));
      buffer.Append(separator);
      buffer.Append(ev.Level);
      buffer.Append(separator);
      if (ev.Code != null)
      {
        buffer.Append(ev.Code);
        buffer.Append(separator);
      }

      // Sections print outermost first, because the loop walks the ToArray result backwards;
      // contexts are joined with ":".
      for (int i = 0; i < ev.Contexts.Count; i++)
      {
        LogContext context = ev.Contexts[i];
        buffer.Append(context.Name);
        if (context.ContextSections.Count > 0)
        {
          buffer.Append('.');
          LogContextSection[] sections = context.ContextSections.ToArray();
          for (int j = sections.Length - 1; j >= 0; j--)
          {
            LogContextSection section = sections[j];
            buffer.Append(section.Name);
            if (j > 0)
              buffer.Append(".");
          }
        }
        if (i < ev.Contexts.Count - 1)
          buffer.Append(":");
      }
      if (ev.Source != null)
      {
        buffer.Append(separator);
        buffer.Append(ev.Source);
      }
      buffer.Append(separator);
      buffer.Append(ev.Name);
      buffer.Append(separator);
      // A thread name, when present, replaces the numeric ID.
      if (ev.ThreadName == null)
        buffer.Append(ev.ThreadID);
      else
        buffer.Append(ev.ThreadName);
      buffer.Append(separator);

      for (int i = 0; i < ev.Content.Count; i++)
      {
        object item = ev.Content[i];
        // A ContentElement adds two fields, name then value; any other item goes through
        // StringBuilder.Append(object), which uses ToString and adds nothing for null.
        if (item is ContentElement)
        {
          ContentElement element = item as ContentElement;
          buffer.Append(element.Name);
          buffer.Append(separator);
          buffer.Append(element.Value);
        }
        else
          buffer.Append(item);
        if (i < ev.Content.Count - 1)
          buffer.Append(separator);
      }

      sw.WriteLine(buffer.ToString());
      if (alwaysFlush == true)
      {
        sw.Flush();
      }
    }

    public override void Write(LogHeader header)
    {
      int currentLine = 0;
      int longestLine = 0;

      // Finds the longest line so that the frame is that many asterisks plus 10; for "abc\nde\n"
      // the line lengths are 3 and 2, giving 13 asterisks. header.Header must not be null.
      for (int i = 0; i < header.Header.Length; i++)
      {
        if (header.Header[i] == '\n' || i == header.Header.Length - 1)
        {
          longestLine = Math.Max(currentLine, longestLine);
          currentLine = 0;
        }
        else
          currentLine++;
      }

      StringBuilder buffer = new StringBuilder();
      for (int i = 0; i < longestLine + 10; i++)
        buffer.Append('*');
      buffer.AppendLine();
      buffer.AppendLine();
      buffer.Append("      ");
      buffer.Append(header.Name);
      buffer.AppendLine();
      buffer.Append(header.Header);
      buffer.AppendLine();
      buffer.AppendLine();
      for (int i = 0; i < longestLine + 10; i++)
        buffer.Append('*');
      buffer.AppendLine();
      sw.Write(buffer.ToString());
      if (alwaysFlush == true)
      {
        sw.Flush();
      }
    }
    /// <summary>
    /// Static, so it applies to every stream writer; while true, each write is pushed to the
    /// underlying stream at once, at the cost of one flush per write.
    /// </summary>
    private static bool alwaysFlush = true;
  }
}

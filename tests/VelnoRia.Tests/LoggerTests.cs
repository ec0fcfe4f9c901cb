/*
 * Runs the shared Log.ActiveLog end to end. Each test builds an XML configuration with one file
 * writer aimed at a new temp folder, loads and starts it, appends events, stops the log, and then
 * reads the resulting file from disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using Logger;
using Xunit;

public class LoggerTests
{
    enum TestCode { E42 }

    /// <summary>Configures the log with one file writer into a new folder, starts it and returns the folder.</summary>
    static string StartFileLog(string contexts, string fileName, string moreEntries)
    {
        // A GUID-based folder name keeps each run's files apart from earlier or parallel runs.
        string dir = Path.Combine(Path.GetTempPath(), "velnoria-log-" + Guid.NewGuid().ToString("N"));
        string xml =
            "<LogConfiguration><Level>Information</Level>" + contexts +
            "<Writers><LogWriterConfiguration><WriterType>Logger.FileLogWriter, Pelmemex.VelnoRia</WriterType>" +
            "<ConfigurationTrigger>Once</ConfigurationTrigger><Configurations>" +
            "<Entry><Name><string>path</string></Name><Value><string>" + dir + "/" + fileName + "</string></Value></Entry>" +
            moreEntries + "</Configurations>" +
            "<ActivationSections><LogActivationConfiguration><Name>None</Name></LogActivationConfiguration></ActivationSections>" +
            "<ThreadActivations><string>*</string></ThreadActivations></LogWriterConfiguration></Writers></LogConfiguration>";

        Log.ActiveLog.LoadConfigurationFromString(xml);
        Log.ActiveLog.Start();
        return dir;
    }

    [Fact]
    public void ConfiguredFromXml_FileWriterWritesEventsWithLevelAndCode()
    {
        string dir = StartFileLog(
            "<Contexts><LogContextConfiguration><Name>Main</Name><ThreadActivations><string>*</string></ThreadActivations></LogContextConfiguration></Contexts>",
            "run_%%processid%%.log",
            "<Entry><Name><string>mode</string></Name><Value><string>overwrite</string></Value></Entry>");
        Log.Append(LogEventLevel.Warning, "warn-event", Log.FormatContent("k", 5));
        Log.AppendError(TestCode.E42, "err-event");
        // Verbose is below the configured Information level, so this event is expected to be
        // dropped, which the two-line assertion below relies on.
        Log.Append(LogEventLevel.Verbose, "verbose-event");
        Log.ActiveLog.Stop();

        string[] lines = File.ReadAllLines(Path.Combine(dir, "run_" + Process.GetCurrentProcess().Id + ".log"));
        Assert.Equal(2, lines.Length);
        // Expected fields: bracketed timestamp, level, context name, message, one further
        // non-empty field, then the key and value from FormatContent.
        Assert.Matches(@"^\[\d{4}-\d\d-\d\d@\d\d:\d\d:\d\d\]; Warning; Main; warn-event; [^;]+; k; 5$", lines[0]);
        // An error line carries the enum code name between the level and the context.
        Assert.Matches(@"; Error; E42; Main; err-event; ", lines[1]);
    }

    [Fact]
    public void FileNameWithTwoTagsGetsBothValues()
    {
        // The tag is repeated to check that every occurrence in the file name is replaced, not
        // only the first.
        string dir = StartFileLog("", "run_%%processid%%_%%processid%%.log", "");
        Log.Append(LogEventLevel.Warning, "warn-event");
        Log.ActiveLog.Stop();

        int pid = Process.GetCurrentProcess().Id;
        Assert.True(File.Exists(Path.Combine(dir, "run_" + pid + "_" + pid + ".log")));
    }
}

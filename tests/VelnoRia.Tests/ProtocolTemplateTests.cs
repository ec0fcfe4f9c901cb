/*
 * Tests thermal protocol templates: a two-segment model built in code is saved and read back,
 * parsed into instrument command lists, and compared with a run protocol file and configuration
 * files from the Data folder. The configuration readers find their files through the static
 * XML_FILE_PATH.ApplicationFolderPath, so the last test sets that path, points it at temporary
 * folders, and restores it to DataDir before it ends.
 */
using System;
using System.IO;
using System.Linq;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Xunit;

public class ProtocolTemplateTests
{
    /// <summary>
    /// The Data folder is found next to the test assembly, so the tests do not depend on the
    /// working directory.
    /// </summary>
    static string DataDir { get { return Path.Combine(Path.GetDirectoryName(typeof(ProtocolTemplateTests).Assembly.Location), "Data"); } }

    static ProtocolSliceTemplate Slice(string name, double temp, int duration, eCaptureMode capture)
    {
        ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
        slice.Name = name;
        slice.Temperature = temp;
        slice.Duration = duration;
        slice.WaitToReachTemp = true;
        slice.RampRate = 6;
        slice.ImageCaptureMode = capture;
        // CaptureImage is derived from the mode, so the two settings never disagree in these
        // tests.
        slice.CaptureImage = capture != eCaptureMode.CAPTURE_MODE_NONE;
        return slice;
    }

    /// <summary>
    /// The model has one single-slice segment, then a PCR segment of Denature and Anneal repeated
    /// twice, with a capture only on Anneal.
    /// </summary>
    static ProtocolModelTemplate TwoSegmentModel()
    {
        ProtocolModelTemplate model = new ProtocolModelTemplate();
        model.Name = "qPCR";
        ProtocolSegmentTemplate hotStart = new ProtocolSegmentTemplate();
        hotStart.Name = "Hot start";
        hotStart.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.Append, Slice("Activate", 95, 60, eCaptureMode.CAPTURE_MODE_NONE));
        ProtocolSegmentTemplate pcr = new ProtocolSegmentTemplate();
        pcr.Name = "PCR";
        pcr.SegmentGroupName = "Cycling";
        pcr.Repeat = 2;
        pcr.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.Append, Slice("Denature", 95, 15, eCaptureMode.CAPTURE_MODE_NONE));
        pcr.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.Append, Slice("Anneal", 60, 30, eCaptureMode.SMART_TIME));
        model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, hotStart);
        model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, pcr);
        return model;
    }

    [Fact]
    public void ModelWithSegmentsAndSlicesIsSavedAndReadBack()
    {
        string path = Path.GetTempFileName();
        TwoSegmentModel().SaveToFile(path);

        ProtocolModelTemplate read = ProtocolModelTemplate.ReadFromFile(path);

        Assert.NotNull(read);
        Assert.Equal("qPCR", read.Name);
        Assert.Equal(new[] { "Hot start", "PCR" }, read.Segments.Select(s => s.Name));
        ProtocolSegmentTemplate pcr = read.Segments[1];
        Assert.Equal(2, pcr.Repeat);
        // Neither flag is set in TwoSegmentModel, so both must be derived from the segment's other
        // data.
        Assert.True(pcr.PCRCycle);
        Assert.Equal(ProtocolSegmentTemplate.SegmentTypeEnum.PCR, pcr.SegmentType);
        ProtocolSliceTemplate anneal = (ProtocolSliceTemplate)pcr.Slices[1];
        Assert.Equal("Anneal", anneal.Name);
        Assert.Equal(60, anneal.Temperature);
        Assert.Equal(30, anneal.Duration);
        Assert.Equal(eCaptureMode.SMART_TIME, anneal.ImageCaptureMode);
        // Anneal captures once per repeat and Repeat is 2, which gives two image sets.
        Assert.Equal(2, read.GetNumberOfImageSets());
    }

    [Fact]
    public void ParserTurnsModelIntoInstrumentCommands_AndParsingAgainReplacesThem()
    {
        ProtocolParser parser = new ProtocolParser();

        Assert.True(parser.ParseNewProtocol(TwoSegmentModel(), 5));
        // The second parse must replace the first command list, since the count below matches a
        // single parse.
        Assert.True(parser.ParseNewProtocol(TwoSegmentModel(), 5));

        var commands = parser.ScriptsMappingList.Cast<ScriptsMapping>().ToList();
        // Hot start, then Denature/Anneal twice; Anneal's smart-time hold loses the 5 s capture.
        Assert.Equal(5 * 4 + 2, commands.Count);
        Assert.Equal(new[] { "updatechiprunstatus", "setramp", "settemp", "holdtemp" },
            commands.Take(4).Select(c => c.ScriptName));
        // The settemp command carries the temperature as a double, followed by a boolean flag.
        Assert.Equal(new object[] { 95.0, true }, commands[2].ParameterList.ToArray());
        ScriptsMapping[] captures = commands.Where(c => c.ScriptName == "capture").ToArray();
        Assert.Equal(2, captures.Length);
        ScriptsMapping annealHold = commands[commands.IndexOf(captures[0]) - 1];
        // The Anneal hold is 30 s in the template, and 30 - 5 = 25 s.
        Assert.Equal(new object[] { 25, true }, annealHold.ParameterList.ToArray());
        // The slice asked for SMART_TIME, but the capture command carries EXPERT_TIME.
        Assert.Equal(eCaptureMode.EXPERT_TIME, captures[0].ParameterList[0]);
    }

    [Fact]
    public void ParserReadsRunProtocolFile()
    {
        ProtocolParser parser = new ProtocolParser();

        Assert.True(parser.ParseProtocolXMLFile(Path.Combine(DataDir, "RunProtocol.xml")));

        Assert.Equal("Two step", parser.ProtocolName);
        Assert.Equal("Test", parser.ProtocolHeaderInfo.Company);
        Assert.Equal(2 * 4 + 2 * 5, parser.GetScriptsCount());
        // Holds (15 + 30) twice, plus 10 s for each of the four waiting slices.
        Assert.Equal(130, parser.GetEstimatedProtocolTime());
    }

    [Fact]
    public void RampRatesAndCompensationModelsAreReadFromConfigurationFiles()
    {
        // The readers below find their files under DataDir through this shared static path.
        XML_FILE_PATH.ApplicationFolderPath = DataDir;

        ProtocolModelTemplates templates = new ProtocolModelTemplates();
        Assert.True(templates.ReadProtocolModelFile());
        Assert.Equal(new[] { 6, 9 }, templates.arDefaultRampRates.Select(r => r.Rate));
        Assert.Equal(2.5, templates.arDefaultRampRates[1].Slope);
        Assert.Equal(99, templates.rangeTemps.dMaxTemperature);
        ProtocolModelTemplate model = (ProtocolModelTemplate)templates.arModels[0];
        Assert.Equal("Hot start", model.Name);
        Assert.Equal(2, model.RampRates.Length);
        Assert.Equal(95, ((ProtocolSliceTemplate)model.Segments[0].Slices[0]).Temperature);

        ThermalCompensationModels compensations = new ThermalCompensationModels();
        Assert.True(compensations.ReadThermalCompensationModelFile());
        ThermalCompensation denature = compensations.GetCompensation("Denature");
        Assert.Equal(0.5, denature.dHoldOffset);
        Assert.Single(denature.arOvershoots);
        // A slice name with no compensation entry gives null, not an exception.
        Assert.Null(compensations.GetCompensation("Anneal"));

        // Without the default ramp rates, or with one of them missing, the models still load.
        string xml = File.ReadAllText(Path.Combine(DataDir, "ApplicationData", "Protocols", "ThermoProtocolModel.xml"));
        // With the whole DefaultRampRates block removed, the model still loads, with RampRates
        // left null.
        Assert.Null(ReadModelWith(System.Text.RegularExpressions.Regex.Replace(xml, "<DefaultRampRates[\\s\\S]*</DefaultRampRates>", "")).RampRates);
        Assert.Equal(new[] { 9 }, ReadModelWith(xml.Replace("<RampRate1 RampRate=\"6\" Slope=\"1.5\" />", "")).RampRates.Select(r => r.Rate));
        // ReadModelWith left the static path on a temporary folder, so it is reset for tests that
        // read from DataDir.
        XML_FILE_PATH.ApplicationFolderPath = DataDir;
    }

    /// <summary>
    /// Writes the given XML into a new folder with the same ApplicationData/Protocols layout,
    /// points the static path at it, and returns the first model read from it.
    /// </summary>
    static ProtocolModelTemplate ReadModelWith(string templatesXml)
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "ApplicationData", "Protocols"));
        File.WriteAllText(Path.Combine(folder, "ApplicationData", "Protocols", "ThermoProtocolModel.xml"), templatesXml);
        XML_FILE_PATH.ApplicationFolderPath = folder;
        ProtocolModelTemplates templates = new ProtocolModelTemplates();
        Assert.True(templates.ReadProtocolModelFile());
        return (ProtocolModelTemplate)templates.arModels[0];
    }
}

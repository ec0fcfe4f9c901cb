/*
 * Builds a two-segment PCR protocol in memory and checks that Clone copies its fields and gives
 * the copy segment and slice lists of its own.
 */
using System.Collections.Generic;
using ProtocolEditor;
using Xunit;

// The protocol model runs without WPF (these tests run on Mono, which has none).
public class ProtocolModelTests
{
    /// <summary>
    /// Hot start has one 120 s slice at 95.0; Cycle repeats 30 times over two slices, 15 s at 95.0
    /// and 60 s at 60.0; only the first slice carries the ramp rate.
    /// </summary>
    static Protocol TwoSegmentProtocol()
    {
        ProtocolRampRate rate = new ProtocolRampRate() { Name = "Normal 2C/s", StoredRampRate = 10, ActualRampRate = 2.0 };
        Protocol p = new Protocol("PCR") { Filename = "PCR.pclc", Description = "d", HoldingTemperature = 4m, RampRate = rate };
        p.Tags.Add("Tag");
        ProtocolSegmentInfo hot = new ProtocolSegmentInfo() { Name = "Hot start", Repeats = 1 };
        hot.Slices.Add(new ProtocolSliceInfo() { Name = "Slice 1.1", Duration = 120, Temperature = 95.0, RampRate = rate });
        ProtocolSegmentInfo cycle = new ProtocolSegmentInfo() { Name = "Cycle", Repeats = 30 };
        cycle.Slices.Add(new ProtocolSliceInfo() { Name = "Slice 2.1", Duration = 15, Temperature = 95.0 });
        cycle.Slices.Add(new ProtocolSliceInfo() { Name = "Slice 2.2", Duration = 60, Temperature = 60.0 });
        p.Segments.Add(hot);
        p.Segments.Add(cycle);
        return p;
    }

    [Fact]
    public void CloneCopiesSegmentsAndSlicesAsItsOwn()
    {
        Protocol p = TwoSegmentProtocol();

        Protocol c = p.Clone();

        // Segments and Slices are lists, so ConvertAll maps them to names and temperatures in
        // their order.
        Assert.Equal(new[] { "Hot start", "Cycle" }, c.Segments.ConvertAll(s => s.Name));
        Assert.Equal(30, c.Segments[1].Repeats);
        Assert.Equal(new[] { 95.0, 60.0 }, c.Segments[1].Slices.ConvertAll(s => s.Temperature));
        Assert.Equal(60, c.Segments[1].Slices[1].Duration);
        Assert.Equal(new object[] { "PCR", "PCR.pclc", 4m, p.RampRate, "Tag" }, new object[] { c.Name, c.Filename, c.HoldingTemperature, c.RampRate, c.Tags[0] });

        // Editing the copy (as the touch editor does after Duplicate) leaves the original alone.
        c.Segments[1].Slices[0].Temperature = 94.0;
        c.Segments[1].Slices.RemoveAt(1);
        c.Segments.RemoveAt(0);
        // After the copy loses a segment and a slice, the original still has both segments and
        // both Cycle slices, and its first Cycle slice keeps 95.0.
        Assert.Equal(2, p.Segments.Count);
        Assert.Equal(2, p.Segments[1].Slices.Count);
        Assert.Equal(95.0, p.Segments[1].Slices[0].Temperature);
    }
}

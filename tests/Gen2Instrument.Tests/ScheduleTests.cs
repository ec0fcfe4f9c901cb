/*
 * Builds a schedule by hand, one load block with three instances and three mixes, and checks the
 * times and groups the block derives.
 */
using System;
using Gen2StemCell;
using Xunit;

public class ScheduleTests
{
    [Fact]
    public void BlockInstancesStartAtTheirRepeatOfTheBlockFrequency()
    {
        var schedule = new Schedule();
        var block = new LoadBlock(schedule.ChamberCount) { Name = "feed", StartTime = TimeSpan.FromHours(2), Frequency = TimeSpan.FromHours(6), Repeats = 3 };
        schedule.Blocks.Add(block);
        for (int r = 0; r < block.Repeats; r++)
            schedule.BlockInstances.Add(new LoadBlockInstance() { ParentBlock = block, Repeat = r });

        // Each instance starts at StartTime + Repeat × Frequency: 2, 2 + 6 = 8, 2 + 12 = 14 hours;
        // repeat 2 of 3 reads as 3/3.
        Assert.Equal(new[] { 2.0, 8.0, 14.0 }, Array.ConvertAll(new[] { 0, 1, 2 }, i => schedule.BlockInstances[i].StartTime.TotalHours));
        Assert.Equal("3/3", schedule.BlockInstances[2].RepeatRatio);

        var single = new LoadBlockReagentMix() { Mix = new ReagentMix() };
        var first = new LoadBlockReagentMix() { Mix = new ReagentMix(), IsMultiple = true };
        var second = new LoadBlockReagentMix() { Mix = new ReagentMix(), IsMultiple = true };
        block.Mixes.AddRange(new[] { first, single, second });
        block.Chambers[0] = second;

        // Mixes are [first, single, second]; second is the second multiple mix, so group 1, and
        // single is in none.
        Assert.Equal(1, block.GetGroupIndex(second));
        Assert.Equal(-1, block.GetGroupIndex(single));
        Assert.False(block.IsSingleMix(0));
        Assert.Null(block.GetMix(1));
    }
}

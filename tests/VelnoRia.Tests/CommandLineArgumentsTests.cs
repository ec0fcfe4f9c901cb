/*
 * Checks that unprefixed name=value and name:value arguments become named options, and that the
 * value itself is not a key.
 */
using Pelmemex.VelnoRia.Common;
using Xunit;

public class CommandLineArgumentsTests
{
    [Fact]
    public void UnprefixedNameValueSetsTheNamedOption()
    {
        var args = new CommandLineArguments(new[] { "mode=fast", "level:3" });

        Assert.Equal("fast", args["mode"]);
        Assert.Equal("3", args["level"]);
        Assert.Null(args["fast"]);
    }
}

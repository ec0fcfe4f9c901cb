using System.Runtime.Serialization;
using Gen2Instrument;
using Xunit;

namespace Gen2Controller.Tests
{
    public class InterfacePlateSettingTests
    {
        /// <summary>
        /// The software setting names the default interface plate. HX, RX, AXMX and C1 each share
        /// their value with an alias name, so Mono prints them as the alias.
        /// </summary>
        [Fact]
        public void TheDefaultInterfacePlateSettingNamesThePlate()
        {
            // GetIPFlag reads nothing of the runtime; no instrument is needed to ask it.
            var runtime = (RuntimeContext)FormatterServices.GetUninitializedObject(typeof(RuntimeContext));
            Assert.Equal(InterfacePlateFlags.HX, runtime.GetIPFlag("HX"));
            Assert.Equal(InterfacePlateFlags.AXMX, runtime.GetIPFlag("axmx"));
            Assert.Equal(InterfacePlateFlags.RX, runtime.GetIPFlag("RX"));
            Assert.Equal(InterfacePlateFlags.Summit, runtime.GetIPFlag("Summit"));
            // No setting, or one naming no plate, keeps the C1 default.
            Assert.Equal(InterfacePlateFlags.C1, runtime.GetIPFlag(null));
            Assert.Equal(InterfacePlateFlags.C1, runtime.GetIPFlag("XY"));
        }
    }
}

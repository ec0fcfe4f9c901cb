/*
 * Exercises the firmware interface from outside: a simulated Gen2 device whose status message
 * follows the commands sent to it, the Intel HEX loader fed temporary files, board drivers opened
 * with no hardware attached, and simulated pressure and temperature boards that deliver points
 * through events. Device state is read only through the MessageReceived handler and the Last...
 * properties. Board points arrive asynchronously once the read timer or data stream is started, so
 * each test blocks on a ManualResetEventSlim set by its handler, for up to five seconds, before
 * reading what the handler stored.
 */
using System;
using System.IO;
using System.Threading;
using FirmwareInterface;
using Xunit;

public class SimulatedDeviceTests
{
    [Fact]
    public void StatusMessageReportsPressuresRegulatorsAndSwitches()
    {
        var device = new SimulatedGen2Device();
        Message last = null;
        // Every message replaces the captured one, so the asserts below see only the status
        // message that came last, after all the commands.
        device.MessageReceived += (s, e) => last = e.Message;
        device.Open();
        device.SetStatusDisplayMode(1, 0);

        device.SetVacuum(true);
        device.SetPump(true);
        device.SetRegulator(2, 12.5);
        device.EjectShuttle();
        device.OpenDoor();
        device.GotoColor(10, 20, 30, 4);

        // elapsed, six pressures (vacuum, tank, ...), five regulators, the switch word
        Assert.Equal("stat", last.Name);
        // The count is 1 elapsed + 6 pressures + 5 regulators + 1 switch word = 13, so pressures
        // sit at 1..6, regulators at 7..11 and the switch word at 12.
        Assert.Equal(13, last.Parameters.Count);
        Assert.Equal(4.0, last.GetDouble(1));
        Assert.Equal(95.0, last.GetDouble(2));
        // Regulator 2 lands at 7 + 2 = 9.
        Assert.Equal(12.5, last.GetDouble(9));
        // The switch word expected once the shuttle is ejected and the door opened, read as a
        // hexadecimal 32-bit value.
        Assert.Equal(0x0402u, last.GetHex32(12));
        Assert.Equal(ShuttleStates.Opened, device.LastShuttleState);
        Assert.Equal(DoorStates.Opened, device.LastDoorState);
        Assert.Equal(ColorModes.Goto, device.LastColorStatus.Mode);
        Assert.Equal(10, device.LastColorStatus.R2);
    }

    [Fact]
    public void AnvilIsRaisedOnlyWithTheShuttleIn()
    {
        var device = new SimulatedGen2Device();
        device.EjectShuttle();

        // With the shuttle ejected the raise is refused by exception and the anvil stays down;
        // closing the shuttle first lets the same call succeed.
        Assert.Throws<NotSafeToRaiseAnvilException>(() => device.RaiseAnvil());
        Assert.Equal(AnvilStates.Down, device.LastAnvilState);

        device.CloseShuttle();
        device.RaiseAnvil();
        Assert.Equal(AnvilStates.Up, device.LastAnvilState);
    }
}

public class HexFileTests
{
    static string Write(params string[] lines)
    {
        string path = Path.GetTempFileName();
        File.WriteAllLines(path, lines);
        return path;
    }

    [Fact]
    public void LoadsDataRecordsAtTheExtendedAddressUpToEndOfFile()
    {
        // Intel HEX: the type 04 record sets the upper address to 0x0001, giving base 0x10000; the
        // data record holds bytes 12 34 56 78 at offset 0; type 01 ends the file, so the data
        // record repeated after it must not be loaded.
        string path = Write(":020000040001F9", ":0400000012345678E8", ":00000001FF", ":0400000012345678E8");

        HexFile file = HexFile.Load(path);

        Assert.Equal(0x10000u, file.StartAddress);
        var block = Assert.Single(file.Blocks);
        Assert.Equal(0x10000u, block.StartAddress);
        // Four bytes make a block of two 16-bit words, the first byte of each pair being the high
        // one (0x12, 0x34 → 0x1234).
        Assert.Equal(2u, block.BlockLength);
        Assert.Equal(0x1234, block.Data[0]);
        Assert.Equal(0x5678, block.Data[1]);
    }

    [Fact]
    public void RecordOfUnsupportedTypeIsRefused()
    {
        // The middle record is of type 03, which the loader does not accept, so the whole load
        // fails rather than skipping it.
        string path = Write(":0400000012345678E8", ":0200000300FFFC", ":00000001FF");

        Assert.Throws<HexParserException>(() => HexFile.Load(path));
    }
}

public class HardwareWithoutDeviceTests
{
    [Fact]
    public void BootInterfaceOverFtdiReportsNoDevice()
    {
        var boot = new FTDIBootInterface(0, 115200, "");

        // With no FTDI device attached, Open fails on the device count and the interface stays
        // closed.
        var e = Assert.Throws<Exception>(() => boot.Open());
        Assert.Contains("number of devices", e.Message);
        Assert.False(boot.IsOpen);
    }

    [Fact]
    public void BoardDriversFailToOpenWithoutTheBoard()
    {
        var granicus = new GranicusDevice();
        var e = Assert.Throws<HardwareDeviceException>(() => granicus.Open());
        // ErrorCode is an int, so the enum is cast to compare.
        Assert.Equal((int)HardwareDeviceError.DeviceNotFound, e.ErrorCode);
        Assert.False(granicus.IsOpen);
        // Close after a failed Open is expected not to throw; the same holds for the Gen2 driver
        // below.
        granicus.Close();

        var gen2 = new Gen2Device();
        Assert.Throws<HardwareDeviceException>(() => gen2.Open());
        Assert.False(gen2.IsOpen);
        gen2.Close();

        var pressure = new PressureSensorBoardV25();
        // IsBoardConnected answers without opening the board, and here says false before Open is
        // tried.
        Assert.False(pressure.IsBoardConnected());
        Assert.Throws<HardwareDeviceException>(() => pressure.Open());
        Assert.False(pressure.IsOpen);
    }
}

public class SimulatedBoardTests
{
    [Fact]
    public void SimulatedBoardsDeliverPointsToSubscribers()
    {
        var pressureBoard = new SimulatedPressureBoard();
        var gotPressure = new ManualResetEventSlim();
        PressurePoint pressure = null;
        pressureBoard.PressurePointReceived += (s, e) => { pressure = e; gotPressure.Set(); };
        pressureBoard.Open();
        // Setting the reference to 10 s makes every tick at least 10 × 10,000,000 = 100,000,000,
        // as checked below.
        pressureBoard.ResetTimeReference(TimeSpan.FromSeconds(10));
        pressureBoard.StartReadTimer();
        Assert.True(gotPressure.Wait(5000));
        pressureBoard.Close();

        // One value per entry of SensorMapping, named in the same order.
        Assert.Equal(pressureBoard.SensorMapping.Count, pressure.GetValues().Length);
        Assert.Equal(pressure.GetNames()[0], pressureBoard.SensorMapping[0].Name);
        Assert.True(pressure.Tick >= TimeSpan.FromSeconds(10).Ticks);

        var temperatureBoard = new SimulatedTemperatureBoard();
        var gotTemperature = new ManualResetEventSlim();
        TemperaturePoint temperature = null;
        temperatureBoard.TemperaturePointReceived += (s, e) => { temperature = e; gotTemperature.Set(); };
        temperatureBoard.Open();
        // The configuration is loaded and the data stream switched on (off = false) before any
        // point is awaited.
        temperatureBoard.LoadConfiguration();
        temperatureBoard.SetDataStreamOff(false);
        Assert.True(gotTemperature.Wait(5000));
        temperatureBoard.Close();

        Assert.Equal(temperature.GetNames().Count, temperature.Temperatures.Length);
        // The simulated board reports 25.0 for every channel.
        Assert.All(temperature.Temperatures, t => Assert.Equal(25.0, t));
        Assert.NotNull(temperatureBoard.Configuration.SerialNumber);
    }
}

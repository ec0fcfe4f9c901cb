/*
 * Tests the instrument layer without the container: timeless instruments built by hand, whose
 * simulated time advances by computed durations, and a simulated instrument whose loader and
 * status respond at once to a SimulatedGen2Device. NewInstrument points the thermocycler's
 * TimeTracker back at the instrument before Boot, so thermal steps add to the instrument's
 * ElapsedTime, and starts a script simulation before any test step. Pneumatic tests install a
 * plate before a carrier, then read each device's state from the module's CurrentStates. Every
 * test builds its own instrument, so no state carries over between tests.
 */
using System;
using System.Linq;
using FirmwareInterface;
using Gen2Core;
using Gen2Instrument;
using Xunit;

public class TimelessInstrumentTests
{
    static Gen2TimelessInstrument NewInstrument()
    {
        var instrument = new Gen2TimelessInstrument(new SimulatedGen2Device(), new Gen2TimelessPneumaticModule(), new Gen2TimelessThermocyclerModule(), new Gen2TimelessLoaderModule());
        ((Gen2TimelessThermocyclerModule)instrument.ThermalModule).TimeTracker = instrument;
        instrument.Boot();
        instrument.StartScriptSimulation();
        return instrument;
    }

    static Gen2TimelessInstrument WithGen2Carrier()
    {
        var instrument = NewInstrument();
        instrument.PneumaticModule.InstallInterfacePlate(new GranicusInterfacePlate());
        instrument.PneumaticModule.InstallChipCarrier(new Gen2ChipCarrier());
        return instrument;
    }

    /// <summary>
    /// Takes the first device the predicate matches and casts its state to T; First throws
    /// InvalidOperationException when nothing matches, and the cast throws InvalidCastException
    /// when the state has another type.
    /// </summary>
    static T StateOf<T>(IGen2PneumaticModule module, Func<PneumaticDevice, bool> which) where T : PneumaticDeviceState
    {
        return (T)module.CurrentStates.First(kv => which(kv.Key)).Value;
    }

    [Fact]
    public void BootsAndInstallsTheGranicusPlateAndAGen2Carrier()
    {
        var instrument = WithGen2Carrier();
        var module = instrument.PneumaticModule;

        Assert.Equal(PneumaticModuleStates.Ready, module.State);
        Assert.Equal(LoaderModuleStates.Loaded, instrument.LoaderModule.State);
        Assert.IsType<GranicusInterfacePlate>(module.InterfacePlate);
        Assert.IsType<Gen2Carrier>(module.ChipCarrier.Carrier);
        // every carrier input hangs off a plate output, every plate input off a block output
        Assert.All(module.ChipCarrier.Carrier.Inputs, i => Assert.Contains(i.ParentDevice, module.InterfacePlate.OwnedDevices));
        Assert.All(module.InterfacePlate.Inputs, i => Assert.Contains(i.ParentDevice, module.PneumaticBlock.Outputs));
    }

    [Fact]
    public void CarrierThePlateDoesNotSupportIsRefused()
    {
        var instrument = WithGen2Carrier();
        var installed = instrument.PneumaticModule.ChipCarrier;

        // An HX carrier on this plate throws ArgumentException and leaves the installed carrier in
        // place.
        Assert.Throws<ArgumentException>(() => instrument.PneumaticModule.InstallChipCarrier(new HXChipCarrier()));
        Assert.Same(installed, instrument.PneumaticModule.ChipCarrier);
    }

    [Fact]
    public void InstallsThePlateWhoseTypeTheShuttleReports()
    {
        var module = NewInstrument().PneumaticModule;
        var plates = new ObservableCollectionEx<InterfacePlate>() { new GranicusInterfacePlate(), new HXInterfacePlate(), new AXMXInterfacePlate() };
        PneumaticModuleEventArgs error = null;
        // Keeps the last InstallIPError event; other events are ignored.
        module.EventTriggered += (s, e) => { if (e.Type == PneumaticModuleEvents.InstallIPError) error = e; };

        // The flags pick the matching plate from the list; RX matches none, which raises the error
        // event and keeps the HX plate.
        module.InstallInterfacePlate(InterfacePlateFlags.C1, plates);
        Assert.IsType<GranicusInterfacePlate>(module.InterfacePlate);
        module.InstallInterfacePlate(InterfacePlateFlags.HX, plates);
        Assert.IsType<HXInterfacePlate>(module.InterfacePlate);
        Assert.Null(error);

        module.InstallInterfacePlate(InterfacePlateFlags.RX, plates);
        Assert.NotNull(error);
        Assert.IsType<HXInterfacePlate>(module.InterfacePlate);
    }

    [Fact]
    public void PressuresAndValvesSetByNameReachTheCarrier()
    {
        var instrument = WithGen2Carrier();
        var module = instrument.PneumaticModule;

        // P0 and P2 are set to 12; the C1.1 and W1 inputs then read 12, C1.2 stays at 0, and
        // switching C1.1 activates three-way valve 19.
        module.SetPressureByNames(new[] { "P0", "P2" }, 12.0);
        module.SetStateByNames(new[] { "C1.1", "W1" }, true);

        Assert.Equal(12.0, StateOf<PressureRegulatorState>(module, d => d.Name == "P0").Pressure);
        Assert.True(StateOf<ThreeWayValveState>(module, d => d is ThreeWayValve && d.Name == "19").IsActive);
        Assert.Equal(12.0, StateOf<CarrierInputState>(module, d => d is CarrierInput && d.Name == "C1.1").PressureState.Pressure);
        Assert.Equal(12.0, StateOf<CarrierInputState>(module, d => d is CarrierInput && d.Name == "W1").PressureState.Pressure);
        Assert.Equal(0.0, StateOf<CarrierInputState>(module, d => d is CarrierInput && d.Name == "C1.2").PressureState.Pressure);
    }

    [Fact]
    public void UnknownNameSwitchesNothing()
    {
        var module = WithGen2Carrier().PneumaticModule;

        // One unknown name throws before anything switches, so C1.1's valve 19 stays inactive.
        Assert.Throws<ArgumentException>(() => module.SetStateByNames(new[] { "C1.1", "nowhere" }, true));
        Assert.False(StateOf<ThreeWayValveState>(module, d => d is ThreeWayValve && d.Name == "19").IsActive);
    }

    [Fact]
    public void ClosedAccumulatorKeepsItsPressureWhenTheLineDrops()
    {
        var module = WithGen2Carrier().PneumaticModule;
        // The accumulator is charged to 10 and closed; dropping its line to 9 afterwards leaves
        // the accumulated pressure at 10.
        module.SetStateByNames(new[] { "ACCU1" }, true);
        module.SetPressureByNames(new[] { "ACCU1" }, 10.0);
        module.SetAccumulatorByNames(new[] { "ACCU1" }, true);
        module.SetAccumulatorByNames(new[] { "ACCU1" }, false);

        module.SetPressureByNames(new[] { "ACCU1" }, 9.0);

        Assert.Equal(10.0, StateOf<CarrierAccumulatorState>(module, d => d is CarrierAccumulator && d.Name == "ACCU1").AccumulatedPressureState.Pressure);
    }

    [Fact]
    public void StemCellProductOutletsSwitchTheirOwnValves()
    {
        var module = NewInstrument().PneumaticModule;
        module.InstallInterfacePlate(new GranicusInterfacePlate());
        module.InstallChipCarrier(new StemCellChipCarrier());

        // ProductOutB activates exactly one three-way valve, the one FindCarrierInputValve returns
        // for B5.
        module.SetStateByNames(new[] { "ProductOutB" }, true);

        var active = module.CurrentStates.Where(kv => kv.Key is ThreeWayValve && ((ThreeWayValveState)kv.Value).IsActive).Select(kv => kv.Key).ToList();
        var b5 = ((Gen2PneumaticModuleBase)module).FindCarrierInputValve("B5");
        Assert.Equal(new PneumaticDevice[] { b5 }, active);
    }

    [Fact]
    public void DeviceStatusMessagesRaiseStatusChanged()
    {
        var instrument = NewInstrument();
        int changes = 0;
        instrument.StatusChanged += (s, e) => changes++;

        ((SimulatedGen2Device)instrument.Device).SetStatusDisplayMode(1, 0);
        instrument.Device.SetRegulator(1, 5.0);

        Assert.NotEqual(0, changes);
    }

    [Fact]
    public void SetTemperatureAdvancesSimulatedTimeByTheRamp()
    {
        var instrument = NewInstrument();

        // From 25 degrees at 2 degrees per second: 70 / 2 = 35 s up to 95, then 40 / 2 = 20 s down
        // to 55, so 55 s in all.
        instrument.ThermalModule.SetRampRate(2.0);
        instrument.ThermalModule.SetTemperature(95.0, true);
        instrument.ThermalModule.SetTemperature(55.0, true);

        // (95 - 25) / 2 + (95 - 55) / 2 seconds
        Assert.Equal(TimeSpan.FromSeconds(55), instrument.ElapsedTime);
    }
}

public class SimulatedInstrumentTests
{
    [Fact]
    public void LoaderLoadsAndEjectsAndBoardStatusReachesTheModules()
    {
        var device = new SimulatedGen2Device();
        var instrument = new Gen2InstrumentSimulation(device, new Gen2PneumaticModuleSimulation(), new Gen2ThermocyclerModuleSimulation(), new Gen2LoaderModuleSimulation(null), null);
        device.SetStatusDisplayMode(1, 0);

        // Load and Eject finish before they return; the states are checked right away.
        instrument.Load();
        Assert.Equal(LoaderModuleStates.Loaded, instrument.LoaderModule.State);
        Assert.True(instrument.LoaderModule.IsLoaded);

        instrument.Eject();
        Assert.Equal(LoaderModuleStates.Ejected, instrument.LoaderModule.State);
        Assert.True(instrument.LoaderModule.IsFullyEjected);

        // Regulator 1 shows up as the P0 reading, and the shuttle eject shows up in the loader
        // status.
        device.SetRegulator(1, 22.0);
        device.EjectShuttle();
        Assert.Equal(22.0, instrument.PneumaticModule.Status.GetERegulatorP0Reading());
        Assert.Equal(ShuttleStates.Ejected, instrument.LoaderModule.Status.ShuttleState);
    }
}

public class AccessControlTests
{
    [Fact]
    public void WithoutWmiTheMachineIsNotInTheAllowedDomain()
    {
        // The check must return false in the test environment.
        Assert.False(AccessControl.IsWithinAllowedDomain());
    }
}

using System;

namespace FirmwareInterface
{
    public enum ShuttleStates
    {
        Unknown,
        Closed,
        Ejected,
        /// <summary>Between closed and ejected.</summary>
        Gap,
        Opened = Ejected
    }

    public enum DoorStates
    {
        Unknown,
        Opened,
        Closed,
        Jammed
    }

    public enum AnvilStates
    {
        Unknown,
        Up,
        Down,
        Lowered = Down
    }

    /// <summary>
    /// Shuttle board status bits. The three type sensor bits together (IPType) give the plate
    /// type as an InterfacePlateFlags value.
    /// </summary>
    [Flags]
    public enum ShuttleBoardFlags : uint
    {
        None = 0,
        InterfacePlateTypeSensor1 = 0x01,
        InterfacePlateTypeSensor2 = 0x02,
        InterfacePlateTypeSensor3 = 0x04,
        InterfacePlatePresenceSensor = 0x08,
        InterfacePlateScanDone = 0x10,
        IP = InterfacePlatePresenceSensor,
        IPType = InterfacePlateTypeSensor1 | InterfacePlateTypeSensor2 | InterfacePlateTypeSensor3,
        ScanDone = InterfacePlateScanDone
    }

    public enum ColorModes
    {
        Set,
        Goto,
        Alternate
    }

    /// <summary>
    /// The LED colours last asked for: one colour (Set, Goto) or two alternating ones.
    /// </summary>
    public class ColorStatus
    {
        public byte R1 { get; set; }
        public byte G1 { get; set; }
        public byte B1 { get; set; }
        public byte R2 { get; set; }
        public byte G2 { get; set; }
        public byte B2 { get; set; }
        public ColorModes Mode { get; set; }
        public int Speed { get; set; }
    }

    /// <summary>
    /// Chip heat spreader modes; 0 glass, 1 silicon.
    /// </summary>
    public enum ChipIHSMode
    {
        GlassIHS = 0,
        SiliconIHS = 1,
        ChipRun,
        CoolRoom,
        Insert,
        VacuumAssisted
    }

    /// <summary>
    /// Pin index 0 left, 1 right, 2 front, 3 back.
    /// </summary>
    public enum InterfacePlatePinTypes
    {
        Left = 0,
        Right = 1,
        Front = 2,
        Back = 3
    }

    /// <summary>
    /// Temperature controller modes: off, or closed-loop control (10).
    /// </summary>
    public enum TempControllerMode
    {
        Off = 0,
        Control = 10
    }
}

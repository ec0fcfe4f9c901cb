/*
 * Loader errors as subclasses of Gen2Core.Gen2Exception. LoaderException is the common base and
 * accepts any code with an optional message. Each subclass takes no arguments and passes its own
 * fixed numeric code and message to the base constructor. Catching LoaderException therefore
 * catches all of them, and the code tells the cases apart.
 */
namespace FirmwareInterface
{
    public class LoaderException : Gen2Core.Gen2Exception
    {
        public LoaderException(int code, string message = null) : base (code, message)
        {
        }
    }

    public class EjectShuttleException : LoaderException
    {
        public EjectShuttleException() : base(8, "Unable to eject")
        {
        }
    }

    public class LoadShuttleException : LoaderException
    {
        public LoadShuttleException() : base(9, "Unable to load")
        {
        }
    }

    /// <summary>
    /// Code 55. The simulated MoveShuttle throws it when the shuttle is out while a plate is
    /// recorded inside.
    /// </summary>
    public class InterfacePlateConflictShuttleException : LoaderException
    {
        public InterfacePlateConflictShuttleException()
            : base(55, "There is already an interface plate inside the system")
        {
        }
    }

    public class NotSupportedInterfacePlateException : LoaderException
    {
        public NotSupportedInterfacePlateException()
            : base(56, "The interface plate was not supported")
        {
        }
    }

    /// <summary>
    /// Code 17. The simulated RaiseAnvil throws it when the shuttle state is Ejected or Unknown.
    /// </summary>
    public class NotSafeToRaiseAnvilException : LoaderException
    {
        public NotSafeToRaiseAnvilException() : base(17, "Shuttle state is ejected or unknown. It is not safe to raise Anvil.")
        {
        }
    }

    public class NotSafeToCloseDoorException : LoaderException
    {
        public NotSafeToCloseDoorException() : base(29, "Shuttle state is ejected or unknown. It is not safe to close door.")
        {
        }
    }

    public class RaiseAnvilException : LoaderException
    {
        public RaiseAnvilException() : base(10, "The anvil could not be raised")
        {
        }
    }

    public class LowerAnvilException : LoaderException
    {
        public LowerAnvilException() : base(11, "The anvil could not be lowered")
        {
        }
    }

    public class CloseDoorException : LoaderException
    {
        public CloseDoorException() : base(7, "The door could not be closed")
        {
        }
    }

    public class OpenDoorException : LoaderException
    {
        public OpenDoorException() : base(6, "The door could not be opened")
        {
        }
    }
}

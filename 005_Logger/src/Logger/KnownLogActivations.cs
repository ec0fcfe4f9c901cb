//
// KnownLogActivations.cs
//
// A part of LogFramework
// Use this start action during log initialization.
//
namespace Logger
{
    /// <summary>
    /// None is 0, the default for an unset field; values are explicit.
    /// </summary>
    public enum KnownLogActivations
    {
        None = 0,
        ApplicationInstance = 1,
        Day = 2,
    }
}

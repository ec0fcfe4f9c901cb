//
// LogWriterConfigurationTrigger.cs
//
// A part of LogFramework
//
namespace Logger
{
    /// <summary>
    /// Once is 0, so an unset trigger means configure at startup.
    /// </summary>
    public enum LogWriterConfigurationTrigger
    {
        Once = 0,             // Configure log once at startup
        Activation = 1,       // Register for configuration triggered by "activations"
    }
}

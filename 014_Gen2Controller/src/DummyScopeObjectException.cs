using System;
using Gen2Core;

namespace Gen2Controller
{
    /// <summary>
    /// Represents an exception that can occur when a <see cref="DummyScopeObject"/> can't do anything upon user input
    /// </summary>
    /// <remarks>
    /// Normally, when a user use the operator or function, an exception will be captured in scripting modules, this
    /// class is provided to use for such purpose
    /// </remarks>
    public class DummyScopeObjectException : Exception
    {
    }
}

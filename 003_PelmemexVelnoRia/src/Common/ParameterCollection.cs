using System;
using System.Collections;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// The parameters an IParameterStore carries (a chip run's Params); serialized with the run.
    /// Written from its callers, which create it and pass it on but read no members.
    /// </summary>
    [Serializable]
    public class ParameterCollection : ArrayList
    {
    }

    /// <summary>One stored parameter (type named by the chip run binder).</summary>
    [Serializable]
    public class Parameter
    {
    }

    /// <summary>A parameter's range (type named by the chip run binder).</summary>
    [Serializable]
    public class Range
    {
    }
}

namespace Gen2Core
{
    /// <summary>
    /// Takes the place of Task&lt;T&gt; as the notification task type when timing is not being
    /// verified (see the VERIFY_TIMING_INTERVAL alias in its users).
    /// </summary>
    public class FakeTask<T>
    {
    }
}

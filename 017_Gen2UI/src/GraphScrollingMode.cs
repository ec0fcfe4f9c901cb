namespace Gen2UI
{
    /// <summary>
    /// How the graph's time window moves: Auto shows all data, Follow keeps the newest data in
    /// view, Free leaves the window where the user put it.
    /// </summary>
    public enum GraphScrollingMode
    {
        Auto,
        Follow,
        Free
    }
}

namespace Gen2UI
{
    /// <summary>
    /// How an editor window was left.
    /// </summary>
    public enum EditorAction
    {
        Save,
        Delete,
        Cancel
    }
}

namespace Gen2Controller
{
    /// <summary>
    /// The base class of all simulation results
    /// </summary>
    public class ScriptResultItem
    {
        /// <summary>
        /// The formatted content of this item
        /// </summary>
        protected string content;
        /// <summary>
        /// Subclasses add no members, so the message level is known only from the item's runtime
        /// type.
        /// </summary>
        public string Content
        {
            get { return content; }
            set { content = value; }
        }
    }

    /// <summary>
    /// An info-level message result
    /// </summary>
    public class InfoScriptResultItem : ScriptResultItem
    {
    }

    /// <summary>
    /// A warning-level message result
    /// </summary>
    public class WarningScriptResultItem : ScriptResultItem
    {
    }

    /// <summary>
    /// An error-level message result
    /// </summary>
    public class ErrorScriptResultItem : ScriptResultItem
    {
    }
}

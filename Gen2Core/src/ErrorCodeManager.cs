namespace Gen2Core
{
    /// <summary>
    /// Turns an error code into the text shown to the user.
    /// </summary>
    public interface IErrorCodeManager
    {
        string GetDescription(int code);
    }

    public class ErrorCodeManager : IErrorCodeManager
    {
        public string GetDescription(int code)
        {
            return string.Format("Error {0}", code);
        }
    }
}

namespace Gen2Controller
{
    /// <summary>
    /// Returns nothing; the implementation itself carries out whatever the user chose.
    /// </summary>
    public interface IEjectChoice
    {
        /// <summary>
        /// Ask choice from uesr for ejecting, this can include continue and end directly, disable heat/cool as needed
        /// it's up to the implemetation UI what combination are performed
        /// </summary>
        void AskEjectChoice();
    }
}

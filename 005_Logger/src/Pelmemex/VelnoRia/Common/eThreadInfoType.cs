namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Members have implicit values 0 to 2, so inserting one mid-list renumbers those after it.
    /// </summary>
    public enum eThreadInfoType
    {
        UpdateExposureTime,
        UpdateProgressMessage,
        UpdatePrototypeInfo                  // used to update the prototype selector
    }
}

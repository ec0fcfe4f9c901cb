namespace Pelmemex.VelnoRia.Common
{
    /// <summary>What holds the samples or reagents loaded on a chip. Written from its callers.</summary>
    public enum eContainerType
    {
        FICC,
        SBSPlate
    }

    /// <summary>Plate layout of a container. Written from its callers.</summary>
    public enum eContainerFormat
    {
        SBS96,
        SBS384,
        SBS384Mod,
        SBS1536,
        Column_SBS96_Plate
    }
}

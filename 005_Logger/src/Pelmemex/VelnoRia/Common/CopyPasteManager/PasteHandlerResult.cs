/*
 * Result codes with no explicit values, so eSuccess is 0 and the seven non-success outcomes after
 * it take 1 through 7 in declaration order.
 */
namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    public enum PasteHandlerResult
    {
        eSuccess,
        eFail,
        eNoClipboardText,
        eFailedFitTest,
        eUserCancel,
        eNoDetectedBlocks,
        eFailedTypeCast,
        eNoData
    }
}

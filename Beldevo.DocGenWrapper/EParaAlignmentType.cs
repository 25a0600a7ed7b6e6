/*
 * Declares a one-member paragraph alignment enumeration whose only value is 0.
 */
namespace Beldevo.DocGenWrapper
{
    public enum EParaAlignmentType
    {
        PAT_Left = 0
    }
}

/*
 * Sixteen layout order codes numbered 1 to 16 with no zero member, so default(SimpleNupType) names
 * no value.
 */
namespace Beldevo.DocGenWrapper
{
    // the NupType of an Impose/SimpleNup layout (InxAutoImposeLayout; 1 when absent)
    public enum SimpleNupType
    {
        /// <summary>
        /// A cast from an unlisted integer such as 0 or 17 still compiles and matches none of
        /// these.
        /// </summary>
        NupType_LR_TB = 1,
        NupType_RL_TB = 2,
        NupType_LR_DT = 3,
        NupType_BT = 4,
        NupType_LR_BT_Between = 5,
        NupType_RL_BT_Between = 6,
        NupType_LR_DT_Between = 7,
        NupType_BT_Between = 8,
        NupType_TB_LR = 9,
        NupType_TB_RL = 10,
        NupType_TB_BT = 11,
        NupType_TB_LR_Between = 12,
        NupType_TB_RL_Between = 13,
        NupType_TB_LR_DT = 14,
        NupType_TB_BT_Between = 15,
        NupType_TB_LR_DT_Between = 16
    }
}

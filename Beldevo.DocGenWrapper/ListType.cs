namespace Beldevo.DocGenWrapper
{
    // the "Type" of a List element, as FlowAreaHelper.GetList reads it
    public enum ListType
    {
        Numbered = 0,   // List, numbered or lettered
        Lettered = 3,   // ZapfDingbatsNumberList, with a NumberType
        Symbol = 4      // ZapfDingbatsList, with a CharNumber
    }

    public enum ListNumberType
    {
        /// <summary>
        /// The only defined value. ToXml leaves NumberType out when it equals this.
        /// </summary>
        ARABIC = 0
    }
}

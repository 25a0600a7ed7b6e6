/*
 * Integer codes tagging each flow object's kind; DocPageHelper.AddFlowObj compares an object's
 * Type against them to pick the container method that lays it out.
 */
namespace Beldevo.DocGenWrapper
{
    public class BaseFlowType
    {
        public const int FLOW_TYPE_CHUNK = 1;
        public const int FLOW_TYPE_PHRASE = 2;
        public const int FLOW_TYPE_PARAGRAPH = 3;
        public const int FLOW_TYPE_TABLE = 4;
        public const int FLOW_TYPE_LIST = 5;
        public const int FLOW_TYPE_PDFBKIMAGE = 6;
        public const int FLOW_TYPE_LISTITEM = 7;

        public const int FLOW_TYPE_IMAGE = 8;
    }
}

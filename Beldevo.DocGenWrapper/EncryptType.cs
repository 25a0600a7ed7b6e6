namespace Beldevo.DocGenWrapper
{
    // the Encrypt attribute of an .inx SplitFile/FileAttribute
    public enum EncryptType
    {
        /// <summary>
        /// None is 0, so an unset field of this type means no encryption.
        /// </summary>
        EncryptType_None = 0,
        EncryptType_SrcPdf = 1
    }
}

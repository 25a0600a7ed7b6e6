/*
 * Declares two native Win32Crypt.dll calls that take password, file-ID and key byte arrays, each
 * followed by its length, and return a bool.
 */
using System.Runtime.InteropServices;

namespace Beldevo.Win32Wrapper
{
    public class Win32CryptWrapper
    {
        [DllImport("Win32Crypt.dll", EntryPoint="GetDecrypt")]
        public static extern bool GetDecrypt(
            [In] byte[] ownerPasswrd, int nLen1,
            [In] byte[] userPasswrd, int nLen2,
            [In] byte[] fileID1, int nLen3,
            int nCryptBitLen, int nVersion, int nRevision, int nPermission,
            [In] byte[] ownerKey, int nLen4,
            [In] byte[] userKey, int nLen5,
            [In, Out] byte[] key, ref int nKeyLen);

        /// <summary>
        /// Unlike GetDecrypt, the owner and user key arrays are marshalled both ways and their
        /// lengths passed by reference, so they must be allocated before the call.
        /// </summary>
        [DllImport("Win32Crypt.dll", EntryPoint="GetEncrypt")]
        public static extern bool GetEncrypt(
            [In] byte[] ownerPasswrd, int nLen1,
            [In] byte[] userPasswrd, int nLen2,
            [In] byte[] fileID1, int nLen3,
            int nPermission,
            [In, Out] byte[] ownerKey, ref int nLen4,
            [In, Out] byte[] userKey, ref int nLen5,
            [In, Out] byte[] key, ref int nKeyLen);
    }
}

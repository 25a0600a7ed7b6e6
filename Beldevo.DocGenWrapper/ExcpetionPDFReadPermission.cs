/*
 * Exception raised when the source PDF cannot be opened for reading.
 */
using System;

namespace Beldevo.DocGenWrapper
{
	public class ExcpetionPDFReadPermission:Exception
	{
		public ExcpetionPDFReadPermission(string strMsg):base(strMsg)
		{
		}
	}
}

/*
 * Exception raised when a page of the source PDF cannot be imported.
 */
using System;

namespace Beldevo.DocGenWrapper
{
	public class ExcpetionPDFFullPermission:Exception
	{
		public ExcpetionPDFFullPermission(string strMsg):base(strMsg)
		{
		}
	}
}

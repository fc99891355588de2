/*
 * Reports whether an exception's Message starts with a known custom error id. The text before the
 * first tab is parsed as a uint and looked up in CCustomException.HRESULT, so "12\tmsg" checks id
 * 12. With no tab the result is false, and an unparsable prefix throws
 * ERR_INVALID_CUSTOMERROR_FORMAT.
 */
using System;
using System.Globalization;
using custom_exception;

namespace cpservices
{
	public class CErrorHandling
	{
		public const string IDATABASE ="Database";
		public const string SLASHT="\t";

		public CErrorHandling()
		{

		}

		public bool CheckErrorCode(System.Exception eException)
		{


			string s=eException.Message;

			int customErrorLength=s.IndexOf(SLASHT,0);
			if(customErrorLength < 0)
			{
				return false;
			}
			else
			{
				uint customErrorId=0;
				try
				{
					customErrorId = uint.Parse(s.Substring(0,customErrorLength),NumberFormatInfo.InvariantInfo);
				}
				catch
				{
					CCustomException ce=CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_CUSTOMERROR_FORMAT,this.GetType().ToString(),"Validate",System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}

				return System.Enum.IsDefined(typeof(CCustomException.HRESULT),(CCustomException.HRESULT)customErrorId);
			}

		}
	}
}

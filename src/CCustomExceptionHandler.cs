using System;
using custom_exception;
using System.Globalization;

namespace cpservices
{
	internal class CCustomExceptionHandler
	{
		public CCustomExceptionHandler()
		{
			
		}

		public const string CUST_EXCPT_HNDLER="CCustomExceptionHandler";


		#region exceptions

		public static uint GetHRESULTID(CCustomException eException)
		{
			return eException.ErrorID;
		}

		/// <summary>
		/// A non-custom exception gets ERR_UNEXPECTED_EXCEPTION and "|" put in front of its Source,
		/// then it is rethrown; a custom one is rethrown as it is.
		/// </summary>
		public static void HandleE(System.Exception eException)

		{
			if(CCustomException.CheckErrorIDExsists(eException)==false)
			{
				
				//exception not custom, need to wrap to custom exceptions.
				
				eException.Source=Convert.ToUInt32(CCustomException.HRESULT.ERR_UNEXPECTED_EXCEPTION,NumberFormatInfo.InvariantInfo).ToString(NumberFormatInfo.InvariantInfo)+"|"+eException.Source;
				CCustomException.Rethrow(eException);
			}
			else
			{
				//already custom character
				CCustomException.Rethrow(eException);
			}
		}

		/// <summary>
		/// Same as HandleE, but a non-custom exception is tagged with the given id.
		/// </summary>
		public static void HandleE(System.Exception eException, uint new_ErrorID)
		{
			if(CCustomException.CheckErrorIDExsists(eException)==false)
			{
				
				//exception not custom, need to wrap to custom exceptions.
				
				eException.Source=new_ErrorID.ToString(NumberFormatInfo.InvariantInfo)+"|"+eException.Source;
				CCustomException.Rethrow(eException);
			}
			else
			{
				//already custom character
				CCustomException.Rethrow(eException);
			}
		}

	
		/// <summary>
		///Creates a custom exception with exception code set as NULL_OBJECT - and throws
		/// </summary>
		public static void HandleNew(object obj)
		{
			// A non-null object does nothing; only null raises ERR_NULL_OBJECT.
			if( obj == null )
			{
				CCustomException eException = CreateException (	(uint)CCustomException.HRESULT.ERR_NULL_OBJECT,
					CUST_EXCPT_HNDLER, 
					"HandleNew", 
					System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
			
				throw eException;
		

			}
		}

		/// <summary>
		/// Creates a custom exception with Source=Codeplug Services, Message=ErrorID, ClassName, FunctionName, Trace
		/// </summary>
		public static CCustomException CreateException(	uint ErrorID, string ClassName, string FunctionName, string Trace)
		{
			
			// Source is always "Codeplug Services", and class and function are joined with ", "
			// for the error text.
			CCustomException eException = new CCustomException(ErrorID,"Codeplug Services",
				ClassName + ", " + FunctionName,
				Trace);
			return eException;
		}

		#endregion Others
	}
}

/*
 * Defines the coded exception that every error of the codeplug services is raised as, and the
 * enums of its numeric error ids. The constructor puts the id at the front of Message, so an
 * exception can be recognised by its text or by its ErrorID. CheckErrorIDExsists also accepts a
 * foreign exception whose Source begins with digits and a bar. Rethrow passes an exception on
 * without losing its stack trace.
 */
using System;
using System.Globalization;
using System.Runtime.ExceptionServices;

namespace custom_exception
{
	/// <summary>
	/// The coded exception of the codeplug services. Its Message starts with the decimal error id
	/// and a tab, then holds the class and function that raised it and the trace.
	/// </summary>
	public class CCustomException : Exception
	{
		/// <summary>
		/// Error ids raised by name.
		/// </summary>
		public enum HRESULT : uint
		{
			/// <summary>
			/// No value in this enum repeats a value of the other id enums in this file, so an
			/// ErrorID alone tells which enum it comes from.
			/// </summary>
			BAD_CONTAINER_REFERENCE = 1200,
			CCPS_ERR_ALREADY_EXIST = 1201,
			CCPS_ERR_INTERNAL = 1202,
			CCPS_ERR_NO_MEM_AVAIL = 1203,
			CCPS_ERR_NO_SUCH_TYPE = 1204,
			COULD_NOT_FIND_IT = 1205,
			CP_E_ERR_TYPE_NOT_FOUND_IN_TAGID = 1206,
			CP_E_OPERATION_FAILED = 1207,
			ERR_FILE_XMLFILE_LOAD = 1208,
			ERR_INVALID_CPSIZE = 1209,
			ERR_INVALID_CPVERSION = 1210,
			ERR_INVALID_CUSTOMERROR_FORMAT = 1211,
			ERR_INVALID_MODEL = 1212,
			ERR_INVALID_RADIOCLASS_BY_MODEL = 1213,
			ERR_INVALID_REGION = 1214,
			ERR_INVALID_UPDATETYPE = 1215,
			ERR_NULL_OBJECT = 1216,
			ERR_PRODUCT_NAME = 1217,
			ERR_RADIODATABASE_NOTFOUND = 1218,
			ERR_UNEXPECTED_EXCEPTION = 1219,
			ERR_UNSUPPORTED_CP_VERSION = 1220,
			GI_CPSERVICES_CPST_CREATE_TYPEID_LMX = 1221,
			GI_CPSERVICES_CPST_NOT_FOUNDPACKUNPACKLMX = 1222,
			GI_CPSERVICES_CPST_NOT_FOUND_TYPEIDLMX = 1223,
			GI_CPSERVICES_CP_LOAD_UNPACK_FILE = 1224,
			HRF_CPDATA_BAD_XML_FORMAT = 1225,
			HRF_INVALID_CP_DATA_FILE = 1226,
			HRF_PACK_DECRYPT = 1227,
			HRF_UPRP_INTERFACE_INTERNAL = 1228,
			HR_BC_CP_ARRAY_TRANSCATION_ERROR = 1229,
			HR_BC_CP_FILE_IN_USE = 1230,
			HR_BC_CP_FILE_NOT_EXIST = 1231,
			HR_BC_CP_FILE_OPEN_FAIL = 1232,
			HR_BC_CP_FILE_READ_FAIL = 1233,
			HR_BC_CP_NOT_FOUND_CP_FILE = 1234,
			HR_BC_CP_NO_ID_INFO_IDENTIFIED = 1235,
			HR_BC_CP_NotLegitimateCodeplugFile = 1236,
			HR_BC_CP_SIZE_CAPACITY_NOT_MATCH = 1237,
			HR_BC_CP_WRONG_STRUCTURE_INFO = 1238,
			HR_BC_ISH_TYPE_NO_EVEN_SIZE = 1239,
			HR_INVALIDOPERATION = 1240,
			XPSERR_PASTE_TYPE = 1241,
			XPSERR_TYPE_ID_INVALID = 1242,
			XPSERR_XML_BUF_INVALID = 1243,
			cpem_BT_UA = 1244,
			cpem_CCV_TV = 1245,
			cpem_CNC_AF = 1246,
			cpem_CTF_WF = 1247,
			cpem_CreX_UndxN = 1248,
			cpem_Ctmpnp_Cont = 1249,
			cpem_FBSF_RF = 1250,
			cpem_GFK_NA = 1251,
			cpem_GMDFFdE_U = 1068,
			cpem_MW_OL = 1252
		}

		private uint m_uiErrorID;

		/// <summary>
		/// With ErrorID 1208, the Message becomes "1208", a tab, sClassAndFunction, a tab and
		/// sTrace; InvariantInfo keeps group separators and local digits out of the number.
		/// </summary>
		public CCustomException(uint ErrorID, string sSource, string sClassAndFunction, string sTrace)
			: base(ErrorID.ToString(NumberFormatInfo.InvariantInfo) + "\t" + sClassAndFunction + "\t" + sTrace)
		{
			m_uiErrorID = ErrorID;
			// Source holds the caller's sSource rather than the assembly name that .NET would
			// otherwise set.
			Source = sSource;
		}

		public uint ErrorID
		{
			get { return m_uiErrorID; }
		}

		/// <summary>
		/// True for a custom exception, or for another exception whose Source HandleE has already
		/// tagged with "id|".
		/// </summary>
		public static bool CheckErrorIDExsists(Exception eException)
		{
			if (eException is CCustomException)
			{
				return true;
			}
			string sSource = eException.Source;
			// A null Source gives -1, and the check that follows rejects it in the same way as a
			// Source without a bar.
			int iBar = (sSource == null) ? -1 : sSource.IndexOf('|');
			// A Source that starts with the bar, such as "|x", has no digits before it and is
			// refused. So is a Source with no bar at all.
			if (iBar <= 0)
			{
				return false;
			}
			// Every character before the first bar must be a digit: "1208|x" passes and "12a|x"
			// fails.
			for (int i = 0; i < iBar; i++)
			{
				if (!Char.IsDigit(sSource, i))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Throws the exception again, keeping its original stack trace.
		/// </summary>
		public static void Rethrow(Exception eException)
		{
			// ExceptionDispatchInfo throws the same exception object again, with its original
			// stack trace plus the rethrow point; a plain throw of the exception would reset the
			// trace.
			ExceptionDispatchInfo.Capture(eException).Throw();
		}
	}

	/// <summary>
	/// Error ids of the CCPServices entry points.
	/// </summary>
	public enum customErrors : uint
	{
		ERR_ADD_FUNCTION_CPSERVICE = 1400,
		ERR_BATTERY_LEVEL_LOW = 1401,
		ERR_CANNOT_CLONE_SAME_RADIO = 1402,
		ERR_CANNOT_WRITE_SAME_RADIO = 1403,
		ERR_DELETE_FUNCTION_CPSERVICE = 1404,
		ERR_GETARCHIVEINFO_FUNCTION_CPSERVICE = 1405,
		ERR_GETAVAIL_FUNCTION_CPSERVICE = 1406,
		ERR_GETDOCUMENT_FUNCTION_CPSERVICE = 1407,
		ERR_GETIMAGEINFO_FUNCTION_CPSERVICE = 1408,
		ERR_GETPRODUCTINFO_FUNCTION_CPSERVICE = 1409,
		ERR_INVALID_CPVER = 1410,
		ERR_INVALID_MODEL = 1411,
		ERR_INVALID_PASSWORD = 1412,
		ERR_MODEL_COMPARE_FUNCTION_CPSERVICE = 1413,
		ERR_MODIFIED_MODEL_NUMBER = 1414,
		ERR_MODIFYITEM_FUNCTION_CPSERVICE = 1415,
		ERR_MOVE_FUNCTION_CPSERVICE = 1416,
		ERR_PASSWORD_FUNCTION_CPSERVICE = 1417,
		ERR_PASTEITEM_FUNCTION_CPSERVICE = 1418,
		ERR_READARCHIVE_CPSERVICE = 1419,
		ERR_READDEVICE_CPSERVICE = 1420,
		ERR_REDO_FUNCTION_CPSERVICE = 1421,
		ERR_REGION_INVALID = 1422,
		ERR_RESET_DEVICE_FAILED_AFTER_WRITE = 1423,
		ERR_RETRIEVEITEM_FUNCTION_CPSERVICE = 1424,
		ERR_RETRIEVERANGE_FUNCTION_CPSERVICE = 1425,
		ERR_SERIALNUM_COMPARE_FUNCTION_CPSERVICE = 1426,
		ERR_SERVICCE_INSTANCE_CREATE_FAILED = 1427,
		ERR_UNDO_FUNCTION_CPSERVICE = 1428,
		ERR_WRITEARCHIVE_CPSERVICE = 1429,
		ERR_WRITEDEVICE_CPSERVICE = 1430
	}

	/// <summary>
	/// Error ids of the range and availability checks (CFldRange).
	/// </summary>
	public enum CPSERVICESERROR : uint
	{
		ATTRIBUTE_ERROR = 1300,
		AVAILXML_NOT_LOADED = 1301,
		CP_ATTRIBUTE_NOT_FOUND = 1302,
		CP_VALUE_NOT_FOUND = 1064,
		DEFAULT_NOT_FOUND = 1303,
		FILE_NOT_FOUND = 1304,
		FLD_RANGE_ERROR = 1305,
		GUI_VALUE_NOT_FOUND = 1306,
		IMAGE_ATTRIBUTE_NOT_FOUND = 1307,
		INVALID_RANGE_NODE = 1308,
		INVALID_TEMPLATE_VERSION = 1309,
		MISSING_FIELD_INRANGENODE = 1310,
		OFFSET_LENGTH_OUTRANGE = 1311,
		RANGEXML_NOT_LOADED = 1312,
		RANGE_DEFAULT_NOT_FOUND = 1313,
		RANGE_NOT_FOUND = 1314,
		SPECIAL_CHAR_NOT_SET = 1315,
		TAG_NOT_FOUND = 1316,
		VALIDATE_AVAIL_ERROR = 1317
	}

	public class Error
	{
		/// <summary>
		/// Error ids of the dependency checks.
		/// </summary>
		public enum HResult : uint
		{
			HR_INT_LEVEL = 1500,
			HR_INT_MISMATCH = 1501,
			HR_INT_OUT_OF_RANGE = 1502,
			HR_INT_UNKNOWN_NODE = 1503
		}
	}

	public class CCustomExceptionType
	{
		/// <summary>
		/// These are uint constants rather than enum members, so they compare with ErrorID without
		/// a cast.
		/// </summary>
		public const uint E_GETNODEINUPDNODES_FAILURE = 1550;
		public const uint E_INVALID_STEP_SIZE_OF_RANGE = 1551;
		public const uint E_LESSERVAL_NOT_FOUND = 1552;
		public const uint E_OBJECT_CREATION_FAILURE = 1553;
	}
}

/*
 * Loads two encrypted XML specifications when it is built: a pack/unpack layout and a type/access
 * table. It then uses them to turn GUI-side codeplug data into byte sections that are written to a
 * radio. The constructor decrypts each file with KEY and IV, runs CheckCPVersion on it, and passes
 * both documents to a CCPXmlHandling instance whose guiData PackAppSection later reads, so
 * construction must succeed before any packing. PackAppSection stamps the programming date into
 * that GUI data, walks each element section of the layout, skips those whose ACCESS in the type
 * table is READONLY, and writes each packed section at the offset of its chosen LOCATION.
 * PackOneField reads one field's OFFSET, CONVERSION, LENGTH and MASK and converts its GUI value to
 * bytes, while PackByte and GetNumOfShiftBits merge a value into a byte under a bit mask.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;
using System.Text;
using System.IO;
using CommunicationController;


namespace cpservices
{
	/// <summary>
	/// Summary description for CBeaconApp.
	/// </summary>
	internal partial class CBeaconApp
	{
		#region constants
        /// <summary>
        /// Conversion names held as exact text; the formula-shaped ones relate a GUI value to a CP
        /// value, so GUI=CP*25 pairs CP 4 with GUI 100 and GUI=CP+1 pairs CP 0 with GUI 1.
        /// </summary>
        private const string STR_CVT01						= "HEXTOHEX";
        private const string STR_CVT02						= "ASCII";
        private const string STR_CVT03						= "BCD";
        private const string STR_CVT04						= "CP_SQCHCONT";
        private const string STR_CVT05						= "GUI=(10(cp/1000))/1000roundnearest0.1";
        private const string STR_CVT06						= "GUI=(CP*30)+180";
        private const string STR_CVT07						= "GUI=(CP+1)*10";
        private const string STR_CVT08						= "GUI=(CP+1)*5";
        private const string STR_CVT09						= "Bool";
        private const string STR_CVT10						= "GUI=CP";
        private const string STR_CVT11						= "GUI=CP*(-3)";
        private const string STR_CVT12						= "GUI=CP*0.025";
        private const string STR_CVT13						= "GUI=CP*0.25";
        private const string STR_CVT14						= "GUI=CP*100";
        private const string STR_CVT15						= "GUI=CP*15";
        private const string STR_CVT16						= "GUI=CP*25";
        private const string STR_CVT17						= "GUI=CP*250";
        private const string STR_CVT18						= "GUI=CP*30";
        private const string STR_CVT19						= "GUI=CP*5";
        private const string STR_CVT20						= "GUI=CP*50";
        private const string STR_CVT21						= "GUI=CP*60";
        private const string STR_CVT22						= "GUI=CP/2";
        private const string STR_CVT23						= "GUI=CP+1";
        private const string STR_CVT24						= "GUI=CP-1";
        private const string STR_CVT25						= "Text";
        private const string STR_CVT26						= "On/Off";
        private const string STR_CVT27						= "Frq";
        private const string STR_CVT28						= "Choice";
        private const string STR_CVT29						= "FRQ3";
        private const string STR_CVT30						= "FRQ6";
        private const string STR_CVT31						= "FRQ1";
        private const string STR_CVT33						= "GUI=CP*50+350";
        private const string STR_CVT34						= "F1_GUI=CP/10";
        private const string STR_CVT35						= "ISHTYPE";
        private const string STR_CVT36						= "BCHR";
        private const string STR_CVT37						= "GUI=CP*240";
        private const string STR_CVT38						= "GUI=CP*25+200";
        private const string STR_CVT39						= "GUI=CP*500";
        private const string STR_CVT40						= "GUI=-CP/65536";
        private const string STR_CVT41						= "GUI=CP/65536";
        private const string STR_CVT42						= "GUI=-CP/2097152";
        private const string STR_CVT43						= "GUI=-CP";
        private const string STR_CVT44						= "OCTAL";
        private const string STR_CVT45						= "BCH";
        private const string STR_CVT46						= "GUI=CP*3-116";
        private const string STR_CVT47						= "BCDS";
        private const string STR_CVT48						= "MICGAIN";
        private const string STR_CVT49						= "GUI=CP*30+360";
		private const string STR_CVT50						= "GUI=CP*200";
        private const string STR_CVT51						= "ALRTONEVOLOFF";
        private const string STR_CVT52						= "PRIVACY";
        private const string STR_CVT53						= "MDCCALLID_BCH";
		private const string STR_CVT54						= "GUI=400+(CP-1)*50";
		private const string STR_CVT55						= "GUI=CP*10";
		private const string STR_CVT56						= "GUI=CP*1000";
		private const string STR_CVT57						= "GUI=CP*0.05";

		/// <summary>
		/// Variables defined to store the Beacon Components name.
		/// </summary>
        private const string BEACON_CVT1					= "TPL";
        private const string BEACON_CVT2					= "STRIPPL";
        private const string BEACON_CVT3					= "RX_SUBTONE";
        private const string BEACON_CVT4					= "TX_SUBTONE";
        private const string BEACON_CVT5					= "RX_PLL_N";
        private const string BEACON_CVT6					= "RX_PLL_A";
        private const string BEACON_CVT7					= "RX_PLL_R";
        private const string BEACON_CVT8					= "TX_PLL_N";
        private const string BEACON_CVT9					= "TX_PLL_A";
        private const string BEACON_CVT10					= "TX_PLL_R";
        /// <summary>
        /// Unlike the component names around it, this entry is formula-shaped like the STR_CVT
        /// group.
        /// </summary>
        private const string BEACON_CVT11					= "GUI=CP*0.1";
        private const string BEACON_CVT12					= "CH_ONOFF";
		private const string BEACON_CVT13					= "PRIMECHEN";
		private const string BEACON_CVT14					= "TOTEN";
		private const string BEACON_CVT15					= "date";
		private const string BEACON_CVT16					= "CPVER";

		private const byte APPREGION = 0x80;
		/// <summary>
		/// Variable defined to store the APP_PARTITION checksum.
		/// </summary>
		private const string APP_PARTITION = @"APP_PARTITION";
		/// <summary>
		/// Variable defined to store the SECURITY_PARTITION checksum.
		/// </summary>
		private const string SECURITY_PARTITION = @"SECURITY_PARTITION";
        /// <summary>
        /// Variable defined to store the CS_PARTITION string.
        /// </summary>
		private const string CS_PARTITION = @"CS_PARTITION";
		private const string DISLISTH = "DISLISTH";
		private const string DISLISTL	= "DISLISTL";
		private const string COMPOSITE	= "COMPOSITE";
		private const string CONLIST	= "CONLIST";
		private const string CONLISTDATA	= "CONLISTDATA";
		private const string CONLISTINFO	= "CONLISTINFO";
        private const string CPROOTTAG = "<BEACON_CODEPLUG></BEACON_CODEPLUG>";
         
		/// <summary>
		/// Variables stores XML tags.
		/// </summary>
		private const string ACTUALTYPE			= "ActualTypeID";
		private const string YES				= "Yes";
		private const string NO					= "No";
		private const string PARTIAL			= "Partial";
		private const string CUSTOM				= "Custom";
		private const string ALL				= "All";
		private const string LISTID				= "ListID";
		private const string LISTLETID			= "ListLetID";
		private const string CLONABLE			= "Clonable";
		private const string ENTRY_INFO			= "_ENTRY_INFO";
       
		private const string CS_INFO_TYPE		= "CS_INFO_TYPE";
		private const string CS_UUID			= "CS_UUID";
		private const string CS_MODEL			= "CS_MODEL";
		private const string CS_FWVER			= "CS_FWVER";
		private const string CPVAL				= "CPVAL";
        /// <summary>
        /// Variables stores XML tags.
        /// </summary>
		private const string STRUCTURE			= "STRUCTURE";
		private const string ZERO				= "0";
		private const string ONE				= "1";
		private const string CPS				= "CPS";
		private const string READONLY			= "READONLY";
		private const string ASSOCIATEDTYPE		= "AssociatedType";
		private const string LISTLETNEEDED		= "ListLetNeeded";
		private const string ACCESS				= "ACCESS";
		private const string DLT_TYPE			= "DLT_TYPE";
		private const string LEQ				= "_LEQ";
		private const string ENTRY_DATA			= "_ENTRY_DATA";

		/// <summary>
		/// IO functions
		/// </summary>
		private const string	IO_DEFRAGMENTCODEPLUG = "DEFRAGMENTCODEPLUG";

		/// <summary>
		/// Constants
		/// </summary>
		private const int INT_65535 = 65535;
		/// <summary>
		/// Standard numeric format string for two-digit zero padding, used when building the
		/// programming datestamp so that a month of 3 becomes 03.
		/// </summary>
		private const string D2 = "D2";

		// APP partition related and radio codeplug file related constant
		public const string KEY	= "XXXXXXXXXXXXXXXXXXXXXXXX";
		public const string IV		= "YYYYYYYY";
		/// <summary>
		/// BOM1 followed by BOM2 is the UTF-16 little-endian byte order mark, 0xFF then 0xFE.
		/// </summary>
		private const byte BOM1 = 0xff;
		private const byte BOM2 = 0xfe;

        private const string DEVICEINFO = "DeviceInfo";
        private const string SZ_QUERY_RADIO_SOFTWAREVERSION = "QUERYRADIOSOFTWAREVERSION";
		private const string MODEL_TYPE = "MODEL_TYPE";
        private const string READ_DEVICE = "ReadDevice";
        private const string LANGUAGEPACK_DIR = "/languagepacks";
        private const string FTN_CHECKCPVERSION = "CheckCPVersion";
        private const string SZ_QUERY_RADIO_PASSWORD	= "QUERYRADIOPASSWORD";

		/// <summary>
		/// Channel record layout values; EACH_CHANNEL_LEN (0x20) and CHANNEL_INFO_LEN (32) are the
		/// same size, written in hex and in decimal.
		/// </summary>
		private const int CH_INFO_CS_OFFSET = 0x15;
		private const int CH_RESERVE1_LEN = 0x0A;
		private const int CH_RESERVE2_LEN = 0x08;
		private const int EACH_CHANNEL_LEN = 0x20;
		private const int CHANNEL_INFO_LEN = 32;

		private const string FTN_UNPK_SNGLE_FIELD = "UnpackSingleField";
		private const int SCANLISTNUM = 3;
		private const string STR_F1			= "f1";
		private const string STR_F3			= "f3";
		private const string STR_F6			= "f6";
		#endregion

		#region private & internal member variables
		/// <summary>
		/// Filled once in the constructor with 40 entries, each pairing two ascending numbers with
		/// a code, the codes running from 11 to 50.
		/// </summary>
		private ArrayList m_userTPLToneFilter;

		/// <summary>
		/// Field names for which PackOneField returns no field bytes; PackOneField only tests
		/// whether a name is present as a key.
		/// </summary>
		private Hashtable m_hashSpecialFields;

		// private member variables
		private CDeviceInfo						m_cdiDeviceInfo=null;
		/// <summary>
		/// Built last in the constructor from the two decrypted documents; its guiData is the
		/// GUI-side tree that PackAppSection stamps and packs.
		/// </summary>
		internal CCPXmlHandling						m_xhCPXmlHandling=null;
		// The typeidXmlDoc here has been decrypted...
		private System.Xml.XmlDocument				m_xdTypeIDDoc=null;	
		/// <summary>
		/// Decrypted packunpack.lmx. The element children of its root are the sections
		/// PackAppSection walks, each with LOCATION children, and its field nodes carry a type
		/// attribute plus OFFSET, CONVERSION, LENGTH and MASK children.
		/// </summary>
		private System.Xml.XmlDocument				m_xdUnpackPackDoc=null;
        private CXMLProcess							m_xpXmlProcess=null;
		private CFldRange							m_cfrFldRange=null;
		private CDataConvert						m_cdcDataConvert=null;
        private int iAvailMemSize = 0;
        private System.Xml.XmlDocument				m_xdLangFileInfo=null;
		private System.Xml.XmlDocument				m_xdLangRadioInfo=null;
		private byte[][] byteLPKGData = null;

		private uint		m_iAvailMemSize = 0;					// To record the available memory size used in all the DecodeOneField function calls
		
		// File stream related member variables
		private System.IO.FileStream			m_fs = null;
		private System.IO.FileInfo				m_fi = null;

        private bool blCompositeExist	= false;
        private bool blConListExist		= false;
        private bool blDisListExist		= false;
		private string	m_sInstallPath = null;


		#endregion
        #region public member functions
        /// <summary>
        /// 
        /// </summary>
        /// <param name="cdiDeviceInfo"></param>
        /// <param name="sInstallPath"></param>
		public CBeaconApp(ref CDeviceInfo cdiDeviceInfo, ref string sInstallPath)
		{
			// Custom exceptions raised inside, including the load errors below, pass straight out
			// through the first catch; any other failure is handed to HandleE.
			try
			{
				m_sInstallPath = sInstallPath;
			    m_cdiDeviceInfo				=	cdiDeviceInfo		;
				m_cfrFldRange				=	new CFldRange(ref cdiDeviceInfo, ref sInstallPath);

				m_xdUnpackPackDoc			=	new System.Xml.XmlDocument	();
				m_xdTypeIDDoc				=	new System.Xml.XmlDocument	();
		       
				m_xdLangFileInfo			=	new System.Xml.XmlDocument	();
		        m_xdLangRadioInfo			=	new System.Xml.XmlDocument	();
				
				m_cdcDataConvert			=	new CDataConvert	();
				byteLPKGData				=	null				;
				m_iAvailMemSize				=	0					;
				m_fs						=	null				;
				m_fi						=	null				;

				blCompositeExist			=	false				;
                blConListExist				=	false				;
                blDisListExist				=	false				;

				// decrypt the contents of the encrypted files into a string for the document load.
				secure.ISecure cobj = new secure.CEncodeDecode();

                // Existence is checked before decrypting, so a missing file yields its own
                // not-found code rather than the generic load-failure code used below.
                if (false == System.IO.File.Exists(sInstallPath + "/packunpack.lmx"))
                {
                    throw CCustomExceptionHandler.CreateException(System.Convert.ToUInt32(custom_exception.CCustomException.HRESULT.GI_CPSERVICES_CPST_NOT_FOUNDPACKUNPACKLMX, NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CBeaconApp", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                }
                // Decryption, parsing and CheckCPVersion share this bare catch, so an exception
                // from any of the three surfaces only as the unpack-file load error code.
                try
                {
                    string contents1 = System.String.Empty;
                    // The decrypted text comes back through the ref string and is parsed from
                    // memory through a StringReader.
                    cobj.DecryptFile(sInstallPath + "/packunpack.lmx", ref contents1, Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                    System.Xml.XmlTextReader xtrUnpackPack = new System.Xml.XmlTextReader(new System.IO.StringReader(contents1));
                    m_xdUnpackPackDoc.Load(xtrUnpackPack);
                    CheckCPVersion(ref m_xdUnpackPackDoc);
                }
                catch
                {
                    custom_exception.CCustomException bex = CCustomExceptionHandler.CreateException(System.Convert.ToUInt32(custom_exception.CCustomException.HRESULT.GI_CPSERVICES_CP_LOAD_UNPACK_FILE,NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CBeaconApp",System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw bex;
                }

                // Same pattern as the layout file, with a separate not-found code and a separate
                // load-failure code for the type table.
                if (false == System.IO.File.Exists(sInstallPath + "/typeid.lmx"))
                {
                    throw CCustomExceptionHandler.CreateException(System.Convert.ToUInt32(custom_exception.CCustomException.HRESULT.GI_CPSERVICES_CPST_NOT_FOUND_TYPEIDLMX, NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CBeaconApp", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                }
                try
                {
                    string contents2 = System.String.Empty;
                    cobj.DecryptFile(sInstallPath + "/typeid.lmx", ref contents2, Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                    System.Xml.XmlTextReader xtrTypeID = new System.Xml.XmlTextReader(new System.IO.StringReader(contents2));
                    m_xdTypeIDDoc.Load(xtrTypeID);
                    CheckCPVersion(ref m_xdTypeIDDoc);
                }
                catch
                {
                    custom_exception.CCustomException bex = CCustomExceptionHandler.CreateException(System.Convert.ToUInt32(custom_exception.CCustomException.HRESULT.GI_CPSERVICES_CPST_CREATE_TYPEID_LMX, NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CBeaconApp", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw bex;
                }
				
				// Must follow both loads, since both documents are handed over here; if either
				// load threw, this line is never reached.
				m_xhCPXmlHandling	=	new CCPXmlHandling(ref cdiDeviceInfo, m_xdTypeIDDoc, ref m_sInstallPath, m_xdUnpackPackDoc);
		        m_xpXmlProcess		=	new CXMLProcess();

                //	GI Tone for TPL
                m_userTPLToneFilter = new ArrayList();
                CCustomExceptionHandler.HandleNew(m_userTPLToneFilter);
                //CTCSS
                m_userTPLToneFilter.Add(new UserTPLToneFilter(67.0, 68.1,	11));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(68.2, 69.2, 12));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(69.3, 70.5, 13));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(70.6, 71.8, 14));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(71.9, 73.1, 15));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(73.2, 74.3, 16));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(74.4, 76.9, 17));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(77.0, 78.2, 18));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(78.3, 79.6, 19));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(79.7, 82.4, 20));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(82.5, 83.9, 21));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(84.0, 85.3, 22));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(85.4, 88.4, 23));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(88.5, 91.4, 24));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(91.5, 93.2, 25));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(93.3, 94.7, 26));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(94.8, 97.3, 27));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(97.4, 99.9, 28));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(100.0, 103.4, 29));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(103.5, 107.1, 30));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(107.2, 110.8, 31));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(110.9, 114.7, 32));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(114.8, 118.7, 33));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(118.8, 122.9, 34));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(123.0, 127.2, 35));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(127.3, 131.7, 36));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(131.8, 136.4, 37));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(136.5, 141.2, 38));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(141.3, 146.1, 39));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(146.2, 156.6, 40));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(156.7, 162.1, 41));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(162.2, 167.8, 42));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(167.9, 179.8, 43));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(179.9, 186.1, 44));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(186.2, 203.4, 45));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(203.5, 210.6, 46));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(210.7, 218.0, 47));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(218.1, 233.5, 48));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(233.6, 250.2, 49));
                m_userTPLToneFilter.Add(new UserTPLToneFilter(250.3, 255.0, 50));
                
                // Hashtable.Add throws ArgumentException on a duplicate key, so every name listed
                // here must be unique or construction fails.
                m_hashSpecialFields	= new Hashtable();
                m_hashSpecialFields.Add(BEACON_CVT12, BEACON_CVT12); 
                m_hashSpecialFields.Add("RWS_CALLSTRIPPLS", "RWS_CALLSTRIPPLS");
                m_hashSpecialFields.Add("CH_RX_PLL_N", "CH_RX_PLL_N");
                m_hashSpecialFields.Add("CH_RX_PLL_A", "CH_RX_PLL_A");
                m_hashSpecialFields.Add("CH_TX_PLL_N", "CH_TX_PLL_N");
                m_hashSpecialFields.Add("CH_TX_PLL_A", "CH_TX_PLL_N");
                m_hashSpecialFields.Add("CH_RX_PLL_R", "CH_RX_PLL_R");
                m_hashSpecialFields.Add("CH_TX_PLL_R", "CH_TX_PLL_R");
                m_hashSpecialFields.Add("CH_RXSUBTONE", "CH_RXSUBTONE");
				m_hashSpecialFields.Add("CH_TXSUBTONE", "CH_TXSUBTONE");
		    }
		    //***** Common Channel Exception handling Starts *****
	        catch(custom_exception.CCustomException bex)
	        {
				throw bex;
			}
			//***** Common Channel Exception handling Ends *****
		    catch(Exception e)
		    {
				// Exceptions other than the custom type are passed to HandleE rather than rethrown
				// here.
				CCustomExceptionHandler.HandleE(e);
		    }
		}

		/// <summary>
		/// Finalizer fallback that closes the stream if Close was never called.
		/// </summary>
		~CBeaconApp() 
		{
			if (m_fs != null)
			{
				m_fs.Close();
				m_fs =null;
				m_fi = null;
			}
		}

		/// <summary>
		/// Calling this again does nothing, because m_fs is set to null after the first close.
		/// </summary>
		public void Close()
		{
			// close all the file streams
			if (m_fs != null)
			{
				m_fs.Close();
				m_fs =null;
				m_fi = null;
			}
		}
	
		public void UnpackAppPartition(ArrayList alCPData, ref bool AutoCorrectionReq, constants.CCPTags.SetProgressBar pfSetProgressBar)
		{}
        /// <summary>
        /// Function to Pack the Application Sections for writing in radio
        /// </summary>
        /// <param name="interfaceRCPCtrl">The IRadioCodePlugController instance</param>
        /// <param name="blIsClone">bool --> to decide what included in configuration section</param>
        /// <param name="alCPData">ArrayList Reference to store the packed data</param>
		public void PackAppSection(ref IRadioCodeplugController interfaceRCPCtrl, bool blIsClone,
			out ArrayList alCPData)
		{
            // The list is created before the try, so the out parameter is assigned even when
            // packing fails and HandleE takes the exception.
            alCPData = new ArrayList();
            CCustomExceptionHandler.HandleNew(alCPData);
			try
			{
				// holds data of each section
                alCPData.Clear();
				// used to get the TypeID.XML definition about CS Section
				System.Xml.XmlDocument xdResXml = new System.Xml.XmlDocument();
                CCustomExceptionHandler.HandleNew(alCPData);
                // Both result documents start as an empty UPDATES root, and the same two documents
                // are passed to every PackOneSection call in the loop.
                LoadXmlString(ref xdResXml, "<UPDATES></UPDATES>");

				// get the gui data, but will need to associate the progdate data here before writing radio
				// keep track of the checksum so you know when to checksum the channels...
				System.Xml.XmlDocument xdCSXml = new System.Xml.XmlDocument();
                CCustomExceptionHandler.HandleNew(alCPData);
				xdCSXml.LoadXml("<UPDATES></UPDATES>");
				
				// set the progdate data up first...
				System.DateTime dtNow = System.DateTime.Now;
				// The stamp is ten characters in YYMMDDhhmm form: a two-digit year made by
				// dropping the first two digits of the four-digit year, then month, day, hour and
				// minute, each padded to two digits by D2.
				string dtNowYYYY = dtNow.Year.ToString();
				dtNowYYYY = dtNowYYYY.Substring(2);
				string dtNowMM = dtNow.Month.ToString(D2);
				string dtNowDD = dtNow.Day.ToString(D2);
				string dtNowHH = dtNow.Hour.ToString(D2);
				string dtNowmm = dtNow.Minute.ToString(D2);
				
				string strNewCPDatestamp = dtNowYYYY + dtNowMM + dtNowDD + dtNowHH + dtNowmm;

				// The stamp is written into the shared guiData itself, so it stays there after
				// packing; the GUI data must contain an RWS_PROGDATE element or this line throws
				// on null.
				System.Xml.XmlNode xnProgDate = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//RWS_PROGDATE");
				xnProgDate.InnerText = strNewCPDatestamp;

				// Serialising and reparsing gives the loop an independent copy of the stamped GUI
				// tree to read from.
				string s = m_xhCPXmlHandling.guiData.OuterXml;

				System.Xml.XmlDocument tempXmlDoc = new System.Xml.XmlDocument();
				tempXmlDoc.LoadXml(s);
				
				System.Xml.XmlNode xnRootUnpackPack = m_xdUnpackPackDoc.DocumentElement;
				System.Xml.XmlNode xnRootGUI = tempXmlDoc.DocumentElement;

				// Sections are visited and written in the order they appear in the layout
				// document; comments and other non-element nodes are skipped.
				for(int index = 0; index < xnRootUnpackPack.ChildNodes.Count; index++)
				{
					System.Xml.XmlNode xnChildNode = xnRootUnpackPack.ChildNodes[index];
					// continue if not a CPStruct Node
					if(xnChildNode.NodeType != System.Xml.XmlNodeType.Element)
					{
						continue;
					}

					// ignore any structures in the ini file with READONLY access
					if(GetCPAccessType(xnChildNode.Name) == READONLY)
						continue;

					// The XmlNode indexer returns the first child element with that name, or null
					// when the GUI tree has no such section, and that value goes to PackOneSection
					// as it is.
					System.Xml.XmlNode xnGUI = xnRootGUI[xnChildNode.Name];

					// PackOneSection fills buffer, which becomes the bytes written for this
					// section; the base address passed to it is zero.
					byte[] buffer = null;
					int nLength = 0;

					// pack one section data
					PackOneSection(xnChildNode, xnGUI, blIsClone, xdResXml, 
						xdCSXml, ref buffer, ref nLength, 0x0000);
						
					// Get the code plug section data
					System.Xml.XmlNode xnSection = m_xdUnpackPackDoc.DocumentElement[xnChildNode.Name];
					// location nodes are included in the structure node
					System.Xml.XmlNodeList ndLocList = xnSection.SelectNodes("LOCATION");
					
					// A section may list several LOCATION nodes and LocateFieldByCPVerSize picks
					// one. Its OFFSET is parsed as a decimal unsigned integer with the invariant
					// culture, so text such as 0x100 fails to parse.
					System.Xml.XmlNode xnLocation = LocateFieldByCPVerSize(ndLocList);

					uint iOffset = uint.Parse(xnLocation["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo);
	
					// Each writable section goes to the controller as its own write at its own
					// offset, one call per section.
					interfaceRCPCtrl.WriteSection(iOffset, ref buffer);
				}
			}
			catch (custom_exception.CCustomException bex)
			{
				throw bex;
			}
			//***** Common Channel Exception handling Ends *****
            catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}

		}

		#endregion


		#region private member functions
        /// <summary>
        /// Returns the Access Type for the Radio Application Data
        /// </summary>
        /// <param name="typeName">string</param>
        /// <returns>The Access type string</returns>
		private string GetCPAccessType(string typeName)
		{
			// The leading // searches the whole type document, so the first element with this type
			// name anywhere supplies the ACCESS value; a type with no ACCESS child raises the
			// type-table not-found error.
			System.Xml.XmlNode xnAccess =
				m_xdTypeIDDoc.DocumentElement.SelectSingleNode("//" + typeName + "/" + ACCESS);
			if(xnAccess == null)
			{
                throw CCustomExceptionHandler.CreateException(System.Convert.ToUInt32(custom_exception.CCustomException.HRESULT.GI_CPSERVICES_CPST_NOT_FOUND_TYPEIDLMX, NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "GetCPStrucType", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
			}

			return xnAccess.InnerText;
		}
        /// <summary>
        /// Function to pack one field in section
        /// </summary>
        /// <param name="fieldName">string</param>
        /// <param name="sGUIValue">string</param>
        /// <param name="fieldData">out byte[] </param>
        /// <param name="fieldOffset">out int</param>
        /// <param name="fieldLength">out int</param>
        /// <param name="maskByte">out byte</param>
        /// <param name="guiCP">XmlElement</param>
        /// <param name="sectionData">ref byte[]</param>
        /// <param name="baseAddress">int</param>
        /// <param name="listID">int</param>
		private void PackOneField(string fieldName, string sGUIValue, out byte[] fieldData, 
			out int fieldOffset, out int fieldLength, out byte maskByte,
			System.Xml.XmlElement guiCP, ref byte[] sectionData, int baseAddress, int listID)
		{
			// Outputs are zeroed first, so a special field returns null data and a zero offset,
			// length and mask.
			fieldOffset = 0;
			fieldLength = 0;
			maskByte = 0;
			fieldData = null;

			// searching the spec tree to locate the node
			System.Xml.XmlNode root = m_xdUnpackPackDoc.DocumentElement;
			// fieldName must exist in the layout document with a type attribute and OFFSET,
			// CONVERSION and MASK children; a missing node or child makes the lookups below throw.
			System.Xml.XmlNode xnField = root.SelectSingleNode("//" + fieldName);
										
			int offSet = 0;
			int nLength = 0;
			byte mask = 0;
			string sConversion = System.String.Empty;
			string sType = xnField.Attributes["type"].InnerText;

			System.Collections.ArrayList fieldList = new System.Collections.ArrayList();
			fieldList.Clear();
			
			offSet = int.Parse(xnField["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo);
			sConversion = xnField["CONVERSION"].InnerText;
			
			// A field of type bit is treated as one byte long and no LENGTH child is read for it;
			// every other type takes its length from LENGTH.
			if(sType.Equals("bit"))
			{
				nLength = 1;
			}
			else
			{
				nLength = int.Parse(xnField["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
			}
						
			// MASK is converted from hex-string text to a single byte, which is handed back as
			// maskByte for ordinary fields.
			m_cdcDataConvert.CvtHexstringToByte(xnField["MASK"].InnerText, out mask);

			// CvtGUIToCP builds the byte list from the GUI text using the field's conversion and
			// length; it also receives the GUI element, the section buffer by reference, the base
			// address and the list ID.
			CvtGUIToCP(fieldName, sConversion, sGUIValue, out fieldList, nLength, guiCP,
				ref sectionData, baseAddress, listID);

			// For names in m_hashSpecialFields the converted list is discarded and every output
			// keeps its zero default, even though the conversion call above still ran.
			if(false == m_hashSpecialFields.Contains(fieldName))
			{
		
				// Exactly nLength entries are copied, so fieldList needs at least that many, each
				// a boxed byte. A shorter list throws ArgumentOutOfRangeException, and a boxed int
				// throws InvalidCastException when unboxed.
				fieldData = new byte[nLength];
				for(int i=0; i<nLength; i++)
				{
					fieldData[i] = (byte)fieldList[i];
				}

				// set the value out of function
				fieldOffset = offSet;
				fieldLength = nLength;
				maskByte = mask;
			}
		}		
        /// <summary>
        /// Function to pack the one byte data for passwod
        /// </summary>
        /// <param name="bMask">byte</param>
        /// <param name="bValue">byte</param>
        /// <param name="bOutput">ref byte</param>
		private void PackByte(byte bMask,byte bValue ,ref byte bOutput)
		{
			try
			{
				// With mask 0x30 the shift is 4: value 2 becomes 0x20, output 0xFF is cleared to
				// 0xCF and ends as 0xEF. Value bits that land outside the mask are dropped, so
				// value 5 with mask 0x30 keeps only 0x10.
				bValue <<= GetNumOfShiftBits(bMask);
				// With a zero mask the shift count is 8, which empties a byte value, and this AND
				// empties it in any case, leaving bOutput unchanged.
				bValue &= bMask;
				
				//clear the fields to be written
				bOutput = (byte)(bOutput & ~bMask);
				bOutput = (byte)(bOutput | bValue);
			}
			catch(custom_exception.CCustomException bex)
			{
				throw bex;
			}
			catch(Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}
        /// <summary>
        /// Function to GetNumOfShiftBits
        /// </summary>
        /// <param name="bMask">byte</param>
        /// <returns>bits to shift</returns>
		private byte GetNumOfShiftBits(byte bMask)
		{
			// Returns the position of the mask's lowest set bit, so 0x30 gives 4 and 0x01 gives 0;
			// a zero mask runs all eight iterations and returns 8.
			byte byShiftLeft=0;
			try
			{
				byte byMaskTemp = 1;
				for( byShiftLeft = 0; byShiftLeft < 8 ; byShiftLeft ++ )
				{
					if( (bMask & byMaskTemp) != 0 )
						break;
					byMaskTemp = (byte)(byMaskTemp << 1);
				}
			}
			catch(custom_exception.CCustomException bex)
			{
				throw bex;
			}
			catch(Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
			return byShiftLeft;
		}		
		#endregion
	}
}

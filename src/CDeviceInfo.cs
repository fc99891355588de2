/*
 * Holds the identity and codeplug settings of one radio, checking most values before it stores
 * them. The constructor decrypts modelinfo.lmx from the install root into an XML document and
 * checks its TEMPLATEVERSION. That document then serves as the model table that ValidateModel,
 * SetModel, GetModelFreq and GetProductName search by model number, while a separately supplied
 * MDF document answers feature lookups. Setters throw coded CCustomException errors on bad input,
 * and getters return state through out parameters. ResetDeviceInfo clears the model-related fields
 * and the update state, but it leaves region, firmware version, password and codeplug size as they
 * are.
 */
using System;
using System.IO;
using System.Xml;
using custom_exception;
using System.Text;
using System.Globalization;
using secure;

namespace cpservices
{
    internal class CDeviceInfo
    {
        /// <summary>
        /// These two values are joined into "0799", which parses to 799. ValidateCPVer uses that
        /// number as the highest version it accepts.
        /// </summary>
        private const string MAXCPMAJVER	= "07";
        private const string MAXCPMINVER	= "99";
        private const string ZERO		= "0";
        private const string NINE		= "9";
        private const string DOT		= ".";
        /// <summary>
        /// A version string is six characters long: major digits at indexes 1-2, minor digits at
        /// 4-5 and index 3 between them. Index 0 is never read by these checks.
        /// </summary>
        private const int VERSIONLENGTH     = 6;
        private const int MAJVERSLENGTH     = 2;
        private const int MIDVERSLENGTH     = 2;
        private const int MINVERSLENGTH     = 2;
        private const int MAJVERPOS	    = 1;
        private const int MINVERPOS	    = 4;

        private const string PRODUCT        = "Product";
        private const string FREQTYPE       ="FreqType";
        private const string MODEL          = "Model";
        /// <summary>
        /// The ASCII bytes of KEY and IV are passed as the key and the IV to DecryptFile when
        /// modelinfo.lmx is read.
        /// </summary>
        public const string KEY = "KEY_PLACEHOLDER_24_CHARS";
        public const string IV = "IV_PLHDR";
        private const string FTN_CHECKCPVERSION = "CheckCPVersion";
        
        private string m_sRegion;
        private string m_sModel;
        private string m_sModelNum;
        private string m_sFreqType;
        private string m_sFirmwareVer;
        private string m_sPassword;
        private string m_sSerialNum;
        private string m_sRadioType;
        private bool   m_blValidPassword;
        private XmlDocument m_xdModelInfoXml;
        private XmlDocument m_xdMDFXml;
        private string m_sCPVer;
        /// <summary>
        /// -1 marks "no update type set". SetUpdTypeArchVer accepts only 0 to 2, and both reset
        /// methods restore -1.
        /// </summary>
        private short   updateType;
        private string  archiveCPVer;
        /// <summary>
        /// SetCPSize keeps this field at "8K" or "16K". CodeplugIs8K and CodeplugIs16K compare
        /// against these exact strings.
        /// </summary>
        private string m_sCodeplugSize;
        //sInstallPath =root of install


        public CDeviceInfo(ref string sInstallPath)
        {
            try
            {
                m_blValidPassword = false;
                m_sFirmwareVer = string.Empty;
                m_sModel = string.Empty;
                m_sFreqType = string.Empty;
                m_sPassword = string.Empty;
                // The default "NA" is not a value SetRegion accepts, so once it is replaced it can
                // only become "EMEA".
                m_sRegion = "NA";
                m_sSerialNum = string.Empty;
                m_sRadioType = string.Empty;
                m_sModelNum = string.Empty;
                m_sCPVer = string.Empty;
                updateType = -1;
                archiveCPVer = string.Empty;

                m_xdModelInfoXml = new XmlDocument();
                m_xdMDFXml = new XmlDocument();
                m_sCodeplugSize = "8K";
                ISecure secureObj = new CEncodeDecode();
                
                // A missing file is reported as ERR_RADIODATABASE_NOTFOUND, which is kept apart
                // from a file that exists but fails to load.
                if (File.Exists(sInstallPath + "/modelinfo.lmx"))
                {
                    try
                    {
                        string sPlainText = string.Empty;
                        // The whole file is decrypted into one string before parsing, so a wrong
                        // key or damaged data fails here or at Load. Both cases end in the generic
                        // catch below.
                        secureObj.DecryptFile(sInstallPath + "/modelinfo.lmx", ref sPlainText, Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                        XmlTextReader xmlreader = new XmlTextReader(new StringReader(sPlainText));
                        m_xdModelInfoXml.Load(xmlreader);
                        // The template check runs right after loading, so a table with an
                        // unsupported TEMPLATEVERSION is refused before any lookup can use it.
                        CheckCPVersion(ref m_xdModelInfoXml);
                    }
                    catch (CCustomException)
                    {
                        // Coded errors from CheckCPVersion pass through unchanged. Any other
                        // failure, such as decryption or XML parsing, becomes
                        // ERR_FILE_XMLFILE_LOAD.
                        throw;
                    }
                    catch
                    {
                        CCustomException eException;
                        eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_FILE_XMLFILE_LOAD, this.GetType().ToString(), "CDeviceInfo", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw eException;
                    }
                }
                else
                {
                    CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_RADIODATABASE_NOTFOUND, this.GetType().ToString(), "CDeviceInfo", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw eException;
                }
            }
            catch (CCustomException ce)
            {
                throw ce;
            }
            catch (System.Exception e)
            {
                // A non-custom exception that reaches this point is handed to HandleE, which puts
                // the unexpected-exception id in front of its Source and rethrows it.
                CCustomExceptionHandler.HandleE(e);
            }
        }

        /// <summary>
        /// The document is stored by reference and not copied. Until this is called, GetMDFFdValue
        /// searches the empty document created in the constructor.
        /// </summary>
        public void SetMDFInfo(XmlDocument xdMDFXml)
        {
            if (xdMDFXml != null)
                m_xdMDFXml = xdMDFXml;
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_NULL_OBJECT, this.GetType().ToString(), "SetMDFInfo", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }

        public void GetMDFFdValue(string strFdTag, out string strValue, out bool bApplicable)
        {
            // Finds the first element anywhere in the MDF whose name is strFdTag and whose
            // Applicable attribute is 'Enabled'. For example, <X Applicable="Enabled">5</X> with
            // tag "X" gives "5" and true, while a disabled or absent element gives an empty string
            // and false.
            XmlNode xnFdNode = m_xdMDFXml.SelectSingleNode("//" + strFdTag + "[@" + "Applicable" + "=" + "'Enabled'" + "]");
            if (xnFdNode != null)
            {
                bApplicable = true;
                strValue = xnFdNode.InnerText;
            }
            else
            {
                bApplicable = false;
                strValue = string.Empty;
            }
        }

        public void SetCPVer(string sCPVersion)
        {
            // The version is stored only if it passes ValidateCPVer. Otherwise the old value stays
            // and ERR_INVALID_CPVERSION is thrown.
            if (ValidateCPVer(sCPVersion))
                m_sCPVer = sCPVersion;
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_CPVERSION, this.GetType().ToString(), "SetCPVer", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }

        public void GetCPVer(out string sCPVer)
        {
            sCPVer = m_sCPVer;
        }
        /* method to set CP Size */
        public void SetCPSize(string sCPSize)
        {
            // The match is exact and case-sensitive, so "8k" or "16 K" are rejected with
            // ERR_INVALID_CPSIZE.
            if (sCPSize == "8K" || sCPSize == "16K")
                m_sCodeplugSize = sCPSize;
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_CPSIZE, this.GetType().ToString(), "SetCPSize", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }
        /* method to Get CP Size */
        public void GetCPSize(out string sCPSize)
        {
            sCPSize = m_sCodeplugSize;
        }
        /* method to Verify if CP is 8K */
        public bool CodeplugIs8K()
        {
            return (m_sCodeplugSize=="8K");
        }
        /* method to Verify if CP is 16K */
        public bool CodeplugIs16K()
        {
            return (m_sCodeplugSize=="16K");
        }


        public void GetCPVer_4digital(out string sCPVer)
        {
            // Drops index 0 and the separator at index 3, so "A07.12" gives "0712". It expects a
            // six-character version already set through SetCPVer, because on the empty default
            // Substring throws.
            sCPVer = m_sCPVer.Substring(MAJVERPOS, MAJVERSLENGTH) + m_sCPVer.Substring(MINVERPOS, MINVERSLENGTH);
        }        
        public void SetUpdTypeArchVer(short setUpdateType,string setArchiveVer)
        {
            // Valid update types are 0, 1 and 2. -1 is reserved for the unset state.
            if (setUpdateType <0 || setUpdateType >2)
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_UPDATETYPE, this.GetType().ToString(), "SetUpdTypeArchVer", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
            else
            {
                // The archive version is checked only for length, not for content as SetCPVer
                // does. If either check fails, neither field changes.
                if (setArchiveVer.Length == VERSIONLENGTH)
                {
                    updateType= setUpdateType;
                    // The archive version is kept apart from the current version.
                    archiveCPVer = setArchiveVer;
                }
                else
                {
                    CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_CPVERSION, this.GetType().ToString(), "SetUpdTypeArchVer", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw eException;
                }
            }
        }
        public void GetUpdTypeArchVer(out short retUpdateType, out string archiveCPVer)
        {
            retUpdateType = updateType;
            // The out parameter has the same name as the field, so this. is needed to read the
            // stored archive version.
            archiveCPVer = this.archiveCPVer;
        }
        public void ResetUpdTypeArchVer()
        {
            updateType = -1;
            archiveCPVer = string.Empty;
        }

        /// <summary>
        /// Clears only what depends on the attached model and its update. Region, firmware version,
        /// password, serial number, codeplug size and the MDF document stay as they are.
        /// </summary>
        public void ResetDeviceInfo()
        {
            m_sModel = string.Empty;
            m_sFreqType = string.Empty;
            m_sRadioType = string.Empty;
            m_sModelNum = string.Empty;
            m_sCPVer = string.Empty;
            updateType = -1;
            archiveCPVer = string.Empty;
        }

        public void SetModel(string sModelNum)
        {
            // Validation comes first because GetModelFreq assumes a matching MODEL element exists.
            if (ValidateModel(sModelNum))
            {
                GetModelFreq(sModelNum, out string sModel, out string sFreqType);
                SetModelFreq(sModel, sFreqType, sModelNum);
            }
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_MODEL, this.GetType().ToString(), "SetModel", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }
        public void SetSWMode(string mode)
        {
            // Replaces only the model name, so mode "2" gives "MODE2". The model number, frequency
            // type and radio type keep their earlier values.
            m_sModel = "MODE" + mode;
        }
        /// <summary>
        /// The model name and frequency type that modelinfo gives a valid model number.
        /// </summary>
        public void GetModelFreq(string sModelNum, out string sModel, out string sFreqType)
        {
            // The XPath matches a MODEL element whose text equals sModelNum exactly, and the first
            // match wins. The element must carry Model and FreqType attributes, and the number
            // must already pass ValidateModel, or the attribute reads fail.
            XmlNode xnModel = m_xdModelInfoXml.DocumentElement.SelectSingleNode("//MODEL[text() = \"" + sModelNum + "\"]");
            sModel = xnModel.Attributes[MODEL].Value;
            sFreqType = xnModel.Attributes[FREQTYPE].Value;
        }
        public void SetModelFreq(string sModel, string sFreqType, string sModelNum)
        {
            m_sModel     = sModel;
            // The radio type is set to the model name, so GetRadioClass gets names such as "Neo"
            // or "Morpheus" from the table.
            SetRadioType(m_sModel);
            m_sFreqType  = sFreqType;
            m_sModelNum  = sModelNum;
        }
        public void SetFreqType(string sFreqType)
        {
            m_sFreqType = sFreqType;
        }

        public void SetRegion(string sRegion)
        {
            // Only the exact string "EMEA" is accepted. Anything else leaves the region unchanged
            // and throws ERR_INVALID_REGION.
            if (ValidateRegion(sRegion))
                m_sRegion = sRegion;
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_REGION, this.GetType().ToString(), "SetRegion", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }

        public void SetRadioType(string sRadioType)
        {
            m_sRadioType = sRadioType;
        }

        public void SetFirmwareVer(string sFirmwareVer)
        {
            m_sFirmwareVer = sFirmwareVer;
        }

        public void SetPassword(string sPassword)
        {
            m_sPassword = sPassword;
        }

        public void SetValidPassword(bool blValid)
        {
            m_blValidPassword = blValid;
        }

        public void GetModel(out string sModel)
        {
            sModel = m_sModel;
        }

        public void GetModelNum(out string sModelNum)
        {
            sModelNum = m_sModelNum;
        }

        public void GetFreqType(out string sFreqType)
        {
            sFreqType = m_sFreqType;
        }

        public void GetRegion(out string sRegion)
        {
            sRegion = m_sRegion;
        }

        public void GetFirmwareVer(out string sFirmwareVer)
        {
            sFirmwareVer = m_sFirmwareVer;
        }

        public void GetPassword(out string sPassword)
        {
            sPassword = m_sPassword;
        }

        public void GetValidPassword(out bool blValid)
        {
            blValid = m_blValidPassword; 
        }

        public void GetProductName(ref string sProductName)
        {
            sProductName = string.Empty;
            bool bFound = false;
            XmlElement xmlelementRoot = m_xdModelInfoXml.DocumentElement;
            // Searches by the model number last stored through SetModel or SetModelFreq, and takes
            // the Product attribute of the first match. If nothing matches, it throws
            // ERR_PRODUCT_NAME, and sProductName stays empty.
            XmlNodeList xnmodelnts = xmlelementRoot.SelectNodes("//MODEL[text() = \"" + m_sModelNum + "\"]");
            if (xnmodelnts.Count > 0)
            {
                bFound = true;
                sProductName = xnmodelnts[0].Attributes[PRODUCT].Value;
            }
            if (!bFound)
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_PRODUCT_NAME, this.GetType().ToString(), "GetProductName", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }
        }

        public bool  ValidateCPVer(string sCPVer)
        {
            bool bValid=true;

            // The digits are joined and compared as one number. For example, "A07.99" gives 799,
            // which is accepted, and "A08.00" gives 800, which is rejected. Non-numeric digit
            // positions make the parse throw, which returns false.
            if (sCPVer.Length != VERSIONLENGTH)
                bValid = false;
            else
            {
                string sMajVer = sCPVer.Substring(MAJVERPOS, MAJVERSLENGTH);
                string sMinVer = sCPVer.Substring(MINVERPOS, MINVERSLENGTH);
                Int32 nMajMinVer = 0;
                Int32 nMaxVer = 0;
                try
                {
                    nMajMinVer = Int32.Parse(sMajVer + sMinVer);
                    nMaxVer = Int32.Parse(MAXCPMAJVER + MAXCPMINVER);
                }
                catch
                {
                    return false;
                }

                if (nMajMinVer > nMaxVer)
                    bValid = false;
            }
            return bValid;
        }

        public bool ValidateModel(string sModelNum)
        {

            bool bValid = false;

            XmlElement xmlelementRoot = m_xdModelInfoXml.DocumentElement;
            // A model number is valid when at least one MODEL element's text equals it exactly.
            XmlNodeList xnmodelnts = xmlelementRoot.SelectNodes("//MODEL[text() = \"" + sModelNum + "\"]");
            if (xnmodelnts.Count > 0)
            {
                bValid = true;
            }
            return bValid;
        }

        public bool ValidateRegion(string sRegion)
        {
            bool bValid = false;
            if (sRegion.CompareTo("EMEA") == 0)
                bValid = true;
          
            return bValid;
        }

        public bool ValidateFirmwareVer(string sFirmwareVer)
        {
            if (sFirmwareVer.Length != VERSIONLENGTH)
                return false;
            // The loop starts at index 1, so the first character may be anything. Index 3 must be
            // "." and the other four positions must compare between "0" and "9", so "V01.23"
            // passes.
            for (int i = MAJVERPOS; i < VERSIONLENGTH; i++)
            {
                if (i == 3)
                {
                    if (sFirmwareVer.Substring(i, 1).CompareTo(DOT) != 0)
                        return false;	//The char should be .
                }
                else
                {
                    if (sFirmwareVer.Substring(i, 1).CompareTo(ZERO) < 0 || sFirmwareVer.Substring(i, 1).CompareTo(NINE) > 0)
                        return false;
                }
            }
            return true;
        }

      
        public bool ValidateUUID(string sUUID)
        {
            // Only an exact, case-sensitive match with the one fixed string returns true.
            if (sUUID.CompareTo("UUID_PLACEHOLDER") == 0)
                return true;

            return false;
        }

        public void GetRadioType(out string sRadioType)
        {
            sRadioType = m_sRadioType;
        }

        public void GetRadioClass(string sRadioType, out string sRadioClass)
        {
            sRadioClass = string.Empty;
            
            // Maps both the generic class names and the model names that SetModelFreq stores as
            // radio type, so "NeoP" gives PORTABLE. Any other value throws
            // ERR_INVALID_RADIOCLASS_BY_MODEL, and the function name recorded with it is
            // "GetRadioType".
            switch (sRadioType)
            {
                case "PORTABLE":
                case "Neo":
                case "NeoP":
                    sRadioClass = "PORTABLE";
                    break;
                case "MOBILE":
                case "Morpheus":
                case "MorpheusP":
                    sRadioClass = "MOBILE";
                    break;
                case "REPEATER":
                case "Cypher":
                    sRadioClass = "REPEATER";
                    break;
                default:
                    CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_INVALID_RADIOCLASS_BY_MODEL, this.GetType().ToString(), "GetRadioType", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw eException;
            }
        }

        #region private methods

        private void CheckCPVersion(ref XmlDocument xdDoc)
        {
            // A missing TEMPLATEVERSION attribute is treated like an unsupported version. Every
            // rejection in this method uses ERR_UNSUPPORTED_CP_VERSION.
            if (xdDoc.DocumentElement.Attributes["TEMPLATEVERSION"] != null)
            {
                string templateVersion = xdDoc.DocumentElement.Attributes["TEMPLATEVERSION"].Value;
                for (int i = 0; i < templateVersion.Length; i++)
                {
                    // A digit-only check comes first so Convert.ToInt32 cannot throw a format
                    // error. An empty value passes this loop and is rejected below.
                    if (!Char.IsDigit(templateVersion[i]))
                    {
                        CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_UNSUPPORTED_CP_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION, System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw eException;
                    }
                }
                // Template versions above 2 or empty are unsupported. A digit string too long for
                // Int32 overflows here instead of giving the coded error.
                if (templateVersion.Length == 0 || System.Convert.ToInt32(templateVersion) > System.Convert.ToInt32("2")) 
                {
                    CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_UNSUPPORTED_CP_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION, System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw eException;
                }
            }
            else
            {
                CCustomException eException = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.ERR_UNSUPPORTED_CP_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION, System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw eException;
            }

        }

        #endregion private methods
    }
} // end of name space

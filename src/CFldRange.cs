using System;
using System.Data;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;
using custom_exception;
using constants;
using secure;
using CommunicationController;
using System.Globalization;

namespace cpservices
{
	//================================================================
	//	Class name	:	CFldRange
	//	Description	:	Validate a field with rangevalidation xml.	
	//================================================================
	internal class CFldRange
	{
		//================================================================
		//	VALIDATEAVALXML
		//	Description	:	path where the file "validateavail.lmx"exists.
		//================================================================
        private const string VALIDATEAVAILXML = "/validateavail.lmx";

		//================================================================
		//	RANGEVALIDATIONXML
		//	Description	:	path where the file "rangevalidation.lmx"exists.
		//================================================================
        private const string RANGEVALIDATIONXML = "/rangevalidation.lmx";

		//================================================================
		//	TREENODESVALIDATEXML
		//	Description	:	path where the file "treenodesavail.lmx"exists.
		//================================================================
        private const string TREENODESVALIDATEXML = "/treenodesavail.lmx";

        /// <summary>
        /// Node type string handed to XmlDocument.CreateNode in both GetFixedRange overloads, so
        /// the root of each fixed-range document is an element named after the requested tag.
        /// </summary>
        private const string ELEMENT = "element";
        /// <summary>
        /// Base of the decimal scale in ValidateValueRange: the figures there are multiplied by
        /// PWR10 raised to the largest count of digits after the point among Min, Max and StepSize.
        /// </summary>
        private const uint PWR10 = 10;
        /// <summary>
        /// The ASCII bytes of KEY and of IV are handed to DecryptFile as key and initialisation
        /// vector for each of the three template files, so the templates must have been encrypted
        /// with these same values for the constructor to load them.
        /// </summary>
        public const string KEY = "KEY_PLACEHOLDER_24BYTES!";
        public const string IV = "IV_PLHDR";
        /// <summary>
        /// Method name reported in the exceptions raised by CheckCPVersion; the other methods pass
        /// their names as literals.
        /// </summary>
        private const string FTN_CHECKCPVERSION = "CheckCPVersion";

        //================================================================
        //	m_xdRangeXML
        //	Description	:	Object for the "rangevalidation.lmx" XML Document.
        //================================================================
        private XmlDocument m_xdRangeXML;
        //================================================================
        //	m_xdAvailXml
        //	Description	:	Object for the "validateavail.lmx" XML Document.
        //================================================================
        private XmlDocument m_xdAvailXml;
        //================================================================
        //	m_xdTreeNodesAvailXml
        //	Description	:	Object for the "treenodesavail.lmx" XML Document.
        //================================================================
        private XmlDocument m_xdTreeNodesAvailXml;
        //================================================================
        //	m_cdiDeviceInfo
        //	Description	:	CDeviceInfo class object.
        //================================================================
        private CDeviceInfo m_cdiDeviceInfo;
        //================================================================
        //	m_cxpXMLProcess
        //	Description	:	CXMLProcess class object.
        //================================================================
        private CXMLProcess m_cxpXMLProcess;
        //================================================================
        //	m_xeAvailXmlRoot
        //	Description	:	DocumentElement node of m_xdAvailXml.
        //================================================================
        private XmlElement m_xeAvailXmlRoot;
        //================================================================
        //	m_xeRangeXmlRoot
        //	Description	:	DocumentElement node of m_xdRangeXML.
        //================================================================
        private XmlElement m_xeRangeXmlRoot;
        //================================================================
        //	m_xeTreeNodesAvailRoot
        //	Description	:	DocumentElement node of m_xdTreeNodesAvailXml.
        //
        //================================================================
        private XmlElement m_xeTreeNodesAvailRoot;
        /// <summary>
        /// Lazy per-tag cache of rangevalidation nodes. Only the three-argument GetFixedRange reads
        /// it; GetFixedRange with four arguments, GetImageName and GetDefaultValue query
        /// m_xeRangeXmlRoot directly.
        /// </summary>
        private RangeNodeCache m_nodeCache;
        /// <summary>
        /// Lazy cache of validateavail node lists keyed by XPath text. ValidateAvail(string) and
        /// ValidateCPVersAvail read it, whereas the three-argument ValidateAvail selects from
        /// m_xeAvailXmlRoot directly.
        /// </summary>
        private AvailNodeCache m_availCache;

		//================================================================
		//	CFldRange()
		//	Description	:	Default Constructor of the class.
		//================================================================
		public CFldRange(ref CDeviceInfo cdiDeviceInfo, ref string sInstallPath)
		{
            //Store the device information in the Class instance variable
            m_cdiDeviceInfo = cdiDeviceInfo;

            // One decryptor serves all three template files loaded below.
            ISecure iDecrypt = new CEncodeDecode();

            // Every lookup method calls getters on the device info without checking it, so a null
            // argument is rejected here before any file is read.
            if (m_cdiDeviceInfo == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //Instantiate the CXMLProcess class instance.
            m_cxpXMLProcess = new CXMLProcess();
            if (m_cxpXMLProcess == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //Instantiate the "m_xdAvailXml" instance.
            m_xdAvailXml = new XmlDocument();
            if (m_xdAvailXml == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            m_xdRangeXML = new XmlDocument();
            if (m_xdRangeXML == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //Instantiate the "m_xdTreeNodesAvailXml" instance.
            m_xdTreeNodesAvailXml = new XmlDocument();
            if (m_xdTreeNodesAvailXml == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            m_cdiDeviceInfo = cdiDeviceInfo;

            //Try loading the "treenodesavail.lmx" XML Document
            //in the "m_xdTreeNodesAvailXml" instance.
            if (File.Exists(sInstallPath + TREENODESVALIDATEXML))
            {
                // treenodesavail.lmx is loaded first and is not passed to CheckCPVersion, so it
                // needs no template version attribute. A missing file raises FILE_NOT_FOUND from
                // the else branch, while a decryption or parse failure raises AVAILXML_NOT_LOADED,
                // the same code used for validateavail.lmx.
                try
                {
                    string sRetText = string.Empty;
                    // DecryptFile returns the plain XML text through the ref string, and the
                    // document is then parsed from that string rather than from the file on disk.
                    iDecrypt.DecryptFile(sInstallPath + TREENODESVALIDATEXML, ref sRetText,
                        Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                    XmlTextReader xtrReader = new XmlTextReader(new StringReader(sRetText));
                    // With no resolver set, the reader does not fetch external DTDs or entities
                    // that the decrypted text refers to.
                    xtrReader.XmlResolver = null;
                    m_xdTreeNodesAvailXml.Load(xtrReader);
                }
                catch
                {
                    // The catch-all drops the original exception, so callers see only the error
                    // code and cannot tell whether decryption or parsing failed.
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.AVAILXML_NOT_LOADED, 
                        this.GetType().ToString(), "CFldRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FILE_NOT_FOUND, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            // DocumentElement is null when the parsed text has no root element. Each root is
            // checked here because the later lookups select from it without any null test of their
            // own.
            m_xeTreeNodesAvailRoot = m_xdTreeNodesAvailXml.DocumentElement;
            if (m_xeTreeNodesAvailRoot == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }


            //Try loading the "validateavail.lmx" XML Document
            //in the "m_xdAvailXml" instance.
            if (File.Exists(sInstallPath + VALIDATEAVAILXML))
            {
                // The availability template goes through the same load steps; a missing file again
                // throws FILE_NOT_FOUND from the else branch.
                try
                {
                    string sRetText = string.Empty;
                    iDecrypt.DecryptFile(sInstallPath + VALIDATEAVAILXML, ref sRetText, Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                    XmlTextReader xtrReader = new XmlTextReader(new StringReader(sRetText));
                    xtrReader.XmlResolver = null;
                    m_xdAvailXml.Load(xtrReader);
                    // Unlike the tree-node template, this version check runs inside the try, so an
                    // INVALID_TEMPLATE_VERSION thrown by CheckCPVersion is caught below and
                    // replaced by AVAILXML_NOT_LOADED.
                    CheckCPVersion(ref m_xdAvailXml);
                }
                catch
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.AVAILXML_NOT_LOADED, this.GetType().ToString(), "CFldRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FILE_NOT_FOUND, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Store the "DocumentElement" node
            //of the "m_xdAvailXml" instance.
            m_xeAvailXmlRoot = m_xdAvailXml.DocumentElement;
            if (m_xeAvailXmlRoot == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }


            //Try loading the "rangevalidation.lmx" XML Document
            //in the "m_xdRangeXML" instance.
            if (File.Exists(sInstallPath + RANGEVALIDATIONXML))
            {
                // rangevalidation.lmx loads last, and its failures use RANGEXML_NOT_LOADED rather
                // than the availability code.
                try
                {
                    string sRetText = string.Empty;
                    iDecrypt.DecryptFile(sInstallPath + RANGEVALIDATIONXML, ref sRetText, Encoding.ASCII.GetBytes(KEY), Encoding.ASCII.GetBytes(IV));
                    XmlTextReader xtrReader = new XmlTextReader(new StringReader(sRetText));
                    xtrReader.XmlResolver = null;
                    m_xdRangeXML.Load(xtrReader);
                    // This has the same effect as for validateavail above: a bad template version surfaces as
                    // RANGEXML_NOT_LOADED.
                    CheckCPVersion(ref m_xdRangeXML);
                }
                catch
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.RANGEXML_NOT_LOADED, this.GetType().ToString(), "CFldRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FILE_NOT_FOUND, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Store the "DocumentElement" node
            //of the "m_xdRangeXML" instance.
            m_xeRangeXmlRoot = m_xdRangeXML.DocumentElement;
            if (m_xeRangeXmlRoot == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //If the "Hashtable" "m_hsTagIDs" doesn't have any elements
            //then load the "Hashtable" with the key-value pairs.
            if (CCPTags.m_hsTagIDs.Count == 0)
            {
                CCPTags.LoadHashtable();
            }

            //Instantiate the "m_nodeCache" instance.
            m_nodeCache = new RangeNodeCache(this);
            if (m_nodeCache == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //Instantiate the "m_availCache" instance.
            m_availCache = new AvailNodeCache(this);
            if (m_availCache == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
		}

		//================================================================
		//	ValidateFixedRange()
		//	Description	:	Validates a field (tag) value,
		//				:	whether within Fixed range.
		//================================================================
        public bool ValidateFixedRange(string sFieldID, string sFieldValue)
        {
            //Variable to store return value.
            bool blSuccess = true;
            //Variable to store fixed correction.
            string sFixed;
            //Variable to store fixed range XML.
            XmlDocument xdFixedRangeXML;

            //Get the fixed range for the tag.
            GetFixedRange(sFieldID, out sFixed, out xdFixedRangeXML);

            // Checks a value against the fixed range that GetFixedRange picks for the device. That
            // range is either one RANGE node of VALUE or CHOICE type, or, when the first RANGE has
            // OFFSET and LENGTH children, one RANGE per block of character positions. The method
            // returns false for a value outside the range and throws for malformed templates or
            // for characters that no block covers.
            if (xdFixedRangeXML == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "ValidateFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Select the "RANGE" nodes.
            XmlNodeList xnlRangeNodeList = xdFixedRangeXML.DocumentElement.SelectNodes(CPRangeXML.RANGE);
            // Multi-choice mode is decided from the first RANGE alone. In that mode the value is
            // validated character by character instead of as a whole.
            bool blMultiChoice = false;
            if (xnlRangeNodeList.Count > 0)
            {
                // Outside multi-choice mode only this first node is used, and any later RANGE
                // nodes are ignored.
                XmlNode xnRangeNode = xnlRangeNodeList[0];
                // Only the first RANGE node decides whether the field is multi-choice. The rest
                // are assumed to carry OFFSET and LENGTH too; the OFFSET and LENGTH conversions below throw
                // if one does not.
                XmlNode xnOffsetNode = xnRangeNode.SelectSingleNode(CPRangeXML.OFFSET);
                XmlNode xnLengthNode = xnRangeNode.SelectSingleNode(CPRangeXML.LENGTH);
                if (xnOffsetNode != null && xnLengthNode != null)
                {
                    blMultiChoice = true;
                }

                if (!blMultiChoice)
                {
                    // A single RANGE with no child nodes is not checked at all, so blSuccess stays
                    // true and any value is accepted.
                    if (xnRangeNode.ChildNodes.Count > 0)
                    {
                        // TYPE selects the check: VALUE means the numeric Min, Max and StepSize
                        // test, and CHOICE means the value must name a child element. A missing
                        // TYPE or any other value throws.
                        if (xnRangeNode.Attributes[CPRangeXML.TYPE] == null)
                        {
                            CCustomException cce = CCustomExceptionHandler.CreateException(
                                (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "ValidateFixedRange",
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                            throw cce;
                        }
                        else if (xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.VALUE))
                        {
                            //Call the "ValidateValueRange()" function.
                            blSuccess = ValidateValueRange(xnRangeNode, sFieldValue);
                        }
                        else if (xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.CHOICE))
                        {
                            //Call the "ValidateChoiceRange()" function.
                            blSuccess = ValidateChoiceRange(xnRangeNode, sFieldValue);
                        }
                        else
                        {
                            CCustomException cce = CCustomExceptionHandler.CreateException(
                                (uint)CPSERVICESERROR.MISSING_FIELD_INRANGENODE, this.GetType().ToString(), "ValidateFixedRange",
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                            throw cce;
                        }
                    }
                }
                else  // this field consists several choice nodes.
                {
                    // Each character position i is matched to the first RANGE whose span, OFFSET
                    // to OFFSET+LENGTH-1, contains it. With spans (0,2) and (2,3), the value
                    // "AB123" sends A and B to the first RANGE and 1, 2 and 3 to the second. An
                    // empty value skips the loop and returns true.
                    for (int i = 0; i < sFieldValue.Length; i++)
                    {
                        bool blFoundRange = false;
                        for (int j = 0; j < xnlRangeNodeList.Count; j++)
                        {
                            xnRangeNode = xnlRangeNodeList[j];
                            // OFFSET and LENGTH are parsed with the invariant format for every
                            // character and every RANGE examined, so their text must be a plain
                            // integer.
                            int iRangeOffset = Convert.ToInt32(xnRangeNode.SelectSingleNode(CPRangeXML.OFFSET).InnerText, NumberFormatInfo.InvariantInfo);
                            int iRangeLength = Convert.ToInt32(xnRangeNode.SelectSingleNode(CPRangeXML.LENGTH).InnerText, NumberFormatInfo.InvariantInfo);

                            if (i >= iRangeOffset && i < iRangeOffset + iRangeLength)
                            {
                                blFoundRange = true;

                                // Only the single character at i is tested, so a VALUE-type block
                                // checks one digit at a time against its Min and Max, not the
                                // whole block as one number.
                                string sCPVal = sFieldValue.Substring(i, 1);

                                if (xnRangeNode.Attributes[CPRangeXML.TYPE] == null)
                                {
                                    CCustomException cce = CCustomExceptionHandler.CreateException(
                                        (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "ValidateFixedRange",
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw cce;
                                }
                                else if (xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.VALUE))
                                {
                                    blSuccess = ValidateValueRange(xnRangeNode, sCPVal);
                                    // Leaving the inner loop at the first covering RANGE means
                                    // that overlapping spans are resolved in template order.
                                    break;
                                }
                                else if (xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.CHOICE))
                                {
                                    string sCPVal_To_Use = sCPVal;
                                    // ValidateChoiceRange matches child element names. A digit
                                    // cannot begin an XML element name and most of these
                                    // characters cannot appear in one, so such a character is
                                    // first replaced by its entry in CCPTags.m_hsTagIDs; letters
                                    // are looked up unchanged.
                                    if (Char.IsDigit(sCPVal, 0) || sCPVal.Equals(CPRangeXML.SPACE) || sCPVal.Equals(CPRangeXML.QUOTE) || sCPVal.Equals(CPRangeXML.DBLQUOTE)
                                        || sCPVal.Equals(CPRangeXML.Q_MARK) || sCPVal.Equals(CPRangeXML.COLON) || sCPVal.Equals(CPRangeXML.DASH) || sCPVal.Equals(CPRangeXML.PLUS)
                                        || sCPVal.Equals(CPRangeXML.COMA) || sCPVal.Equals(CPRangeXML.DOT) || sCPVal.Equals(CPRangeXML.SL) || sCPVal.Equals(CPRangeXML.OPEN_BRKT)
                                        || sCPVal.Equals(CPRangeXML.CLOSING_BRKT) || sCPVal.Equals(CPRangeXML.EXCLAMATION) || sCPVal.Equals(CPRangeXML.ASTERISK) || sCPVal.Equals(CPRangeXML.HASH)
                                        || sCPVal.Equals(CPRangeXML.AT) || sCPVal.Equals(CPRangeXML.LPOINTER) || sCPVal.Equals(CPRangeXML.RPOINTER) || sCPVal.Equals(CPRangeXML.UNDERSCORE)
                                        || sCPVal.Equals(CPRangeXML.BACKSLASH))
                                    {
                                        // A listed character with no table entry throws
                                        // SPECIAL_CHAR_NOT_SET instead of simply failing
                                        // validation.
                                        if (CCPTags.m_hsTagIDs[sCPVal] != null)
                                        {
                                            sCPVal_To_Use = CCPTags.m_hsTagIDs[sCPVal].ToString();
                                        }
                                        else
                                        {
                                            CCustomException cce = CCustomExceptionHandler.CreateException(
                                                (uint)CPSERVICESERROR.SPECIAL_CHAR_NOT_SET,
                                                this.GetType().ToString(), "ValidateFixedRange",
                                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                            throw cce;
                                        }
                                    }

                                    blSuccess = ValidateChoiceRange(xnRangeNode, sCPVal_To_Use);
                                    break;
                                }
                                else
                                {
                                    CCustomException cce = CCustomExceptionHandler.CreateException(
                                        (uint)CPSERVICESERROR.MISSING_FIELD_INRANGENODE, this.GetType().ToString(), "ValidateFixedRange",
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw cce;
                                }
                            }

                        }
                        // A position that no span covers throws OFFSET_LENGTH_OUTRANGE instead of
                        // returning false, so a value longer than the spans reach is treated as an
                        // error, not as an invalid value.
                        if (!blFoundRange)
                        {
                            CCustomException cce = CCustomExceptionHandler.CreateException(
                                (uint)CPSERVICESERROR.OFFSET_LENGTH_OUTRANGE, this.GetType().ToString(), "ValidateFixedRange",
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                            throw cce;
                        }

                        // The first failing character ends the scan, and the method returns false.
                        if (!blSuccess)
                        {
                            break;
                        }
                    }
                }

            }
            else
            {
                // A matched entry with no RANGE nodes ends here with RANGE_NOT_FOUND.
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.RANGE_NOT_FOUND, this.GetType().ToString(), "ValidateFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            return blSuccess;
        }

		//================================================================
		//	ValidateValueRange()
		//	Description	:	Validates a field (tag) value,
		//				:	whether within Value range.
		//================================================================
        public bool ValidateValueRange(XmlNode xnRangeNode, string sFieldValue)
        {
            //Variable to store return value.
            bool blSuccess = false;
            // An empty value is invalid without any parsing. Otherwise the value must lie between
            // Min and Max inclusive and sit a whole number of steps above Min. Min, Max and
            // StepSize come from the first child elements of those names under the RANGE node.
            // They are parsed with the invariant format, so a dot is the decimal separator, and
            // text that will not parse throws FormatException out of this method.
            if (sFieldValue.Equals(string.Empty))
            {
                blSuccess = false;
            }
            else
            {
                //Variable to store no of digits after point in max value.
                int iCountMaxNoAfterPt = 0;

                //Variable to store "Min" value string.
                string sMinValue = xnRangeNode[CPRangeXML.MIN].InnerText;
                if (sMinValue.IndexOf(CPRangeXML.DOT) != -1)
                {
                    // Digits after the point for Min: "12.50" has length 5 with the dot at index
                    // 2, giving 5 - 1 - 2 = 2. Trailing zeros count.
                    iCountMaxNoAfterPt = sMinValue.Length - 1 - sMinValue.IndexOf(CPRangeXML.DOT);
                }

                //Variable to store "Max" value string.
                string sMaxValue = xnRangeNode[CPRangeXML.MAX].InnerText;
                // The scale is the largest decimal count among Min, Max and StepSize. Every figure
                // is multiplied by 10 to that power, so the ratio below is worked out on
                // whole-number-sized values.
                if (sMaxValue.IndexOf(CPRangeXML.DOT) != -1 && (sMaxValue.Length - 1 - sMaxValue.IndexOf(CPRangeXML.DOT)) > iCountMaxNoAfterPt)
                {
                    // Max raises the scale only when it has more digits after the point than Min,
                    // so the scale ends as the largest count seen.
                    iCountMaxNoAfterPt = sMaxValue.Length - 1 - sMaxValue.IndexOf(CPRangeXML.DOT);
                }

                //Variable to store "Step Size" value string.
                string sStepSize = xnRangeNode[CPRangeXML.STEPSIZE].InnerText;
                // StepSize is counted the same way. For example, a step of "0.125" alone sets the
                // scale to 3 when Min and Max are whole numbers.
                if (sStepSize.IndexOf(CPRangeXML.DOT) != -1 && (sStepSize.Length - 1 - sStepSize.IndexOf(CPRangeXML.DOT)) > iCountMaxNoAfterPt)
                {
                    iCountMaxNoAfterPt = sStepSize.Length - 1 - sStepSize.IndexOf(CPRangeXML.DOT);
                }

                //Variable to store "Min" value in double.
                double dblMinValue = Convert.ToDouble(sMinValue, NumberFormatInfo.InvariantInfo);

                //Variable to store "Max" value in double.
                double dblMaxValue = Convert.ToDouble(sMaxValue, NumberFormatInfo.InvariantInfo);

                //Variable to store "Step Size" value in double.
                double dblStepSize = Convert.ToDouble(sStepSize, NumberFormatInfo.InvariantInfo);

                //Variable to store "Field" value in double.
                double dblFieldValue = Convert.ToDouble(sFieldValue, NumberFormatInfo.InvariantInfo);

                //Variable to store "Field" value in double after applying
                // the COM protocol conversion for decimal values.
                double dblConvertedFieldValue = dblFieldValue * Math.Pow(PWR10, iCountMaxNoAfterPt);

                //Variable to store "Min" value in double after applying
                // the COM protocol conversion for decimal values.
                double dblConvertedMinValue = dblMinValue * Math.Pow(PWR10, iCountMaxNoAfterPt);

                //Variable to store "Step Size" value in double after applying
                // the COM protocol conversion for decimal values.
                double dblConvertedStepSize = dblStepSize * Math.Pow(PWR10, iCountMaxNoAfterPt);

                //Variable to store the calculated value in double of input field.
                double dblConvertedRangeElement;

                //Variable to store the ratio in double of dblConvertedRangeElement and dblConvertedStepSize.
                double dblRatio;


                // With Min "0.5", Max "10" and StepSize "0.25", the scale is 2, so min becomes 50
                // and step becomes 25. A field of "1.75" becomes 175, and (175 - 50) / 25 = 5, a
                // whole number, so it passes. A field of "1.8" becomes 180 and gives 5.2, which
                // fails. The Min and Max bounds are tested on the unscaled values; only the step
                // test uses the scaled ones.
                dblConvertedRangeElement = dblConvertedFieldValue - dblConvertedMinValue;
                // Math.Ceiling of the ratio equals the ratio only when the ratio has no fractional
                // part, which is the step test used in the condition below.
                dblRatio = dblConvertedRangeElement / dblConvertedStepSize;

                //Validate the field value.
                if (dblFieldValue >= dblMinValue && dblFieldValue <= dblMaxValue && Math.Ceiling(dblRatio) == dblRatio)
                {
                    blSuccess = true;
                }
            }
            return blSuccess;
        }

		//================================================================
		//	ValidateChoiceRange()
		//	Description	:	Validates a field (tag) value,
		//				:	whether within Choice range.
		//================================================================
        private bool ValidateChoiceRange(XmlNode xnRangeNode, string sFieldValue)
        {
            // A choice value is valid when the RANGE node has a child element with exactly that
            // name.
            bool blSuccess = false;
            // The XmlNode indexer returns the first child element whose name equals the string,
            // case included, so "HIGH" passes against a RANGE holding an element HIGH, but "high"
            // does not.
            if (xnRangeNode[sFieldValue] != null)
            {
                blSuccess = true;
            }
            return blSuccess;
        }

		//================================================================
		//	ValidateAvail()
		//	Description	:	validates whether tag is available in the device.
		//				:	find the correct node for the tag and 
		//                  call ValidateAvail(string, out bool)
		//================================================================
        public bool ValidateAvail(string sTagName)
        {
            // The device's model, region, CP version and frequency type are read anew on every
            // call, so changes in the device info take effect without rebuilding this object.
            string sModel;
            m_cdiDeviceInfo.GetModel(out sModel);
            string sRegion;
            m_cdiDeviceInfo.GetRegion(out sRegion);
            string sCPVersion;
            m_cdiDeviceInfo.GetCPVer_4digital(out sCPVersion);
            // Only the first four characters of the CP version are compared, and a shorter string
            // makes Substring throw ArgumentOutOfRangeException. The same cut appears in
            // GetFixedRange, GetImageName, GetDefaultValue and ValidateCPVersAvail.
            sCPVersion = sCPVersion.Substring(0, 4);
            string sFreq;
            m_cdiDeviceInfo.GetFreqType(out sFreq);

            // A tag absent from validateavail.lmx throws TAG_NOT_FOUND. The empty list is cached
            // too, so later calls for the same tag do not select it again.
            XmlNodeList xnlTagNodeList = m_availCache.GetNodeList(sTagName);
            if (xnlTagNodeList.Count == 0)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                   (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "ValidateAvail",
                   Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            // The VALID children are fetched by a second XPath, "tag/VALID", which the cache
            // stores under a key separate from the tag itself.
            XmlNodeList xnlListOfValidNodes = m_availCache.GetNodeList(sTagName + "/" + "VALID");
            bool blFound = false;
            for (int i = 0; i < xnlListOfValidNodes.Count; i++)
            {
                XmlNodeList xnlValidRegion = xnlListOfValidNodes[i].SelectNodes("REGION");
                XmlNodeList xnlValidModel = xnlListOfValidNodes[i].SelectNodes("MODEL");
                XmlNodeList xnlValidCPVer = xnlListOfValidNodes[i].SelectNodes("CPVER");

                // A VALID entry counts only when it has at least one matching child in each of
                // REGION, MODEL and CPVER, because ValidateRgnMdlCPVer returns false for an empty
                // list. BAND and MDF are tested only if present.
                if (ValidateRgnMdlCPVer(xnlValidRegion, sRegion, false) &&
                    ValidateRgnMdlCPVer(xnlValidModel, sModel, false) &&
                    ValidateRgnMdlCPVer(xnlValidCPVer, sCPVersion, true))
                {
                    XmlNodeList xnlValidBand = xnlListOfValidNodes[i].SelectNodes("BAND");
                    if (xnlValidBand.Count > 0)
                    {
                        if (!ValidateRgnMdlCPVer(xnlValidBand, sFreq, false))
                        {
                            continue;
                        }
                    }
                    //If exists validate the 
                    //MDF's of the tag
                    //against the device.
                    XmlNode xnMDFNode = xnlListOfValidNodes[i].SelectSingleNode(CPValidateAvailXML.MDF);
                    if (xnMDFNode != null)
                    {
                        XmlNodeList xnlMdfList = xnMDFNode.ChildNodes;
                        if (!ValidateMdfCons(xnlMdfList))
                        {
                            continue;
                        }
                    }
                    // The first VALID entry that passes every test makes the tag available. If
                    // none does, the result is false rather than an exception.
                    blFound = true;
                    break;
                }
            }
            return blFound;
        }

        /// <summary>
        /// Works like ValidateAvail(string) but tests only the CPVER children of each VALID entry,
        /// ignoring region, model, band and MDF. A missing tag throws TAG_NOT_FOUND, reported under
        /// the name ValidateAvail.
        /// </summary>
        public bool ValidateCPVersAvail(string sTagName)
        {
            string sCPVersion;
            m_cdiDeviceInfo.GetCPVer_4digital(out sCPVersion);
            sCPVersion = sCPVersion.Substring(0, 4);
            XmlNodeList xnlTagNodeList = m_availCache.GetNodeList(sTagName);
            if (xnlTagNodeList.Count == 0)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                   (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "ValidateAvail",
                   Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            XmlNodeList xnlListOfValidNodes = m_availCache.GetNodeList(sTagName + "/" + "VALID");
            bool blFound = false;
            for (int i = 0; i < xnlListOfValidNodes.Count; i++)
            {
                XmlNodeList xnlValidCPVer = xnlListOfValidNodes[i].SelectNodes("CPVER");
                if (ValidateRgnMdlCPVer(xnlValidCPVer, sCPVersion, true))
                {
                    blFound = true;
                    break;
                }
            }
            return blFound;
        }
		//================================================================
		//	ValidateAvail()
		//	Description	:	validates whether tag exists in the device.
		//				:	Compares the region , type , model & CPVersion.
		//================================================================
        public void ValidateAvail(string sTagName, string sType, out bool blAvail)
        {
            // Checks the tag's TYPE attribute against sType before running the device checks in
            // ValidateAvail(string). If sType is ANALOG or DIGITAL, the tag needs a TYPE attribute
            // and proceeds when it equals sType or NA; otherwise the tag is unavailable. If sType
            // is NA, the tag proceeds when TYPE is absent or NA and throws for any other TYPE. Any
            // other sType throws.
            blAvail = false;
            XmlNodeList xnlTagNodeList = m_xeAvailXmlRoot.SelectNodes(sTagName);
            // The tag must occur exactly once directly under the availability root; finding none
            // or duplicates throws VALIDATE_AVAIL_ERROR.
            if (xnlTagNodeList.Count != 1)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                   (uint)CPSERVICESERROR.VALIDATE_AVAIL_ERROR, this.GetType().ToString(), "ValidateAvail",
                   Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            if (sType.Equals(CPValidateAvailXML.ANALOG) || sType.Equals(CPValidateAvailXML.DIGITAL))
            {
                if (xnlTagNodeList[0].Attributes[CPValidateAvailXML.TYPE] == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                   (uint)CPSERVICESERROR.VALIDATE_AVAIL_ERROR, this.GetType().ToString(), "ValidateAvail",
                   Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                string sTypeFromXML = xnlTagNodeList[0].Attributes[CPValidateAvailXML.TYPE].Value;
                // For example, sType DIGITAL against a tag typed ANALOG yields false with no
                // device checks, while a tag typed NA is checked through ValidateAvail(string).
                if (sTypeFromXML.Equals(sType) || sTypeFromXML.Equals(CPValidateAvailXML.NA))
                {
                    blAvail = ValidateAvail(sTagName);
                }
                else
                {
                    blAvail = false;
                }
            }
            else if (sType.Equals(CPValidateAvailXML.NA))
            {
                if (xnlTagNodeList[0].Attributes[CPValidateAvailXML.TYPE] != null)
                {
                    if (xnlTagNodeList[0].Attributes[CPValidateAvailXML.TYPE].Value.Equals(CPValidateAvailXML.NA))
                    {
                        blAvail = ValidateAvail(sTagName);
                    }
                    else
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.VALIDATE_AVAIL_ERROR, this.GetType().ToString(), "ValidateAvail",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
                else
                {
                    blAvail = ValidateAvail(sTagName);
                }
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.VALIDATE_AVAIL_ERROR, this.GetType().ToString(), "ValidateAvail",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }

		//================================================================
		//	ValidateRgnMdlCPVer()
		//	Description	:	validates whether device parameter (ie, Region,model and CP Version)
		//				:	exist in the Valid parameter list of the xmlnodelist.
		//================================================================
        private bool ValidateRgnMdlCPVer(XmlNodeList xnlValidParam, string sDeviceParam, bool blCPValidation)
        {
            // Returns true as soon as one node in the list matches, and false for an empty list.
            // Plain matching is reused for MODEL and BAND lists, so RGN_ALL acts as a wildcard for
            // any model or band as well as any region. With blCPValidation set, each node's text
            // and the device version are passed to CXMLProcess.CompareCPVersion instead.
            bool blSuccess = false;
            for (int i = 0; i < xnlValidParam.Count; i++)
            {
                if (!blCPValidation)
                {
                    // String equality here is ordinal and case-sensitive. A node passes when its
                    // text is RGN_ALL or equals the device value; otherwise the next node is
                    // tried.
                    if(!xnlValidParam[i].InnerText.Equals(CPValidateAvailXML.RGN_ALL) && !xnlValidParam[i].InnerText.Equals(sDeviceParam))
                    {
                        continue;
                    }
                    blSuccess = true;
                    break;
                }
                else if (m_cxpXMLProcess.CompareCPVersion(xnlValidParam[i].InnerText, sDeviceParam))
                {
                    blSuccess = true;
                    break;
                }
            }
            return blSuccess;
        }

		//================================================================
		//	ValidateMdfCons()
		//	Description	:	For MDF Validation
		//================================================================
        private bool ValidateMdfCons(XmlNodeList xnlValidParam)
        {
            // Every node must pass, so an empty list is valid. Each node's name is the MDF name
            // looked up on the device, and its content is the expected value. When the device has
            // that MDF, CompareFdValue decides. When the device lacks it, the node fails only if
            // its NOT_EXIST attribute equals FALSE, and passes when the attribute is absent or
            // holds anything else.
            bool blSuccess = true;
            //Variable to store the Fd value for an MDF (ie, Fd01, Fd02 ...);
            string sFd_Value = string.Empty;
            //Variable to store TRUE if the Fd for an MDF exists for the device;
            bool blMDFExist = false;

            for (int i = 0; i < xnlValidParam.Count; i++)
            {
                // InnerXml keeps any markup inside the element, so the expected value reaches
                // CompareFdValue exactly as written in the template.
                string sMdfValue = xnlValidParam[i].InnerXml;
                string sMdfName = xnlValidParam[i].Name;
                m_cdiDeviceInfo.GetMDFFdValue(sMdfName, out sFd_Value, out blMDFExist);
                if (blMDFExist)
                {
                    if (!(m_cxpXMLProcess.CompareFdValue(sMdfValue, sFd_Value)))
                    {
                        blSuccess = false;
                        break;
                    }
                }
                else
                {
                    if (xnlValidParam[i].Attributes[CPValidateAvailXML.NOT_EXIST] != null 
                        && xnlValidParam[i].Attributes[CPValidateAvailXML.NOT_EXIST].Value == CPValidateAvailXML.FALSE)
                    { 
                        blSuccess = false;
                        break;
                    }
                }
            }
            return blSuccess;
        }
		//================================================================
		//	ValidateTreeNodeAvail()
		//	Description	:	Validates the treenodeavail.lmx
		//================================================================
        public void ValidateTreeNodeAvail(string strTnTag, out bool bValid)
        {
            //Set the return var default to return an invalid Node
            bValid = false;

            try
            {
                // The tag text goes straight into the XPath, so it must form a valid step. The
                // leading "//" searches the whole document, and the MDF children from every VALID
                // entry of every matching node are combined into one list that must pass as a
                // whole. When nothing matches, the list is empty and ValidateMdfCons returns true,
                // so a tag with no MDF rules counts as valid.
                XmlNodeList xnlTreeNode = m_xdTreeNodesAvailXml.SelectNodes(@"//" + strTnTag + @"/VALID/MDF/*");
                //See if a node was returned first then do the rest of the call otherwise return
                //the result as successful
                if (null != xnlTreeNode)
                {
                    bValid = ValidateMdfCons(xnlTreeNode);
                }
                else
                {
                    bValid = true;
                }
            }
            catch
            {
                // Any exception raised inside the try, an invalid XPath included, is reported as
                // TAG_NOT_FOUND.
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "CFldRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }
		//================================================================
		//	GetFixedRange()
		//	Description	:	gets the fixed range for the given TagID (Which from the XMLNodeList)
        //                  should only occur for those tags where the device returns "Fixed Range"
		//================================================================
        public void GetFixedRange(string sTagName, out string sFixed, out XmlDocument xdRange)
        {
            // Builds a new document whose root element is named after the tag and holds deep
            // copies of every RANGE of the first RANGE_DEFAULT entry that matches the device.
            // sFixed receives the FIXED attribute of the first RANGE, or stays empty when there is
            // none.
            sFixed = string.Empty;
            xdRange = new XmlDocument();
            if (xdRange == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "GetFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            //Variable to store the root node of a new XmlDocument
            //returned by "CreateNode()". The node tag is the tag name.
            XmlNode xnFixedRange = xdRange.CreateNode(ELEMENT, sTagName, string.Empty);
            if (xnFixedRange == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "GetFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Store node in the XmlDocument created.
            xdRange.AppendChild(xnFixedRange);

            //Variable to store the Model.
            string sModel;
            m_cdiDeviceInfo.GetModel(out sModel);

            //Variable to store the Region.
            string sRegion;
            m_cdiDeviceInfo.GetRegion(out sRegion);

            //Variable to store the 4 digit CP Version.
            string sCPVersion;
            m_cdiDeviceInfo.GetCPVer_4digital(out sCPVersion);
            sCPVersion = sCPVersion.Substring(0, 4);

            //Variable to store the Frequency Type of the device.
            string sFreqType;
            m_cdiDeviceInfo.GetFreqType(out sFreqType);

            XmlNode xnFieldNode = null;
            //Get the "rangevalidation.lmx" root node for specified tag
            m_nodeCache.GetNode(sTagName, out xnFieldNode);
            // The cache stores null for a tag missing from rangevalidation.lmx, so repeated
            // lookups for that tag end here in TAG_NOT_FOUND without another search.
            if (xnFieldNode == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "GetFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Select all the default nodes.
            XmlNodeList xnlDefaultNodes = xnFieldNode.SelectNodes(CPRangeXML.RANGE_DEFAULT);
            bool blFound = false;
            // An entry must match region, model and CP version, then BAND if it has any BAND
            // child, then its MDF rules if it has an MDF child. The loop stops at the first such
            // entry, so template order decides between overlapping entries.
            for (int i = 0; i < xnlDefaultNodes.Count; i++)
            {
                XmlNode xnValidFieldNode = xnlDefaultNodes[i];
                XmlNodeList xnlValidRegion = xnValidFieldNode.SelectNodes(CPRangeXML.REGION);
                XmlNodeList xnlValidModel = xnValidFieldNode.SelectNodes(CPRangeXML.MODEL);
                XmlNodeList xnlValidCPVer = xnValidFieldNode.SelectNodes(CPRangeXML.CPVER);

                if (ValidateRgnMdlCPVer(xnlValidRegion, sRegion, false) &&
                    ValidateRgnMdlCPVer(xnlValidModel, sModel, false) &&
                    ValidateRgnMdlCPVer(xnlValidCPVer, sCPVersion, true))
                {
                    XmlNodeList xnlValidBand = xnValidFieldNode.SelectNodes(CPRangeXML.BAND);
                    if (xnlValidBand.Count > 0)
                    {
                        if (!ValidateRgnMdlCPVer(xnlValidBand, sFreqType, false))
                        {
                            continue;
                        }
                    }
                    //See if there are any MDF nodes and if so validate
                    XmlNode xnMDFNode = xnValidFieldNode.SelectSingleNode(CPValidateAvailXML.MDF);
                    if (xnMDFNode != null)
                    {
                        XmlNodeList xnlMdfList = xnMDFNode.ChildNodes;
                        if (!ValidateMdfCons(xnlMdfList))
                        {
                            continue;
                        }
                    }
                    // An entry that matches but has no RANGE children still counts as found and
                    // leaves the root empty; ValidateFixedRange then throws RANGE_NOT_FOUND.
                    blFound = true;
                    //Store all the ranges in the new node created.
                    XmlNodeList xnlRangeNodeList = xnValidFieldNode.SelectNodes(CPRangeXML.RANGE);
                    if (xnlRangeNodeList.Count >= 1)
                    {
                        XmlNode xnRangeNode = xnlRangeNodeList[0];
                        if (xnRangeNode.Attributes[CPRangeXML.FIXED] != null)
                        {
                            sFixed = xnRangeNode.Attributes[CPRangeXML.FIXED].Value;
                        }
                    }
                    for (int j = 0; j < xnlRangeNodeList.Count; j++)
                    {
                        XmlNode xnRangeNode = xnlRangeNodeList[j];
                        // The copies are imported because a node belonging to the template
                        // document cannot be appended to another document. As a result, callers
                        // may change the returned document without touching the loaded template.
                        XmlNode xnRangeImport = xdRange.ImportNode(xnRangeNode, true);
                        if (xnRangeImport == null)
                        {
                            CCustomException cce = CCustomExceptionHandler.CreateException(
                                (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "GetFixedRange",
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                            throw cce;
                        }

                        xnFixedRange.AppendChild(xnRangeImport);
                    }
                    break;
                }
            }

            // No entry matching the device throws RANGE_DEFAULT_NOT_FOUND.
            if (!blFound)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.RANGE_DEFAULT_NOT_FOUND, this.GetType().ToString(), "GetFixedRange",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }
        /// <summary>
        /// Uses the same selection as the three-argument overload, but also returns the TYPE
        /// attribute of the first RANGE. It looks the tag up directly on m_xeRangeXmlRoot rather
        /// than through the cache, and reports import failures as TAG_NOT_FOUND.
        /// </summary>
        public void GetFixedRange(string sTagName, out string sType, out string sFixed, out XmlDocument xdRange)
        {
            sFixed = string.Empty;
            sType = string.Empty;
            xdRange = new XmlDocument();
            try
            {
                if (xdRange == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "GetFixedRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }

                //Variable to store the root node of a new XmlDocument
                //returned by "CreateNode()". The node tag is the tag name.
                XmlNode xnFixedRange = xdRange.CreateNode(ELEMENT, sTagName, string.Empty);
                if (xnFixedRange == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.FLD_RANGE_ERROR, this.GetType().ToString(), "GetFixedRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                //Store node in the XmlDocument created.
                xdRange.AppendChild(xnFixedRange);

                //Variable to store the Model.
                string sModel;
                m_cdiDeviceInfo.GetModel(out sModel);

                //Variable to store the Region.
                string sRegion;
                m_cdiDeviceInfo.GetRegion(out sRegion);

                //Variable to store the 4 digit CP Version.
                string sCPVersion;
                m_cdiDeviceInfo.GetCPVer_4digital(out sCPVersion);
                sCPVersion = sCPVersion.Substring(0, 4);

                //Variable to store the Frequency Type of the device.
                string sFreqType;
                m_cdiDeviceInfo.GetFreqType(out sFreqType);

                //Get the "rangevalidation.lmx" root node for specified tag
                XmlNode xnFieldNode = m_xeRangeXmlRoot.SelectSingleNode(sTagName);
                // Without the cache, every call here evaluates the tag XPath again against the
                // range root.
                if (xnFieldNode == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "GetFixedRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                //Select all the default nodes.
                XmlNodeList xnlDefaultNodes = xnFieldNode.SelectNodes(CPRangeXML.RANGE_DEFAULT);
                bool blFound = false;
                for (int i = 0; i < xnlDefaultNodes.Count; i++)
                {
                    XmlNode xnValidFieldNode = xnlDefaultNodes[i];
                    XmlNodeList xnlValidRegion = xnValidFieldNode.SelectNodes(CPRangeXML.REGION);
                    XmlNodeList xnlValidModel = xnValidFieldNode.SelectNodes(CPRangeXML.MODEL);
                    XmlNodeList xnlValidCPVer = xnValidFieldNode.SelectNodes(CPRangeXML.CPVER);

                    if (ValidateRgnMdlCPVer(xnlValidRegion, sRegion, false) &&
                        ValidateRgnMdlCPVer(xnlValidModel, sModel, false) &&
                        ValidateRgnMdlCPVer(xnlValidCPVer, sCPVersion, true))
                    {
                        XmlNodeList xnlValidBand = xnValidFieldNode.SelectNodes(CPRangeXML.BAND);
                        if (xnlValidBand.Count > 0)
                        {
                            if (!ValidateRgnMdlCPVer(xnlValidBand, sFreqType, false))
                            {
                                continue;
                            }
                        }
                        //See if there are any MDF nodes and if so validate
                        XmlNode xnMDFNode = xnValidFieldNode.SelectSingleNode(CPValidateAvailXML.MDF);
                        if (xnMDFNode != null)
                        {
                            XmlNodeList xnlMdfList = xnMDFNode.ChildNodes;
                            if (!ValidateMdfCons(xnlMdfList))
                            {
                                continue;
                            }
                        }
                        blFound = true;
                        //Store all the ranges in the new node created.
                        XmlNodeList xnlRangeNodeList = xnValidFieldNode.SelectNodes(CPRangeXML.RANGE);
                        if (xnlRangeNodeList.Count >= 1)
                        {
                            XmlNode xnRangeNode = xnlRangeNodeList[0];
                            if (xnRangeNode.Attributes[CPRangeXML.FIXED] != null)
                            {
                                sFixed = xnRangeNode.Attributes[CPRangeXML.FIXED].Value;
                            }
                            // The TYPE of the first RANGE is returned as found, with no check that
                            // it is VALUE or CHOICE; it stays empty when absent.
                            if (xnRangeNode.Attributes[CPRangeXML.TYPE] != null)
                            {
                                sType = xnRangeNode.Attributes[CPRangeXML.TYPE].Value;
                            }

                        }
                        for (int j = 0; j < xnlRangeNodeList.Count; j++)
                        {
                            XmlNode xnRangeNode = xnlRangeNodeList[j];
                            XmlNode xnRangeImport = xdRange.ImportNode(xnRangeNode, true);
                            if (xnRangeImport == null)
                            {
                                CCustomException cce = CCustomExceptionHandler.CreateException(
                                    (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "GetFixedRange",
                                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                throw cce;
                            }

                            xnFixedRange.AppendChild(xnRangeImport);
                        }
                        break;
                    }
                }

                if (!blFound)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.RANGE_DEFAULT_NOT_FOUND, this.GetType().ToString(), "GetFixedRange",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
            }
            catch (CCustomException e)
            {
                // A CCustomException raised above is passed on to the caller as the same object.
                throw e;
            }
            catch (Exception e)
            {
                // Any other exception is handed to CCustomExceptionHandler.HandleE. If that call
                // returns, the method returns with the outputs as far as they had been set.
                CCustomExceptionHandler.HandleE(e);
            }
        }

		//================================================================
		//	GetImageName()
		//	Description	:	gets the Picture Name for the given FieldID.
		//================================================================
        public void GetImageName(string sPictureID, ref string sImageInResource, ref string sImageInFile)
        {
            // The outputs are cleared first, so an exception thrown during the lookup leaves the
            // caller's strings empty.
            sImageInResource = string.Empty;
            sImageInFile = string.Empty;
            bool blFound = false;

            //Variable to store the device Model
            string sModel;
            m_cdiDeviceInfo.GetModel(out sModel);

            //Variable to store the device Region
            string sRegion;
            m_cdiDeviceInfo.GetRegion(out sRegion);

            //Variable to store the device 4 digit CP Version
            string sCPVer;
            m_cdiDeviceInfo.GetCPVer_4digital(out sCPVer);
            sCPVer = sCPVer.Substring(0, 4);

            //Get the node of by name "sPictureID" from the xml document.
            XmlNode xnPictureNode = m_xeRangeXmlRoot.SelectSingleNode(sPictureID);
            if (xnPictureNode == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "GetImageName",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            // IMAGE_INFO entries match on region, model and CP version only; BAND and MDF children
            // are not consulted here.
            XmlNodeList xnlImageInfo = xnPictureNode.SelectNodes(CPRangeXML.IMAGE_INFO);
            for (int i = 0; i < xnlImageInfo.Count; i++)
            {
                XmlNode xnValidFieldNode = xnlImageInfo[i];
                XmlNodeList xnlValidRegion = xnValidFieldNode.SelectNodes(CPRangeXML.REGION);
                XmlNodeList xnlValidModel = xnValidFieldNode.SelectNodes(CPRangeXML.MODEL);
                XmlNodeList xnlValidCPVer = xnValidFieldNode.SelectNodes(CPRangeXML.CPVER);

                if (ValidateRgnMdlCPVer(xnlValidRegion, sRegion, false) &&
                    ValidateRgnMdlCPVer(xnlValidModel, sModel, false) &&
                    ValidateRgnMdlCPVer(xnlValidCPVer, sCPVer, true))
                {
                    // The first matching entry must have an IMAGE child, or ATTRIBUTE_ERROR is
                    // thrown. The IMAGE text is the resource image, and its FILENAME attribute, if
                    // present, gives sImageInFile, which otherwise stays empty.
                    XmlNode xnImageInResourceNode = xnValidFieldNode.SelectSingleNode(CPRangeXML.IMAGE);
                    if (xnImageInResourceNode == null)
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "GetImageName",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                    blFound = true;
                    sImageInResource = xnImageInResourceNode.InnerText;

                    if (xnImageInResourceNode.Attributes[CPRangeXML.FILENAME] == null)
                    {
                        break;
                    }

                    sImageInFile = xnImageInResourceNode.Attributes[CPRangeXML.FILENAME].Value;
                    break;
                }
            }
            // Reaching here means no IMAGE_INFO entry matched the device.
            if (!blFound)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.IMAGE_ATTRIBUTE_NOT_FOUND, this.GetType().ToString(), "GetImageName",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }
		//================================================================
		//	GetDefaultValue()
		//	Description	:	get the default value of the given tag depending 
		//				:	on the model of the device.
		//================================================================
        private void GetDefaultValue(string sFieldID, out string sFieldDefault, out ArrayList alAttrib)
        {
            // Finds a field's default from the first RANGE_DEFAULT entry that matches the device.
            // It returns the default together with the attributes of that entry's DEFAULT node as
            // AttribNameValue pairs.
            alAttrib = new ArrayList();
            alAttrib.Clear();

            sFieldDefault = string.Empty;
            bool blFound = false;
            //Variable to store the Model of the device 
            string sModel;
            m_cdiDeviceInfo.GetModel(out sModel);
            //Variable to store the Region of the device 
            string sRegion;
            m_cdiDeviceInfo.GetRegion(out sRegion);
            //Variable to store the 4-digit CP Version of the device 
            string sCPVersion;
            m_cdiDeviceInfo.GetCPVer_4digital(out sCPVersion);
            sCPVersion = sCPVersion.Substring(0, 4);
            //Variable to store the Frequency Type of the device 
            string sFreqType;
            m_cdiDeviceInfo.GetFreqType(out sFreqType);

            //Get the "rangevalidation.lmx" root node for specified tag
            XmlNode xnFieldNode = m_xeRangeXmlRoot.SelectSingleNode(sFieldID);
            if (xnFieldNode == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.TAG_NOT_FOUND, this.GetType().ToString(), "GetDefaultValue",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            //Select all the default nodes.
            XmlNodeList xnlDefaultNodes = xnFieldNode.SelectNodes(CPRangeXML.RANGE_DEFAULT);
            for (int i = 0; i < xnlDefaultNodes.Count; i++)
            {
                XmlNode xnValidFieldNode = xnlDefaultNodes[i];
                // Here the MDF rules are tested before region, model and CP version, the reverse
                // of GetFixedRange. The same entry is accepted either way, since every test must
                // pass.
                XmlNode xnMdfList = xnValidFieldNode.SelectSingleNode(CPRangeXML.MDF);
                if (xnMdfList != null)
                {
                    if (!ValidateMdfCons(xnMdfList.ChildNodes))
                    {
                        continue;
                    }
                }
                XmlNodeList xnlValidRegion = xnValidFieldNode.SelectNodes(CPRangeXML.REGION);
                XmlNodeList xnlValidModel = xnValidFieldNode.SelectNodes(CPRangeXML.MODEL);
                XmlNodeList xnlValidCPVer = xnValidFieldNode.SelectNodes(CPRangeXML.CPVER);

                if (ValidateRgnMdlCPVer(xnlValidRegion, sRegion, false) &&
                    ValidateRgnMdlCPVer(xnlValidModel, sModel, false) &&
                    ValidateRgnMdlCPVer(xnlValidCPVer, sCPVersion, true))
                {
                    XmlNodeList xnlValidBand = xnValidFieldNode.SelectNodes(CPRangeXML.BAND);
                    if (xnlValidBand.Count > 0)
                    {
                        if (!ValidateRgnMdlCPVer(xnlValidBand, sFreqType, false))
                        {
                            continue;
                        }
                    }

                    XmlNode xnRangeNode = xnValidFieldNode.SelectSingleNode(CPRangeXML.RANGE);
                    // The first RANGE of the entry must exist and carry TYPE; otherwise
                    // ATTRIBUTE_ERROR is thrown.
                    if (xnRangeNode == null || xnRangeNode.Attributes[CPRangeXML.TYPE] == null)
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "GetDefaultValue",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                    // Multi-choice ranges, recognised by OFFSET and LENGTH children, and VALUE
                    // ranges take their default from the DEFAULT child of the entry itself, not of
                    // the RANGE.
                    if (((xnRangeNode[CPRangeXML.OFFSET] != null) && (xnRangeNode[CPRangeXML.LENGTH] != null)) ||
                        xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.VALUE))
                    {
                        XmlNode xnDefaultNode = xnValidFieldNode[CPRangeXML.DEFAULT];
                        if (xnDefaultNode != null)
                        {
                            blFound = true;
                            sFieldDefault = xnDefaultNode.InnerText;
                            // Attributes are added from last to first, so the list holds them in
                            // reverse document order.
                            for (int iLoop = xnDefaultNode.Attributes.Count - 1; iLoop >= 0; iLoop--)
                            {
                                alAttrib.Add(new AttribNameValue(xnDefaultNode.Attributes[iLoop].Name, xnDefaultNode.Attributes[iLoop].Value));
                            }
                        }
                        // The first matching entry ends the search even when it has no DEFAULT
                        // child. In that case blFound stays false and DEFAULT_NOT_FOUND is thrown,
                        // rather than later entries being tried.
                        break;
                    }
                    else if (xnRangeNode.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.CHOICE))
                    {
                        //Select all the choice nodes.
                        XmlNodeList xnlChoiceNodes = xnRangeNode.ChildNodes;
                        // For CHOICE ranges, the default is the name of the first child whose
                        // Default attribute equals TRUE. If no child qualifies, the search still
                        // ends and DEFAULT_NOT_FOUND follows.
                        for (int j = 0; j < xnlChoiceNodes.Count; j++)
                        {
                            // The attribute value is compared with CPRangeXML.TRUE exactly, so its
                            // case in the template must match the constant.
                            if (xnlChoiceNodes[j].Attributes["Default"] != null)
                            {
                                if (xnlChoiceNodes[j].Attributes["Default"].Value.Equals(CPRangeXML.TRUE))
                                {
                                    blFound = true;
                                    sFieldDefault = xnlChoiceNodes[j].Name;
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    else
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.MISSING_FIELD_INRANGENODE, this.GetType().ToString(), "GetDefaultValue",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
            }

            if (!blFound)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.DEFAULT_NOT_FOUND, this.GetType().ToString(), "GetDefaultValue",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }
        /// <summary>
        /// Performs the same lookup when only the default text is needed; the attribute list is
        /// discarded.
        /// </summary>
        public void GetDefault(string sFieldID, out string sFieldDefault)
        {
            ArrayList arTemp;
            GetDefaultValue(sFieldID, out sFieldDefault, out arTemp);
        }
		//================================================================
		//	GetDefault()
		//	Description	:	For populating into XmlDocumnet of CP Parameters
		//================================================================
        public void GetDefault(ref XmlNode xnFieldNode)
        {
            string sDefaultValue;
            ArrayList alAttr;
            // The node's own name is the field ID. Four IDs get fixed defaults without reading the
            // template; every other ID goes through GetDefaultValue and may throw any of its
            // errors.
            string sFieldID = xnFieldNode.Name;
            switch (sFieldID)
            {
                case CPParameterXML.RWS_SLSCANCH:
                    sDefaultValue = CPParameterXML.DEFAULT_ZERO;
                    break;
                case CPParameterXML.RWS_PRIMECH:
                    sDefaultValue = CPParameterXML.SELECTED;
                    break;
                case CPParameterXML.CH_RXSIGSYS:     // 0x3C
                case CPParameterXML.CH_TXSIGSYS:     // 0x3D
                    sDefaultValue = CPParameterXML.NONE;
                    break;
                default:
                    GetDefaultValue(sFieldID, out sDefaultValue, out alAttr);
                    break;
            }

            // Setting InnerText replaces any child nodes the field node held with the default
            // text.
            xnFieldNode.InnerText = sDefaultValue;
        }

		//================================================================
		//	CvtCPToGUIChoice()
		//	Description	:	For converting CP parameter to GUI parameter.
		//================================================================
        public void CvtCPToGUIChoice(string sFieldID, string sCPVal, ref bool AutoCorrectionReq, out string sGUIVal)
        {
            // Maps a device value to the name of the CHOICE child whose CP attribute equals it.
            // For a RANGE holding LOW with CP "0" and HIGH with CP "1", an sCPVal of "1" gives
            // "HIGH".
            sGUIVal = string.Empty;
            bool blSuccess = false;
            string sFixed;

            XmlDocument xdFixedRange;
            GetFixedRange(sFieldID, out sFixed, out xdFixedRange);
            // Exactly one RANGE copy is required, so fields split into OFFSET and LENGTH blocks
            // are rejected with INVALID_RANGE_NODE.
            if (xdFixedRange.DocumentElement.ChildNodes.Count != 1)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.INVALID_RANGE_NODE, this.GetType().ToString(), "CvtCPToGUIChoice",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            XmlNode xnChoice = xdFixedRange.DocumentElement.SelectSingleNode(CPRangeXML.RANGE);
            if (xnChoice == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.INVALID_RANGE_NODE, this.GetType().ToString(), "CvtCPToGUIChoice",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            if (xnChoice.Attributes[CPRangeXML.TYPE] == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "CvtCPToGUIChoice",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            if (!xnChoice.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.CHOICE))
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.MISSING_FIELD_INRANGENODE, this.GetType().ToString(), "CvtCPToGUIChoice",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            XmlNodeList xnlChildNodes = xnChoice.ChildNodes;
            for (int i = 0; i < xnlChildNodes.Count; i++)
            {
                XmlNode xnChildNode = xnlChildNodes[i];
                // Only element children are compared. An element without a CP attribute met before
                // a match throws CP_ATTRIBUTE_NOT_FOUND, even if a later child would have matched.
                if (xnChildNode.NodeType == XmlNodeType.Element)
                {
                    if (xnChildNode.Attributes["CP"] != null)
                    {
                        if (!xnChildNode.Attributes["CP"].Value.Equals(sCPVal))
                        {
                            continue;
                        }
                        else
                        {
                            sGUIVal = xnChildNode.Name;
                            blSuccess = true;
                            break;
                        }
                    }
                    else
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.CP_ATTRIBUTE_NOT_FOUND, this.GetType().ToString(), "CvtCPToGUIChoice",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
            }
            if (!blSuccess)
            {
                // For these two field IDs, an unmatched value returns an empty sGUIVal with no
                // error and no correction.
                if (sFieldID == "CP_TXTPLCODE" || sFieldID == "CP_RXTPLCODE")
                {
                    return;
                }
                // Without auto-correction, an unmatched value throws CP_VALUE_NOT_FOUND; with it,
                // the first child carrying a Default attribute is used instead.
                if (AutoCorrectionReq == false)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND, this.GetType().ToString(), "CvtCPToGUIChoice",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                else
                {
                    // The fallback scan covers every child node in order, not only elements.
                    bool blTempSuccess = false;
                    XmlNodeList xnlChildNodes_1 = xnChoice.ChildNodes;
                    for (int i = 0; i < xnlChildNodes_1.Count; i++)
                    {
                        XmlNode xnChildNode = xnlChildNodes_1[i];
                        // In correction mode the mere presence of a Default attribute is enough,
                        // whatever its value. This is looser than the TRUE test in GetDefaultValue.
                        if (xnChildNode.Attributes["Default"] != null)
                        {
                            sGUIVal = xnChildNode.Name;
                            blTempSuccess = true;
                            // The correction flag is set on CCPTags and shared, and this class
                            // only sets it, never clears it, so callers can see that a device
                            // value was replaced by a default.
                            CCPTags.AutoCorrect = true;
                            break;
                        }
                    }
                    // With no Default child there is no fallback, so ATTRIBUTE_ERROR is thrown.
                    if (!blTempSuccess)
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                            (uint)CPSERVICESERROR.ATTRIBUTE_ERROR, this.GetType().ToString(), "CvtCPToGUIChoice",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
            }
        }

		//================================================================
		//	CvtGUIChoiceToCP()
		//	Description	:	For converting GUI parameter to CP parameter.
		//================================================================
        public void CvtGUIChoiceToCP(string sFieldID, string sGUIVal, out string sCPVal)
        {
            // Performs the reverse mapping, returning the CP attribute of the first child of the
            // first RANGE copy whose element name equals sGUIVal. Unlike CvtCPToGUIChoice, it does
            // not require exactly one RANGE.
            sCPVal = string.Empty;
            string sFixed;
            XmlDocument xdFixedRange;

            GetFixedRange(sFieldID, out sFixed, out xdFixedRange);

            XmlNode xnChoice = xdFixedRange.DocumentElement.SelectSingleNode(CPRangeXML.RANGE);
            if (xnChoice == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.INVALID_RANGE_NODE, this.GetType().ToString(), "CvtGUIChoiceToCP",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            // TYPE must be CHOICE, because a VALUE range has no named children to map.
            if (!xnChoice.Attributes[CPRangeXML.TYPE].Value.Equals(CPRangeXML.CHOICE))
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.MISSING_FIELD_INRANGENODE, this.GetType().ToString(), "CvtGUIChoiceToCP",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
            XmlNodeList xnlChildNodes = xnChoice.ChildNodes;
            bool blFound = false;
            for (int i = 0; i < xnlChildNodes.Count; i++)
            {
                XmlNode xnChildNode = xnlChildNodes[i];
                // Element names are compared exactly, case included, and the first child whose
                // name matches supplies the CP value.
                if (xnChildNode.Name.Equals(sGUIVal))
                {
                    blFound = true;
                    sCPVal = xnChildNode.Attributes["CP"].Value;
                    break;
                }
            }
            if (!blFound)
            {
                //Devices that do not implement the battery type return it empty,
                //so a value of 0 is used for it.
                if (sFieldID == "BATTERY_TYPE")
                {
                    sCPVal = "0";
                }
                else
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(
                    (uint)CPSERVICESERROR.GUI_VALUE_NOT_FOUND, this.GetType().ToString(), "CvtGUIChoiceToCP",
                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
            }
        }

        /// <summary>
        /// The root element must carry a TMP_VERSION attribute made only of digits whose integer
        /// value is no greater than CPRangeXML.CUR_VERSION; anything else throws
        /// INVALID_TEMPLATE_VERSION. If CUR_VERSION were "10", then "0009" would be read as 9 and
        /// accepted, while "12" or "1.2" would be rejected. In the constructor, these errors become
        /// the NOT_LOADED code of the template being loaded.
        /// </summary>
        private void CheckCPVersion(ref XmlDocument xdDoc)
        {
            // A missing attribute is an error, so every template passed here must declare its
            // version on the root.
            if (xdDoc.DocumentElement.Attributes[CPRangeXML.TMP_VERSION] != null)
            {
                string sTemplateVersion = xdDoc.DocumentElement.Attributes[CPRangeXML.TMP_VERSION].Value;
                for (int i = 0; i < sTemplateVersion.Length; i++)
                {
                    if (!char.IsDigit(sTemplateVersion[i]))
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.INVALID_TEMPLATE_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION,
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
                // A version with too many digits for Int32 throws OverflowException here rather
                // than the custom error.
                if(Convert.ToInt32(sTemplateVersion) > Convert.ToInt32(CPRangeXML.CUR_VERSION))
                {
                        CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.INVALID_TEMPLATE_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION,
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                }
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException(
                        (uint)CPSERVICESERROR.INVALID_TEMPLATE_VERSION, this.GetType().ToString(), FTN_CHECKCPVERSION,
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }
        }
        /// <summary>
        /// Holds SelectSingleNode results on the range root, keyed by the exact XPath text, so "A"
        /// and "./A" are stored separately. Entries stay until a refresh is flagged: NeedFreshCache
        /// only sets a flag, and the table is emptied at the start of the next GetNode.
        /// </summary>
        internal class RangeNodeCache
        {
            /// <summary>
            /// The flag starts true, so the first lookup clears the table, which is still empty at
            /// that point.
            /// </summary>
            private bool bNeedFresh = true;
            private Hashtable nodeHashTable = new Hashtable();

            private CFldRange m_FldRange;

            public RangeNodeCache(CFldRange aFldRange)
            {
                m_FldRange = aFldRange;
                NeedFreshCache();
            }

            public void NeedFreshCache()
            {
                bNeedFresh = true;
            }

            private void ClearCache()
            {
                nodeHashTable.Clear();
            }

            /// <summary>
            /// Each lookup first applies any pending refresh, then either returns the stored node
            /// or selects it once and stores it. The out value is null for a tag with no node.
            /// </summary>
            public void GetNode(string sTagName, out XmlNode xnXMLNode)
            {
                xnXMLNode = null;

                CheckCacheStatus();

                if (nodeHashTable.ContainsKey(sTagName))
                {
                    FindNodeInTable(sTagName, out xnXMLNode);
                }
                else
                {
                    SetInTable(sTagName);
                    FindNodeInTable(sTagName, out xnXMLNode);
                }
            }
            private void FindNodeInTable(string sTagName, out XmlNode xnXMLNode)
            {
                xnXMLNode = (XmlNode)(nodeHashTable[sTagName]);
            }
            private void SetInTable(string sTagName)
            {
                // As a nested class, it can read the outer instance's private root field.
                // Hashtable.Add accepts null, so a missing tag is stored as null and is found by
                // ContainsKey on later calls.
                XmlNode xnNode = m_FldRange.m_xeRangeXmlRoot.SelectSingleNode(sTagName);
                nodeHashTable.Add(sTagName, xnNode);
            }
            private void CheckCacheStatus()
            {
                if (bNeedFresh)
                {
                    ClearCache();
                    bNeedFresh = false;
                }
            }
        }
        /// <summary>
        /// Applies the same scheme as RangeNodeCache to the availability root, but stores the
        /// XmlNodeList from SelectNodes. A tag and its "tag/VALID" path are separate entries, and
        /// an empty list is stored as well.
        /// </summary>
        internal class AvailNodeCache
        {
            private bool bNeedFresh = true;
            private Hashtable nodeListHashTable = new Hashtable();

            private CFldRange m_FldRange;

            public AvailNodeCache(CFldRange aFldRange)
            {
                m_FldRange = aFldRange;
                NeedFreshCache();
            }

            public void NeedFreshCache()
            {
                bNeedFresh = true;
            }

            private void ClearCache()
            {
                nodeListHashTable.Clear();
            }

            /// <summary>
            /// Returns the cached list for the XPath text, selecting and storing it on first use
            /// after any pending refresh.
            /// </summary>
            public XmlNodeList GetNodeList(string sTagName)
            {
                XmlNodeList xnXMLNodeList = null;

                CheckCacheStatus();

                if (nodeListHashTable.ContainsKey(sTagName))
                {
                    FindNodeInTable(sTagName, out xnXMLNodeList);
                }
                else
                {
                    SetInTable(sTagName);
                    FindNodeInTable(sTagName, out xnXMLNodeList);
                }
                return xnXMLNodeList;
            }
            private void FindNodeInTable(string sTagName, out XmlNodeList xnXMLNodeList)
            {
                xnXMLNodeList = (XmlNodeList)(nodeListHashTable[sTagName]);
            }
            private void SetInTable(string sTagName)
            {
                // SelectNodes is evaluated relative to the availability root, so keys are paths
                // below that root rather than absolute paths.
                XmlNodeList xnlNodeList = m_FldRange.m_xeAvailXmlRoot.SelectNodes(sTagName);
                nodeListHashTable.Add(sTagName, xnlNodeList);
            }
            private void CheckCacheStatus()
            {
                if (bNeedFresh)
                {
                    ClearCache();
                    bNeedFresh = false;
                }
            }
        }
	}
}

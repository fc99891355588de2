/*
 * Builds the value lists and ranges shown for CP fields, and finds a field's node by its list and
 * list-let IDs. RetrieveComboxDisplayItem gets a field's fixed range from fldRangeObj and then
 * acts on the range's CP type: it merges a dynamic range, rebuilds the list from type and alias
 * nodes through GetDynamicRangeValue, or narrows a choice range to the field's current value. It
 * then copies the field's Applicable attribute onto the result. GetUpdNodeValue and its helpers
 * look in a pending update document first and fall back to GetPtrToSpecificNode.
 * GetNextLesserValue and GetNextGreaterValue move a number onto the step grid of another field's
 * range. Across the methods, CCustomException is rethrown and any other exception goes to
 * CCustomExceptionHandler.HandleE.
 */
using System;
using System.Xml;
using System.Collections;
using System.Globalization;
using custom_exception;
using secure;
using CommunicationController;

namespace cpservices
{
    internal partial class CCPXmlHandling
    {
        #region Constants

        /// <summary>
        /// Literal names shared by the partial class. Among those used here, LISTID and LISTLETID
        /// name the attributes that key list entries, TYPE is appended to a tag name to look up
        /// that tag's type range, and DBL_256 is the base for the powers used in address octets.
        /// </summary>
        private const string STR_0000 = "0000";
        private const string FFFF = "FFFF";
        private const string ID0 = "ID0";
        private const string ID = "ID";
        private const string TYPE = "TYPE";
        private const string DLH_TYPE = "DLH_TYPE";
        private const string DLT_TYPE = "DLT_TYPE";
        private const string CMP_TYPE = "CMP_TYPE";
        private const string CL_TYPE_ENTRY_INFO = "CL_TYPE_ENTRY_INFO";
        private const string CL_TYPE_ENTRY_DATA = "CL_TYPE_ENTRY_DATA";        
        private const string FTLLISHID = "_FTLLISHID";
        private const string NTLLISHTYPE = "_NTLLISHTYPE";
        private const string NTLLISHID = "_NTLLISHID";
        private const string ENTRY_DATA = "_ENTRY_DATA";
        private const string STR_57343 = "57343";
        private const string STR_57344 = "57344";
        private const string STR_61439 = "61439";
        private const string STR_65535 = "65535";
        private const int INT_65535 = 65535;
        private const string STR_16776415 = "16776415";
        private const string STR_16777215 = "16777215";
        private const int OCTAL = 8;
        private const int DECIMAL = 10;
        private const double DBL_256 = 256;
        private const string STR_4095 = "4095";
        private const string STR_000 = "000";
        private const string LTD_CODEPLUG = "LTD_CODEPLUG";
        private const string CHANNEL_SECTION = "CHANNEL_SECTION";
        private const string STR_CONVERSION = "CONVERSION";
        private const string STR_LENGTH = "LENGTH";
        private const string STR_MASK = "MASK";
        private const string STR_OFFSET = "OFFSET";
        private const string STR_BYTE = "byte";
        private const string STR_BIT = "bit";
        private const string STR_STEP = "STEP";
        private const string STR_LOCATION = "LOCATION";
        private const string STR_UNPACKSTEP = "UNPACKSTEP";
        private const string FTN_UNPK_SNGLE_FIELD = "UnpackSingleField";
        private const string APP_PARTITION = "APP_PARTITION";
        private const string SECURITY_PARTITION = "SECURITY_PARTITION";
        private const string CS_PARTITION = "CS_PARTITION";
        private const string DISLISTH = "DISLISTH";
        private const string DISLISTL = "DISLISTL";
        private const string COMPOSITE = "COMPOSITE";
        private const string CONLIST = "CONLIST";
        private const string CONLISTDATA = "CONLISTDATA";
        private const string CONLISTINFO = "CONLISTINFO";
        private const string LIST = "LIST";
        private const string LISTLET = "LISTLET";
        private const string CPROOTTAG = "<BEACON_CODEPLUG></BEACON_CODEPLUG>";
        private const string ACTUALTYPE = "ActualTypeID";
        private const string YES = "Yes";
        private const string NO = "No";
        private const string PARTIAL = "Partial";
        private const string CUSTOM = "Custom";
        private const string ALL = "All";
        private const string LISTID = "ListID";
        private const string LISTLETID = "ListLetID";
        private const string CLONABLE = "Clonable";
        private const string ENTRY_INFO = "_ENTRY_INFO";
        private const string CS_INFO_TYPE = "CS_INFO_TYPE";
        private const string CS_UUID = "CS_UUID";
        private const string CS_MODEL = "CS_MODEL";
        private const string CS_FWVER = "CS_FWVER";        
        private const string CPVAL = "CPVAL";
        private const string STRUCTURE = "STRUCTURE";
        private const string ZERO = "0";
        private const string ONE  = "1";
        private const string CPS = "CPS";
        private const string READONLY ="READONLY";
        private const string ASSOCIATEDTYPE = "AssociatedType";
        private const string LISTLETNEEDED = "ListLetNeeded";
        private const string ACCESS = "ACCESS";
        private const string LEQ = "_LEQ";
        private const string IO_DEFRAGMENTCODEPLUG = "DEFRAGMENTCODEPLUG";
        private const string D2 = "D2";
        public const string KEY = "KEY_PLACEHOLDER_24CHARS_";
        public const string IV  = "IV_PLHDR";

        //CS Firmware format
        private const byte BOM1 = 0xFF;
        private const byte BOM2 = 0xFE;

        //device info
        private const string DEVICEINFO = "DeviceInfo";
        private const string SZ_QUERY_RADIO_FIRMWAREVERSION = "QUERYRADIOFIRMWAREVERSION";
        private const string MODEL_TYPE = "MODEL_TYPE";
        private const string FUNC_NAME_ADDITEM = "AddItem";
        /// <summary>
        /// Holds 45 names, ending with three user template entries.
        /// </summary>
        private string[] TPLCODE_TABLE = new string[] { "STR_XZ","STR_WZ","STR_XA","STR_WA","STR_XB","STR_WB","STR_YZ","STR_YA","STR_YB", 
                                                                         "STR_ZZ","STR_ZA","STR_ZB","STR_1Z","STR_1A","STR_1B","STR_2Z","STR_2A","STR_2B",
                                                                         "STR_3Z","STR_3A","STR_3B","STR_4Z","STR_4A","STR_4B","STR_5Z","STR_5A","STR_5B" ,
                                                                         "STR_6Z","STR_6A","STR_6B","STR_7Z","STR_7A","STR_M1","STR_8Z","STR_M2","STR_M3" ,
                                                                         "STR_M4","STR_9Z","STR_M5","STR_M6","STR_M7","STR_0Z","STR_USER_TPL1",
                                                                         "STR_USER_TPL2","STR_USER_TPL3"};

        /// <summary>
        /// Also holds 45 names, ending with three user-defined entries.
        /// </summary>
        private string[] TPLFREQ_TABLE = new string[] {"STR_67_PT_0","STR_69_PT_3","STR_71_PT_9","STR_74_PT_4","STR_77_PT_0","STR_79_PT_7","STR_82_PT_5","STR_85_PT_4","STR_88_PT_5", 
                                                                       "STR_91_PT_5","STR_94_PT_8","STR_97_PT_4","STR_100_PT_0","STR_103_PT_5","STR_107_PT_2","STR_110_PT_9","STR_114_PT_8","STR_118_PT_8" ,
                                                                       "STR_123_PT_0","STR_127_PT_3","STR_131_PT_8","STR_136_PT_5","STR_141_PT_3","STR_146_PT_2","STR_151_PT_4","STR_156_PT_7","STR_162_PT_2","STR_167_PT_9",
                                                                       "STR_173_PT_8","STR_179_PT_9","STR_186_PT_2","STR_192_PT_8","STR_203_PT_5","STR_206_PT_5","STR_210_PT_7" ,
                                                                       "STR_218_PT_1","STR_225_PT_7","STR_229_PT_1","STR_233_PT_6","STR_241_PT_8","STR_250_PT_3","STR_254_PT_1","USER_DEF_FREQ_1","USER_DEF_FREQ_2","USER_DEF_FREQ_3"};


        #endregion

        #region Data

        /// <summary>
        /// Created empty in the constructor; nothing in this part loads it.
        /// </summary>
        XmlDocument schemaObj;
       
        /// <summary>
        /// Device info passed by ref to the constructor, which rejects null with
        /// E_OBJECT_CREATION_FAILURE; the same reference is also handed to fldRangeObj.
        /// </summary>
        CDeviceInfo deviceInfoObj;
        
        /// <summary>
        /// Internal so other classes in the assembly can reach it; it starts as an empty document.
        /// </summary>
        internal XmlDocument guiData;
        
        /// <summary>
        /// Receives this instance before fldRangeObj, the caches and the undo buffers are assigned.
        /// </summary>
        CCPDatasetHandling datasetHandlingObj;
        
        /// <summary>
        /// Supplies every fixed range read in this part, through GetFixedRange overloads that
        /// return the range document and its applicable setting.
        /// </summary>
        CFldRange fldRangeObj;
        
        CXMLProcess xmlProcessObj;
        
        /// <summary>
        /// Built with this instance after the helpers above are set.
        /// </summary>
        NodeCache nodeCache;

        /// <summary>
        /// Type-ID document stored exactly as the caller passed it.
        /// </summary>
        XmlDocument m_xdTypeIDDoc;
        
        CDataConvert m_cdcDataConvert;
        
        /// <summary>
        /// Starts false at construction.
        /// </summary>
        bool blCPDataExist;

        string m_sInstallPath;
       
        /// <summary>
        /// Pack/unpack document kept as given to the constructor.
        /// </summary>
        XmlDocument m_xdPackUnpackDoc;

        //Undo operation related
        ushort m_maxUndoRedoLvls;
        /// <summary>
        /// Undo and redo history, created empty with the depth limited to one level; m_tempCPData
        /// starts empty and no transaction is open.
        /// </summary>
        ArrayList m_undoBuffer;
        ArrayList m_redoBuffer;
        string m_tempCPData;
        bool m_transStarted;

        #endregion

        #region Constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="deviceInfo"></param>
        /// <param name="typeIDXML"></param>
        /// <param name="installPath"></param>
        /// <param name="packUnpackXml"></param>
        public CCPXmlHandling(ref CDeviceInfo deviceInfo, XmlDocument typeIDXML, ref string installPath, XmlDocument packUnpackXml)
        {
            // Stored first, before any helper that receives this instance is created.
            m_xdTypeIDDoc = typeIDXML;
                        
            // Receives this instance while most fields are still unset, so it gets a partly built
            // object.
            datasetHandlingObj = new CCPDatasetHandling(this);
            if (datasetHandlingObj == null)
            {
                CCustomException cce = 
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,	
                    this.GetType().ToString(),										
                    "CCPXmlHandling",											
                    System.Environment.StackTrace);
                throw cce;
             }

            schemaObj = new XmlDocument();
            if (schemaObj == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            // A null deviceInfo argument stops construction here with E_OBJECT_CREATION_FAILURE,
            // before fldRangeObj is built from it.
            deviceInfoObj = deviceInfo;
            if (deviceInfoObj == null)
            {
                CCustomException cce = 
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,	
                    this.GetType().ToString(),										
                    "CCPXmlHandling",											
                    System.Environment.StackTrace);
                throw cce;
            };

            guiData = new XmlDocument();
            if (guiData == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            // Needs the device info and install path, so it must follow the deviceInfoObj
            // assignment.
            fldRangeObj = new CFldRange(ref deviceInfoObj, ref installPath);
            if (fldRangeObj == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            xmlProcessObj = new CXMLProcess();
            if (xmlProcessObj == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            // The tag-ID table is static and shared by all instances, so it is loaded only while
            // it is still empty.
            if (constants.CCPTags.m_hsTagIDs.Count == 0)
            {
                constants.CCPTags.LoadHashtable();
            }

            nodeCache = new NodeCache(this);
            m_cdcDataConvert = new CDataConvert();
            m_sInstallPath = installPath;
            m_xdPackUnpackDoc = packUnpackXml;

            // One level of undo and one of redo; the two buffers start empty.
            m_maxUndoRedoLvls = 1;
            m_undoBuffer = new ArrayList();
            if (m_undoBuffer == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            m_redoBuffer = new ArrayList();
            if (m_redoBuffer == null)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(CCustomExceptionType.E_OBJECT_CREATION_FAILURE,
                    this.GetType().ToString(),
                    "CCPXmlHandling",
                                System.Environment.StackTrace);
                throw cce;
            };

            // A new instance starts with no CP data flagged and no open transaction.
            blCPDataExist = false;
            m_transStarted = false;
            m_tempCPData = string.Empty;
        }

        #endregion 

        #region Private
        
        /// <summary>
        /// Retrieves the range of values to display for the given field and
        /// sets the field's applicable attribute on the range document.
        /// </summary>
        /// <param name="sFieldID">Field Name</param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xnFieldRange">Range of the field</param>
        public void RetrieveComboxDisplayItem(string sFieldID, int iListID, int iListLetID, ref XmlDocument xnFieldRange)
        {
            try
            {
                string sCPType, sApplicable;

                // Reads the field's fixed range together with its CP type and applicable mode; the
                // later steps edit this range document in place.
                fldRangeObj.GetFixedRange(sFieldID, out sApplicable, out sCPType, out xnFieldRange);

                XmlDocument xdUpdNodes = null;

                // String comparison is exact and case-sensitive, so a CP type of "False" falls
                // through to the final branch.
                if (sCPType.Equals("false"))  //normal drop down box
                {
                    // Extends the fixed range with dynamic entries, passing no list of deleted
                    // items.
                    GetDynamicRange(sFieldID, iListID, iListLetID, ref xnFieldRange, null);

                    XmlNode xnNodeForAttr;
                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnNodeForAttr);
                    string sFldAppAttr = string.Empty;

                    // Copies the field's current Applicable attribute onto the range root. A node
                    // that lacks the attribute raises NullReferenceException, which ends in
                    // HandleE.
                    sFldAppAttr = xnNodeForAttr.Attributes["Applicable"].Value;

                    xnFieldRange.DocumentElement.SetAttribute("Applicable", sFldAppAttr);

                }
                else if (sCPType.Equals("special"))
                {
                    // GetDynamicRangeValue sets Applicable itself, and only when the field's
                    // TypeID matches an entry in its type range.
                    GetDynamicRangeValue(sFieldID, iListID, iListLetID, ref xnFieldRange, ref xdUpdNodes, null);
                }
                else
                {
                    XmlNode xnMatchNode;

                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnMatchNode);


                    // For a choice range whose current value is empty, the full fixed range stays
                    // in place.
                    if (sApplicable.Equals("choice"))
                    {
                        string sChoice = xnMatchNode.InnerText;
                        //let fldRange file be the default XML 
                        if (!sChoice.Equals(string.Empty))
                        {
                            XmlNode xnFieldRangeNode = xnFieldRange.DocumentElement["RANGE"];
                            // The current value is used as an XPath relative to RANGE, so it must
                            // be a valid element name. For example, a value "HIGH" keeps only the
                            // RANGE/HIGH child.
                            XmlNode nodeMatching = xnFieldRangeNode.SelectSingleNode(sChoice);

                            if (nodeMatching != null)
                            {
                                // Cloned before RemoveAll, which clears RANGE's children and its
                                // attributes; without the clone the appended node would be the one
                                // just detached.
                                nodeMatching = nodeMatching.CloneNode(true);
                                xnFieldRangeNode.RemoveAll();
                                xnFieldRangeNode.AppendChild(nodeMatching);
                            }
                        }
                    }

                    //application attribute for the field
                    string sFldAppAttr = string.Empty;

                    sFldAppAttr = xnMatchNode.Attributes["Applicable"].Value;

                    xnFieldRange.DocumentElement.SetAttribute("Applicable", sFldAppAttr);
                }
            }
            catch (CCustomException cce)
            {
                throw cce;
            }
            catch (Exception e)
            {
                CCustomExceptionHandler.HandleE(e);
            }
        }

       
        /// <summary>
        /// This will retrieve possible cp value range for tags with CP="Special"
        /// Invoked for E____TYPE and _RX_____CH_TYPE
        /// </summary>
        /// <param name="sTagName"></param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xnFieldRange"></param>
        /// <param name="xdUpdNodes"></param>
        /// <param name="alDelItems"></param>
        private void GetDynamicRangeValue(string sTagName, int iListID, int iListLetID, ref XmlDocument xnFieldRange,
                                                         ref XmlDocument xdUpdNodes, ArrayList alDelItems)
        {
            try
            {
                //point to the _TYPE tag
                XmlNode xnTypeNode;
                // Finds the field's type node in the CP data; its TypeID, inner text and
                // Applicable attribute drive the rest of the method.
                GetPtrToSpecificNode(sTagName, iListID, iListLetID, out xnTypeNode);

                string sEgType, sApplicable, sChType;

                sEgType = xnTypeNode.Attributes["TypeID"].Value;
                sChType = xnTypeNode.InnerText;
                sApplicable = xnTypeNode.Attributes["Applicable"].Value;

                XmlNode xnFldRangeListNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");

                // Marks the rebuilt list as a choice list. The RANGE element must already carry a
                // type attribute, or NullReferenceException goes to HandleE.
                xnFldRangeListNode.Attributes["type"].Value = "choice";


                //open list.xml for _TYPE tag i.e. E____TYPE or %RX@____CH_TYPE
                XmlDocument xdFldRange;
                string sFldAppAtrr;
                // Appends TYPE with no separator, so a tag named "X_" looks up the range of
                // "X_TYPE".
                string sTagIDName = sTagName + TYPE;

                fldRangeObj.GetFixedRange(sTagIDName, out sFldAppAtrr, out xdFldRange);

                //adds the cp type node found(A/B/C/D/BUSY) to the XML
                XmlNode xnListNode = xdFldRange.DocumentElement.SelectSingleNode("RANGE");

                // Scans the type range in order and stops after the first child whose element name
                // equals the field's TypeID. If nothing matches, the result keeps the "choice"
                // marker but gains no entry and no Applicable attribute.
                for (int j = 0; j < xnListNode.ChildNodes.Count; j++)
                {
                    XmlNode xnListItem = xnListNode.ChildNodes[j];
                    string sCurrName = xnListItem.Name;

                    if (sEgType.Equals(sCurrName))
                    {
                        // These three type IDs need no alias lookup; each is copied as an element
                        // of the same name that carries the item's CP value.
                        if (sEgType.Equals("NONE")
                           || sEgType.Equals("SELECTED") || sEgType.Equals("LASTACTIVECH"))
                        {
                            XmlNode newNode = xnFieldRange.CreateNode(XmlNodeType.Element, sCurrName, string.Empty);

                            ((XmlElement)newNode).SetAttribute("TypeID", sCurrName);
                            ((XmlElement)newNode).SetAttribute("CP", xnListItem.Attributes["CP"].Value);

                            xnFldRangeListNode.AppendChild(newNode);
                        }
                        else
                        {
                            string sAliasField;
                            bool blListLetID;

                            // Resolves which alias field holds the display text and whether that
                            // field is keyed by list-let ID or by list ID.
                            GetAliasField(sCurrName, out sAliasField, out blListLetID);

                            // The field's inner text is parsed as an invariant integer and becomes
                            // the lookup key. For example, text "3" gives list 0, list-let 3 when
                            // blListLetID is true, and list 3, list-let -1 otherwise. Non-numeric
                            // text raises FormatException, which HandleE receives. These changes
                            // stay local, since the IDs are passed by value.
                            if (blListLetID)
                            {
                                iListID = 0;
                                iListLetID = int.Parse(sChType, NumberFormatInfo.InvariantInfo);
                            }
                            else
                            {
                                iListID = int.Parse(sChType, NumberFormatInfo.InvariantInfo);
                                iListLetID = -1;
                            }

                            XmlNode xnAliasNode;
                            GetPtrToSpecificNode(sAliasField, iListID, iListLetID, out xnAliasNode);
                            String sAliasDispVal, sListID;

                            sAliasDispVal = xnAliasNode.InnerText;

                            // The CP value of the new entry comes from the same attribute that
                            // keyed the lookup.
                            if (blListLetID)
                                sListID = xnAliasNode.Attributes[LISTLETID].Value;
                            else
                                sListID = xnAliasNode.Attributes[LISTID].Value;


                            // An alias with empty display text adds no entry, so unnamed aliases
                            // are left out of the list.
                            if (!sAliasDispVal.Equals(string.Empty))
                            {
                                XmlNode newNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ALIAS", string.Empty);

                                ((XmlElement)newNode).SetAttribute("TypeID", sCurrName);
                                ((XmlElement)newNode).SetAttribute("CP", sListID);

                                newNode.InnerText = sAliasDispVal;

                                xnFldRangeListNode.AppendChild(newNode);
                            }

                        }

                        xnFieldRange.DocumentElement.SetAttribute("Applicable", sApplicable);
                        break;
                    }

                }
            }
            catch (CCustomException cce)
            {
                throw cce;
            }
            catch (Exception e)
            {
                CCustomExceptionHandler.HandleE(e);
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="sCurrValue"></param>
        /// <param name="tNumType"></param>
        /// <param name="blLessOrEqual"></param>
        /// <param name="sLessThanFld"></param>
        /// <param name="sSetLessThanVal"></param>
        private void GetNextLesserValue(string sCurrValue, Type tNumType, bool blLessOrEqual,
                                                                string sLessThanFld, out string sSetLessThanVal)
        {
            try
            {
                // Assigned before any parsing, so the out value is empty whenever the method
                // fails.
                sSetLessThanVal = string.Empty;
                double dbLesserVal = 0;
                double dbCurrVal = Convert.ToDouble(sCurrValue, NumberFormatInfo.InvariantInfo);

                string sLessThanFldApp;
                XmlDocument xnLessThanRng;
                // The step grid comes from the range of sLessThanFld, not from the field that owns
                // sCurrValue. A missing Min, StepSize or Max node raises NullReferenceException,
                // which HandleE receives.
                fldRangeObj.GetFixedRange(sLessThanFld, out sLessThanFldApp, out xnLessThanRng);

                double dbMin = Convert.ToDouble(xnLessThanRng.DocumentElement.SelectSingleNode("RANGE/Min").InnerText,
                                                                                           NumberFormatInfo.InvariantInfo);
                double dbStepSize = Convert.ToDouble(xnLessThanRng.DocumentElement.SelectSingleNode("RANGE/StepSize").InnerText,
                                                                                                        NumberFormatInfo.InvariantInfo);
                double dbMax = Convert.ToDouble(xnLessThanRng.DocumentElement.SelectSingleNode("RANGE/Max").InnerText,
                                                                                       NumberFormatInfo.InvariantInfo);
                // The span must be a whole number of steps. For example, Min 0, Max 10, StepSize
                // 2.5 gives 4 steps and passes, while StepSize 3 gives 3.33: its floor 3 differs
                // from its ceiling 4, and the mismatch raises an error, as does a span of 3.6 steps.
                int iSteps = Convert.ToInt32(Math.Floor((dbMax - dbMin) / dbStepSize));
                // A StepSize of zero makes the step count infinite, and Convert.ToInt32 then
                // throws OverflowException, which also ends in HandleE.
                if (iSteps != Convert.ToInt32(Math.Ceiling((dbMax - dbMin) / dbStepSize)))
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(CCustomExceptionType.E_INVALID_STEP_SIZE_OF_RANGE,
                                                                      this.GetType().ToString(), "GetNextLesserValue",
                                                                      System.Environment.StackTrace);
                    throw cce;

                }

                //search for the next possible increment value in range from max value
                bool blValFnd = false;
                // The loop runs from Max down to Min, so the first hit is the largest step value
                // that meets the bound. With Min 0, Step 5, Max 20 and a current value of 20,
                // "less or equal" gives 20.
                for (int k = iSteps; k >= 0; k--)
                {
                    if (blLessOrEqual)
                    {
                        if (dbMin + (k * dbStepSize) <= dbCurrVal)  //val found in range
                        {
                            dbLesserVal = dbMin + (k * dbStepSize);
                            blValFnd = true;
                            break;
                        }
                    }
                    else
                    {
                        // The strict form skips a grid value equal to the current value. For
                        // example, with Min 0, Step 5, Max 20 and a current value of 20, the
                        // strict form gives 15.
                        if (dbMin + (k * dbStepSize) < dbCurrVal)  //val found in range
                        {
                            dbLesserVal = dbMin + (k * dbStepSize);
                            blValFnd = true;
                            break;
                        }
                    }
                }

                // Only the strict form can get here with a value on the grid. With Min 0 and a
                // current value of 0, "less than" finds nothing, and Min itself is returned. A
                // current value below Min raises E_LESSERVAL_NOT_FOUND.
                if (!blValFnd)
                {
                    if (dbMin == dbCurrVal)
                    {
                        dbLesserVal = dbCurrVal;
                        blValFnd = true;
                    }
                    else
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(CCustomExceptionType.E_LESSERVAL_NOT_FOUND,
                                                                         this.GetType().ToString(), "GetNextLesserValue",
                                                                         System.Environment.StackTrace);
                        throw cce;
                    }
                }

                // Only double and int give text; any other type leaves the out value empty.
                if (tNumType == typeof(double))
                {
                    sSetLessThanVal = dbLesserVal.ToString(NumberFormatInfo.InvariantInfo);
                }
                else if (tNumType == typeof(int)) //round-off and convert to int
                {
                    // Convert.ToInt32 rounds half to even, so a grid value of 2.5 becomes "2" and
                    // 3.5 becomes "4".
                    sSetLessThanVal = Convert.ToInt32(dbLesserVal, NumberFormatInfo.InvariantInfo).ToString(NumberFormatInfo.InvariantInfo);
                }

            }
            catch (CCustomException cce)
            {
                throw cce;

            }
            catch (Exception e)
            {
                sSetLessThanVal = string.Empty;

                CCustomExceptionHandler.HandleE(e);

            }

        }


        /// <summary>
        /// Used for computing LESSTHAN & GREATERTHAN value ranges 
        /// </summary>
        /// <param name="sCurrValue"></param>
        /// <param name="tNumType"></param>
        /// <param name="blGreatOrEqual"></param>
        /// <param name="sGreaterThanFld"></param>
        /// <param name="sSetGreaterThanVal"></param>
        private void GetNextGreaterValue(string sCurrValue, Type tNumType, bool blGreatOrEqual,
                                                                string sGreaterThanFld, out string sSetGreaterThanVal)
        {
            try
            {
                // Assigned first so the out value is empty if anything below fails.
                sSetGreaterThanVal = string.Empty;
                double dbGreaterVal = 0;
                double dbCurrVal = Convert.ToDouble(sCurrValue, NumberFormatInfo.InvariantInfo);

                string sGreaterThanFldApp;
                XmlDocument xnGreaterThanRng;
                // Reads Min, StepSize and Max from the range of sGreaterThanFld, and checks the
                // whole-step rule the same way GetNextLesserValue does.
                fldRangeObj.GetFixedRange(sGreaterThanFld, out sGreaterThanFldApp, out xnGreaterThanRng);

                double dbMin = Convert.ToDouble(xnGreaterThanRng.DocumentElement.SelectSingleNode("RANGE/Min").InnerText,
                                                                                           NumberFormatInfo.InvariantInfo);
                double dbStepSize = Convert.ToDouble(xnGreaterThanRng.DocumentElement.SelectSingleNode("RANGE/StepSize").InnerText,
                                                                                                        NumberFormatInfo.InvariantInfo);
                double dbMax = Convert.ToDouble(xnGreaterThanRng.DocumentElement.SelectSingleNode("RANGE/Max").InnerText,
                                                                                       NumberFormatInfo.InvariantInfo);
                int iSteps = Convert.ToInt32(Math.Floor((dbMax - dbMin) / dbStepSize));
                if (iSteps != Convert.ToInt32(Math.Ceiling((dbMax - dbMin) / dbStepSize)))
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(CCustomExceptionType.E_INVALID_STEP_SIZE_OF_RANGE,
                                                                      this.GetType().ToString(), "GetNextGreaterValue",
                                                                      System.Environment.StackTrace);
                    throw cce;
                }

                //search for the next possible increment value in range from first value onwards
                bool blValFnd = false;
                // The loop runs upward from Min to Max, so the first hit is the smallest step value
                // that meets the bound. With Min 0, Step 5, Max 20 and a current value of 18,
                // "greater or equal" gives 20.
                for (int k = 0; k <= iSteps; k++)
                {
                    if (blGreatOrEqual)
                    {
                        if (dbMin + (k * dbStepSize) >= dbCurrVal) //val found in range
                        {
                            dbGreaterVal = dbMin + (k * dbStepSize);
                            blValFnd = true;
                            break;
                        }
                    }
                    else
                    {
                        // The strict form passes over a grid value equal to the current value. For
                        // example, with Min 0, Step 5 and a current value of 15, it gives 20.
                        if (dbMin + (k * dbStepSize) > dbCurrVal)  //val found in range
                        {
                            dbGreaterVal = dbMin + (k * dbStepSize);
                            blValFnd = true;
                            break;
                        }
                    }
                }

                // Reached only with the strict form at the top of the grid or with a value above
                // Max. A current value of 20 with Max 20 returns 20, and a value of 25 raises
                // E_LESSERVAL_NOT_FOUND, the same error type the lesser search uses.
                if (!blValFnd)
                {
                    if (dbMax == dbCurrVal)
                    {
                        dbGreaterVal = dbCurrVal;
                        blValFnd = true;
                    }
                    else
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException(CCustomExceptionType.E_LESSERVAL_NOT_FOUND,
                                                                         this.GetType().ToString(), "GetNextGreaterValue",
                                                                         System.Environment.StackTrace);
                        throw cce;
                    }
                }

                // Unlike GetNextLesserValue, every type other than int gets the double text. Int
                // uses half-to-even rounding.
                if (tNumType == typeof(int))
                {
                    sSetGreaterThanVal = Convert.ToInt32(dbGreaterVal).ToString(NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    sSetGreaterThanVal = dbGreaterVal.ToString(NumberFormatInfo.InvariantInfo);
                }

            }
            catch (CCustomException cce)
            {
                throw cce;

            }
            catch (Exception e)
            {
                sSetGreaterThanVal = string.Empty;

                CCustomExceptionHandler.HandleE(e);
            }
        }



        /// <summary>
        /// Converts the RadioID value to an Ip address
        /// </summary>
        /// <param name="sRadioID"></param>
        /// <param name="sIPAddr"></param>
        private void ConvertRadioID2IPAddr(string sRadioID, out string sIPAddr)
        {
            // Has no try block, so a non-numeric ID or one outside the int range throws
            // FormatException or OverflowException straight to the caller.
            sIPAddr = string.Empty;

            int iRadioID = Convert.ToInt32(sRadioID, NumberFormatInfo.InvariantInfo);
            for (int loop = 3; loop >= 0; loop--)
            {

                int iDivisor = Convert.ToInt32(Math.Pow(DBL_256, Convert.ToDouble(loop)));
                int iOctet = iRadioID / iDivisor;
                sIPAddr += iOctet.ToString(NumberFormatInfo.InvariantInfo);
                iRadioID = iRadioID % iDivisor;
                if (loop != 0)
                {
                    sIPAddr += ".";
                }
            }

        }


        /// <summary>
        /// Splits IP Address into octets
        /// </summary>
        /// <param name="IPAddr"></param>
        /// <param name="alOctets"></param>
        private void SplitIntoOctets(string IPAddr, out ArrayList alOctets)
        {
            alOctets = new ArrayList();

            int iOldPos = IPAddr.IndexOf(".");
            string sOct0 = IPAddr.Substring(0, iOldPos);

            int iNewPos = IPAddr.IndexOf(".", iOldPos + 1);
            string sOct1 = IPAddr.Substring(iOldPos + 1, iNewPos - iOldPos - 1);

            string sOct2 = IPAddr.Substring(iNewPos + 1);

            alOctets.Add(sOct0);
            alOctets.Add(sOct1);
            alOctets.Add(sOct2);
        }

        /// <summary>
        ///  Gets the updated field value from update XML
        /// </summary>
        /// <param name="sFieldID"></param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xdUpdNodes"></param>
        /// <param name="sFieldValue"></param>
        private void GetUpdatedFldVal( string sFieldID, int iListID, int iListLetID,
                                         ref XmlDocument xdUpdNodes, out string sFieldValue)
        {
            try
            {
                sFieldValue = string.Empty;

                XmlNode xnSrcNode;
                // A value in the update document takes precedence over the CP data. If no node is
                // found at all, reading InnerText throws, and the method returns an empty string
                // after HandleE.
                GetUpdNodeValue(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnSrcNode);

                sFieldValue = xnSrcNode.InnerText;
            }
            catch (CCustomException cce)
            {
                throw cce;
            }
            catch (Exception e)
            {


                sFieldValue = string.Empty;

                CCustomExceptionHandler.HandleE(e);


            }

        }


        /// <summary>
        /// Gets the updated field appattr from update XML
        /// </summary>
        /// <param name="sFieldID"></param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xdUpdNodes"></param>
        /// <param name="sFldAppAttr"></param>
        private void GetUpdatedFldAppAttr(string sFieldID, int iListID, int iListLetID,
                                       ref XmlDocument xdUpdNodes, out string sFldAppAttr)
        {
            // Has no try block, so a missing node or a node without an Applicable attribute throws
            // NullReferenceException directly to the caller.
            sFldAppAttr = string.Empty;

            XmlNode xnSrcNode;
            GetUpdNodeValue(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnSrcNode);

            sFldAppAttr = xnSrcNode.Attributes["Applicable"].Value;
        }


        /// <summary>
        /// Retrieves the field's matching node from update/ CP XML
        /// </summary>
        /// <param name="sFieldID"></param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xdUpdNodes"></param>
        /// <param name="xnMatchNode"></param>
        private void GetUpdNodeValue(string sFieldID, int iListID, int iListLetID,
                                    ref  XmlDocument xdUpdNodes, out XmlNode xnMatchNode)
        {
            try
            {
                xnMatchNode = null;

                //look in update nodes for the field node
                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnMatchNode);
                // Falls back only when the update document has no match. A list ID of -1 never
                // reaches this fallback, because GetNodeInUpdNodes throws first and the exception
                // is rethrown.
                if (xnMatchNode == null)
                {
                    //nothing found in update nodes, use original node
                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnMatchNode);

                }
            }
            catch (CCustomException cce)
            {
                throw cce;
            }
            catch (Exception e)
            {

                xnMatchNode = null;


                CCustomExceptionHandler.HandleE(e);


            }

        }



        /// <summary>
        /// Retrieves the field's matching node from update XML
        /// </summary>
        /// <param name="sFieldID"></param>
        /// <param name="iListID"></param>
        /// <param name="iListLetID"></param>
        /// <param name="xdUpdNodes"></param>
        /// <param name="xnMatchNode"></param>
        private void GetNodeInUpdNodes(string sFieldID, int iListID, int iListLetID,
                                    ref  XmlDocument xdUpdNodes, out XmlNode xnMatchNode)
        {
            try
            {
                xnMatchNode = null;

                //non-list fields can use this method
                if (iListID == -1)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(CCustomExceptionType.E_GETNODEINUPDNODES_FAILURE,
                                                            this.GetType().ToString(), "GetNodeInUpdNodes",
                                                            System.Environment.StackTrace);
                    throw cce;
                }


                // A null update document, or one with no content, leaves the result null and makes
                // the caller use the CP data.
                if (xdUpdNodes != null && !xdUpdNodes.OuterXml.Equals(string.Empty))
                {


                    XmlElement xnEleCustXML = xdUpdNodes.DocumentElement;

                    // The "//" path finds matching elements at any depth, so sFieldID must be a
                    // valid XML name.
                    XmlNodeList xnlFields = xnEleCustXML.SelectNodes("//" + sFieldID);


                    bool blMatch = false;
                    //looks for node which matches list ids

                    for (int loop = 0; loop < xnlFields.Count; loop++)
                    {
                        // IDs are compared as invariant decimal text, so an attribute of "05" does
                        // not match list 5.
                        if ((xnlFields[loop].Attributes[LISTID] != null) &&
                             xnlFields[loop].Attributes[LISTID].Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
                        {
                            // With a list-let ID, both attributes must match. With -1, the node
                            // must have no ListLetID attribute at all. For example, for list 2 and
                            // list-let -1, a node with ListID="2" and ListLetID="0" is skipped,
                            // while one with only ListID="2" matches.
                            if (iListLetID != -1)
                            {
                                if ((xnlFields[loop].Attributes[LISTLETID] != null) &&
                                    xnlFields[loop].Attributes[LISTLETID].Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)))
                                {
                                    blMatch = true;
                                }
                            }
                            else
                                if ((xnlFields[loop].Attributes[LISTLETID] == null))
                                {
                                    blMatch = true;
                                }
                        }



                        // The first match in document order wins. blMatch is never reset, but the
                        // loop exits as soon as it becomes true.
                        if (blMatch)
                        {



                            // when node is found return the node
                            xnMatchNode = xnlFields[loop];
                            break;

                        }



                    }

                }


            }

            catch (CCustomException cce)
            {
                throw cce;
            }
            catch (Exception e)
            {


                xnMatchNode = null;


                CCustomExceptionHandler.HandleE(e);


            }
        }



        #endregion
    }
}

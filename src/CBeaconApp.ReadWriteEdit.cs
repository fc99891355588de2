using System;
using System.Xml;
using System.Collections;
using System.Globalization;
using CommunicationController;
using constants;
using custom_exception;
using secure;
namespace cpservices
{
    /// <summary>
    /// CBeaconApp: The codeplug services class for the BEACON codeplug xml format.
    /// </summary>
    internal partial class CBeaconApp
    {
        // these methods are called by the codeplug toolkit in response to a callback for
        // reading the codeplug on the radio

        #region "Read the Codeplug Methods"
        /// <summary>
        /// Reads one section out of codeplug
        /// </summary>
        /// <param name="interfaceRCPCtrl"></param>
        /// <param name="sSection"></param>
        /// <param name="xdGUIDoc"></param>
        public void ReadAndUnpackOneSection(ref IRadioCodeplugController interfaceRCPCtrl,
                                            string sSection,
                                            ref XmlDocument xdGUIDoc)
        {
            // The model definition section skips range validation, so its fields keep the raw
            // values read from the radio; every other section falls back to defaults on an
            // out-of-range value.
            bool bChkRngFlg = true;
            if (sSection.Equals("MODEL_DEFINITION_SECTION"))
                bChkRngFlg = false;
            // read entire codeplug of each section
            byte[] data = null;
            // Create section node
            XmlNode xnSectionNode = null;
            // A failure to create or attach the section node is rethrown as CP_E_OPERATION_FAILED,
            // so callers see one error code whatever the XML fault was.
            try
            {
                xnSectionNode = xdGUIDoc.CreateNode(XmlNodeType.Element, sSection, "");
                xdGUIDoc.DocumentElement.AppendChild(xnSectionNode);
            }
            catch (System.Exception exGeneric)
            {
                CCustomException cce =
                    CCustomExceptionHandler.CreateException(
                        Convert.ToUInt32(CCustomException.HRESULT.CP_E_OPERATION_FAILED, NumberFormatInfo.InvariantInfo),
                        GetType().ToString(),
                        "ReadCodeplug",
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
            }

            // The pack/unpack description document must contain an element named exactly as the
            // section; otherwise the child lookups below throw on a null node.
            XmlNode xnUnpackSection = m_xdUnpackPackDoc.DocumentElement[sSection];
            
            // Validate section and add status to this message            
            XmlNodeList xnlSectionChildNodes = xnUnpackSection.ChildNodes;

            // Retrieve the required length of the section to be read
            XmlNodeList xnlLocation = xnUnpackSection.SelectNodes("LOCATION");
            // A section can carry several LOCATION entries; the one chosen supplies the LENGTH and
            // OFFSET used for the single read below.
            XmlNode xnSize = LocateFieldByCPVerSize(xnlLocation);
            // LENGTH must fit a ushort (0 to 65535) and OFFSET a uint; other text makes Parse
            // throw before anything is read.
            ushort usLength = ushort.Parse(xnSize["LENGTH"].InnerText,
                                        NumberFormatInfo.InvariantInfo);
            uint ulOffSet = uint.Parse(xnSize["OFFSET"].InnerText,
                                        NumberFormatInfo.InvariantInfo);

            // The whole section is read in one call, and every field below is unpacked from this
            // buffer at offset 0.
            interfaceRCPCtrl.ReadSection(ulOffSet, usLength, ref data);
            XmlNode xnFieldID = null;
            string sCPFldVal;

            // lets read the entire codeplug and unpack it to appropriate fields
            for (int i = 0; i < xnlSectionChildNodes.Count; i++)
            {
                // get type
                XmlNode xn = xnlSectionChildNodes[i];
                // LOCATION children only describe where the section lives and produce no field in
                // the output document.
                if (xn.Name == "LOCATION")
                    // dont process the locations
                    continue;
                // Get tag type
                string sType = xn.Attributes[BEACON_CVT16].Value;
                // Get eeprom type
                string sEEPROM = xn.Attributes["EEPROM"] == null ? null : xn.Attributes["EEPROM"].Value;
                // Get variant for validity of the field
                // IBeacon removal condition check.
                if (ApplicableCheck(sType, sEEPROM)) // 16K and 8K EEPROM types
                {
                    /* Create and fill Node for each field */
                    // if group field, handle separately
                    if (xn.Name.IndexOf("_GRP").Equals(-1))
                    {
                        // Fields marked visible="no" are still read with the section but are left
                        // out of the output document.
                        XmlAttribute xaVis;
                        xaVis = xn.Attributes["visible"];
                        // if either visibility attribute not exists or value is not "no", procedure the field and put into DOM.
                        if (xaVis == null || !xaVis.Value.Equals("no"))
                        {
                            bool blnVal;
                            blnVal = true;
                            // The last argument 0 and the list ID 0 mark a single field that
                            // belongs to no list.
                            UnpackSingleField(xn, data, 0, ref blnVal, out sCPFldVal, 0);
                            xnFieldID = xdGUIDoc.CreateNode(XmlNodeType.Element, xn.Name, String.Empty);
                            // The list ID -1 tells the availability check that this field is not a
                            // group member.
                            AddUnpackApplAttr(ref xdGUIDoc, ref xnFieldID, -1);
                            XmlAttribute xaListID = xdGUIDoc.CreateAttribute(LISTID);
                            // add List ID node
                            xaListID.Value = "0";
                            xnFieldID.Attributes.Append(xaListID);
                            xnFieldID.InnerText = sCPFldVal;
                            /* Only validate the field's range if we are NOT flagged to avoid range checking. (MDF section) */
                            if (bChkRngFlg && !xn.Name.Equals("RWS_PRIMECH"))
                            {
                                // A value outside the range is replaced with the field default
                                // rather than rejected, so a read never fails on bad field data.
                                if (!m_xhCPXmlHandling.ValidateRange(xn.Name, sCPFldVal, 0, -1, null))
                                {
                                    m_xhCPXmlHandling.GetDefault(ref xnFieldID);
                                }
                            }
                            // The field is appended only after its value, attributes and any
                            // default are settled.
                            xnSectionNode.AppendChild(xnFieldID);
                        }
                    }
                    else // This is the group
                    {
                        // A group node gets list ID 0 and no Applicable attribute; its members are
                        // filled in by UnpackGroup.
                        xnFieldID = xdGUIDoc.CreateNode(XmlNodeType.Element, xn.Name, string.Empty);
                        XmlAttribute xaListID = xdGUIDoc.CreateAttribute(LISTID);
                        xaListID.Value = "0";
                        xnFieldID.Attributes.Append(xaListID);
                        xnSectionNode.AppendChild(xnFieldID);
                        int iListItems;
                        // The child index i is passed as the list ID. It only matters for
                        // SCANCH_GRP, where 0, 1 and 2 pick a scan list.
                        iListItems = GetGroupItemNum(xn.Name, i);
                        UnpackGroup(xn, data, 0, xnFieldID, iListItems);
                    }
                }
            }
        }

        /// <summary>
        /// This function will create an attribute "applicable" by default as "Enabled"
        /// If the fields are not available, it will set to "NA"
        /// </summary>
        /// <param name="xdGUIDoc"></param>
        /// <param name="xnFieldID"></param>
        /// <param name="iListID">If the member is not a group member valid value will be -1</param>
        private void AddUnpackApplAttr(ref XmlDocument xdGUIDoc,
                                                  ref XmlNode xnFieldID,
                                                  int iListID)
        {
            // The order of the checks decides the result: unavailable gives "NA" even when the
            // model would also disable the field, and "Disabled" comes before "Enabled".
            XmlAttribute xaApplicable = xdGUIDoc.CreateAttribute("Applicable");
            // Added for validating the field availability
            bool blAvail = m_cfrFldRange.ValidateAvail(xnFieldID.Name);

            // Process the field visibility and availability
            if (!blAvail)
            {
                xaApplicable.Value = "NA";
            }
            else if (m_xhCPXmlHandling.DisabledByModel(xnFieldID.Name, iListID))
            {
                xaApplicable.Value = "Disabled";
            }
            else
            {
                xaApplicable.Value = "Enabled";
            }
            xnFieldID.Attributes.Append(xaApplicable);
        }

        /// <summary>
        /// This method will provide the number of group members
        /// </summary>
        /// <param name="sFieldName">Group field name from codeplug like m_chls</param>
        /// <returns>Number of group members in a group node</returns>
        public int GetGroupItemNum(string sFieldName, int iListID)
        {
            // A group name not listed below gets 0 members, so nothing is unpacked for it.
            int iGrpMembers = 0;
            XmlNode node = null;
            /* Set up group item count */
            switch (sFieldName)
            {
                case "CHANNEL_GRP":
                    // The channel and scan list counts come from the model definition fields
                    // already in the document, so the model definition section must be unpacked
                    // before these groups.
                    node = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_MAXCHQTY");
                    iGrpMembers = Int32.Parse(node.InnerText);
                    break;
                case "CALL_GRP":
                case "CALL_LIST_GRP":
                    iGrpMembers = 16;
                    break;
                case "PHONE_GRP":
                    iGrpMembers = 9;
                    break;
                case "SCANLIST_GRP":
                    node = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_SCANLISTQTY");
                    iGrpMembers = Int32.Parse(node.InnerText);
                    break;
                // SCANCH_GRP only handles list IDs 0 to 2; any other value leaves node null and
                // Int32.Parse below throws.
                case "SCANCH_GRP":
                    //find out how many channel in scanlist[iListID]
                    if (iListID == 0)
                        node = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_SL1MAXMEMQTY");
                    else if (iListID == 1)
                        node = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_SL2MAXMEMQTY");
                    else if (iListID == 2)
                        node = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_SL3MAXMEMQTY");
                    iGrpMembers = Int32.Parse(node.InnerText);
                    break;
                case "PHONE_SYS_GRP":
                case "MDC_SYS_GRP":
                case "QCII_SYS_GRP":
                case "DTMF_SYS_GRP":
                    iGrpMembers = 4;
                    break;
                case "DTMF_CALL_GRP":
                case "MDC_CALL_GRP":
                    iGrpMembers = 16;
                    break;
            }
            return iGrpMembers;
        }

        /// <summary>
        /// Updates the dependent fields with some defaults
        /// </summary>
        /// <param name="sFieldName"></param>
        /// <param name="sListID"></param>
        private void UpdateDependency(string sFieldName,
                                                    string sListID)
        {
            // The field is copied into its own UPDATES document and run through ChkIntegrity,
            // which works out the fields that depend on it.
            XmlDocument xdTmp = new XmlDocument();
            xdTmp.LoadXml("<UPDATES></UPDATES>");
            XmlNode xn = xdTmp.DocumentElement;
            XmlDocument xd = xn.OwnerDocument;
            XmlNode xnNode = xd.CreateElement(sFieldName);
            // locate the node in the DOM by listID, and get the set value address

            m_xhCPXmlHandling.GetPtrToSpecificNode(sFieldName,
                                                 Int32.Parse(sListID),
                                                 -1,
                                                 out XmlNode xnModify);
            // The current value is used, so running this again leaves the stored field unchanged
            // and only refreshes its dependents.
            xnNode.InnerText = xnModify.InnerText;

            // since a new node is created, attach its Applicable option
            XmlAttribute xaApplnode = xdTmp.CreateAttribute("Applicable");
            xaApplnode.Value = "Enabled";
            xnNode.Attributes.Append(xaApplnode);
            XmlAttribute xaListID = xdTmp.CreateAttribute(LISTID);
            xaListID.Value = sListID;
            xnNode.Attributes.Append(xaListID);
            xn.AppendChild(xnNode);
            m_xhCPXmlHandling.ChkIntegrity(ref xd, true);
        }
        /// <summary>
        /// Entry Method for reading codeplug sections unpacking to XML DOM
        /// </summary>
        /// <param name="interfaceRCPCtrl">Class that implements communication interface with the radio</param>
        /// <param name="RetrievedXML">Returns the unpacked codeplug XML</param>
        /// <param name="AutoCorrectionReq"></param>
        /// <param name="pfSetProgressBar">Progress bar callback</param>
        /// <returns></returns>
        public void ReadCodeplug(ref IRadioCodeplugController interfaceRCPCtrl,
                                 ref string RetrievedXML,
                                 ref bool AutoCorrectionReq,
                                 constants.CCPTags.SetProgressBar pfSetProgressBar)
        {
            // The shared GUI document is cleared and reloaded, so any earlier read or edit is
            // thrown away.
            XmlDocument xdUnpack = m_xhCPXmlHandling.guiData;
            xdUnpack.RemoveAll();
            xdUnpack.LoadXml(CPROOTTAG);
            m_xhCPXmlHandling.NeedFreshCache();
            XmlDeclaration xmldecl;
            xmldecl = xdUnpack.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            XmlNode root = xdUnpack.DocumentElement;
            // The XML declaration must come before the root element, so it is inserted ahead of
            // it.
            xdUnpack.InsertBefore(xmldecl, root);
            // first Unpack MDF section, then parse MDF to appropriate DOM
            ReadAndUnpackOneSection(ref interfaceRCPCtrl,
                                    "MODEL_DEFINITION_SECTION",
                                    ref xdUnpack);

            // Create and populate MDF Attribute Doc to pass to the GUI
            XmlDocument MDFAttrDoc = new XmlDocument();
            XmlDeclaration dec;
            // fill up XML Declaration info
            dec = MDFAttrDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            MDFAttrDoc.AppendChild(dec);
            // Add Root
            XmlElement root1 = MDFAttrDoc.CreateElement("MODEL_DEFINITION_SECTION");
            // Append MDF section node after unpacking. 
            root1.InnerXml = (m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MODEL_DEFINITION_SECTION")).InnerXml;
            // A separate copy of the model definition section goes to the device info, so later
            // changes to the GUI document do not change it.
            MDFAttrDoc.AppendChild(root1);
            // pass this MDF Attridoc object to GUI services and store it.
            m_cdiDeviceInfo.SetMDFInfo(MDFAttrDoc);
            // get Frequency type/sw mode/ fimware version from the Unpacked codeplug
            XmlNode ndFreq = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_FREQBAND");
            m_cdiDeviceInfo.SetFreqType(ndFreq.InnerText);
            XmlNode ndSWMode = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_SOFTWAREMODE");
            m_cdiDeviceInfo.SetSWMode(ndSWMode.InnerText);
            // if mode is MODE5, disable all the model definition fields
            if ("MODE" + ndSWMode.InnerText == "MODE5")
            {
                XmlNode xnSection = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MODEL_DEFINITION_SECTION");
                foreach (XmlNode x in xnSection.ChildNodes)
                {
                    x.Attributes["Applicable"].Value = "Disabled"; 
                }
            }

            // get the Firmware version from Pack/Unpack XML
            string sFWVersion;
            // MD_FWVER comes from the device info instead of the codeplug and is added to the
            // model definition section as an extra field with list ID 0.
            m_cdiDeviceInfo.GetFirmwareVer(out sFWVersion);
            XmlNode xnFWver = xdUnpack.CreateNode(XmlNodeType.Element, "MD_FWVER", string.Empty);
            XmlAttribute xaApplAttr = xdUnpack.CreateAttribute("Applicable");
            if (m_xhCPXmlHandling.DisabledByModel("MD_FWVER", 0))
                xaApplAttr.Value = "Disabled";
            else
                xaApplAttr.Value = "Enabled";
            xnFWver.Attributes.Append(xaApplAttr);
            XmlAttribute xaListIDAttr = xdUnpack.CreateAttribute(LISTID);
            xaListIDAttr.Value = "0";
            xnFWver.Attributes.Append(xaListIDAttr);
            xnFWver.InnerText = sFWVersion;
            XmlNode xndTmp = xdUnpack.SelectSingleNode("//MODEL_DEFINITION_SECTION");
            xndTmp.AppendChild(xnFWver);
            // check the codeplug size and add an appropriate MD Attributes
            xndTmp = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_CODEPLUGSIZE");
            // MD_CODEPLUGSIZE may be absent; the 16K size is set only when it is present and equal
            // to "1".
            if (xndTmp != null)
            {
                if (xndTmp.InnerText == "1")
                    m_cdiDeviceInfo.SetCPSize("16K");
            }

            // Unpack one Section at a time
            ReadAndUnpackOneSection(ref interfaceRCPCtrl, "RADIO_WIDE_SETTING_SECTION", ref xdUnpack);
            ReadAndUnpackOneSection(ref interfaceRCPCtrl, "CHANNEL_SECTION", ref xdUnpack);
            // Force PRIME CHANNEL to immediately select the channel if the enable is set.
            {
                m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_PRIMECHEN", 0, -1, out XmlNode xnPrimeChEn );
                m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_PRIMECH", 0, -1, out XmlNode xnPrimeChVal );
                // When the prime channel enable is 0, the stored prime channel is replaced by
                // "SELECTED".
                if (xnPrimeChEn.InnerText == "0")
                    xnPrimeChVal.InnerText = "SELECTED";
            }

            // Force Time out timer to be disabled if the disable value is set to 0
            {
                m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_TOT", 0, -1, out XmlNode xnTOTVal );
                m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_TOTEN", 0, -1, out XmlNode xnTOTEn );
                // When the timeout enable is 0, the timeout value is forced to 0.
                if (xnTOTEn.InnerText == "0")
                    xnTOTVal.InnerText = "0";
            }

            if (m_cdiDeviceInfo.CodeplugIs8K())
            {//older model doesn't receive values reading from codeplug
                UpdateDependency("RWS_DTMFPTTIDTYPE", "0");
            }

            // These run after the forced values above, so the dependent fields are worked out from
            // the final prime channel and timeout values.
            UpdateDependency("RWS_PRIMECH", "0");
            UpdateDependency("RWS_TOT", "0");

            // header provides the total no of channels in the codeplug
            int iMaxChQty = GetGroupItemNum("CHANNEL_GRP", -1);
            /*just to update dependency*/
            for (int i = 0; i < iMaxChQty; i++)
            {
                if (m_cdiDeviceInfo.CodeplugIs16K())
                {//older model doesn't receive values reading from codeplug
                    UpdateDependency("CH_SL", i.ToString());
                    UpdateDependency("CH_PHONESYS", i.ToString());
                    UpdateDependency("CH_TXSIGSYS", i.ToString());
                    UpdateDependency("CH_RXSIGSYS", i.ToString());
                }
                UpdateDependency("CH_RXSQUELCHTYPE", i.ToString());
                UpdateDependency("CH_TXSQUELCHTYPE", i.ToString());
                UpdateDependency("CH_RXONLY", i.ToString());
            }

            if (m_cdiDeviceInfo.CodeplugIs16K())
            {//older model doesn't receive values reading from codeplug
                // The four MDC, QCII and DTMF systems match the group size of 4 set in
                // GetGroupItemNum.
                for (int i = 0; i < 4; i++)
                {
                    UpdateDependency("MDC_PTTIDTYPE", i.ToString());
                    UpdateDependency("MDC_DOS_AUTOMUTE", i.ToString());
                    UpdateDependency("QCII_CALLTYPE", i.ToString());
                    UpdateDependency("QCII_CALLFORMAT", i.ToString());
                    UpdateDependency("DTMF_CALLTYPE", i.ToString());
                    UpdateDependency("DTMF_PTTIDTYPE", i.ToString());
                }
                // Sixteen DTMF call entries match the size of DTMF_CALL_GRP.
                for (int i = 0; i < 16; i++)
                {
                    UpdateDependency("DTMFC_SYSTEM", i.ToString());
                }
            }


            // Update dependency on the fixed Tx power: the channel power levels are not applicable unless the power is variable
            {
                XmlNode xnTmp;
                m_xhCPXmlHandling.GetPtrToSpecificNode("MD_FIXTXPWR", 0, -1, out xnTmp);
                // Any fixed transmit power makes every channel's power level "NA"; only "VARIABLE"
                // leaves them as they are.
                if (xnTmp.InnerText != "VARIABLE")
                {
                    for (int i = 0; i < iMaxChQty; i++ )
                    {
                        m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXPWRLEVEL", i, -1, out xnTmp);
                        xnTmp.Attributes["Applicable"].InnerText = "NA"; 
                    }
                }
                // Set interim Xml to Caller
                RetrievedXML = xdUnpack.OuterXml;
            }
        }

        private void GetRadioFWVer(IRadioCodeplugController Communication, ref string sRadioFWVer)
        {
            Communication.IoControl(SZ_QUERY_RADIO_SOFTWAREVERSION,
                                    ref sRadioFWVer);
        }

        /// <summary>
        /// Attach the Application Version as XML Attribute under the root element
        /// Eg: "BEACON_DOC" for CP version 0x0D00
        /// "BEACON_DOC_1" for future version with even "CP_VER= 0x0D00"
        /// </summary>
        private void AttachCPVer()
        {
            // Custom exceptions are passed on; any other exception goes to HandleE.
            try
            {
                string strAppVersion = String.Empty;
                XmlDocument xmlTempDoc = m_xhCPXmlHandling.guiData;
                XmlNode xmlLocation = xmlTempDoc.DocumentElement;
                m_xpXmlProcess.GetFieldValue("RI_APPVERS",
                                             0,
                                             -1,
                                             ref xmlLocation,
                                             ref strAppVersion);
                // The application version read from RI_APPVERS is stored on the root element as
                // the VERSION attribute.
                XmlAttribute xmlAppAttr = xmlTempDoc.CreateAttribute("VERSION");
                xmlAppAttr.Value = strAppVersion;
                (xmlTempDoc.DocumentElement).Attributes.Append(xmlAppAttr);
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        #endregion "Read the Codeplug Methods"

        // these methods are called by the codeplug toolkit in response to a callback for
        // writing the codeplug to the radio

        #region "Write the Codeplug Methods"
        public void WriteCodeplug(ref IRadioCodeplugController interfaceRCPCtrl,
                                  constants.CCPTags.SetProgressBar pfSetProgressBar,
                                  bool blClone)
        {
            // A text copy of the document is kept so it can be restored if packing or writing
            // fails.
            string sXMlDoc = String.Empty;
            /*
             *  Creating the backup of the old document for fallback in the event of exception.
            */

            sXMlDoc = m_xhCPXmlHandling.guiData.OuterXml;
            //Reload the saved XML
            try
            {
                // The document is rebuilt from its own text, giving a fresh instance before the
                // write dependencies change it.
                m_xhCPXmlHandling.guiData = new XmlDocument();
                LoadXmlString(ref m_xhCPXmlHandling.guiData,
                              sXMlDoc);
                // dependencies may need to be worked out now.
                m_xhCPXmlHandling.NeedFreshCache();
                m_xhCPXmlHandling.HandleWriteDpndcy();

                if (pfSetProgressBar != null)
                    pfSetProgressBar((int)CCPTags.ChnlProgress.PACK);

                PackAppSection(ref interfaceRCPCtrl, blClone, out ArrayList alPackedSections);

                if (pfSetProgressBar != null)
                    pfSetProgressBar((int)CCPTags.ChnlProgress.WRITE);
                ///after successful write and list carry over, we update this member to enforce a fresh
                /// retrieval from codeplug, if there is a change in list of name (after deletion)
                m_xhCPXmlHandling.NeedFreshCache();
            }
            catch (System.Exception ex)
            {
                // The saved copy is restored before the exception is rethrown, so a failed write
                // leaves the edited document as it was.
                if (!sXMlDoc.Equals(""))
                {
                    m_xhCPXmlHandling.RecoverCP(sXMlDoc);
                }
                throw ex;
            }
        }
        #endregion "Write the Codeplug Methods"

        // these methods are called by the codeplug toolkit in response to a request/modification
        // of a single field by the GUI. Here the channel services will retrieve/update the item and
        // send it back to the GUI

        #region "Item Retrive, Paste, Modify Methods"
        public void RetrieveItem(ArrayList alTagName,
                                 ArrayList alListID,
                                 ArrayList alListLetID,
                                 ref string sXmlNode)
        {
            try
            {
                XmlDocument xmlRetrievedNodes = new XmlDocument();
                xmlRetrievedNodes.LoadXml("<UPDATES></UPDATES>");
                
                // The text "CS_AVAIL_MEMORY" in sXmlNode asks for the available memory size
                // instead of the listed fields.
                if (sXmlNode == "CS_AVAIL_MEMORY") //hardcodeplug
                {
                    XmlNode xn = xmlRetrievedNodes.CreateElement("CS_AVAIL_MEMORY");
                    xn.InnerText = m_iAvailMemSize.ToString(NumberFormatInfo.InvariantInfo);
                    xmlRetrievedNodes.DocumentElement.AppendChild(xn);
                }
                else
                {
                    XmlDocument xdNode = new XmlDocument();
                    for (int i = 0; i < alTagName.Count; i++)
                    {
                        // This node is created but never attached; the output is built from the
                        // imported children below.
                        xmlRetrievedNodes.CreateNode(XmlNodeType.Element, (string)alTagName[i], "");
                        // The three lists are read by index, so alListID and alListLetID must have
                        // at least as many items as alTagName.
                        m_xhCPXmlHandling.GetNodeUsingID((alTagName[i]).ToString(),
                                           Convert.ToInt32(alListID[i], NumberFormatInfo.InvariantInfo),
                                           Convert.ToInt32(alListLetID[i], NumberFormatInfo.InvariantInfo),
                                           out xdNode);

                        XmlElement root = xdNode.DocumentElement;
                        // get the document handle of both doc's
                        //add Node for every field/group requested.
                        XmlNode xnEleNode = xmlRetrievedNodes.ImportNode(root, true); // true is must, to copy with subtree.
                        // Appending a child moves it out of xnEleNode, so index 0 always gives the
                        // next one until none are left.
                        while (xnEleNode.ChildNodes.Count > 0)
                        {
                            xmlRetrievedNodes.DocumentElement.AppendChild(xnEleNode.ChildNodes[0]);
                        }

                    }
                }
                sXmlNode = xmlRetrievedNodes.OuterXml;
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        /// <summary>
        /// Validates the given password against the stored radio or archive password.
        /// </summary>
        /// <param name="sPassword"></param>
        /// <returns></returns>
        public bool ValidatePassword(string sPassword)
        {
            bool blRetVal = false;
            try
            {
               // Whichever password was stored last is compared here: the radio password or the
               // archive RWS_PWD value.
               m_cdiDeviceInfo.GetPassword(out string sEEpromPassword);
               // The comparison is exact and case-sensitive; a failed match does not clear an
               // earlier valid flag.
               if (sEEpromPassword.Equals(sPassword))
               {
                    m_cdiDeviceInfo.SetValidPassword(true);
                    blRetVal = true;
               } 
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
            return blRetVal;
        }

        public bool IsRadioPasswordRequired(ref IRadioCodeplugController interfaceRCPCtrl)
        {
            bool blPasReq = false;
            string sTmp = "";
            interfaceRCPCtrl.IoControl(SZ_QUERY_RADIO_PASSWORD, 
                                       ref sTmp);
            // The password from the radio is stored so ValidatePassword can compare against it; an
            // empty one counts as validated at once.
            m_cdiDeviceInfo.SetPassword(sTmp);
            if (sTmp.Equals(String.Empty))
            {
                m_cdiDeviceInfo.SetValidPassword(true);
                blPasReq = false;
            }
            else
                blPasReq = true;
            return blPasReq;
        }

        public bool IsArchivePasswordRequired()
        {
            bool blPasReq = false;
            try
            {
                string sFieldName = "RWS_PWD";
                string sFieldValue = string.Empty;
                int iListID = 0;
                int iListLetId = -1;
                m_xhCPXmlHandling.GetFieldValue(sFieldName,
                                                            iListID,
                                                            iListLetId,
                                                            ref sFieldValue);
                // The archive password replaces any stored radio password, and an empty value
                // needs no password.
                m_cdiDeviceInfo.SetPassword(sFieldValue);
                if (sFieldValue.Equals(String.Empty))
                {
                    m_cdiDeviceInfo.SetValidPassword(true);
                    blPasReq = false;
                }
                else
                    blPasReq = true;
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
            return blPasReq;
            
        }

        public void PasteItem(ref int addedID,
                              ref string XMLBuffer,
                              string typeName,
                              bool pasteOnSameArchive,
                              bool isCut)
        {
            try
            {
                m_xhCPXmlHandling.PasteItem(
                    ref addedID,
                    ref XMLBuffer,
                    typeName,
                    pasteOnSameArchive,
                    isCut);
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        public void ModifyItem(ref string sXMLBuffer)
        {
            try
            {
                m_xhCPXmlHandling.ModifyItem(ref sXMLBuffer);
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        public void Move(string sTagName,
                         ushort iSourceListID,
                         ushort iDestinationListID,
                         ushort iSourceListLetID,
                         ushort iDestinationListLetID)
        {
            try
            {
                // The list IDs are passed in a different order here: source list, source list-let,
                // destination list, destination list-let.
                m_xhCPXmlHandling.Move(
                    sTagName,
                    iSourceListID,
                    iSourceListLetID,
                    iDestinationListID,
                    iDestinationListLetID);
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        /// <summary>
        /// Get whole string of document
        /// </summary>
        /// <param name="sCPDoc"></param>
        public void GetEntireDocument(ref string sCPDoc)
        {
            try
            {
                sCPDoc = m_xhCPXmlHandling.guiData.OuterXml;
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        /// <summary>
        /// Places the string in to document
        /// </summary>
        /// <param name="sCPDoc"></param>
        public void RecoverCP(string sCPDoc)
        {
            try
            {
                m_xhCPXmlHandling.RecoverCP(sCPDoc);
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        public void GetRanges(ArrayList alTagName,
                              ArrayList alListID,
                              ArrayList alListLetID,
                              ref string sFieldRanges)
        {
            try
            {
                XmlDocument xdTmp = new XmlDocument();
                XmlDocument xmlRetrievedNodes = new XmlDocument();
                // Each field's range result is imported under one UPDATES root, one element per
                // requested field.
                LoadXmlString(ref xmlRetrievedNodes, "<UPDATES></UPDATES>");
                for (int i = 0; i < alTagName.Count; i++)
                {
                    m_xhCPXmlHandling.RetrieveRange((string)alTagName[i],
                                                    Convert.ToInt32(alListID[i], NumberFormatInfo.InvariantInfo),
                                                    Convert.ToInt32(alListLetID[i], NumberFormatInfo.InvariantInfo),
                                                    ref xdTmp);
                    XmlNode xnFldRange = xmlRetrievedNodes.ImportNode(xdTmp.DocumentElement, true);
                    xmlRetrievedNodes.DocumentElement.AppendChild(xnFldRange);
                }
                sFieldRanges = xmlRetrievedNodes.OuterXml;
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }

        public void ValidateAvail(string sTagName,
                                  string sType,
                                  out bool blAvail)
        {
            blAvail = false;
            // GPS_GPSEN is available only when FD_GPSCPB is not "0"; the field range table is not
            // asked for this field.
            if (sTagName.Equals("GPS_GPSEN"))
            {
                {//this field can't be removed because this is required even if layout doesn't have this field but still value needs to goes to radio
                    m_xhCPXmlHandling.GetPtrToSpecificNode("FD_GPSCPB", 0, -1, out XmlNode node);

                    if (node.InnerText.Equals("0"))
                    {
                        blAvail = false;
                        return;
                    }
                    else
                    {
                        blAvail = true;
                        return;
                    }
                }
            }
            if (sTagName.Equals("ZN_PER_ASGN_DLL_TYPE"))
            {
                m_cdiDeviceInfo.GetModel(out string sModel);
                // ZN_PER_ASGN_DLL_TYPE is never available on MODE5 models; on other models the
                // field range table decides.
                if (sModel.Equals("MODE5"))
                {
                    blAvail = false;
                    return;
                }
                else
                {
                    m_cfrFldRange.ValidateAvail(sTagName, sType, out blAvail);
                    return;
                }
            };
            // Lew Fields are unavailable if no LEWs are a part of this codeplug
            if (sTagName.Equals("CS_AVAIL_MEMORY") || sTagName.StartsWith("CS_LANGPACK"))
            {
                ArrayList alTagName = new ArrayList();
                ArrayList alListID = new ArrayList();
                ArrayList alListLetID = new ArrayList();
                alTagName.Add(sTagName);
                // List IDs of -1 ask for the field without any list position.
                alListID.Add(-1);
                alListLetID.Add(-1);
                string sTmpLEWs = string.Empty;
                RetrieveItem(alTagName, alListID, alListLetID, ref sTmpLEWs);
                XmlDocument xmlLEWsTmp = new XmlDocument();
                LoadXmlString(ref xmlLEWsTmp, sTmpLEWs);
                if (xmlLEWsTmp.DocumentElement.ChildNodes.Count == 0)
                {
                    blAvail = false;
                    return;
                }
            };
            // end lews 
            m_cfrFldRange.ValidateAvail(sTagName, sType, out blAvail);
            return;
        }

        public void ValidateTreeNodeAvail(string sTagName,
                                                        out bool blAvail)
        {           
            m_cfrFldRange.ValidateTreeNodeAvail(sTagName, out blAvail);
            return;
        }
        #endregion ""Item Retrive, Paste, Modify Methods""

        #region "Other Auxilary Methods"
        /// <summary>
        /// This method would create an XML node for the field to store its type information.
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns>Type information of the field</returns>
        private void GetStructureInfoByTypeIDString( 
                               string typeID,
                               out TypeStruct tsStructure )
        {
            // HandleNew is given the structure right after it is created; the lookups below fill
            // in its fields.
            tsStructure = new TypeStruct();
            CCustomExceptionHandler.HandleNew(tsStructure);
            try
            {
                // Added for finding access type of the field (like read-only/read-write)
                XmlNode xPtrNode = m_xdTypeIDDoc.DocumentElement;
                // typeID is used as an XPath relative to the type document root, so it must be a
                // valid element name.
                XmlNode xTypeIDNode = xPtrNode.SelectSingleNode(typeID);
                if (xTypeIDNode == null)
                {
                    CCustomException cce =
                        CCustomExceptionHandler.CreateException(
                            Convert.ToUInt32(CCustomException.HRESULT.CP_E_ERR_TYPE_NOT_FOUND_IN_TAGID, NumberFormatInfo.InvariantInfo),
                            GetType().ToString(),
                            "GetStructureInfoByTypeIDString",
                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                tsStructure.sTypeID = xTypeIDNode.Name;
                // CPVAL must be a number from 0 to 65535, or UInt16.Parse throws.
                tsStructure.usTypeID = UInt16.Parse(xTypeIDNode[CPVAL].InnerText, NumberFormatInfo.InvariantInfo);
                tsStructure.sStructure = xTypeIDNode[STRUCTURE].InnerText;
                if (xTypeIDNode[ACCESS].InnerText.Equals(READONLY))
                    tsStructure.blReadOnly = true;
                else
                    tsStructure.blReadOnly = false;
                if (xTypeIDNode.Attributes[ASSOCIATEDTYPE] != null)
                {
                    tsStructure.sAssociatedTypeID = xTypeIDNode.Attributes[ASSOCIATEDTYPE].Value;
                }
                else
                {
                    tsStructure.sAssociatedTypeID = string.Empty;
                }
                // ListLet is needed only when the attribute is exactly "1"; a missing attribute or
                // any other value means false.
                if (xTypeIDNode.Attributes[LISTLETNEEDED] != null)
                {
                    if (xTypeIDNode.Attributes[LISTLETNEEDED].Value.Equals("1"))
                        tsStructure.blIsListLetNeeded = true;
                    else
                        tsStructure.blIsListLetNeeded = false;
                }
                else
                    tsStructure.blIsListLetNeeded = false;

                // An associated type must also be in the type document; if it is missing the
                // lookup fails with the same type-not-found error.
                if (!tsStructure.sAssociatedTypeID.Equals(string.Empty))
                {
                    xTypeIDNode = null;
                    xTypeIDNode = xPtrNode.SelectSingleNode(tsStructure.sAssociatedTypeID);
                    if (xTypeIDNode != null)
                    {
                        tsStructure.sAssociateStructure = xTypeIDNode[STRUCTURE].InnerText;
                        tsStructure.usAssociatedTypeID = UInt16.Parse(xTypeIDNode[CPVAL].InnerText, NumberFormatInfo.InvariantInfo);
                    }
                    else
                    {
                        CCustomException cce =
                            CCustomExceptionHandler.CreateException(
                                Convert.ToUInt32(CCustomException.HRESULT.CP_E_ERR_TYPE_NOT_FOUND_IN_TAGID, NumberFormatInfo.InvariantInfo),
                                GetType().ToString(),
                                "GetStructureInfoByTypeIDString",
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                    }
                }
            }
            catch (CCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                //Handle any other general exceptions here
                CCustomExceptionHandler.HandleE(ex);
            }
        }
        #endregion "Other Auxilary Methods"
    }
}

/*
 * Converts between the GUI's XML view of a radio configuration and the binary codeplug image, and
 * reads and writes that XML as archive files. PackOneSection walks a layout node from
 * m_xdUnpackPackDoc and recurses into groups. For each applicable field it finds the matching GUI
 * value, converts it with PackOneField and writes its bytes into the shared sectionData buffer at
 * addresses built from baseAddress, offsets, GetUnpackStep entry sizes and CalculateFieldPosition,
 * then fills in CalculateCheckSum bytes. OpenArchive decrypts an archive into
 * m_xhCPXmlHandling.guiData and copies its model definition into m_cdiDeviceInfo. CvtCPToGUI,
 * GetBit and UnpackByte turn raw codeplug bytes back into GUI values.
 */
using cpservices;
using System;
using System.Diagnostics;
using System.Collections;
using System.Globalization;
using System.Xml;
using CommunicationController;
using custom_exception; 
using System.Text;

namespace cpservices
{
	internal partial class CBeaconApp
	{
    #region Pack
		/// <summary>
		/// Packs the particular section, initially from the radio wide and then progresses through the call info array
		/// and the phone list array.
		/// </summary>
    private void PackOneSection(XmlNode xnSection, XmlNode guiSection, bool blIsClone, XmlDocument xdAddedDoc, XmlDocument xdDelDoc, ref byte[] sectionData, ref int baseAddress, int entryIndex)
    {
      // sectionData and baseAddress are passed by reference and shared by every recursive call. A
      // _SECTION node's LOCATION allocates the buffer and resets the address to 0, and group nodes
      // move baseAddress forward and then restore it. entryIndex is the position of the current
      // GUI entry within its parent group and is used only to place list-style fields.
      try
      {
        // cpLength first holds the section size. After each PackOneField call, cpLength and step
        // hold the field's offset and byte count, which CalculateFieldPosition receives as
        // fieldOffset and fieldLength.
        int baseAddressPerAPG = 0, cpLength = 0, step = 0;
        // Set only when this call allocated sectionData, so the whole-section checksum at the end
        // is written once, by the top-level call, and not by the recursive entry calls.
        bool bSectionTag = false;
        foreach (XmlNode node in xnSection.ChildNodes)
        {
          if (node.NodeType == XmlNodeType.Element)
          {
            // Every element child must carry this attribute. If it is missing, the null access
            // ends in the general catch at the bottom of the method.
            string cpVerRange = node.Attributes[BEACON_CVT16].Value;
            string applicableEEPROM = node.Attributes["EEPROM"] == null ? null : node.Attributes["EEPROM"].Value;
            // A node that does not apply to the current codeplug version or EEPROM is skipped
            // entirely, including a LOCATION node, so it adds no offset.
            if (ApplicableCheck(cpVerRange, applicableEEPROM))
            {
              if (node.Name == "LOCATION")
              {
                baseAddressPerAPG = Convert.ToInt32(node["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo);
                // For a section, the LOCATION offset does not shift addresses inside the buffer.
                // Field addresses start at 0 within the freshly allocated array.
                if (xnSection.Name.EndsWith("_SECTION"))
                {
                  bSectionTag = true;
                  baseAddress = 0;
                  if (xnSection.Name == "CHANNEL_SECTION")
                  {
                    // The channel section has no fixed length and grows with the channel count.
                    // For example, with 3 channel items the buffer is 3 * EACH_CHANNEL_LEN +
                    // CHANNEL_INFO_LEN bytes.
                    cpLength = GetGroupItemNum("CHANNEL_GRP", 0) * EACH_CHANNEL_LEN + CHANNEL_INFO_LEN;
                  }
                  else
                  {
                    cpLength = Convert.ToInt32(node["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
                  }
                  sectionData = new byte[cpLength];
                  CCustomExceptionHandler.HandleNew(sectionData);
                  continue;
                }

                // For nodes whose name ends in _GRP, the LOCATION offset is added to the running
                // address. For any other name, LOCATION only sets baseAddressPerAPG and the
                // address is left unchanged.
                if (xnSection.Name.EndsWith("_GRP"))
                {
                  baseAddress = baseAddress + baseAddressPerAPG;
                }
                continue;
              }

              // A group is packed by recursing once per matching GUI entry. Its offset is added to
              // the current address for the duration of the loop, and the saved value is restored
              // afterwards so later sibling fields use the section's base again.
              if (node.Name.EndsWith("_GRP"))
              {
                int baseAddressBackup = baseAddress;
                XmlNode groupOffsetNode = node.SelectSingleNode("LOCATION/OFFSET");
                int groupOffset = Convert.ToInt32(groupOffsetNode.InnerText, NumberFormatInfo.InvariantInfo);
                baseAddress = baseAddress + groupOffset;
                // For example, "CHANNEL_GRP" yields the entry name "CHANNEL" and the XPath
                // "descendant::CHANNEL", which selects every CHANNEL entry under the GUI section
                // in document order.
                string entryName = node.Name.Substring(0, node.Name.IndexOf("_GRP"));
                string entryXpath = "descendant::" + entryName;
                XmlNodeList guiEntries = guiSection.SelectNodes(entryXpath);
                // The same layout template node is reused for every GUI entry. Only the GUI node,
                // the address and the entry index change between iterations.
                XmlNode entryNode = node[entryName];
                for (int entry = 0; entry < guiEntries.Count; entry++)
                {
                  PackOneSection(entryNode, guiEntries[entry], blIsClone, xdAddedDoc, xdDelDoc, ref sectionData, ref baseAddress, entry);
                  int entryStep = GetUnpackStep(node.Name, entry);
                  // CALL and PHONE entries do not move the address. Their list fields are spread
                  // out instead by CalculateFieldPosition, using entryIndex times the field
                  // length.
                  if (entryName != "CALL" && entryName != "PHONE")
                  {
                    baseAddress = baseAddress + entryStep;
                  }
                  // After the advance, baseAddress points just past this channel, so the checksum
                  // byte sits near the entry's end. For example, with a start of 100 and a step of
                  // 32, baseAddress is 132. Without 8K, bytes 100..130 are summed into byte 131.
                  // With 8K, bytes 100..122 are summed into byte 123, which leaves the last 8
                  // bytes of the entry outside the checksum.
                  if (entryName == "CHANNEL")
                  {
                    if (m_cdiDeviceInfo.CodeplugIs8K())
                    {
                      sectionData[baseAddress - 8 - 1] = CalculateCheckSum(sectionData, baseAddress - entryStep, entryStep - 8 - 1);
                    }
                    else
                    {
                      sectionData[baseAddress - 1] = CalculateCheckSum(sectionData, baseAddress - entryStep, entryStep - 1);
                    }
                  }
                }
                baseAddress = baseAddressBackup;
                continue;
              }

              string locationName = string.Empty;
              // Fields marked visible="GUIOnly" exist only in the GUI model and are never written
              // to the codeplug.
              if (node.Attributes["visible"] != null)
              {
                locationName = node.Attributes["visible"].InnerText;
                if (locationName == "GUIOnly")
                {
                  continue;
                }
              }

              bool blValidAvai = false;
              // A field that fails availability validation is not packed. If the GUI holds a value
              // for it, a deep copy of that node is appended to xdDelDoc's root element.
              blValidAvai = m_cfrFldRange.ValidateAvail(node.Name);

              XmlNode guiNode = guiSection.SelectSingleNode(node.Name);
              if (blValidAvai == false)
              {
                if (guiNode != null)
                {
                  XmlNode delNode = xdDelDoc.ImportNode(guiNode, true);
                  xdDelDoc.DocumentElement.AppendChild(delNode);
                }
                continue;
              }
              // A field that is missing from the GUI, and not marked visible="no", gets a node
              // built in xdAddedDoc. It takes the LISTID of the section's first GUI child and the
              // default text from GetDefault, so it packs as its default value.
              if (guiNode == null && locationName != "no")
              {
                guiNode = xdAddedDoc.CreateElement(node.Name);
                XmlAttribute attr = xdAddedDoc.CreateAttribute(LISTID);
                attr.Value = guiSection.FirstChild.Attributes[LISTID].Value;
                guiNode.Attributes.Append(attr);
                XmlNode defaultNodeTmp = xdAddedDoc.CreateNode(XmlNodeType.Element, node.Name, "");
                m_xhCPXmlHandling.GetDefault(ref defaultNodeTmp);
                guiNode.InnerText = defaultNodeTmp.InnerText;
              }
              XmlNode addedInfoDoc = xdAddedDoc.DocumentElement;
              byte[] bAddedCPData = null;
              byte bDataType;
              int listIndex = 0;
              string sConvertValue = string.Empty;
              // This branch is reached only for visible="no" fields with no GUI node. They pack an
              // empty value. Radio-wide settings use list index 0, and other sections use the
              // LISTID of the section's first child.
              if (guiNode == null)
              {
                if (xnSection.Name == "RADIO_WIDE_SETTING_SECTION")
                {
                  listIndex = 0;
                }
                else
                {
                  listIndex = Convert.ToInt32(guiSection.FirstChild.Attributes[LISTID].InnerText, NumberFormatInfo.InvariantInfo);
                }
                sConvertValue = string.Empty;
              }
              else
              {
                listIndex = Convert.ToInt32(guiNode.Attributes[LISTID].InnerText, NumberFormatInfo.InvariantInfo);
                sConvertValue = guiNode.InnerText;
              }

              // These fields hold a channel's LISTID in the GUI. The codeplug stores that
              // channel's position in the channel list instead. For example, with channel LISTIDs
              // 3, 7 and 9 in order, the value "7" stops the count at 1, so "1" is packed. A value
              // of 255 is passed through unchanged, and a LISTID that is not found gives the
              // channel count. The field's conversion type must be STR_CVT24, otherwise an
              // internal exception is thrown.
              switch (node.Name)
              {
                case "RWS_SLPRIOCH":
                case "RWS_SLSCANCH":
                case "RWS_PRIMECH":
                  {
                    const int INVALID_SCANCH_INDEX = 255;
                    if (sConvertValue != INVALID_SCANCH_INDEX.ToString())
                    {
                      XmlDocument rawChannelInfoDoc;
                      m_xhCPXmlHandling.GetMatchingNodes("CHANNEL", -1, -1, out rawChannelInfoDoc);
                      XmlNode rootNode = m_xdUnpackPackDoc.DocumentElement;
                      XmlNode selectNode = rootNode.SelectSingleNode("//" + node.Name);
                      string sConv = selectNode["CONVERSION"].InnerText;
                      if (sConv != STR_CVT24)
                      {
                        CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_UPRP_INTERFACE_INTERNAL, GetType().ToString(), "PackOneSection", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                        throw cce;
                      }
                      int count = 0;
                      foreach (XmlNode childNode in rawChannelInfoDoc.DocumentElement.ChildNodes)
                      {
                        if (sConvertValue.Equals(childNode.Attributes[LISTID].InnerText))
                        {
                          break;
                        }
                        count++;
                      }
                      sConvertValue = count.ToString();
                    }
                  }
                  break;
                default:
                  break;
              }
              // PackOneField converts the text into bytes and reports the field's offset, byte
              // count and data type. It also receives the buffer by reference and the base
              // address.
              PackOneField(node.Name, sConvertValue, out bAddedCPData, out cpLength, out step, out bDataType, guiSection.OwnerDocument.DocumentElement, ref sectionData, baseAddress, listIndex);

              // For fields listed in m_hashSpecialFields the byte copy below is skipped, so any
              // write to the buffer for them has to happen inside PackOneField.
              if (m_hashSpecialFields.Contains(node.Name))
              {
                continue;
              }

              // Each converted byte is merged into its target byte through PackByte according to
              // bDataType. The target is passed by reference, so bits already in that byte can be
              // kept or replaced.
              for (int i = 0; i < step; i++)
              {
                int fieldDataIndex = CalculateFieldPosition(guiNode, baseAddress, cpLength, step, i, entryIndex);
                PackByte(bDataType, bAddedCPData[i], ref sectionData[fieldDataIndex]);
              }

            }
          }//end "if nodetype"
        }//end for each node in section

        // Section checksums are written after all fields, because they sum bytes that the fields
        // have just filled. For radio-wide settings the last byte holds the sum of every byte
        // before it. For the channel section the byte at CH_INFO_CS_OFFSET holds the sum of the
        // bytes before that offset.
        if (bSectionTag)
        {
          if (xnSection.Name == "RADIO_WIDE_SETTING_SECTION")
          {
            sectionData[sectionData.Length - 1] = CalculateCheckSum(sectionData, 0, sectionData.Length - 1);
          }
          else if (xnSection.Name == "CHANNEL_SECTION")
          {
            sectionData[CH_INFO_CS_OFFSET] = CalculateCheckSum(sectionData, 0, CH_INFO_CS_OFFSET);
          }

        }
      }

      catch (CCustomException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);
      }
    }

    /// <summary>
    /// Computes an additive 8-bit checksum: the sum of length bytes starting at start, keeping only
    /// the low byte. For example, bytes 0xFF and 0x02 give 0x101, which truncates to 0x01. It
    /// throws for a null buffer, a length of zero or less, or a range running past the buffer's
    /// end.
    /// </summary>
    private byte CalculateCheckSum(byte[] buffer, int start, int length)
    {
      uint sum = 0;
      if (buffer == null || length <= 0)
      {
        CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_UPRP_INTERFACE_INTERNAL, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
        throw cce;
      }
      if (buffer.Length < start + length)
      {
        CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_UPRP_INTERFACE_INTERNAL, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
        throw cce;
      }

      for (int i = 0; i < length; i++)
      {
        sum += buffer[start + i];
      }
      return (byte)sum;
    }

    /// <summary>
    /// Returns the entry size for entry number entryIndex of a group. APPLICABLE_LIST takes one
    /// of these forms: "N+" (index &gt;= N), "N-" (index &lt;= N), "A~B" (inclusive range), ALL, or
    /// an exact number. The first UNPACK_STEP that matches wins. Its STEP must be positive, and if
    /// none matches the method throws.
    /// </summary>
    private int GetUnpackStep(string groupName, int entryIndex)
    {
      // -1 marks that no UNPACK_STEP has matched yet. It is checked after the loop.
      int iStep = -1, applicable = -1;
      try
      {
        // The group is found by name anywhere in the layout document, and the first match is used.
        XmlNode xnGroup = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//" + groupName);
        if (xnGroup == null)
        {
          CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_UPRP_INTERFACE_INTERNAL, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
          throw cce;
        }

        string strXpath = "child::UNPACK_STEP";
        XmlNodeList xnlUnpackStepList = xnGroup.SelectNodes(strXpath);

        foreach (XmlNode unpackStepNode in xnlUnpackStepList)
        {
          string applicableAttribute = string.Empty;
          if (unpackStepNode.Attributes["APPLICABLE_LIST"] == null)
          {
            CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
            throw cce;
          }
          applicableAttribute = unpackStepNode.Attributes["APPLICABLE_LIST"].InnerText;

          // The marker positions decide the form. '+' is tested first, then '-', then '~'. A
          // marker at position 0 is rejected, so a value cannot begin with a sign.
          int appSignOne = applicableAttribute.IndexOf("+");
          int appSignTwo = applicableAttribute.IndexOf("-");
          int appSignThird = applicableAttribute.IndexOf('~');

          if (appSignOne == 0)
          {
            CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
            throw cce;
          }

          if (appSignOne > 0)
          {
            // '+' must be the last character. For example, "4+" parses as 4 and matches entry
            // index 4 and higher.
            if (appSignOne != applicableAttribute.Length - 1)
            {
              CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
              throw cce;
            }

            applicableAttribute = applicableAttribute.Substring(0, applicableAttribute.Length - 1);
            applicable = Convert.ToInt32(applicableAttribute, NumberFormatInfo.InvariantInfo);

            if (entryIndex >= applicable)
            {	
              // A matching entry whose STEP is zero or negative throws at once. Later UNPACK_STEP
              // entries are not tried.
              string strStep = unpackStepNode["STEP"].InnerText;
              iStep = Convert.ToInt32(strStep, NumberFormatInfo.InvariantInfo);
              if (iStep > 0)
              {
                break;
              }
              else
              {
                CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
              }
            }

          }
          else if (appSignTwo == 0)
          {
            CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
            throw cce;
          }
          else if (appSignTwo > 0)
          {
            // '-' must also be the last character. For example, "2-" matches entry indexes 0, 1
            // and 2.
            if (appSignTwo != applicableAttribute.Length - 1)
            {
              CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
              throw cce;
            }

            applicableAttribute = applicableAttribute.Substring(0, applicableAttribute.Length - 1);
            applicable = Convert.ToInt32(applicableAttribute, NumberFormatInfo.InvariantInfo);

            if (entryIndex <= applicable)
            {
              string strStep = unpackStepNode["STEP"].InnerText;
              iStep = Convert.ToInt32(strStep, NumberFormatInfo.InvariantInfo);
              if (iStep > 0)
              {
                break;
              }
              else
              {
                CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
              }
            }
          }
          else if (appSignThird == 0)
          {
            CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
            throw cce;
          }
          else if (appSignThird > 0)
          {
            // '~' may not be the last character. For example, "2~5" splits into 2 and 5 and
            // matches indexes 2 through 5 inclusive.
            if (appSignThird == applicableAttribute.Length - 1)
            {
              CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
              throw cce;
            }

            string applicableBeg = applicableAttribute.Substring(0, appSignThird);
            string applicableEnd = applicableAttribute.Substring(appSignThird + 1);

            int intApplicableBeg = Convert.ToInt32(applicableBeg, NumberFormatInfo.InvariantInfo);
            int intApplicableEnd = Convert.ToInt32(applicableEnd, NumberFormatInfo.InvariantInfo);

            if ((entryIndex >= intApplicableBeg) && (entryIndex <= intApplicableEnd))
            {
              string strStep = unpackStepNode["STEP"].InnerText;
              iStep = Convert.ToInt32(strStep, NumberFormatInfo.InvariantInfo);
              if (iStep > 0)
              {
                break;
              }
              else
              {
                CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
              }
            }
          }
          else
          {
            // ALL matches every index, so an ALL entry placed before more specific entries hides
            // them.
            if (applicableAttribute == ALL)
            {
              string strStep = unpackStepNode["STEP"].InnerText;
              iStep = Convert.ToInt32(strStep, NumberFormatInfo.InvariantInfo);
              if (iStep > 0)
              {
                break;
              }
              else
              {
                CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce;
              }
            }
            else
            {
              // Anything else must be a plain number matching one exact index. For example, with
              // "0" giving STEP 40 followed by "1+" giving STEP 32, entry 0 gets 40 and entry 5
              // gets 32.
              applicable = Convert.ToInt32(applicableAttribute, NumberFormatInfo.InvariantInfo);
              if (entryIndex == applicable)
              {
                string strStep = unpackStepNode["STEP"].InnerText;
                iStep = Convert.ToInt32(strStep, NumberFormatInfo.InvariantInfo);
                if (iStep > 0)
                {
                  break;
                }
                else
                {
                  CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                  throw cce;
                }
              }
            }
          }

        }
      }
      catch (FormatException)
      {
        CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
        throw cce;

      }
      catch (CCustomException)
      {
        throw;
      }
      // No UNPACK_STEP matched this entry index, and that is also reported as a bad XML format.
      if (iStep == -1)
      {
        CCustomException cce = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.HRF_CPDATA_BAD_XML_FORMAT, GetType().ToString(), "GetUnpackStep", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
        throw cce;
      }
      return iStep;
    }

    /// <summary>
    /// The byte position is the base address plus the field offset plus the byte index. For call
    /// and phone list fields, which share one base across entries, entryIndex times the field
    /// length is added as well. For example, a base of 100, offset 16, length 8, entry 2 and byte 3
    /// give 100+3+16+16 = 135.
    /// </summary>
    private int CalculateFieldPosition(XmlNode xnField, int baseAddress, int fieldOffset, int fieldLength, int fieldDataIndex, int entryIndex)
    {
      int fieldDataPosition = baseAddress + fieldDataIndex + fieldOffset;
      if (xnField != null)
      {
        switch (xnField.Name)
        {
          case "RWS_CALLNUMBER":
          case "RWS_CALLALIAS":
          case "RWS_PHNALIAS":
          case "RWS_PHNNUMBER":
            fieldDataPosition += entryIndex * fieldLength;
            break;
          default:
            break;
        }
      }
      return fieldDataPosition;

    }
    #endregion Pack

    #region Unpack
    /// <summary>
    /// Loads an archive into guiData, then refreshes the device info from its model definition
    /// values. Any non-custom failure while decrypting or loading is reported as
    /// HRF_INVALID_CP_DATA_FILE.
    /// </summary>
    public void OpenArchive(string sPathAndFileName)
    {
      try
      {
         string Miti = string.Empty;
          try
          {
              DecryptAndOpenXML(sPathAndFileName);
          }
          catch (CCustomException cce)
          {
              throw cce;
          }
          catch (Exception)
          {
              CCustomException cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HRF_INVALID_CP_DATA_FILE, NumberFormatInfo.InvariantInfo), GetType().ToString(), "OpenArchive", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
              throw cce;
          }

        //Create a new xml with only the model definition information
        XmlDocument guiData = m_xhCPXmlHandling.guiData;
        // A standalone document holding only a copy of MODEL_DEFINITION_SECTION is built for
        // SetMDFInfo. If the archive lacks that section, the null access ends in the general
        // catch.
        XmlDocument mdfDoc = new XmlDocument();
        XmlDeclaration xmldecl;
        xmldecl = mdfDoc.CreateXmlDeclaration("1.0", "utf-8", null);
        mdfDoc.AppendChild(xmldecl);
        XmlElement rootNode = mdfDoc.CreateElement("MODEL_DEFINITION_SECTION");
        rootNode.InnerXml = guiData.SelectSingleNode("//MODEL_DEFINITION_SECTION").InnerXml;
        mdfDoc.AppendChild(rootNode);
        //Use DeviceInfo to store current device info
        m_cdiDeviceInfo.SetMDFInfo(mdfDoc);
 
        string sData = string.Empty;

        // Only the value "1" sets the 16K size. With any other value, or no node, SetCPSize is not
        // called and the device info keeps its current size.
        XmlNode xmlCodeplugSize = m_xhCPXmlHandling.guiData.DocumentElement.SelectSingleNode("//MD_CODEPLUGSIZE");
        if(xmlCodeplugSize != null && 
          xmlCodeplugSize.InnerText == "1")
        {
          m_cdiDeviceInfo.SetCPSize("16K");
        }
        // Each model definition field is read at index 0 and handed to device info. sData is
        // reused for every read.
        m_xhCPXmlHandling.GetFieldValueDirect("MD_REGION", 0, -1, out sData);
        m_cdiDeviceInfo.SetRegion(sData);

        m_xhCPXmlHandling.GetFieldValueDirect("MD_MODELNUM", 0, -1, out sData);
        m_cdiDeviceInfo.SetModel(sData);

        m_xhCPXmlHandling.GetFieldValueDirect("MD_CPVER", 0, -1, out sData);
        m_cdiDeviceInfo.SetCPVer(sData);


        m_xhCPXmlHandling.GetFieldValueDirect("MD_FREQBAND", 0, -1, out sData);
        m_cdiDeviceInfo.SetFreqType(sData);

        m_xhCPXmlHandling.GetFieldValueDirect("MD_SOFTWAREMODE", 0, -1, out sData);
        m_cdiDeviceInfo.SetSWMode(sData);

        m_xhCPXmlHandling.GetFieldValueDirect("MD_FWVER", 0, -1, out sData);
        m_cdiDeviceInfo.SetFirmwareVer(sData);

      }
      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {

        CCustomExceptionHandler.HandleE(ex);
      }

    }

    /// <summary>
    /// For every type except SCANCH, the caller's list is replaced with null before AddCPItem runs.
    /// For SCANCH the list passed in reaches AddCPItem as it is.
    /// </summary>
    public void Add(string typeName, ArrayList alListID, ref ArrayList alAddedID)
    {
      if (typeName != "SCANCH")
      {
        alAddedID = null;
      }

      try
      {
        m_xhCPXmlHandling.AddCPItem(typeName, alListID, ref alAddedID);
      }
      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);
      }

    }
    /// <summary>
    /// The GUI document's XML is reloaded into a new document, serialized to UTF-8 bytes and handed
    /// to WriteFile.
    /// </summary>
    public void SaveArchive(string sPathAndFileName)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        LoadXmlString(ref doc, m_xhCPXmlHandling.guiData.OuterXml);

        byte[] bRAWData;

        //MUST BE UTF-8
        string strTemp = doc.OuterXml;
        bRAWData = System.Text.Encoding.UTF8.GetBytes(strTemp);

        int length = bRAWData.Length;

        WriteFile(sPathAndFileName, ref bRAWData);
      }
      catch (CCustomException cce)
      {
        throw cce;
      }

      catch (Exception ex)
      {

        CCustomExceptionHandler.HandleE(ex);
      }
    }

    /// <summary>
    /// Encrypts with CEncodeDecode using the ASCII bytes of KEY and IV. Any failure inside
    /// EncryptFile is reported as HRF_PACK_DECRYPT.
    /// </summary>
    private void EncryptAndSaveXML(byte[] bUnencrypted, ref byte[] bEncrypted)
    {
      try
      {
        secure.ISecure enDe = new secure.CEncodeDecode();

        try
        {
          enDe.EncryptFile(bUnencrypted, ref bEncrypted, System.Text.Encoding.ASCII.GetBytes(KEY), System.Text.Encoding.ASCII.GetBytes(IV));
        }
        catch
        {
          CCustomException cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HRF_PACK_DECRYPT, NumberFormatInfo.InvariantInfo), GetType().ToString(), "EncryptAndSaveXML", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
          throw cce;
        }
      }
      catch (CCustomException cce)
      {
        throw cce;
      }

      catch (Exception ex)
      {

        CCustomExceptionHandler.HandleE(ex);
      }
    }

    /// <summary>
    /// Reads the file, decrypts it with the same KEY and IV used for encryption, and decodes the
    /// text before replacing guiData.
    /// </summary>
    private void DecryptAndOpenXML(string sPathAndFileName)
    {
      try
      {
        string strBuffer = string.Empty;
        byte[] cpFileBuffer, cpBuffer = null;
        
        //1. Read .xml from file
        ReadFile(sPathAndFileName, out cpFileBuffer);

        byte[] readAll;
        //2. Decrypt the file buffer
        secure.ISecure enDe = new secure.CEncodeDecode();
        enDe.DecryptFile(cpFileBuffer, ref cpBuffer, System.Text.Encoding.ASCII.GetBytes(KEY), System.Text.Encoding.ASCII.GetBytes(IV));


        Encoding encoder;
        // If the first two decrypted bytes equal BOM1 and BOM2, they are stripped and the rest is
        // decoded as UTF-16 little-endian. Otherwise the whole buffer is decoded as UTF-8. A
        // buffer shorter than two bytes fails the index check and ends in the general catch.
        if (cpBuffer[0] == BOM1 && cpBuffer[1] == BOM2)
        {
            int len = cpBuffer.Length - 2;
            readAll = new byte[len];
            ArrayCopy(cpBuffer,2,readAll,0,len);
            encoder = Encoding.Unicode;
        }
        else
        {
            readAll = cpBuffer;
            encoder = Encoding.UTF8;
        }
        strBuffer = encoder.GetString(readAll);

        // guiData is replaced in place through the ref argument, and NeedFreshCache is called only
        // after the new XML has loaded.
        LoadXmlString(ref m_xhCPXmlHandling.guiData, strBuffer);
        m_xhCPXmlHandling.NeedFreshCache();
      }
      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);
      }
    }
      
    /// <summary>
    /// remove the unexpected indexes out of array list
    /// </summary>
    public void Delete(string typeName, ArrayList listID, ArrayList listLetID)
    {
      try
      {
        m_xhCPXmlHandling.Delete(typeName, listID, listLetID);
      
      }

      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);
      }
    }

    /// <summary>
    /// Removes as many trailing characters as ENTRY_DATA contains, without checking that they
    /// match. Input shorter than ENTRY_DATA ends in HandleE, and the empty default is returned if
    /// that handler returns.
    /// </summary>
    private string GetConListTypeByEntryDataType(string sEntryDataType)
    {
      string entryDataType = string.Empty;

      try
      {
        //Remove the "_ENTRY_DATA" part
        entryDataType = sEntryDataType.Substring(0, sEntryDataType.Length - ENTRY_DATA.Length);

      }

      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);

      }

      return entryDataType;
    }

    /// <summary>
    /// Turns raw codeplug bytes into GUI text according to the conversion type. An unknown type
    /// leaves sGUIValue empty.
    /// </summary>
    protected void CvtCPToGUI(string sFieldID, string sConvType, ArrayList alCPValue, ref bool AutoCorrectReq, out string sGUIValue)
    {
      sGUIValue = string.Empty;

      try
      {
        int iValue = 0;
        long lValue = 0;
        double dValue = 0.0;

        switch (sConvType)
        {
          case STR_CVT02:  //Converted from Ascii to Char.
            // Bytes become characters until the first 0 or 255. The result is trimmed for every
            // field except RWS_PWD, so spaces in a password are kept. For example, 'A', 'B', ' ',
            // 0 gives "AB " and then "AB".
            for (int i = 0; i < alCPValue.Count; i++)
            {
              if ((byte)alCPValue[i] == 0 || (byte)alCPValue[i] == 255)
              {
                break;
              }
              char cValue = (char)(byte)alCPValue[i];
              sGUIValue += cValue.ToString(NumberFormatInfo.InvariantInfo);
            }
            if (sFieldID != "RWS_PWD")
            {
              sGUIValue = sGUIValue.Trim();
            }
            break;
          case STR_CVT10:  //CP -> GUI
          case BEACON_CVT13:  //CP -> GUI
          case BEACON_CVT14:
            lValue = 0;
            m_cdcDataConvert.CvtByteArrayToLong(alCPValue, out lValue);
            sGUIValue = lValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          // The integer is divided by 10 and shown with one decimal place. For example, 123
          // becomes "12.3".
          case BEACON_CVT11:  //GUI = CP*0.1
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);

            dValue = (double)iValue / 10;
            sGUIValue = dValue.ToString(STR_F1, NumberFormatInfo.InvariantInfo);
            break;
          // These cases scale the stored integer by a fixed factor: 10 here, 250, 500, 100 and 25
          // below. For example, a stored 4 under STR_CVT17 shows as "1000".
          case STR_CVT55:
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            iValue *= 10;
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT17:  //GUI = CP * 250
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            iValue *= 250;
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT39:  //GUI = CP * 500
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            iValue *= 500;
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          // Only the first two bytes are used, so the list must hold at least two bytes. The value
          // is then divided by 10, like BEACON_CVT11.
          case BEACON_CVT1:   //XX.X
            iValue = 0;
            ArrayList alCPValue2Byte = new ArrayList();
            alCPValue2Byte.Clear();
            alCPValue2Byte.Add(alCPValue[0]);
            alCPValue2Byte.Add(alCPValue[1]);
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue2Byte, out iValue);
            dValue = (double)iValue / 10;
            sGUIValue = dValue.ToString("F1", NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT14:  //GUI = CP * 100
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            iValue *= 100;
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT16:
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            iValue *= 25;
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT28:
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            string strAdjVal = iValue.ToString(NumberFormatInfo.InvariantInfo);
            // The numeric value is mapped to a choice by the field range checker, which may also
            // set AutoCorrectReq.
            m_cfrFldRange.CvtCPToGUIChoice(sFieldID, strAdjVal, ref AutoCorrectReq, out sGUIValue);
            break;
          case BEACON_CVT15:
            // Exactly the first five bytes are printed as decimal numbers padded to two digits and
            // joined together. For example, 1, 2, 30, 4, 15 gives "0102300415". Values of 100 or
            // more give three digits.
            for (int i = 0; i < 5; i++)
            {
              int iDAT = (byte)alCPValue[i];
              string strDAT = iDAT.ToString();
              if (iDAT < 10)
              {
                strDAT = "0" + strDAT;
              }
              sGUIValue += strDAT;

            }

            break;
          // The stored bytes are ignored, and the codeplug version held in device info is shown
          // instead.
          case BEACON_CVT16:
            string strCpVer = null;
            m_cdiDeviceInfo.GetCPVer(out strCpVer);
            sGUIValue = strCpVer;
            break;

          // Channel references are stored one higher than shown, so 1 is subtracted unless the
          // value is 0xFF. For example, 5 becomes "4", 255 stays "255" and 0 becomes "-1".
          case STR_CVT24:
            iValue = 0;
            m_cdcDataConvert.CvtByteArrayToInteger(alCPValue, out iValue);
            if (iValue != 0xFF)
            {
              iValue--;
            }
            sGUIValue = iValue.ToString(NumberFormatInfo.InvariantInfo);
            break;
          case STR_CVT45:
            byte[] bCPValue = new byte[alCPValue.Count];
            alCPValue.CopyTo(bCPValue, 0);
            sGUIValue = m_cdcDataConvert.BCHToTxt(bCPValue);
            break;
        }//End switch
      }

      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);
      }


    }

    /// <summary>
    /// Reads bit iOffset, counting from the least significant bit of each byte. For example, offset
    /// 10 reads bit 2 of byte 1 and returns 0 or 1.
    /// </summary>
    private byte GetBit(byte[] bData, int iOffset)
    {

      byte byteIndex = (byte)(iOffset / 8);
      byte bitIndex = (byte)(iOffset % 8);
      byte bValue = bData[byteIndex];

      byte bitBase = 1;

      bValue >>= bitIndex;
      bValue &= bitBase;

      return bValue;
    }

    /// <summary>
    /// Keeps only the mask's bits and then shifts them down by the count GetNumOfShiftBits returns
    /// for that mask. For example, data 0xB5 under mask 0x30 leaves 0x30 before the shift.
    /// </summary>
    private byte UnpackByte(byte bMask, byte bData)
    {      
      byte bRet = 0;
      try
      {
        bRet = (byte)(bData & bMask);
        bRet >>= GetNumOfShiftBits(bMask);
      }
      catch (CCustomException cce)
      {
        throw cce;
      }
      catch (Exception ex)
      {
        CCustomExceptionHandler.HandleE(ex);

      }
      return bRet;
    }
    #endregion Unpack
  }//End of class
}//End of namespace 

/*
 * Decodes CP byte data into GUI text, using XML field descriptions that give each field's OFFSET,
 * LENGTH, MASK and CONVERSION. UnpackGroup walks a group description and creates one GUI element
 * per group entry under the given parent. For each applicable field it calls UnpackSingleField,
 * recursing into nested _GRP nodes and advancing a running offset between entries.
 * UnpackSingleField either computes a GUIOnly value from other field nodes found in
 * m_xdUnpackPackDoc, or reads the field's own bytes through its mask and hands them to CvtCPToGUI.
 * ReadRawFile loads a whole file into a byte array, the form the other two methods take as input.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Globalization;
using custom_exception;

namespace cpservices
{
	internal partial class CBeaconApp
	{
		/// <summary>
		/// unpack single field
		/// </summary>
		/// <param name="xnField">一個field节点</param>
		/// <param name="bCPData">CP</param>
		/// <param name="AutoCorrectionReq">corrected flag</param>
		private bool UnpackSingleField(XmlNode xnField
			,byte[] bCPData
			,int iParentOffset
			,ref bool AutoCorrectionReq
			,out string sGUIValue, int iListID)
		{
			// Returns true once a GUIOnly field is handled; on the ordinary path errflag is
			// returned unchanged, so the result is false. sGUIValue starts empty, so any case
			// below that sets nothing yields an empty string.
			bool errflag = false;
			sGUIValue = string.Empty;
			try
			{
				int iOffset, iLength;
				byte SinByte=0;
				byte bMask;
				string szName, szConversion;
				// szName selects the GUIOnly case. szConversion names the conversion for
				// CvtCPToGUI and, for the QCII codes, the node whose bytes are read.
				szName = xnField.Name;
				szConversion = xnField["CONVERSION"].InnerText;

				XmlAttribute attrVisible = xnField.Attributes["visible"];
				if (attrVisible != null)
				{
					string attrVal = attrVisible.Value;
					//For GUIOnly
					if (attrVal.Equals("GUIOnly"))
					{
						XmlNode temp;
						// GUIOnly fields own no bytes: each case looks up other field nodes by
						// name anywhere in m_xdUnpackPackDoc and decodes their bytes. These reads
						// index bCPData with no bounds check, so an offset past the end surfaces
						// as an exception in the general catch below.
						switch(szName)
						{
							case "CH_ENABLED":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_ONOFF");
								// No iParentOffset is added here, so the bitmap is read from the
								// position given in the description. The whole bitmap is copied
								// and GetBit is given the list index.
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo);
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								byte[] CH_ONOFF = new byte[iLength];
								Array.Copy(bCPData, iOffset, CH_ONOFF, 0, iLength);
								SinByte = this.GetBit(CH_ONOFF, iListID);
								sGUIValue = SinByte.ToString();
								break;
							case "CH_RXFREQ":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_N");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								// N is 11 bits: the low byte plus the low three bits of the next
								// byte. Example: bytes 0x64,0x00 give N = 100.
								int CH_RX_PLL_N = ((bCPData[iOffset + 1] & 0x7) << 8) + bCPData[iOffset];

								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_A");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								// A is the low seven bits of its byte.
								int CH_RX_PLL_A = bCPData[iOffset] & 0x7f;

								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_R");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								// R is bit 0 here; the TX case below takes bit 1 of its byte
								// instead.
								int CH_RX_PLL_R = bCPData[iOffset] & 0x01;

								int iStep;
								if (CH_RX_PLL_R == 1)
									iStep = 6250;
								else
									iStep = 5000;

								// Example: N = 100, A = 10, R = 1 gives 128*6250*100 + 6250*10 =
								// 80,062,500. With the largest N (2047) and A (127) the sum is
								// about 1.64e9, still inside int range.
								int finalValue = 128 * iStep * CH_RX_PLL_N + iStep * CH_RX_PLL_A;
								string freqType;
								m_cdiDeviceInfo.GetFreqType(out freqType);
								// The device's frequency type picks a fixed adjustment of
								// 45,100,000, subtracted or added, and unlisted types get none.
								// Continuing the example, STR_136_TO_174 gives 34,962,500, shown
								// as "34.962500".
								switch(freqType)
								{
									case "STR_136_TO_174":
									case "STR_216_TO_223":
									case "STR_245_TO_247":
									{
										finalValue -= 45100000;	
										break;
									}							
										
									case "FIXED_350":
									case "STR_350_TO_351":
									case "STR_350_TO_390":
									case "STR_403_TO_447":
									case "STR_435_TO_480":
									case "STR_470_TO_512":
									case "STR_476_TO_477":
									case "FIXED_477":
									case "STR_403_TO_438":
									case "STR_435_TO_470":
									{
										finalValue += 45100000;
										break;
									}
										
									default:
										break;				
								}
								// Six decimals show every digit of the integer result after
								// dividing by 1,000,000. The invariant culture keeps the dot as
								// the separator.
								double dFinalValueMHz = (double)finalValue / 1000000;
								sGUIValue = dFinalValueMHz.ToString("F6", NumberFormatInfo.InvariantInfo);
								break;
							case "CH_TXFREQ":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_N");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								int CH_TX_PLL_N = ((bCPData[iOffset + 1] & 0x7) << 8) + bCPData[iOffset];

								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_A");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								int CH_TX_PLL_A = bCPData[iOffset] & 0x7f;

								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_R");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								int CH_TX_PLL_R = (bCPData[iOffset] & 0x02) >> 1;

								if (CH_TX_PLL_R == 1)
									iStep = 6250;
								else
									iStep = 5000;

								// TX uses the same N, A and R formula as RX but applies no
								// frequency-type adjustment.
								int iFinalValue = 128 * iStep * CH_TX_PLL_N + iStep * CH_TX_PLL_A;
								double dFinalValue = (double)iFinalValue / 1000000;
								sGUIValue = dFinalValue.ToString("F6", NumberFormatInfo.InvariantInfo);
								break;
							case "RWS_CALLSTRIPPL":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//RWS_CALLSTRIPPLS");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo);
								iLength = Int32.Parse(temp["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
								byte[] CallStrIPPL = new byte[iLength];
								Array.Copy(bCPData, iOffset, CallStrIPPL, 0, iLength);
								SinByte = this.GetBit(CallStrIPPL, iListID);
								sGUIValue = SinByte.ToString();
								break;
							case "CH_RXTPLCODE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								// The sub-tone byte is passed as a decimal string to
								// CvtCPToGUIChoice, keyed by the GUI field name. The RX code and
								// frequency cases differ only in that key.
								SinByte = bCPData[iOffset];
								string strSubToneType = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								bool bPass = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_RXTPLCODE", strSubToneType, ref bPass,out sGUIValue);
								break;
							case "CH_RXTPLFREQ":
								//Decode SubToneType
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								string strSubToneType1 = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								
								bool bPass1 = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_RXTPLFREQ", strSubToneType1, ref bPass1,out sGUIValue);
								break;

							case "CH_RXDPLCODE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								string strSubToneType2 = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								bool bPass2 = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_RXDPLCODE", strSubToneType2, ref bPass2,out sGUIValue);
								break;

							case "CH_RXSQUELCHTYPE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								// Squelch type comes from ranges of the sub-tone byte: 0 gives
								// CSQ, 1 to 42 and 128 to 130 give BEACON_CVT1, and 43 to 127 give
								// DPL. Example: 50 gives DPL, while any byte from 131 to 255
								// matches no branch and leaves sGUIValue empty.
								if (SinByte == 0)
									sGUIValue = "CSQ";
								else if (SinByte >=1 && SinByte <= 42 || SinByte >= 128 && SinByte <= 130)
								{
									sGUIValue = BEACON_CVT1; //"TPL"
								}
								else if (SinByte >=43 && SinByte <= 127)
									sGUIValue = "DPL";
								break;
							case "CH_TXTPLCODE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								string strSubToneType3 = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								bool bPass3 = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_TXTPLCODE", strSubToneType3, ref bPass3,out sGUIValue);
								break;
							case "CH_TXTPLFREQ":
								//Decode SubToneType
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								string strSubToneType4 = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								bool bPass4 = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_TXTPLFREQ", strSubToneType4, ref bPass4,out sGUIValue);
								break;
							case "CH_TXDPLCODE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								string strSubToneType5 = SinByte.ToString(NumberFormatInfo.InvariantInfo);
								bool bPass5 = true;
								m_cfrFldRange.CvtCPToGUIChoice("CH_TXDPLCODE", strSubToneType5, ref bPass5,out sGUIValue);
								break;
							case "CH_TXSQUELCHTYPE":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSUBTONE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo)+ iParentOffset;
								SinByte = bCPData[iOffset];
								// Same ranges as the RX squelch type, applied to the TX sub-tone
								// byte.
								if (SinByte == 0)
									sGUIValue = "CSQ";
								else if (SinByte >=1 && SinByte <= 42 || SinByte >= 128 && SinByte <= 130)
								{
									sGUIValue = BEACON_CVT1; //"TPL"
								}
								else if (SinByte >=43 && SinByte <= 127)
									sGUIValue = "DPL";
								break;
							case "QCII_ACODE":
							case "QCII_BCODE":
							case "QCII_CCODE":
							case "QCII_DCODE":
								// For the four QCII codes, the CONVERSION text doubles as the name
								// of the node that holds the value.
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//" + szConversion);
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
								// The value is two bytes, little-endian, scaled by 0.1. Example:
								// 0x2C,0x01 is 300, shown as "30.0".
								double dFinalValue_QChanII = (bCPData[iOffset] + (bCPData[iOffset + 1] << 8)) * 0.1;
								string sQChanIIValue = dFinalValue_QChanII.ToString("F1", NumberFormatInfo.InvariantInfo);

								bool bPass_QChanII = false;
								try
								{
									// A value with no matching choice raises CP_VALUE_NOT_FOUND,
									// which is swallowed so the field still unpacks; every other
									// error is rethrown.
									m_cfrFldRange.CvtCPToGUIChoice(szName, sQChanIIValue, ref bPass_QChanII, out sGUIValue);
								}
								catch(CCustomException e1)
								{
									if (e1.ErrorID != (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND)
										throw e1;
								}
								break;

							case "CH_RXSIGSYS":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSIGTYPE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
								bPass = true;
								// The signalling type is bits 4 and 5 of the type byte, giving 0
								// to 3. Example: 0x21 gives 2.
								iFinalValue = (bCPData[iOffset] & 0x30)>>4;
								
								string strAddToneAB;
								m_cfrFldRange.CvtCPToGUIChoice("CH_RXSIGTYPE", iFinalValue.ToString(), ref bPass, out strAddToneAB);

								// NONE is shown as it is. Any other choice gets the index joined
								// with an underscore, and MDC is spelled MDCC_. Example: choice
								// MDC with index byte 0x06 gives "MDCC_2".
								if (strAddToneAB.Equals("NONE"))
									sGUIValue = strAddToneAB;
								else
								{
									if (strAddToneAB.Equals("MDC"))
										strAddToneAB = "MDCC_";
									else
										strAddToneAB += "_";

									temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSIGINDEX");
									iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
									// The index is the low two bits of the index byte, so it runs
									// from 0 to 3.
									int iFinalValue_RXSIG = (bCPData[iOffset] & 0x03);
									sGUIValue = strAddToneAB + iFinalValue_RXSIG.ToString(NumberFormatInfo.InvariantInfo);
								}				
								break;
							case "CH_TXSIGSYS":
								temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSIGTYPE");
								iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
								bPass = true;
								// bPass and strAddToneAB are the variables declared in the RX
								// case, because all sections of a switch share one scope.
								iFinalValue = (bCPData[iOffset] & 0x30)>>4;
								
								m_cfrFldRange.CvtCPToGUIChoice("CH_TXSIGTYPE", iFinalValue.ToString(), ref bPass, out strAddToneAB);

								if (strAddToneAB.Equals("NONE"))
									sGUIValue = strAddToneAB;
								else
								{
									if (strAddToneAB.Equals("MDC"))
										strAddToneAB = "MDCC_";
									else
										strAddToneAB += "_";

									temp = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSIGINDEX");
									iOffset = Int32.Parse(temp["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
									int iFinalValue_TXSIG = (bCPData[iOffset] & 0x03);
									sGUIValue = strAddToneAB + iFinalValue_TXSIG.ToString(NumberFormatInfo.InvariantInfo);
								}				
								break;
							default:
								break;
						}
						// GUIOnly fields return here and never reach the mask path or CvtCPToGUI.
						return true;
					}//else goinng on
				}
				// Ordinary fields start here. A missing type attribute, or a missing OFFSET,
				// LENGTH or MASK child, throws, and the general catch passes that exception to
				// HandleE.
				string szType = xnField.Attributes["type"].Value;
            
				iOffset = Int32.Parse(xnField["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
				iLength = Int32.Parse(xnField["LENGTH"].InnerText, NumberFormatInfo.InvariantInfo);
				// Call and phone list fields are laid out back to back, so entry iListID sits
				// iListID lengths past the base. Example: LENGTH 16 and list ID 3 move the offset
				// by 48. UnpackGroup relies on this and does not advance its own offset for CALL
				// and PHONE groups.
				switch (xnField.Name)
				{
					case "RWS_PHNNUMBER":
					case "RWS_PHNALIAS":
					case "RWS_CALLNUMBER":
					case "RWS_CALLALIAS":
						iOffset += iLength * iListID;
						break;
					default:
						break;
				}
				// MASK holds a hex string, parsed into one byte that is applied to each byte read.
				m_cdcDataConvert.CvtHexstringToByte(xnField["MASK"].InnerText, out bMask);

				sGUIValue = string.Empty;
				ArrayList alGUIValue = new ArrayList();
				alGUIValue.Clear();
				switch(szType)
				{
					case "byte":
						// The whole span must fit inside the data, or error 1046 is raised before
						// any byte is read.
						if(iOffset + iLength > bCPData.Length)
						{
							CCustomException e1 = CCustomExceptionHandler.CreateException(1046,
								this.GetType().ToString(),FTN_UNPK_SNGLE_FIELD,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw e1;
						}
						// Each byte of the span is masked separately and added to alGUIValue in
						// order.
						for(int i = iOffset; i < iOffset + iLength; i++)
						{
							SinByte = UnpackByte(bMask,bCPData[i]);
							alGUIValue.Add(SinByte);
						}
						break;
					case "bit":
						// The byte must lie inside the data, or error 1046 is raised.
						if(iOffset >= bCPData.Length)
						{
							CCustomException e1 = CCustomExceptionHandler.CreateException(1046,
								this.GetType().ToString(),FTN_UNPK_SNGLE_FIELD,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw e1;
						}
						SinByte = UnpackByte(bMask,bCPData[iOffset]);
						alGUIValue.Add(SinByte);
						break;
					// Any type other than byte or bit raises error 1037.
					default:
						CCustomException e2 = CCustomExceptionHandler.CreateException(1037,
							this.GetType().ToString(),FTN_UNPK_SNGLE_FIELD,Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw e2;
				}
            
				// CvtCPToGUI turns the masked bytes into the GUI string according to szConversion;
				// AutoCorrectionReq is passed through by reference.
				CvtCPToGUI(szName,szConversion,alGUIValue,ref AutoCorrectionReq,out sGUIValue);
			}
			catch (CCustomException e)
			{
				// Custom exceptions reach the caller as they are.
				throw e;
			}
			catch (Exception e)
			{
				// Other exceptions go to HandleE; if it returns, the method returns errflag.
				CCustomExceptionHandler.HandleE(e);
			}
			return errflag;
		}

		/// <summary>
		/// 创建unpack出来的Group机构
		/// </summary>
		/// <param name="xnGroupRoot">Group所在节点</param>
		/// <param name="bCPData">CP数据</param>
		/// <param name="iParentOffset">parent offset</param>
		/// <param name="xnParent">parent node</param>
		public void UnpackGroup(XmlNode xnGroupRoot
			,byte[] bCPData
			,int iParentOffset
			,XmlNode xnParent, int iGroupItemNum)
		{
			// Builds one GUI element per group entry, named after xnParent without _GRP, and fills
			// it from the fields of the slot template. The element is appended to xnParent unless
			// one of its fields marks it invalid. All GUI nodes are created in xnParent's
			// document.
			XmlDocument xdGUIDoc = xnParent.OwnerDocument;

			XmlNodeList GroupLocations = xnGroupRoot.SelectNodes("LOCATION");
			// LocateFieldByCPVerSize chooses which of the LOCATION nodes applies; its OFFSET plus
			// iParentOffset is the start of entry 0.
			XmlNode GroupLocation = LocateFieldByCPVerSize(GroupLocations);

			int iOffset = Int32.Parse(GroupLocation["OFFSET"].InnerText, NumberFormatInfo.InvariantInfo) + iParentOffset;
			int iGUIParentListID = Int32.Parse(xnParent.Attributes[LISTID].InnerText);
			// The template is the group's child named after the group without _GRP. For example,
			// SCANCH_GRP holds SCANCH, whose children describe the fields of one entry.
			string slotelement = xnGroupRoot.Name.Substring(0, xnGroupRoot.Name.Length-"_GRP".Length);
			XmlNode slotelementNode = xnGroupRoot[slotelement];
			XmlNodeList SlotItem = slotelementNode.ChildNodes;
			bool bPass = true;
			string sAttrValue;
			// iTempOffset is the base of the current entry. It moves by GetUnpackStep after each
			// entry, except in CALL and PHONE groups.
			int iTempOffset = iOffset;
			int iGroupItemEntry;

			for(iGroupItemEntry = 0; iGroupItemEntry < iGroupItemNum; iGroupItemEntry++)
			{
				string groupNodeName = xnParent.Name.Substring(0, xnParent.Name.Length-"_GRP".Length);
				XmlNode slotgrpNode = xdGUIDoc.CreateNode(XmlNodeType.Element, 
					groupNodeName,
					string.Empty);
				AddUnpackApplAttr(ref xdGUIDoc, ref slotgrpNode, iGroupItemEntry);

				XmlAttribute attrListID = xdGUIDoc.CreateAttribute(LISTID);
				// Entries under SCANCH_GRP all keep the parent's list ID and are told apart by
				// LISTLETID. Entries of other groups are numbered from 0.
				if(xnParent.Name.Equals("SCANCH_GRP"))
				{
					attrListID.Value = iGUIParentListID.ToString();
				}
				else
				{
					attrListID.Value = iGroupItemEntry.ToString();
				}
				slotgrpNode.Attributes.Append(attrListID);

				if (slotelement.Equals("SCANCH"))
				{
					XmlAttribute slotLetIdAtt = xdGUIDoc.CreateAttribute(LISTLETID);
					slotLetIdAtt.Value = iGroupItemEntry.ToString();
					slotgrpNode.Attributes.Append(slotLetIdAtt);
				}

				// Add a flag to indicate whether all children have been added.
				// If at least one child has been left out due to invalid values,
				// then this group node will not be appended to GUI document.
				//
				bool GroupNodeValid = true;
			
				foreach ( XmlNode iDNode in SlotItem )
				{
					// Fields that are not applicable for the CP version and EEPROM attributes are
					// skipped; iEEPROM is null when the EEPROM attribute is absent.
					string iCPVer = iDNode.Attributes[BEACON_CVT16].Value;
					string iEEPROM = (iDNode.Attributes["EEPROM"] == null) ? null : iDNode.Attributes["EEPROM"].Value;

					if (!ApplicableCheck(iCPVer, iEEPROM))
					{
						continue;
					}

					if (iDNode.Name.IndexOf("_GRP").Equals(-1))
					{
						XmlAttribute attrVisible = iDNode.Attributes["visible"];
						// Fields marked visible="no" are not unpacked at all.
						if (attrVisible != null && attrVisible.Value.Equals("no"))
						{
							continue;
						}

						// The entry index is passed as the list ID. bPass serves as the correction
						// flag for every field in this call.
						UnpackSingleField(iDNode, bCPData, iTempOffset, ref bPass, out sAttrValue, iGroupItemEntry);

						//Cannot allow CallName or CallNumber to be null for valid Call entries.
						//Within a program file, both the name and number of a valid call entry will be
						//written to CP as empty values on memory clear. Therefore, if one of them is
						//empty, both should be.
						//
						if ((iDNode.Name == "RWS_CALLNUMBER") || (iDNode.Name == "RWS_PHNNUMBER")) {
							// An empty number drops the whole entry. Break leaves the field loop,
							// but the offset below still advances.
							if (sAttrValue == string.Empty) {
								GroupNodeValid = false;
								break;
							}
						}

						if (iDNode.Name == "RWS_SLSCANCH") {
							// A scan channel value of -1 likewise drops the entry.
							if (sAttrValue == "-1") {
								GroupNodeValid = false;
								break;
							}
						}

						int listID = 0;
						int letID = -1;

						XmlNode CfgItem = xdGUIDoc.CreateNode(XmlNodeType.Element,
							iDNode.Name,
							string.Empty);

						AddUnpackApplAttr(ref xdGUIDoc, ref CfgItem, iGroupItemEntry);
						
						XmlAttribute attrItemListID = xdGUIDoc.CreateAttribute(LISTID);
						// Field list IDs follow the same rule as the entry node, but here the test
						// is on the template name rather than the parent name.
						if (slotelement.Equals("SCANCH"))
						{
							attrItemListID.Value = iGUIParentListID.ToString();
							listID = iGUIParentListID;
						}
						else
						{
							attrItemListID.Value = iGroupItemEntry.ToString();
							listID = iGroupItemEntry;
						}
						CfgItem.Attributes.Append(attrItemListID);

						if (slotelement.Equals("SCANCH"))
						{
							XmlAttribute attrListLetID = xdGUIDoc.CreateAttribute(LISTLETID);
							attrListLetID.Value = iGroupItemEntry.ToString();
							CfgItem.Attributes.Append(attrListLetID);
							letID = iGroupItemEntry;
						}

						CfgItem.InnerText = sAttrValue;

						// The three channel-reference fields skip range validation. Any other
						// value that fails ValidateRange is replaced through GetDefault, so the
						// entry is kept with a default value rather than dropped.
						if(!iDNode.Name.Equals("RWS_SLPRIOCH") && !iDNode.Name.Equals("RWS_SLSCANCH") && !iDNode.Name.Equals("RWS_PRIMECH")) {
							bool params_check_result = m_xhCPXmlHandling.ValidateRange(iDNode.Name, sAttrValue, listID, letID, null);

							//Invalid entry. Defaulted.
							if (!params_check_result) {
								m_xhCPXmlHandling.GetDefault(ref CfgItem);
							}
						}

						slotgrpNode.AppendChild(CfgItem);

					}
					else
					{
						//For channel soft key items
						XmlNode item = xdGUIDoc.CreateNode(XmlNodeType.Element, iDNode.Name, string.Empty);
						// A nested _GRP node becomes an element tagged with the entry index and is
						// attached before the recursion. The recursive call fills it with its own
						// entries, counted by GetGroupItemNum, starting from this entry's offset.
						XmlAttribute itemListID = xdGUIDoc.CreateAttribute(LISTID);
						itemListID.Value = iGroupItemEntry.ToString();
						item.Attributes.Append(itemListID);
						slotgrpNode.AppendChild(item);
					
						int iItemEntryNum = GetGroupItemNum(iDNode.Name,iGroupItemEntry);
						UnpackGroup(iDNode,bCPData,iTempOffset,item,iItemEntryNum);
					}

				}
				// Entries marked invalid are built but never attached.
				if (GroupNodeValid) {
					xnParent.AppendChild(slotgrpNode);
				}
                
				// CALL and PHONE fields find their own position by list ID in UnpackSingleField,
				// so the base offset stays fixed for these groups.
				if(slotelement.Equals("CALL") || slotelement.Equals("PHONE"))
				{
					continue;
				}

				// GetUnpackStep, given the group name and entry index, supplies the distance to
				// the next entry.
				int iOffsetStep = GetUnpackStep(xnGroupRoot.Name,iGroupItemEntry);
				iTempOffset += iOffsetStep;
			}
		}

		/// <summary>
		/// 读取文件函数
		/// </summary>
		/// <param name="sPathAndFileName">文件名(带路径)</param>
		/// <param name="ByteXML">byte数组</param>
		public void ReadRawFile(string sPathAndFileName, out byte[] ByteXML)
		{
			// Reads the whole file into a new array sized to the file length. FileShare.ReadWrite
			// lets other handles keep the file open for reading or writing while it is read.
			ByteXML = null;

			FileStream fs = null;
			FileInfo fi = null;
			fi = new FileInfo(sPathAndFileName);
            
			fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			
			Int64 iFileSize = fi.Length;
			
			ByteXML = new byte[iFileSize];
			// The length is converted to int, and Convert.ToInt32 throws OverflowException above
			// int.MaxValue. The file is read with a single Read call.
			fs.Read(ByteXML, 0, Convert.ToInt32(iFileSize, NumberFormatInfo.InvariantInfo));
			fs.Close();
		}
	}
}

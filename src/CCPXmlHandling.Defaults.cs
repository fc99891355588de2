/*
 * Builds the choice lists ("RANGE" children of range XML documents) and default values for
 * configuration fields, using the records currently held in the GUI data. GetDefault picks a
 * field's default. It delegates alias fields to GetMinAlias, bandwidth to GetDynamicRange, and
 * anything it does not list to fldRangeObj. GetDynamicRange and GetItmTypeDynRange fill a range
 * document with one element per selectable record, giving each element a "CP" attribute and
 * sometimes a "Default" attribute. addAliasRange builds a choice range from the fixed range of a
 * type field plus alias texts taken from nodeCache. Custom exceptions are rethrown, null
 * dereferences become exception 1042, and other exceptions go to CCustomExceptionHandler.HandleE.
 */
using System;
using System.Collections;
using System.Xml;
using System.Globalization;
using CommunicationController;
using custom_exception;
using secure;


namespace cpservices
{
	internal partial class CCPXmlHandling 
	{
		#region Alias Specific
		
		/// <summary>
		/// Turns the item's RANGE into a "choice" range and appends entries to it without clearing
		/// what is already there. Each element child of the fixed range for sTypeFld becomes either
		/// one copied marker entry or one ALIAS entry per non-empty alias text.
		/// </summary>
		private void addAliasRange(string sTypeFld, ref XmlDocument xdItemRange)
		{
			try
			{
				XmlNode	xnRange = xdItemRange.DocumentElement.SelectSingleNode("RANGE");
				// A missing RANGE element or "type" attribute throws NullReferenceException here,
				// which the catch below turns into exception 1042.
				xnRange.Attributes["type"].Value = "choice";

				string			sFieldNm;
				XmlDocument		xdFldRange;
				fldRangeObj.GetFixedRange(sTypeFld, out sFieldNm, out xdFldRange);
				XmlNode			xnFldRange = xdFldRange.DocumentElement.SelectSingleNode("RANGE");
                for (int i = 0; i < xnFldRange.ChildNodes.Count; i++)
				{
					XmlNode		xnChild = xnFldRange.ChildNodes[i];

					// Text, comment and whitespace children are skipped, so only element children
					// of the fixed range produce entries.
					if (xnChild.NodeType.Equals(XmlNodeType.Element))
					{
						string		sTypeID = xnChild.Name;

						// These three marker entries keep their own element name and copy their CP
						// from the fixed range instead of expanding into aliases.
						if (sTypeID.Equals("NONE") || sTypeID.Equals("SELECTED") || sTypeID.Equals("LASTACTIVECH"))
						{
							XmlNode xnFldNode = xdItemRange.CreateNode(XmlNodeType.Element, sTypeID, string.Empty);
							((XmlElement)xnFldNode).SetAttribute("TypeID", sTypeID);
							((XmlElement)xnFldNode).SetAttribute("CP", xnChild.Attributes["CP"].Value);
							xnRange.AppendChild(xnFldNode);
						}
						else
						{
							bool	blListLetID;
							string	strXMLTag;
							// GetAliasField gives the node-cache tag holding the aliases for this
							// type and tells whether each alias record is keyed by its LISTLETID
							// attribute or its LISTID attribute.
							GetAliasField(sTypeID, out strXMLTag, out blListLetID);
							XmlNodeArrayList	xnFldList = nodeCache.GetNodeList(strXMLTag);
							for (int j = 0; j < xnFldList.Count; j++)
							{
								XmlNode	xnChild1 = xnFldList[j];
								string	strAlias = xnChild1.InnerText;
								string	sListID;
                                if (blListLetID)  sListID = xnChild1.Attributes[LISTLETID].Value;
								else sListID = xnChild1.Attributes[LISTID].Value;
								// Empty aliases are skipped, so the CP values in the range can
								// have gaps; the CP is the record's list or listlet ID, not its
								// position.
								if (!strAlias.Equals(string.Empty))
								{
									XmlNode xnFldNode = xdItemRange.CreateNode(XmlNodeType.Element, "ALIAS", string.Empty);
									((XmlElement)xnFldNode).SetAttribute("TypeID",sTypeID);
                                    ((XmlElement)xnFldNode).SetAttribute("CP", sListID);
									xnFldNode.InnerText = strAlias;
									xnRange.AppendChild(xnFldNode);
								}
							}
						}
					}
				}
			}
			catch(CCustomException e)
			{
				// Custom exceptions pass through unchanged; a null dereference (missing range,
				// attribute or cache list) is reported as 1042 with this method's name.
				throw e;
			}
			catch(NullReferenceException)
			{
				CCustomException e = CCustomExceptionHandler.CreateException(1042,this.GetType().ToString(),"addAliasRange",Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				throw e;
			}
			catch(System.Exception e)
			{
				// Entries appended before the failure stay in xdItemRange.
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Returns the prefix followed by the smallest positive number not yet used by a record of
		/// the matching type. Example: existing aliases CALL1, CALL4 and CALL2 give CALL1 matches
		/// so 2, rescan, CALL2 matches so 3, rescan with no match, result CALL3.
		/// </summary>
		string GetMinAlias(string sFieldID)
		{
			string		sPrefix = "";
			string		sSubPre = "";
			string		sNode = "";

			// An ID not listed here leaves the record type, prefix and alias tag all empty.
			switch(sFieldID)
			{
				case "RWS_CALLALIAS":
					sSubPre = "CALL";
					sPrefix = "CALL";
					sNode = "RWS_CALLALIAS";
					break;
				case "RWS_PHNALIAS":
					sSubPre = "PHONE";
					sPrefix = "PHONE";
					sNode = "RWS_PHNALIAS";
					break;
				case "CH_ALIAS":
					sSubPre = "CHANNEL";
					sPrefix = "CHANNEL";
					sNode = "CH_ALIAS";
					break;
				case "MDC_ALIAS":
					// The record type and the alias prefix differ here: MDC_SYS records are
					// numbered as MDC1, MDC2 and so on.
					sSubPre = "MDC_SYS";
					sPrefix = "MDC";
					sNode = "MDC_ALIAS";
					break;
				case "DTMF_ALIAS":
					sSubPre = "DTMF_SYS";
					sPrefix = "DTMF";
					sNode = "DTMF_ALIAS";
					break;
				case "QCII_ALIAS":
					sSubPre = "QCII_SYS";
					sPrefix = "QCII";
					sNode = "QCII_ALIAS";
					break;
				case "PHONE_ALIAS":
					sSubPre = "PHONE_SYS";
					sPrefix = "PHONE";
					sNode = "PHONE_ALIAS";
					break;
				case "DTMFC_CALLALIAS":
					sSubPre = "DTMF_CALL";
					sPrefix = "CALL";
					sNode = "DTMFC_CALLALIAS";
					break;

				case "MDCC_CALLALIAS":
					sSubPre = "MDC_CALL";
					sPrefix = "CALL";
					sNode = "MDCC_CALLALIAS";
					break;
			}

			XmlDocument xdCall;
			// All records of the chosen type are fetched; the loop below reads the children of the
			// returned document element.
			GetMatchingNodes(sSubPre, -1, -1, out xdCall);
			XmlNodeList xwtNodeList = xdCall.DocumentElement.ChildNodes;
			int iMinAliasIndex = 1;
			int iPrefixLen = sPrefix.Length;
			int iIndex;
			bool bRescan = true;
			
			while (bRescan)
			{
				bRescan = false;
				foreach (XmlNode xwtNode in xwtNodeList)
				{
					// A record without the alias child makes SelectSingleNode return null and this
					// line throws; GetMinAlias has no catch of its own.
					string sTmp = xwtNode.SelectSingleNode(sNode).InnerText;
					// Only texts starting with the prefix count. With prefix CALL, "CALL01" parses
					// to 1 and so occupies 1, while "CALL" alone leaves an empty suffix and is
					// skipped by the parse failure.
					if (sTmp.IndexOf(sPrefix) == 0)
					{
						string sNum = sTmp.Substring(iPrefixLen,sTmp.Length -iPrefixLen );
						try
						{
							iIndex = Int32.Parse(sNum);
						}
						catch
						{
							// A non-numeric suffix such as "CALLX" is ignored rather than treated
							// as a used number.
							continue;
						}
						// Records are not assumed to be in order, so after each hit the scan
						// restarts from the first record, because an earlier record may hold the
						// new candidate; the cost grows with the square of the record count in the
						// worst case.
						if (iMinAliasIndex == iIndex)
						{
							iMinAliasIndex++ ;
							bRescan = true;
							break;
						}
					}
				}
			}
			return sPrefix + iMinAliasIndex.ToString();
		}
		#endregion

		#region GetDefault
		/// <summary>
		/// Overwrites the field node's text with a default chosen by the node's element name; the
		/// caller's node is changed in place.
		/// </summary>
		public void GetDefault(ref XmlNode xnFieldNode)
		{
		string strFldID = xnFieldNode.Name;	

			switch(strFldID)
			{
				case "RWS_CALLALIAS":
				case "RWS_PHNALIAS":
				case "CH_ALIAS":
				case "MDC_ALIAS":
				case "DTMF_ALIAS":
				case "QCII_ALIAS":
				case "PHONE_ALIAS":
                case "DTMFC_CALLALIAS":
				case "MDCC_CALLALIAS":
					// Alias fields get the next free numbered alias, so two records added in turn
					// get different names once the first is stored.
					xnFieldNode.InnerText = GetMinAlias(strFldID);
					break;
				case "RWS_SLSCANCH":
					xnFieldNode.InnerText = "0";
					break;
				case "RWS_SLPRIOCH":
					xnFieldNode.InnerText = "0";
					break;
				case "RWS_PRIMECH":
					xnFieldNode.InnerText = "SELECTED";
					break;
				case "CH_RXSIGSYS":
				case "CH_TXSIGSYS":
					xnFieldNode.InnerText = "NONE";
					break;
				case "CH_PHONESYS":
					xnFieldNode.InnerText = "0";
					break;
				case "CH_BANDWIDTH":
					// Passing a null document makes GetDynamicRange load the fixed range itself
					// and rebuild it from the bandwidth bit mask.
					XmlDocument		xnTempDoc = null;
					this.GetDynamicRange(strFldID,0,0,ref xnTempDoc,null);
					// Reads the name of the first child of the document element's first child, so
					// the default is the first supported bandwidth. Example: mask 2 gives
					// STR_12PT5.
					xnFieldNode.InnerText = xnTempDoc.DocumentElement.FirstChild.FirstChild.Name;
					break;
				case "QCII_ACODE":
				case "QCII_BCODE":
				case "QCII_CCODE":
				case "QCII_DCODE":
                    // The four QCII code fields default to empty text.
                    xnFieldNode.InnerText = string.Empty;
                    break;
				default:
					// Every field not listed above takes the default from fldRangeObj.
					this.fldRangeObj.GetDefault(ref xnFieldNode);
					break;
			}
		}
		#endregion

		#region GetDynamicRange
		/// <summary>
		/// Fills xnFieldRange with choice entries for sTagName, built from the current GUI data.
		/// iListID is read only for RWS_SLMAXCH.
		/// </summary>
		void GetDynamicRange(string sTagName, int iListID, int iListLetID, ref XmlDocument xnFieldRange, System.Collections.ArrayList alDelItems)
		{
			try
			{
				string strXMLTag;
				// With a non-null document the caller's range is changed in place. Most tags
				// append to its existing RANGE children; only the scan-list and bandwidth cases
				// clear them first.
				if (xnFieldRange == null)
					fldRangeObj.GetFixedRange(sTagName,out strXMLTag, out xnFieldRange);

				switch (sTagName)
				{
					#region RWS_SLMAXCH
					case "RWS_SLMAXCH" :
						XmlNode xnSLMaxCh = null;
						// 0, 1 and 2 select the maximum-quantity node of scan lists 1 to 3. Any
						// other value leaves xnSLMaxCh null, so the next lines end in exception
						// 1042.
						switch (iListID)
						{
							case 0 :
								GetPtrToSpecificNode("MD_SL1MAXMEMQTY", 0, -1, out xnSLMaxCh);
								break;
							case 1 :
								GetPtrToSpecificNode("MD_SL2MAXMEMQTY", 0, -1, out xnSLMaxCh);
								break;
							case 2 :
								GetPtrToSpecificNode("MD_SL3MAXMEMQTY", 0, -1, out xnSLMaxCh);
								break;
							default:
								break;
						}

						// "//Max" takes the first Max element anywhere in the document and copies
						// the quantity into it as text.
						XmlNode xnTmp = xnFieldRange.SelectSingleNode("//Max");
						xnTmp.InnerText = xnSLMaxCh.InnerText;
						break;
					#endregion
					#region RWS_SCANLIST
					case "RWS_SCANLIST" :
					{
						XmlNode			xnScanLstQty;
						int				iSCLstIndex;
						int				iItem;

						GetPtrToSpecificNode("MD_SCANLISTQTY", 0, -1, out xnScanLstQty);
						// A non-numeric quantity throws FormatException, which goes to HandleE.
						iSCLstIndex	= int.Parse(xnScanLstQty.InnerText);

						XmlNode xnSCRange = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");

						// Remove previous items
						while (xnSCRange.ChildNodes.Count > 0) {
							xnSCRange.RemoveChild(xnSCRange.FirstChild);
						}

						// Entries are SCANLIST1..SCANLISTn with CP 0..n-1, followed by NA with CP
						// n. Example: quantity 3 gives SCANLIST1(0), SCANLIST2(1), SCANLIST3(2),
						// NA(3).
						for (int scli = 0; scli < iSCLstIndex; scli++)
						{
							iItem = scli+1;
							XmlNode xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "SCANLIST"+ iItem, string.Empty);

							XmlNode xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");

							XmlAttribute		xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + scli;
								
							xnFldNode.Attributes.Append(xnAttr);
							xnParentNode.AppendChild(xnFldNode);
						}

						XmlNode		xnNA = xnFieldRange.CreateNode(XmlNodeType.Element, "NA", string.Empty);
						XmlNode		xnParentNode1 = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");

						XmlAttribute	xnAttr1 = xnFieldRange.CreateAttribute("CP");
						xnAttr1.InnerText = "" + iSCLstIndex;
								
						xnNA.Attributes.Append(xnAttr1);
						xnParentNode1.AppendChild(xnNA);

						break;
					}
					#endregion
					#region RWS_PRIMECH, RWS_SLSCANCH, RWS_SLPRIOCH
					case "RWS_PRIMECH" :
					case "RWS_SLSCANCH" :
					case "RWS_SLPRIOCH" :
					{
						// The starting CP depends on the tag. RWS_PRIMECH first adds SELECTED
						// without a CP and starts channels at 1. RWS_SLPRIOCH first adds ID_255
						// with CP 0 and starts channels at 1. RWS_SLSCANCH starts channels at 0.
						int		iCPVal = 0;
						XmlDocument		xnGuiDataChNode;
						
						if (sTagName.Equals("RWS_PRIMECH"))
						{
							XmlNode	xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "SELECTED", string.Empty);
							XmlNode	xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							xnParentNode.AppendChild(xnFldNode);
							iCPVal = 1;
						}
						if (sTagName.Equals("RWS_SLPRIOCH"))
						{
							XmlNode	xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ID_" + Convert.ToString(255), string.Empty);
							XmlNode	xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							XmlAttribute	xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + iCPVal;
							xnFldNode.Attributes.Append(xnAttr);
							xnParentNode.AppendChild(xnFldNode);
							iCPVal = 1;
						}



						this.GetMatchingNodes("CHANNEL", -1, -1, out xnGuiDataChNode);
						bool isFirst = true;
						foreach (XmlNode xnNode in xnGuiDataChNode.DocumentElement.ChildNodes)
						{

							// Only the primary-channel range leaves out channels whose CH_ENABLED
							// is "0"; scan and priority ranges list every channel.
							if (sTagName.Equals("RWS_PRIMECH"))
							{
								XmlNode xnEnabled = xnNode.SelectSingleNode("CH_ENABLED");
								if (xnEnabled.InnerText.Equals("0"))
									continue;
							}
							string	strIndex = xnNode.Attributes[LISTID].Value;
							XmlNode	xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ID_" + strIndex, string.Empty);
							XmlNode	xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							XmlAttribute	xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + iCPVal;
							xnFldNode.Attributes.Append(xnAttr);
							// Default="true" goes on the first channel entry added, not on the
							// SELECTED or ID_255 entry placed before it.
							if (isFirst == true)
							{
								XmlAttribute xnDefAttr = xnFieldRange.CreateAttribute("Default");
								xnDefAttr.InnerText = "true";
								xnFldNode.Attributes.Append(xnDefAttr);
								isFirst = false;
							}
							xnFldNode.Attributes.Append(xnAttr);
							xnParentNode.AppendChild(xnFldNode);

							// CP counts added entries, while the element name carries the list ID.
							// Example: for RWS_SLSCANCH, channels with list IDs 0, 2 and 5 become
							// ID_0(0), ID_2(1), ID_5(2).
							iCPVal ++;
						}
						break;
					}
					#endregion
					#region DTMFC_SYSTEM
					// Lists only DTMF systems whose DTMF_ENABLE is not "0", with consecutive CP
					// values from 0; the first one listed is the default.
					case "DTMFC_SYSTEM" :
						{
		
						int		iCPVal = 0;

						XmlDocument xnGuiDataSysNode;
						
						
						this.GetMatchingNodes("DTMF_SYS", -1, -1, out xnGuiDataSysNode);
						bool isFirst = true;
						foreach (XmlNode xnNode in xnGuiDataSysNode.DocumentElement.ChildNodes)
						{
							XmlNode xnEnabled = xnNode.SelectSingleNode("DTMF_ENABLE");
							
							if (xnEnabled.InnerText.Equals("0"))
								continue;
							
							string	strIndex = xnNode.Attributes[LISTID].Value;
							XmlNode	xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ID_" + strIndex, string.Empty);
							XmlNode	xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							XmlAttribute	xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + iCPVal;
							xnFldNode.Attributes.Append(xnAttr);
							if (isFirst == true)
							{
								XmlAttribute xnDefAttr = xnFieldRange.CreateAttribute("Default");
								xnDefAttr.InnerText = "true";
								xnFldNode.Attributes.Append(xnDefAttr);
								isFirst = false;
							}
							xnFldNode.Attributes.Append(xnAttr);
							xnParentNode.AppendChild(xnFldNode);
							iCPVal ++;
						}
						
						break;
					}
						
					#endregion
					#region CH_RXSIGSYS, CH_TXSIGSYS
					case "CH_RXSIGSYS":
					case "CH_TXSIGSYS":
						{
							// NONE gets CP 0 and is the default. The counter is not advanced, so
							// the first DTMF entry also gets CP 0.
							int		iCPVal = 0;

							XmlNode		xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "NONE", string.Empty);
							XmlNode		xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							XmlAttribute	xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + iCPVal;
							xnFldNode.Attributes.Append(xnAttr);
							XmlAttribute	xnAttr1 = xnFieldRange.CreateAttribute("Default");
							xnAttr1.InnerText = "true";
							xnParentNode.AppendChild(xnFldNode);
							xnFldNode.Attributes.Append(xnAttr1);

						
							XmlDocument xnGuiDataSysNode;
						
						
							this.GetMatchingNodes("DTMF_SYS", -1, -1, out xnGuiDataSysNode);
							foreach (XmlNode xnNode in xnGuiDataSysNode.DocumentElement.ChildNodes)
							{
								XmlNode xnEnabled = xnNode.SelectSingleNode("DTMF_ENABLE");
							
								
								if (xnEnabled.InnerText.Equals("0"))
									continue;
								
								string	strIndex = xnNode.Attributes[LISTID].Value;
								xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "DTMF_" + strIndex, string.Empty);
								xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
								xnAttr = xnFieldRange.CreateAttribute("CP");
								xnAttr.InnerText = "" + iCPVal;
								xnFldNode.Attributes.Append(xnAttr);
								xnParentNode.AppendChild(xnFldNode);

								iCPVal ++;
							}

							// Each system group restarts CP at 0, so a CP is unique only within
							// its name prefix. Example: enabled DTMF systems 0 and 3 plus MDC
							// system 1 give NONE(0), DTMF_0(0), DTMF_3(1), MDCC_1(0).
							iCPVal = 0;
							this.GetMatchingNodes("MDC_SYS", -1, -1, out xnGuiDataSysNode);
							foreach (XmlNode xnNode in xnGuiDataSysNode.DocumentElement.ChildNodes)
							{
								XmlNode xnEnabled = xnNode.SelectSingleNode("MDC_ENABLE");

								
								if (xnEnabled.InnerText.Equals("0"))
									continue;
								
								string	strIndex = xnNode.Attributes[LISTID].Value;
								xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "MDCC_" + strIndex, string.Empty);
								xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
								xnAttr = xnFieldRange.CreateAttribute("CP");
								xnAttr.InnerText = "" + iCPVal;
								xnFldNode.Attributes.Append(xnAttr);
								xnParentNode.AppendChild(xnFldNode);

								iCPVal ++;
							}

							// The transmit range stops here and never gets QCII entries; only the
							// receive range goes on to add them.
							if (sTagName == "CH_TXSIGSYS")
								return;

							iCPVal = 0;
							this.GetMatchingNodes("QCII_SYS", -1, -1, out xnGuiDataSysNode);
							foreach (XmlNode xnNode in xnGuiDataSysNode.DocumentElement.ChildNodes)
							{
								XmlNode xnEnabled = xnNode.SelectSingleNode("QCII_ENABLE");

								if (xnEnabled.InnerText.Equals("0"))
									continue;
								
								string	strIndex = xnNode.Attributes[LISTID].Value;
								xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "QCII_" + strIndex, string.Empty);
								xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
								xnAttr = xnFieldRange.CreateAttribute("CP");
								xnAttr.InnerText = "" + iCPVal;
								xnFldNode.Attributes.Append(xnAttr);
								xnParentNode.AppendChild(xnFldNode);

								iCPVal ++;
							}
							break;
						}
					#endregion
					#region CH_PHONESYS
					case "CH_PHONESYS" :
					{
						int				iCPVal = 0;
						XmlDocument		xnGuiDataSysNode;

						// A fixed ID_0 entry with CP 0 and no default comes first. Each enabled
						// phone system with list ID k then becomes ID_(k+1) with CP k+1. Example:
						// enabled systems 0 and 2 give ID_0(0), ID_1(1, default), ID_3(3).
						XmlNode xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ID_" + iCPVal, string.Empty);
						XmlNode xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
						XmlAttribute xnAttr = xnFieldRange.CreateAttribute("CP");
						xnAttr.InnerText = "" + iCPVal;
						xnFldNode.Attributes.Append(xnAttr);
						xnParentNode.AppendChild(xnFldNode);

						this.GetMatchingNodes("PHONE_SYS", -1, -1, out xnGuiDataSysNode);
						bool isFirst = true;
						foreach (XmlNode xnNode in xnGuiDataSysNode.DocumentElement.ChildNodes)
						{
							XmlNode xnEnabled = xnNode.SelectSingleNode("PHONE_ENABLE");
							
							if (xnEnabled.InnerText.Equals("0"))
								continue;
							
							string	strIndex = xnNode.Attributes[LISTID].Value;
							int index = int.Parse(strIndex) + 1;
							xnFldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "ID_" + index, string.Empty);
							xnParentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							xnAttr = xnFieldRange.CreateAttribute("CP");
							xnAttr.InnerText = "" + index;
							xnFldNode.Attributes.Append(xnAttr);
							if (isFirst == true)
							{
								XmlAttribute xnDefAttr = xnFieldRange.CreateAttribute("Default");
								xnDefAttr.InnerText = "true";
								xnFldNode.Attributes.Append(xnDefAttr);
								isFirst = false;
							}
							xnFldNode.Attributes.Append(xnAttr);
							xnParentNode.AppendChild(xnFldNode);

							iCPVal ++;
						}
						break;
					}
					#endregion
					#region CH_BANDWIDTH
					case "CH_BANDWIDTH":
						{
							int index = 0;
							XmlNode parentNode = xnFieldRange.DocumentElement.SelectSingleNode("RANGE");
							// Old entries are removed so the range reflects only the current bit
							// mask.
							while(parentNode.ChildNodes.Count > 0)
							{
								parentNode.RemoveChild(parentNode.ChildNodes[0]);
							}
							XmlNode widthNode;
							GetPtrToSpecificNode("MD_FIXCHBANDWIDTH", 0, -1, out widthNode);
							// The CP values do not follow bit order: bit 0 gives CP 0, bit 1 gives
							// CP 1, bit 2 gives CP 3 and bit 3 gives CP 2. Example: mask 10
							// (binary 1010) gives STR_12PT5(1) then STR_25(2).
							int val = Int32.Parse(widthNode.InnerText);

							// Check bit 0 to see whether 6.25KHZ is supported
							index = val & 1;
							if(index == 1)
							{
								XmlNode fldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "STR_6PT25", string.Empty);
								XmlAttribute attr = xnFieldRange.CreateAttribute("CP");
								attr.InnerText = "0";
								fldNode.Attributes.Append(attr);
								parentNode.AppendChild(fldNode);
							}

							// Check bit 1 to see whether 12.5KHZ is supported
							index = (val & 2) >> 1;
							if(index == 1)
							{
								XmlNode fldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "STR_12PT5", string.Empty);
								XmlAttribute attr = xnFieldRange.CreateAttribute("CP");
								attr.InnerText = "1";
								fldNode.Attributes.Append(attr);
								parentNode.AppendChild(fldNode);
							}

							// Check bit 2 to see whether the 20 entry is supported
							index = (val & 4) >> 2;
							if(index == 1)
							{
								XmlNode fldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "STR_20", string.Empty);
								XmlAttribute attr = xnFieldRange.CreateAttribute("CP");
								attr.InnerText = "3";
								fldNode.Attributes.Append(attr);
								parentNode.AppendChild(fldNode);
							}

							// Check bit 3 to see whether 25KHZ is supported
							index = (val & 8) >> 3;
							if(index == 1)
							{
								XmlNode fldNode = xnFieldRange.CreateNode(XmlNodeType.Element, "STR_25", string.Empty);
								XmlAttribute attr = xnFieldRange.CreateAttribute("CP");
								attr.InnerText = "2";
								fldNode.Attributes.Append(attr);
								parentNode.AppendChild(fldNode);
							}
							// The first supported entry is marked default; a mask with none of the
							// four bits leaves an empty range with no default.
							if(parentNode.ChildNodes.Count > 0)
							{
								XmlAttribute xnDefAttr = xnFieldRange.CreateAttribute("Default");
								xnDefAttr.InnerText = "true";
								parentNode.ChildNodes[0].Attributes.Append(xnDefAttr);
							}
					}
						break;
					#endregion

					default:
						// A tag without a case raises 1063; by then a null document passed in has
						// already been replaced by the loaded fixed range.
						CCustomException e = CCustomExceptionHandler.CreateException(1063,this.GetType().ToString(),"GetDynamicRange",Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
						throw e;
				}
			}
			catch(CCustomException e)
			{
				throw e;
			}
			catch(NullReferenceException)
			{
				CCustomException e = CCustomExceptionHandler.CreateException(1042,this.GetType().ToString(),"GetDynamicRange",Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
				throw e;
			}
			catch(System.Exception e)
			{
				// Other exceptions, such as a failed number parse, go to HandleE; entries appended
				// before the failure stay in the document.
				CCustomExceptionHandler.HandleE(e);
			}
		}
		#endregion

		#region GetItmTypeDynRange
		
		/***************************************************************************
		* GetItmTypeDynRange :  
		*		This funcs generates the range values by refernce, without return type
		*
		***************************************************************************/
		void GetItmTypeDynRange(string sTypeID, int iListID, int iListLetID, ref XmlDocument xdRangeXml, ref XmlDocument xdUpdNodes)
		{
			// Clears the RANGE and marks it "choice", then asks GetUpdatedFldVal which record tag
			// the item currently refers to. It always adds an ID0 entry with CP 0 and then one
			// ID-prefixed entry per GUI data record carrying that tag.
			try
			{
				string		strChID;
				XmlNode		xnFieldRange = xdRangeXml.DocumentElement.SelectSingleNode("RANGE");
				xnFieldRange.Attributes["type"].Value = "choice";
				while (xnFieldRange.ChildNodes.Count > 0)
					xnFieldRange.RemoveChild(xnFieldRange.ChildNodes[0]);

				GetUpdatedFldVal(sTypeID, iListID, iListLetID, ref xdUpdNodes, out strChID);

				XmlNode xnFieldNode = xdRangeXml.CreateNode(XmlNodeType.Element, ID0, string.Empty);
				((XmlElement)xnFieldNode).SetAttribute("CP","0");
				xnFieldRange.AppendChild(xnFieldNode); 
				// These values name no record type, so the range keeps only the leading entry.
				if (!strChID.Equals("NULL") && !strChID.Equals("NONE") && !strChID.Equals("SELECTED") && !strChID.Equals("LASTACTIVECH"))
				{
					string	strIDa = string.Empty;

					if (strChID.EndsWith("DLL_TYPE"))
					{
						// A tag ending in DLL_TYPE raises 1634 after the leading entry has already
						// been added.
						CCustomException e = CCustomExceptionHandler.CreateException(1634,this.GetType().ToString(),"GetItmTypeDynRange",Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
						throw e;
					}

					// "//" matches the tag at any depth in guiData, and the entries follow
					// document order.
					XmlNodeList xwnNodes = guiData.DocumentElement.SelectNodes("//" + strChID);
					strIDa =  LISTID;

					for(int i=0; i < xwnNodes.Count; i++)
					{
						XmlNode		xnTemp = xwnNodes[i];
						string		strID = xnTemp.Attributes[strIDa].Value;
						// A record with list ID "0" is skipped, so CP 0 is held only by the
						// leading entry, and each remaining entry's CP equals its list ID.
						if (!strID.Equals("0"))
						{
							XmlNode xnNode = xdRangeXml.CreateNode(XmlNodeType.Element, ID + strID, string.Empty);
							((XmlElement)xnNode).SetAttribute("CP",strID);
							xnFieldRange.AppendChild(xnNode);
						}
					}
				}		
			}
			catch(CCustomException e)
			{
				// Custom exceptions, including 1634, are rethrown; all other exceptions go to
				// HandleE.
				throw e;
			}
			catch(System.Exception e) 
			{				
				CCustomExceptionHandler.HandleE(e);
			}
		}
		#endregion
		}
	}

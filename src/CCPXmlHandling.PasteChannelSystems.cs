using System;
using System.Globalization;
using System.Xml;

namespace cpservices
{
	// <summary>
	// The xml handling functions.
	// </summary>
	// <requires>
	// The class requires a valid list of available features in the firmware to work.
	// </requires>
	// <guarantees>
	// Deliver accurate codeplug xml with all applicable points available in the firmware.
	// </guarantees>
	internal partial class CCPXmlHandling
	{
		//| <summary>
		//|   Paste the copied XML content onto the channel node.
		//| </summary>
		//| <returns>
		//|   <paramref name="addedID" /> is the ID of the added node.
		//| </returns>
		//| <requires>
		//|   <list type="bullet">
		//|     <item>
		//|       <paramref name="addedID"/> is a valid list ID.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is in valid XML format.  It can be empty.
		//|     </item>
		//|     <item>
		//|       The given version of <paramref name="XMLBuffer" /> can only be pasted onto <paramref name="typeName" />.
		//|     </item>
		//|     <item>
		//|       Exactly one of <paramref name="pasteOnSameArchive" /> and <paramref name="isCut" /> need to be <c>FALSE</c>.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is the coded version from <see cref="SaveChannel" />.
		//|     </item>
		//|   </list>
		//| </requires>
		//| <exception cref="CConfigPCException">
		//|   ChannelLimit
		//| </exception>
		//| <guarantees>
		//|   <list type="bullet">
		//|     <item>
		//|       We send a confirm to the radio.
		//|       <list type="bullet">
		//|         <item>
		//|           If the user pastes the same node twice, we will send two notification to the radio.
		//|         </item>
		//|         <item>
		//|           If the user copies one node to another archive, but without a save, the operation may modify the data in the receiver.
		//|         </item>
		//|       </list>
		//|     </item>
		//|     <item>
		//|       The pasted node's alias may not be the same as the source even when the option is copy.  If users want to
		//|       make sure that the alias will be exactly the same, users should call another method and switch the order.
		//|     </item>
		//|     <item>
		//|       The GUI automatically sends a back a node with the correct indices.
		//|     </item>
		//|     <item>
		//|       The <c>RWS_PRIMECH<c/> entry in the receiver could be different.
		//|     </item>
		//|     <item>
		//|       The UI to update depends on the options.
		//|       <list type="table">
		//|       <listheader>
		//| 				<term>Case</term>
		//| 				<description>Cut or not</description>
		//| 				<description>Same archive or not</description>
		//| 			  </listheader>
		//| 			  <item>
		//| 				<term>1</term>
		//| 				<description>true</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>2</term>
		//| 				<description>false</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>3</term>
		//| 				<description>n/a</description>
		//| 				<description>false</description>
		//| 			  </item>
		//| 			</list>
		//|     </item>
		//|     <item>
		//|       The disable portions are given in <see cref="CDeviceCodeplugInfo::ENABLE_POINTS" /> and <see cref="CDeviceCodeplugInfo::ENABLE_BY_POINTS" />.
		//|     </item>
		//|   </list>
		//| </guarantees>
		private void PasteChannel(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut,
															XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			int i;
			XmlDocument xmlDoc = new XmlDocument();
			CCustomExceptionHandler.HandleNew(xmlDoc);
			// Load the destination data


			xmlDoc.LoadXml(XMLBuffer);

			//have to update alias in phone system and rxsignalling and txsignalling sections
			if (deviceInfoObj.CodeplugIs16K())
			{
				XmlNode node = null;

				{
					XmlNode node3 = null;
					node = xmlDoc.DocumentElement.SelectSingleNode("//CH_PHONESYS");
					XmlNode node1 = xmlDoc.DocumentElement.SelectSingleNode("//CH_RXSIGSYS");
					XmlNode node2 = xmlDoc.DocumentElement.SelectSingleNode("//CH_TXSIGSYS");

					// Update Phone Alias

					if (node.InnerText != String.Empty)
					{
						// The copied channel holds the phone system by alias, and the target
						// codeplug is looked up by that alias. The reference is rewritten as the
						// target's LISTID plus one, for example LISTID 4 gives 5, because 0 is the
						// value kept for no phone system.
						XmlNode node4 = guiData.DocumentElement.SelectSingleNode("//PHONE_SYS[./PHONE_ALIAS/text()=" + ToXPathLiteral(node.InnerText) + "]");
						if (node4 != null && node4.SelectSingleNode("PHONE_ENABLE").InnerText == "1")
						{
							node.InnerText = (int.Parse(node4.Attributes[LISTID].InnerText,NumberFormatInfo.InvariantInfo) + 1).ToString();
						}
						else
						{
							// An alias that has no match in the target, or whose system is not
							// enabled there, is cleared to 0 so the channel never points at a
							// missing or disabled phone system.
							node.InnerText = "0";
						}
					}
					else
					{
						node.InnerText = "0";
					}

					// Update RxSig Alias
					if (node1.InnerText != String.Empty && node1.InnerText != "NONE")
					{

						// The signalling value has the form TYPE_alias, such as MDCC_Base, and it
						// is split at the first underscore only, so an alias that itself holds
						// underscores stays whole. A value with no underscore makes IndexOf return
						// -1, and Substring then throws.
						Int32 index2 = node1.InnerText.IndexOf("_");
						String type = node1.InnerText.Substring(0, index2);
						String alias = node1.InnerText.Substring(index2 + 1);

						// Only MDCC, DTMF and QCII are looked up. Any other prefix leaves node3
						// null, and the reference falls back to NONE.
						switch (type)
						{
							case "MDCC":
								node3 = guiData.DocumentElement.SelectSingleNode("//MDC_SYS[./MDC_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("MDC_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
							case "DTMF":
								node3 = guiData.DocumentElement.SelectSingleNode("//DTMF_SYS[./DTMF_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("DTMF_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
							case "QCII":
								node3 = guiData.DocumentElement.SelectSingleNode("//QCII_SYS[./QCII_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("QCII_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
						}


						if (node3 != null)
						{
							// The alias is replaced by the target system's LISTID with no offset,
							// unlike the phone system reference. For example, MDCC_Base with
							// LISTID 2 becomes MDCC_2.
							node1.InnerText = type + "_" + node3.Attributes[LISTID].InnerText;
						}
						else
						{
							node1.InnerText = ("NONE");
						}
					}
					else
					{
						node1.InnerText = ("NONE");
					}

					// Update TxSig Alias
					if (node2.InnerText != String.Empty && node2.InnerText != "NONE")
					{
						Int32 index2 = node2.InnerText.IndexOf("_");
						String type = node2.InnerText.Substring(0, index2);
						String alias = node2.InnerText.Substring(index2 + 1);
						// node3 is reset here because it still holds the RX result. Without the
						// reset, a TX type that matches no case would take the RX system.
						node3 = null;

						switch (type)
						{
							case "MDCC":
								node3 = guiData.DocumentElement.SelectSingleNode("//MDC_SYS[./MDC_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("MDC_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
							case "DTMF":
								node3 = guiData.DocumentElement.SelectSingleNode("//DTMF_SYS[./DTMF_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("DTMF_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
							case "QCII":
								node3 = guiData.DocumentElement.SelectSingleNode("//QCII_SYS[./QCII_ALIAS/text()=" + ToXPathLiteral(alias) + "]");
								if (node3 != null && node3.SelectSingleNode("QCII_ENABLE").InnerText != "1")
								{
									node3 = null;
								}
								break;
						}



						if (node3 != null)
						{
							node2.InnerText = type + "_" + node3.Attributes[LISTID].InnerText;
						}
						else
						{
							node2.InnerText = ("NONE");
						}
					}
					else
					{
						node2.InnerText = ("NONE");
					}
				}
			}

			// Save off the current alias
			XmlNode topNode;
			// The alias the target slot holds now is saved before the paste overwrites it, and it
			// is written back at the end of the method. A pasted channel therefore keeps the name
			// of the slot it lands in.
			GetPtrToSpecificNode(typeName, addedID, -1, out topNode);

			XmlNode temp = topNode.SelectSingleNode("CH_ALIAS");
			string alias2 = temp.InnerText;

			if (deviceInfoObj.CodeplugIs16K())
			{
				#region code for > 16view

				// This batch sends the remapped phone, RX and TX references, tagged with the
				// target LISTID, through ChkIntegrity. It uses the values from xmlDoc after the
				// remap above, so it has to run after that block.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<UPDATES></UPDATES>");
				XmlNode node = doc.DocumentElement;
				XmlDocument dom = node.OwnerDocument;
				XmlNode newElement = dom.CreateElement("CH_PHONESYS");
				XmlNode oldElement = xmlDoc.SelectSingleNode("//CH_PHONESYS");
				newElement.InnerText = oldElement.InnerText;
				XmlAttribute applicable = doc.CreateAttribute("Applicable");
				applicable.Value = @"Enabled";
				newElement.Attributes.Append(applicable);
				XmlAttribute listid = doc.CreateAttribute(LISTID);
				listid.Value = addedID.ToString();
				newElement.Attributes.Append(listid);
				node.AppendChild(newElement);

				newElement = dom.CreateElement("CH_RXSIGSYS");
				oldElement = xmlDoc.SelectSingleNode("//CH_RXSIGSYS");
				newElement.InnerText = oldElement.InnerText;
				applicable = doc.CreateAttribute("Applicable");
				applicable.Value = @"Enabled";
				listid = doc.CreateAttribute(LISTID);
				listid.Value = addedID.ToString();
				newElement.Attributes.Append(applicable);
				newElement.Attributes.Append(listid);
				node.AppendChild(newElement);

				newElement = dom.CreateElement("CH_TXSIGSYS");
				oldElement = xmlDoc.SelectSingleNode("//CH_TXSIGSYS");
				newElement.InnerText = oldElement.InnerText;
				applicable = doc.CreateAttribute("Applicable");
				applicable.Value = @"Enabled";
				listid = doc.CreateAttribute(LISTID);
				listid.Value = addedID.ToString();
				newElement.Attributes.Append(applicable);
				newElement.Attributes.Append(listid);
				node.AppendChild(newElement);

				ChkIntegrity(ref dom, true);

			}
			#endregion
			// Paste onto the node
			PasteXmlNode(guiData, "CHANNEL_GRP", typeName, addedID, xmlDoc.DocumentElement.FirstChild, ref topNode);

			NeedFreshCache();


			String tempStr = addedID.ToString(NumberFormatInfo.InvariantInfo);

			// The GUI copy and the data node are both stamped with the new LISTID, child by child
			// at the same index. This expects topNode to have at least as many children as
			// guiNode, in the same order.
			XmlNode guiNode = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);
			guiNode.Attributes[LISTID].InnerText = tempStr;
			topNode.Attributes[LISTID].InnerText = tempStr;
			for (int index = 0; index < guiNode.ChildNodes.Count; index++)
			{
				guiNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
				topNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;

			}

			// Update the channel widget here
			XmlNode rxOnly = topNode.SelectSingleNode("CH_RXONLY");
			bool isRxOnly = false;
			if (rxOnly.InnerText.Equals("1"))
			{
			    isRxOnly = true;
			} 
            else
		    {
                isRxOnly = false;
		    }
			// Unless the model disables TX frequency for this channel, every point is first marked
			// Enabled. The steps that follow then switch individual points to Disabled or NA, so
			// this reset has to come first.
			if (!DisabledByModel("CH_TXFREQ", addedID))
			{


				foreach (XmlNode dataItem in topNode.ChildNodes)
				{
					XmlAttribute tempAttr = dataItem.Attributes["Applicable"];
					tempAttr.InnerText = "Enabled";
				}



			}

			// Dependencies are refreshed after the paste so that points tied to RX-only and
			// squelch type take the pasted values.
			UpdateDependency("CH_RXONLY", addedID.ToString());
			UpdateDependency("CH_RXSQUELCHTYPE", addedID.ToString());
			UpdateDependency("CH_TXSQUELCHTYPE", addedID.ToString());
			if (deviceInfoObj.CodeplugIs8K())
			{
				// On 8K codeplugs the DTMF PTT ID dependency is refreshed on entry 0 and not on
				// the pasted channel.
				UpdateDependency("RWS_DTMFPTTIDTYPE", "0");  // This was done before.
			}
			// The scan list and signalling dependencies exist only on 16K codeplugs, to match the
			// remap done above.
			if (deviceInfoObj.CodeplugIs16K())
			{
				UpdateDependency("CH_SL", addedID.ToString());
				UpdateDependency("CH_PHONESYS", addedID.ToString());
				UpdateDependency("CH_TXSIGSYS", addedID.ToString());
				UpdateDependency("CH_RXSIGSYS", addedID.ToString());
			}



			{

				XmlNode primeChannel = xdCPData.SelectSingleNode("//RWS_PRIMECH");
				{
					XmlNode chEnabled = topNode.SelectSingleNode("CH_ENABLED");
					XmlAttribute chEnabledApplicable = chEnabled.Attributes["Applicable"];
					// The primary channel shown by RWS_PRIMECH is forced on and locked, so pasting
					// over it can never leave the radio without an enabled primary channel.
					if (addedID.ToString() == primeChannel.InnerText)
					{
						chEnabled.InnerText = "1";
						chEnabledApplicable.InnerText = "Disabled";
					}
					else
					{
						chEnabledApplicable.InnerText = "Enabled"; // Critial step.  We assume all valid
					}

					// Check for freq overflow
					{
						XmlNode txFreqNode = topNode.SelectSingleNode("CH_TXFREQ");
						String txFreqName = txFreqNode.Name;
						String txFreqValue = txFreqNode.InnerText;
						{
							i = (-1);

							// A TX frequency outside the target's range is replaced by its
							// default. The same is done for RX below.
							if (!ValidateRange(txFreqName, txFreqValue, addedID, i, null))
							{
								GetDefault(ref txFreqNode); // just cap it
							}

							// Check for rx freq overflow
							{
								XmlNode rxFreqNode = topNode.SelectSingleNode("CH_RXFREQ");
								txFreqName = "CH_RXFREQ";
								txFreqValue = rxFreqNode.InnerText;
								Int32 pt = addedID;
								i = (-1);

								if (!ValidateRange(txFreqName, txFreqValue, pt, i, null))
								{
									GetDefault(ref rxFreqNode);	// just cap it
								}




								// Clear talkaround if set for RX only channels or invalid talkaround values.
								XmlNode taen = topNode.SelectSingleNode("CH_TALKACTEN");
								XmlNode ta = topNode.SelectSingleNode("CH_TA");

								// Talkaround is turned off and locked on RX-only channels, and
								// wherever CheckTalkaround rejects the RX frequency. Otherwise it
								// is unlocked. The CH_TALKACTEN flag is set opposite to CH_TA in
								// both branches.
								if (isRxOnly || !CheckTalkaround(rxFreqNode.Name, rxFreqNode.InnerText, pt))
								{
									ta.InnerText = "0"; // Also disables widget below
									taen.InnerText = "1";
									ta.Attributes["Applicable"].Value = @"Disabled";
								}
								else
								{
									taen.InnerText = "0";
									ta.Attributes["Applicable"].Value = @"Enabled";
								}

								// Fix the transmit power
								{
									XmlNode enable_txpower_fixup = xdCPData.SelectSingleNode("//MD_FIXTXPWR");
									XmlNode node = topNode.SelectSingleNode("CH_TXPWRLEVEL");
									// When the model fixes the power level, PWRn forces level n
									// and marks the point NA. VARIABLE unlocks it only when the
									// channel is not RX-only. Any other value leaves the point
									// unchanged.
									switch (enable_txpower_fixup.InnerText)
									{
										case "VARIABLE":
											if (!isRxOnly)
											{
												node.Attributes["Applicable"].InnerText = "Enabled";
											}
											break;

										case "PWR1":
											node.InnerText = "1";
											node.Attributes["Applicable"].InnerText = "NA";
											break;

										case "PWR2":
											node.InnerText = "2";
											node.Attributes["Applicable"].InnerText = "NA";
											break;

										case "PWR3":
											node.InnerText = "3";
											node.Attributes["Applicable"].InnerText = "NA";
											break;

										case "PWR4":
											node.InnerText = "4";
											node.Attributes["Applicable"].InnerText = "NA";
											break;

										case "PWR5":
											node.InnerText = "5";
											node.Attributes["Applicable"].InnerText = "NA";
											break;
									}
								}

								// Fix up the scan list if its not supported
								{
									XmlNode node = xdCPData.SelectSingleNode("//MD_SCANLISTQTY");
									// A scan list number above the model's scan list count is set
									// to NA. For example, with a count of 2, SCANLIST3 becomes NA
									// while SCANLIST1 and SCANLIST2 stay. The Parse call throws if
									// the count text is not an integer.
									Int32 qty = Int32.Parse(node.InnerText);
									XmlNode sl = topNode.SelectSingleNode("CH_SL");
									switch (sl.InnerText)
									{
										case "SCANLIST3":
											if (qty < 3)
											{
												sl.InnerText = "NA";
											}
											break;
										case "SCANLIST2":
											if (qty < 2)
											{
												sl.InnerText = "NA";
											}
											break;
										case "SCANLIST1":
											if (qty < 1)
											{
												sl.InnerText = "NA";
											}
											break;
									}
								}

								//variables
								XmlNode curNode;
								XmlNode rxtplEnable_node = topNode.SelectSingleNode("CH_RXTPLCODE");
								XmlNode rxTplFreq_node = topNode.SelectSingleNode("CH_RXTPLFREQ");
								XmlNode txtplEnable_node = topNode.SelectSingleNode("CH_TXTPLCODE");
								XmlNode txtplFreq_node = topNode.SelectSingleNode("CH_TXTPLFREQ");

								//fixup ctcss code elements
								if (!ValidateRange("CH_RXTPLCODE", rxtplEnable_node.InnerText, 0, 0, null))
								{
									GetDefault(ref rxtplEnable_node);
									GetDefault(ref rxTplFreq_node);
								}
								if (!ValidateRange("CH_TXTPLCODE", txtplEnable_node.InnerText, 0, 0, null))
								{
									GetDefault(ref txtplEnable_node);
									GetDefault(ref txtplFreq_node);
								}

								//fix up bandwidth element
								curNode = topNode.SelectSingleNode("CH_BANDWIDTH");
								if (!ValidateRange("CH_BANDWIDTH", curNode.InnerText, 0, 0, null))
								{
									GetDefault(ref curNode);
								}
							}

						}
					}	//topnode select
					#region CODECPLUG 8.x Fixups

					//Fixup Phone Enable
					if (deviceInfoObj.CodeplugIs8K())
					{
						// On 8K codeplugs, the phone enable point is cleared and marked NA when
						// the model has no phone option.
						XmlNode enable_phone_fixup = xdCPData.SelectSingleNode("//MD_PHONE");
						XmlNode tmpNode = topNode.SelectSingleNode("CH_PHONEEN");
						XmlAttribute phoneEnApplicable = tmpNode.Attributes["Applicable"];
						if (enable_phone_fixup.InnerText == "0")
						{
							tmpNode.InnerText = "0";
							phoneEnApplicable.InnerText = "NA";
						}
						else
						{
							phoneEnApplicable.InnerText = "Enabled";
						}
					}

					//ENABLE ALL CHANNEL ATTRIBUTE POINTS
					{
						XmlNode curNode2;
						Boolean isAvailable = false;
						// Points the firmware does not offer are marked NA last, so this overrides
						// any Enabled set earlier in the method.
						foreach (XmlNode curNode in topNode.ChildNodes)
						{
							//determine if switch is available in fw, disable the point if not
							isAvailable = fldRangeObj.ValidateAvail(curNode.Name);
							if (!isAvailable)
							{

								curNode2 = curNode.Attributes["Applicable"];
								curNode2.InnerText = "NA";
							}
						}
						temp = topNode.SelectSingleNode("CH_ALIAS");
						// The alias saved before the paste is written back here, after all other
						// fixups.
						temp.InnerText = alias2; //restore the alias				  

					}


				}
			}

			#endregion
		}

		// Builds an XPath string literal for the given value, quoting it safely.
		private static string ToXPathLiteral(string value)
		{
			// A null value becomes the empty literal '', so the XPath that receives it still
			// parses and simply matches nothing.
			if (value == null)
			{
				value = String.Empty;
			}
			// With no single quote, the value can be wrapped in single quotes as it is. XPath 1.0
			// literals have no escape character, so the enclosing quote must never occur inside
			// the value.
			if (value.IndexOf('\'') < 0)
			{
				return "'" + value + "'";
			}
			if (value.IndexOf('"') < 0)
			{
				return "\"" + value + "\"";
			}
			// Both quote kinds are present, so the value is split at each single quote and rebuilt
			// with concat(). For example, a'b"c becomes concat('a',"'",'b"c'), where each single
			// quote sits inside double quotes and each double quote sits inside single quotes.
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		//| <summary>
		//|   Paste the copied XML content onto the MDC System node.
		//| </summary>
		//| <returns>
		//|   <paramref name="addedID" /> is the ID of the added node.
		//| </returns>
		//| <requires>
		//|   <list type="bullet">
		//|     <item>
		//|       <paramref name="addedID"/> is a valid list ID.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is in valid XML format.  It can be empty.
		//|     </item>
		//|     <item>
		//|       The given version of <paramref name="XMLBuffer" /> can only be pasted onto <paramref name="typeName" />.
		//|     </item>
		//|     <item>
		//|       Exactly one of <paramref name="pasteOnSameArchive" /> and <paramref name="isCut" /> need to be <c>FALSE</c>.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is the coded version from <see cref="SaveMDCSys" />.
		//|     </item>
		//|   </list>
		//| </requires>
		//| <exception cref="CConfigPCException">
		//|   OperationFailure from the communication controller
		//| </exception>
		//| <guarantees>
		//|   <list type="bullet">
		//|     <item>
		//|       We send a confirm to the radio.
		//|       <list type="bullet">
		//|         <item>
		//|           If the user pastes the same node twice, we will send two notification to the radio.
		//|         </item>
		//|         <item>
		//|           If the user copies one node to another archive, but without a save, the operation may modify the data in the receiver.
		//|         </item>
		//|       </list>
		//|     </item>
		//|     <item>
		//|       The pasted node's alias may not be the same as the source even when the option is copy.  If users want to
		//|       make sure that the alias will be exactly the same, users should call another method and switch the order.
		//|     </item>
		//|     <item>
		//|       The GUI automatically sends a back a node with the correct indices.
		//|     </item>
		//|     <item>
		//|       The UI to update depends on the options.
		//|       <list type="table">
		//|       <listheader>
		//| 				<term>Case</term>
		//| 				<description>Cut or not</description>
		//| 				<description>Same archive or not</description>
		//| 			  </listheader>
		//| 			  <item>
		//| 				<term>1</term>
		//| 				<description>true</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>2</term>
		//| 				<description>false</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>3</term>
		//| 				<description>n/a</description>
		//| 				<description>false</description>
		//| 			  </item>
		//| 			</list>
		//|     </item>
		//|     <item>
		//|       The disable portions are given in <see cref="CDeviceCodeplugInfo::ENABLE_POINTS" /> and <see cref="CDeviceCodeplugInfo::ENABLE_BY_POINTS" />.
		//|     </item>
		//|   </list>
		//| </guarantees>
		private void PasteMDCSys(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut, XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			XmlDocument xmlDoc = new XmlDocument();
			CCustomExceptionHandler.HandleNew(xmlDoc);
			// Load the destination data
			xmlDoc.LoadXml(XMLBuffer);

			XmlNode topNode;

			GetPtrToSpecificNode(typeName, addedID, -1, out topNode);

			//variables
			XmlNode paste_alias_node = topNode.SelectSingleNode("MDC_ALIAS");
			// The target slot's alias, enable value and enable state are captured before the
			// paste, which overwrites them.
			string paste_alias_node_innertext = paste_alias_node.InnerText;

			XmlNode paste_enable_node = topNode.SelectSingleNode("MDC_ENABLE");
			string paste_enable_node_innertext = paste_enable_node.InnerText;
			string paste_enable_node_applicable = paste_enable_node.Attributes["Applicable"].InnerText;


			PasteXmlNode(guiData, "MDC_SYS_GRP", typeName, addedID, xmlDoc.DocumentElement.FirstChild, ref topNode);

			NeedFreshCache();

			//update widgets
			String tempStr = addedID.ToString(NumberFormatInfo.InvariantInfo);

			XmlNode guiNode = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);

			guiNode.Attributes[LISTID].InnerText = tempStr;
			topNode.Attributes[LISTID].InnerText = tempStr;
			for (Int32 index = 0; index < guiNode.ChildNodes.Count; index++)
			{
				guiNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
				topNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
			}

			//restore enable/disable on paste
			paste_enable_node = topNode.SelectSingleNode("MDC_ENABLE");
			// The enable value is restored only when the target point was Disabled, meaning
			// locked. An unlocked enable keeps the value from the copied system. The Applicable
			// state is always restored.
			if (("Disabled") == paste_enable_node_applicable)
			{
				paste_enable_node.InnerText = paste_enable_node_innertext;
			}
			paste_enable_node.Attributes["Applicable"].InnerText = paste_enable_node_applicable;
			paste_alias_node = topNode.SelectSingleNode("MDC_ALIAS");
			// The pasted system keeps the alias of the slot it lands in.
			paste_alias_node.InnerText = paste_alias_node_innertext;

			//after msystems node paste, update these attributes applicable
			UpdateDependency("MDC_PTTIDTYPE", addedID.ToString()); //update digital point

			UpdateDependency("MDC_DOS_AUTOMUTE", addedID.ToString()); //update audio mute points

		}

		//| <summary>
		//|   Paste the copied XML content onto the DTMF System node.
		//| </summary>
		//| <returns>
		//|   <paramref name="addedID" /> is the ID of the added node.
		//| </returns>
		//| <requires>
		//|   <list type="bullet">
		//|     <item>
		//|       <paramref name="addedID"/> is a valid list ID.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is in valid XML format.  It can be empty.
		//|     </item>
		//|     <item>
		//|       The given version of <paramref name="XMLBuffer" /> can only be pasted onto <paramref name="typeName" />.
		//|     </item>
		//|     <item>
		//|       Exactly one of <paramref name="pasteOnSameArchive" /> and <paramref name="isCut" /> need to be <c>FALSE</c>.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is the coded version from <see cref="SaveDTMFSys" />.
		//|     </item>
		//|   </list>
		//| </requires>
		//| <exception cref="CConfigPCException">
		//|   OperationFailure from the communication controller
		//| </exception>
		//| <guarantees>
		//|   <list type="bullet">
		//|     <item>
		//|       We send a confirm to the radio.
		//|       <list type="bullet">
		//|         <item>
		//|           If the user pastes the same node twice, we will send two notification to the radio.
		//|         </item>
		//|         <item>
		//|           If the user copies one node to another archive, but without a save, the operation may modify the data in the receiver.
		//|         </item>
		//|       </list>
		//|     </item>
		//|     <item>
		//|       The pasted node's alias may not be the same as the source even when the option is copy.  If users want to
		//|       make sure that the alias will be exactly the same, users should call another method and switch the order.
		//|     </item>
		//|     <item>
		//|       The GUI automatically sends a back a node with the correct indices.
		//|     </item>
		//|     <item>
		//|       The UI to update depends on the options.
		//|       <list type="table">
		//|       <listheader>
		//| 				<term>Case</term>
		//| 				<description>Cut or not</description>
		//| 				<description>Same archive or not</description>
		//| 			  </listheader>
		//| 			  <item>
		//| 				<term>1</term>
		//| 				<description>true</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>2</term>
		//| 				<description>false</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>3</term>
		//| 				<description>n/a</description>
		//| 				<description>false</description>
		//| 			  </item>
		//| 			</list>
		//|     </item>
		//|     <item>
		//|       The disable portions are given in <see cref="CDeviceCodeplugInfo::ENABLE_POINTS" /> and <see cref="CDeviceCodeplugInfo::ENABLE_BY_POINTS" />.
		//|     </item>
		//|   </list>
		//| </guarantees>
		private void PasteDTMFSys(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut, XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			XmlDocument xmlDoc = new XmlDocument();
			CCustomExceptionHandler.HandleNew(xmlDoc);
			// Load the destination data


			xmlDoc.LoadXml(XMLBuffer);

			//Save alias before GUI update
			XmlNode topNode;

			GetPtrToSpecificNode(typeName, addedID, -1, out topNode);

			//variables
			XmlNode paste_alias_node = topNode.SelectSingleNode("DTMF_ALIAS");
			// The alias, enable value and enable state of the target slot are captured here
			// because the paste overwrites them.
			string paste_alias_node_innertext = paste_alias_node.InnerText;

			XmlNode paste_enable_node = topNode.SelectSingleNode("DTMF_ENABLE");
			string paste_enable_node_innertext = paste_enable_node.InnerText;
			string paste_enable_node_applicable = paste_enable_node.Attributes["Applicable"].InnerText;




			PasteXmlNode(guiData, "DTMF_SYS_GRP", typeName, addedID, xmlDoc.DocumentElement.FirstChild, ref topNode);

			NeedFreshCache();

			//update widgets
			String tempStr = addedID.ToString(NumberFormatInfo.InvariantInfo);

			XmlNode guiNode = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);

			guiNode.Attributes[LISTID].InnerText = tempStr;
			topNode.Attributes[LISTID].InnerText = tempStr;
			for (Int32 index = 0; index < guiNode.ChildNodes.Count; index++)
			{
				guiNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
				topNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
			}

			//restore enable/disable on paste
			paste_enable_node = topNode.SelectSingleNode("DTMF_ENABLE");
			// The enable value is restored only when the point was locked as Disabled. The
			// Applicable state is always restored.
			if (("Disabled") == paste_enable_node_applicable)
			{
				paste_enable_node.InnerText = paste_enable_node_innertext;
			}
			paste_enable_node.Attributes["Applicable"].InnerText = paste_enable_node_applicable;
			paste_alias_node = topNode.SelectSingleNode("DTMF_ALIAS");
			paste_alias_node.InnerText = paste_alias_node_innertext; //restore the alias

			//after msystems node paste, update these attributes
			UpdateDependency("DTMF_CALLTYPE", addedID.ToString()); //update digital point
			UpdateDependency("DTMF_PTTIDTYPE", addedID.ToString()); //update digital point

		}

		//| <summary>
		//|   Paste the copied XML content onto the QCII System node.
		//| </summary>
		//| <returns>
		//|   <paramref name="addedID" /> is the ID of the added node.
		//| </returns>
		//| <requires>
		//|   <list type="bullet">
		//|     <item>
		//|       <paramref name="addedID"/> is a valid list ID.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is in valid XML format.  It can be empty.
		//|     </item>
		//|     <item>
		//|       The given version of <paramref name="XMLBuffer" /> can only be pasted onto <paramref name="typeName" />.
		//|     </item>
		//|     <item>
		//|       Exactly one of <paramref name="pasteOnSameArchive" /> and <paramref name="isCut" /> need to be <c>FALSE</c>.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is the coded version from <see cref="SaveQCIISys" />.
		//|     </item>
		//|   </list>
		//| </requires>
		//| <exception cref="CConfigPCException">
		//|   OperationFailure from the communication controller
		//| </exception>
		//| <guarantees>
		//|   <list type="bullet">
		//|     <item>
		//|       We send a confirm to the radio.
		//|       <list type="bullet">
		//|         <item>
		//|           If the user pastes the same node twice, we will send two notification to the radio.
		//|         </item>
		//|         <item>
		//|           If the user copies one node to another archive, but without a save, the operation may modify the data in the receiver.
		//|         </item>
		//|       </list>
		//|     </item>
		//|     <item>
		//|       The pasted node's alias may not be the same as the source even when the option is copy.  If users want to
		//|       make sure that the alias will be exactly the same, users should call another method and switch the order.
		//|     </item>
		//|     <item>
		//|       The GUI automatically sends a back a node with the correct indices.
		//|     </item>
		//|     <item>
		//|       The UI to update depends on the options.
		//|       <list type="table">
		//|       <listheader>
		//| 				<term>Case</term>
		//| 				<description>Cut or not</description>
		//| 				<description>Same archive or not</description>
		//| 			  </listheader>
		//| 			  <item>
		//| 				<term>1</term>
		//| 				<description>true</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>2</term>
		//| 				<description>false</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>3</term>
		//| 				<description>n/a</description>
		//| 				<description>false</description>
		//| 			  </item>
		//| 			</list>
		//|     </item>
		//|     <item>
		//|       The disable portions are given in <see cref="CDeviceCodeplugInfo::ENABLE_POINTS" /> and <see cref="CDeviceCodeplugInfo::ENABLE_BY_POINTS" />.
		//|     </item>
		//|   </list>
		//| </guarantees>
		private void PasteQCIISys(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut, XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			XmlDocument xmlDoc = new XmlDocument();
			CCustomExceptionHandler.HandleNew(xmlDoc);
			// Load the destination data


			xmlDoc.LoadXml(XMLBuffer);

			//Save alias before GUI update
			XmlNode topNode;

			GetPtrToSpecificNode(typeName, addedID, -1, out topNode);

			//variables
			XmlNode paste_alias_node = topNode.SelectSingleNode("QCII_ALIAS");
			// The alias, enable value and enable state of the target slot are captured here
			// because the paste overwrites them.
			string paste_alias_node_innertext = paste_alias_node.InnerText;

			XmlNode paste_enable_node = topNode.SelectSingleNode("QCII_ENABLE");
			string paste_enable_node_innertext = paste_enable_node.InnerText;
			string paste_enable_node_applicable = paste_enable_node.Attributes["Applicable"].InnerText;


			PasteXmlNode(guiData, "QCII_SYS_GRP", typeName, addedID, xmlDoc.DocumentElement.FirstChild, ref topNode);

			NeedFreshCache();

			//update widgets
			String tempStr = addedID.ToString(NumberFormatInfo.InvariantInfo);

			XmlNode guiNode = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);

			guiNode.Attributes[LISTID].InnerText = tempStr;
			topNode.Attributes[LISTID].InnerText = tempStr;
			for (Int32 index = 0; index < guiNode.ChildNodes.Count; index++)
			{
				guiNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
				topNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
			}

			//restore enable/disable on paste
			paste_enable_node = topNode.SelectSingleNode("QCII_ENABLE");
			// The enable value is restored only when the point was locked as Disabled. The
			// Applicable state is always restored.
			if (("Disabled") == paste_enable_node_applicable)
			{
				paste_enable_node.InnerText = paste_enable_node_innertext;
			}
			paste_enable_node.Attributes["Applicable"].InnerText = paste_enable_node_applicable;

			paste_alias_node = topNode.SelectSingleNode("QCII_ALIAS");
			paste_alias_node.InnerText = paste_alias_node_innertext; //restore the alias

			//after qcii node paste, update these attributes
			UpdateDependency("QCII_CALLTYPE", addedID.ToString()); //update digital point
			UpdateDependency("QCII_CALLFORMAT", addedID.ToString()); //update digital point

		}

		//| <summary>
		//|   Paste the copied XML content onto the Phone System node.
		//| </summary>
		//| <returns>
		//|   <paramref name="addedID" /> is the ID of the added node.
		//| </returns>
		//| <requires>
		//|   <list type="bullet">
		//|     <item>
		//|       <paramref name="addedID"/> is a valid list ID.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is in valid XML format.  It can be empty.
		//|     </item>
		//|     <item>
		//|       The given version of <paramref name="XMLBuffer" /> can only be pasted onto <paramref name="typeName" />.
		//|     </item>
		//|     <item>
		//|       Exactly one of <paramref name="pasteOnSameArchive" /> and <paramref name="isCut" /> need to be <c>FALSE</c>.
		//|     </item>
		//|     <item>
		//|       <paramref name="XMLBuffer" /> is the coded version from <see cref="SavePhoneSys" />.
		//|     </item>
		//|   </list>
		//| </requires>
		//| <exception cref="CConfigPCException">
		//|   PhoneSystemLimit
		//|   OperationFailure from the communication controller
		//| </exception>
		//| <guarantees>
		//|   <list type="bullet">
		//|     <item>
		//|       We send a confirm to the radio.
		//|       <list type="bullet">
		//|         <item>
		//|           If the user pastes the same node twice, we will send two notification to the radio.
		//|         </item>
		//|         <item>
		//|           If the user copies one node to another archive, but without a save, the operation may modify the data in the receiver.
		//|         </item>
		//|       </list>
		//|     </item>
		//|     <item>
		//|       The pasted node's alias may not be the same as the source even when the option is copy.  If users want to
		//|       make sure that the alias will be exactly the same, users should call another method and switch the order.
		//|     </item>
		//|     <item>
		//|       The GUI automatically sends a back a node with the correct indices.
		//|     </item>
		//|     <item>
		//|       The UI to update depends on the options.
		//|       <list type="table">
		//|       <listheader>
		//| 				<term>Case</term>
		//| 				<description>Cut or not</description>
		//| 				<description>Same archive or not</description>
		//| 			  </listheader>
		//| 			  <item>
		//| 				<term>1</term>
		//| 				<description>true</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>2</term>
		//| 				<description>false</description>
		//| 				<description>true</description>
		//| 			  </item>
		//| 			  <item>
		//| 				<term>3</term>
		//| 				<description>n/a</description>
		//| 				<description>false</description>
		//| 			  </item>
		//| 			</list>
		//|     </item>
		//|     <item>
		//|       The disable portions are given in <see cref="CDeviceCodeplugInfo::ENABLE_POINTS" /> and <see cref="CDeviceCodeplugInfo::ENABLE_BY_POINTS" />.
		//|     </item>
		//|   </list>
		//| </guarantees>
		private void PastePhoneSys(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut, XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			XmlDocument xmlDoc = new XmlDocument();
			CCustomExceptionHandler.HandleNew(xmlDoc);
			// Load the destination data
			xmlDoc.LoadXml(XMLBuffer);

			//Save alias before GUI update
			XmlNode topNode;

			GetPtrToSpecificNode(typeName, addedID, -1, out topNode);

			//variables
			XmlNode paste_alias_node = topNode.SelectSingleNode("PHONE_ALIAS");
			// The alias, enable value and enable state of the target slot are captured here
			// because the paste overwrites them.
			string paste_alias_node_innertext = paste_alias_node.InnerText;

			XmlNode paste_enable_node = topNode.SelectSingleNode("PHONE_ENABLE");
			string paste_enable_node_innertext = paste_enable_node.InnerText;
			string paste_enable_node_applicable = paste_enable_node.Attributes["Applicable"].InnerText;


			PasteXmlNode(guiData, "PHONE_SYS_GRP", typeName, addedID, xmlDoc.DocumentElement.FirstChild, ref topNode);

			NeedFreshCache();

			//update widgets
			String tempStr = addedID.ToString(NumberFormatInfo.InvariantInfo);

			XmlNode guiNode = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);

			guiNode.Attributes[LISTID].InnerText = tempStr;
			topNode.Attributes[LISTID].InnerText = tempStr;
			for (Int32 index = 0; index < guiNode.ChildNodes.Count; index++)
			{
				guiNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
				topNode.ChildNodes[index].Attributes[LISTID].InnerText = tempStr;
			}

			//restore enable/disable on paste
			paste_enable_node = topNode.SelectSingleNode("PHONE_ENABLE");
			// The enable value is restored only when the point was locked as Disabled. The
			// Applicable state is always restored.
			if (("Disabled") == paste_enable_node_applicable)
			{
				paste_enable_node.InnerText = paste_enable_node_innertext;
			}
			paste_enable_node.Attributes["Applicable"].InnerText = paste_enable_node_applicable;

			paste_alias_node = topNode.SelectSingleNode("PHONE_ALIAS");
			// No dependency refresh follows for phone systems, unlike the other system pastes.
			paste_alias_node.InnerText = paste_alias_node_innertext; //restore the alias
		}
		
		
	}
}

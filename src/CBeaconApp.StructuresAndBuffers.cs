using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;
using CommunicationController;
using custom_exception;
using secure;

namespace cpservices
{
	/// <summary>
	/// Beacon App that utilizes the services provided by the package that usually is used
	/// to create a capability to manipulate radio codeplug XML file.
	/// </summary>
	/// <remarks>
	/// This class demonstrates how to use the services that is provided by this package.
	/// Using those services, codeplug XML file can be created, modified and directly
	/// read from/write to the radio.
	/// </remarks>
	internal partial class CBeaconApp
	{
		#region *** Public methods ***

		/// <summary>
		/// Get structure information. 
		/// </summary>
		/// <param name="usTypeID">Input</param>
		/// <param name="tsStructure">Output</param>
		/// <returns></returns>
		private bool	GetStructureInfoByTypeIDInt(ushort usTypeID, out TypeStruct tsStructure)
		{
			bool			blResult = false;

			tsStructure = new TypeStruct();

			try	
			{
				for (int i = 0; i < m_xdTypeIDDoc.DocumentElement.ChildNodes.Count; i ++)
				{
					if (m_xdTypeIDDoc.DocumentElement.ChildNodes[i].NodeType == XmlNodeType.Element)
					{
						try
						{
							XmlNode xnTmp = m_xdTypeIDDoc.DocumentElement.ChildNodes[i];

							// Type IDs are matched as decimal text in the invariant culture, so a
							// CPVAL written with leading zeros or padding never matches.
							if (xnTmp[CPVAL].InnerText.Equals(usTypeID.ToString(NumberFormatInfo.InvariantInfo)))
							{
								tsStructure.sTypeID = xnTmp.Name;
								tsStructure.usTypeID = usTypeID;
								tsStructure.sStructure = xnTmp[STRUCTURE].InnerText;

							
								if (xnTmp[ACCESS].InnerText.Equals(READONLY))
								{
									tsStructure.blReadOnly = true;
								}
								else
								{
									tsStructure.blReadOnly = false;
								}

								if (xnTmp.Attributes[ASSOCIATEDTYPE] != null)
								{
									tsStructure.sAssociatedTypeID = xnTmp.Attributes[ASSOCIATEDTYPE].Value;
								}
								else
								{
									tsStructure.sAssociatedTypeID = String.Empty;
								}

								if (xnTmp.Attributes[LISTLETNEEDED] != null)
								{
									if (xnTmp.Attributes[LISTLETNEEDED].Value.Equals("1"))
									{
										tsStructure.blIsListLetNeeded = true;
									}
									else
									{
										tsStructure.blIsListLetNeeded = false;
									}
								}
								else
								{
									tsStructure.blIsListLetNeeded = false;
								}

								//
								//	Get associated ID information
								//
								
								if (!tsStructure.sAssociatedTypeID.Equals(String.Empty))
								{
									// The associated type ID is used as an XPath relative to the
									// root. It must name a sibling element that exists, or the
									// lookup fails.
									xnTmp = m_xdTypeIDDoc.DocumentElement.SelectSingleNode(tsStructure.sAssociatedTypeID);

									if (xnTmp != null)
									{
										tsStructure.sAssociateStructure = xnTmp[STRUCTURE].InnerText;
										tsStructure.usAssociatedTypeID = UInt16.Parse(xnTmp[CPVAL].InnerText, NumberFormatInfo.InvariantInfo);
									}
									else
									{
										CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_WRONG_STRUCTURE_INFO, 
											NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "GetStructureInfoByTypeIDInt", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
										throw cce;
									}
								}
								else
								{
									tsStructure.sAssociateStructure = String.Empty;
									tsStructure.usAssociatedTypeID = 0;
								}

								blResult = true;

								break;
							}
						}
						catch
						{
							CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_WRONG_STRUCTURE_INFO, 
								NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "GetStructureInfoByTypeIDInt", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw cce;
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
				CCustomExceptionHandler.HandleE(e);
			}

			// False means no element carries this type ID, and tsStructure is then left at its
			// defaults.
			return blResult;
		}

		/// <summary>
		/// Get a single field value.
		/// </summary>
		/// <remarks>
		/// This method responses the request from outside by providing the
		/// requested information.
		/// <para>
		/// * Find out structure information by given type ID.
		/// * Locate the field and get the field value.
		/// </para>
		/// </remarks>
		/// <param name="sFieldID">The given type ID whose value will be found in the codeplug.</param>
		/// <param name="iListID">The given type ID 
		/// is a field in a list and LListID is the list ID number.</param>
		/// <param name="iListLetID">LListLetID indicates which list letter if the field is in a list which has list letter.
		/// </param>
		/// <param name="sFieldValue">The requested information (Field's value)</param>
		public void GetSingleFieldValue(string sFieldID, int iListID, 
			int iListLetID, ref string sFieldValue)
		{
			try
			{
				m_xhCPXmlHandling.GetFieldValue(sFieldID, iListID, iListLetID, ref sFieldValue);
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
		#endregion

		#region *** Internal methods ***
		/// <summary>
		/// Locate a tag that match the current applicable codeplug version.
		/// </summary>
		/// <remarks>
		/// To serve the requirement of maintaining the backward compatability for all
		/// the codeplugs, in the codeplug spec, any field may have more than one version
		/// of the definition which is distinguished by the codeplug version. This method
		/// locates the definition of a field that matches the current codeplug version.
		/// the definition of the field that matches the current code plug version
		/// should be used.<para>
		/// </para><para>
		/// * Scan each child nodes of the given node to check if it carries an attribute
		/// value that fit the given codeplug version.
		/// * Code plug version is defined by "ddd.ddd".</para><para>
		/// * Read the codeplug version from the radio, if it is present, the codeplug in
		///   which the field definition match that codeplug version will be used.
		/// </para>
		/// </remarks>
		/// <param name="xnTopField">Given top XML node.</param>
		/// <param name="sDeviceVer">Device codeplug version.</param>
		/// <returns>The node that is applicable to the current codeplug version.
		/// </returns>
		private System.Xml.XmlNode LocateFieldByCPVer(XmlNode xnTopField, string sDeviceVer)
		{
			XmlNode			xnResult = null;
			try
			{
				String sFieldCPVerString = String.Empty;

				// "VAR" on the top node means the versions are held on its child nodes. A matching
				// child selects the top node, not that child, and null means no version fits.
				if (xnTopField.Attributes[BEACON_CVT16].Value.Equals("VAR"))
				{
					for (int i = 0; i < xnTopField.ChildNodes.Count; i++)
					{
						XmlNode tmp = xnTopField.ChildNodes[i];
						// Every child is expected to carry the version attribute. A text or
						// comment child, or a child without it, throws, and that goes to HandleE.
						sFieldCPVerString = tmp.Attributes[BEACON_CVT16].Value;
						if (ApplicableCheck(sFieldCPVerString, sDeviceVer))
						{
							xnResult = xnTopField;
							break;
						}
					}
				}
				else
				{
					sFieldCPVerString = xnTopField.Attributes[BEACON_CVT16].Value;
					if (ApplicableCheck(sFieldCPVerString, sDeviceVer))
					{
						xnResult = xnTopField;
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
			return xnResult;
		}

		/// <summary>
		/// Locate a tag that match the current applicable tag ID and codeplug size.
		/// </summary>
		/// <remarks>
		/// To serve the requirement of adapting to future codeplug version change, this method 
		/// is added to locate the two new elements 'MIN_ADP_CPVER'(*) and 'MAX_ADP_CPVER'(*) in Codeplug 2.0
		/// 
		/// * The given code plug field's sub-elements are scanned to check if it carries an attribute
		/// value that fit the given codeplug version.
		///  1. The MIN_ADP_CPVER can be provided in certain CPVER parameters to describe the 
		/// 	minimum codeplug version where a particular field is supported.
		///  2. The MAX_ADP_CPVER can be provided in certain CPVER parameters to describe the 
		/// 	maximum(previous) codeplug version where a particular field is supported. THis MAX_ADP_CPVER
		/// 	is not inclusive.
		///  3. If the MIN_ADP_CPVER is not provided, the value is assumed to be 0.000 which is the most
		/// 	general definition. If the MAX_ADP_CPVER is not provided, the value is assumed to be 999.999 
		/// 	which is the largest version number. (according to specification)
		/// </remarks>
		/// <param name="xnlFieldList">Given XML Node list.</param>
		/// <returns>the node that match requirement.</returns>
		private XmlNode LocateFieldByCPVerSize(XmlNodeList xnlFieldList)
		{
			XmlNode result = null;
			try
			{
				String fieldCPVerString = String.Empty;
				for(int i=0; i<xnlFieldList.Count; i++)
				{
					// The first node whose version range and optional EEPROM size fit the device
					// wins, so the list order decides between overlapping definitions. A node
					// without EEPROM matches any size.
					fieldCPVerString = xnlFieldList[i].Attributes[BEACON_CVT16].Value;
					String fieldCPSize = xnlFieldList[i].Attributes["EEPROM"] == null ? null 
						: xnlFieldList[i].Attributes["EEPROM"].Value;
					if(ApplicableCheck(fieldCPVerString, fieldCPSize)) 
					{
						result = xnlFieldList[i];
						break;
					}
				}
				if (result == null)
				{
					CCustomException cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_SIZE_CAPACITY_NOT_MATCH, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "LocateFieldByCPVerSize", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce;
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
			return result;
		}

		/// <summary>
		/// Check if the element's codeplug version defintion is applicable to the device by comparing
		/// its codeplug version and device's codeplug version.
		/// </summary>
		/// <param name="cpVerRange">Codeplug version range in column 1.</param>
		/// <param name="cpSize">Device's codeplug version.</param>
		/// <returns>true or false.</returns>
		private bool ApplicableCheck(string cpVerRange, string cpSize)
		{
			// cpVerRange is a comma separated list of versions, each compared with the device
			// version. Each one is also checked against the device size, and it is enough for one
			// of them to pass both. For example "1.000, 2.000" is tried as "1.000" and then
			// "2.000". Despite its name, cpSize is the element's EEPROM size, not a version.
			bool res = false;
			int index = 0;
			int tmp = -1;
			string str = string.Empty;
			// get dev cp ver string
			string dev_cp_ver_string;
			m_cdiDeviceInfo.GetCPVer_4digital(out dev_cp_ver_string);
			// get dev cp size string
			string dev_cp_size;
			m_cdiDeviceInfo.GetCPSize(out dev_cp_size);

			while (cpVerRange.IndexOf(',', index) != -1)
			{
				tmp = cpVerRange.IndexOf(',', index);
				str = cpVerRange.Substring(index, tmp - index).Trim();
				if (m_xpXmlProcess.CompareCPVersion(str, dev_cp_ver_string) && 
					this.CodeplugSizeCheck(cpSize, dev_cp_size))
				{
					res = true;	break;
				}
				else
				{
					index = tmp + 1;
				}
			}

			// The text after the last comma, or the whole string if there is no comma, is only
			// checked here, after the loop.
			if (!res)
			{
				str = cpVerRange.Substring(index).Trim();
				if (m_xpXmlProcess.CompareCPVersion(str, dev_cp_ver_string) && 
					this.CodeplugSizeCheck(cpSize, dev_cp_size))
				{
					res = true;
				}
			}
			return res;
		}

		/// <summary>
		/// Compare codeplug size capacity of given element with codeplug size capacity of the device.
		/// </summary>
		/// <param name="cpSize">Codeplug size capacity.</param>
		/// <param name="deviceSize">Device codeplug size capacity.</param>
		/// <returns>true or false.</returns>
		private bool CodeplugSizeCheck(string cpSize, string deviceSize)
		{
			// A null size means the definition does not depend on size. Otherwise the strings must
			// match exactly, including case and spacing.
			if (cpSize == null)
				return true;
			else
				return cpSize.Equals(deviceSize);
		}

		/// <summary>
		/// Create default attributes for XML element.
		/// </summary>
		/// <param name="xnField">Target element.</param>
		private void CreateDefAttribute(ref XmlNode xnField)
		{
			try
			{
				XmlAttribute	xaApplicable;
				XmlAttribute	xaListID;

				XmlDocument		xdDoc = xnField.OwnerDocument;

				xaApplicable = xdDoc.CreateAttribute("Applicable");
				xaApplicable.Value = "Enabled";
			
				xnField.Attributes.Append(xaApplicable);

				xaListID = xdDoc.CreateAttribute(LISTID);
				xaListID.Value = "0";

				xnField.Attributes.Append(xaListID);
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
		/// Create attribute
		/// </summary>
		/// <param name="xnField">XML element.</param>
		/// <param name="sApplicable">Attribute Applicable value.</param>
		/// <param name="iListID">Attribute ListID</param>
		private void CreateAttribute(ref XmlNode xnField, string sApplicable, int iListID)
		{
			try
			{
				XmlAttribute	xaApplicable;
				XmlAttribute	xaListID;

				XmlDocument		xdDoc = xnField.OwnerDocument;

				xaApplicable = xdDoc.CreateAttribute("Applicable");
				xaApplicable.Value = sApplicable;
			
				xnField.Attributes.Append(xaApplicable);

				xaListID = xdDoc.CreateAttribute(LISTID);
				xaListID.Value = iListID.ToString(NumberFormatInfo.InvariantInfo);

				xnField.Attributes.Append(xaListID);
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
		/// Replace the tail of the type ID with the list type suffix.
		/// </summary>
		/// <param name="sTypeID"></param>
		/// <returns></returns>
		private String GetListParentTagByTypeID(string sTypeID)
		{
			int		iLength = sTypeID.Length;
			// This assumes sTypeID is at least as long as DLT_TYPE, and replaces that many
			// trailing characters with it; a shorter ID throws.
			return sTypeID.Substring(0, iLength - DLT_TYPE.Length) + DLT_TYPE;
		}

		/// <summary>
		/// No empty arraylist allowed 
		/// </summary>
		/// <param name="al">arraylist</param>
		private void NoEmptyArrayListAllowed(ArrayList al)
		{
			if (al.Count == 0)
			{
				CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_NO_ID_INFO_IDENTIFIED, 
					NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "NoEmptyArrayListAllowed", 
					Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw cce;
			}
		}

		/// <summary>
		/// Read a block of codeplug data from the radio and unpack it.
		/// </summary>
		/// <param name="interfaceRCPCtrl">Radio codeplug control interface.</param>
		/// <param name="bRegion">First channel#.</param>
		/// <param name="sTypeID">Entry type ID.</param>
		/// <param name="AutoCorrectionReq">Indicates whether if we need to auto correct version info in codeplug file before saving it.</param>
		/// <param name="xnType">XML node</param>
		public void  ReadAndUnpackOneBlock(
			ref IRadioCodeplugController	interfaceRCPCtrl, 
			byte			bRegion,                                        
			String			sTypeID,
			ref bool		AutoCorrectionReq,
			ref XmlNode    xnType)
		{
			
		}

		/// <summary>
		/// Load XML from string. 
		/// </summary>
		/// <param name="xdDoc">XML document.</param>
		/// <param name="sXml">XML string.</param>
		private void LoadXmlString(ref XmlDocument xdDoc, string sXml)
		{
			try
			{
				// Clearing the resolver stops the loader from fetching external DTDs or entities
				// named in the document.
				xdDoc.XmlResolver = null;
				xdDoc.LoadXml(sXml);
			}
			catch
			{
				CCustomException	cce = null;
				cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(
					CCustomException.HRESULT.HR_BC_CP_NotLegitimateCodeplugFile, 
					NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "LoadXmlString", 
					Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw cce;
			}
		}

		/// <summary>
		/// Load XML file. 
		/// </summary>
		/// <param name="xdDoc">XML document.</param>
		/// <param name="sFullPathAndFile">Full path and file name.</param>
		private void LoadXmlFile(ref XmlDocument xdDoc, string sFullPathAndFile)
		{
			// A missing file and a file that does not parse are reported with different codes.
			if (File.Exists(sFullPathAndFile))
			{
				try
				{
					xdDoc.XmlResolver = null;
					xdDoc.Load(sFullPathAndFile);
				}
				catch
				{
					CCustomException	cce = null;
					cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(
						CCustomException.HRESULT.HR_BC_CP_NotLegitimateCodeplugFile, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "LoadXmlFile", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce;
				}
			}
			else
			{
				CCustomException	cce = null;
				cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(
					CCustomException.HRESULT.HR_BC_CP_NOT_FOUND_CP_FILE, 
					NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "LoadXmlFile", 
					Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw cce;
			}
		}

		/// <summary>
		/// Convert byte array to ArrayList from start to end.
		/// </summary>
		/// <param name="bBuf">Buff array.</param>
		/// <param name="alDataList">ArrayList. </param>
		private void CvtBufArray2ArrayList(
			Byte[]			bBuf, 
			out ArrayList	alDataList)
		{
			// Block stream layout read here: 1 byte partition ID (skipped), 4 byte block count,
			// then per block 2 byte ISH type, 2 byte ISH ID, 2 byte data length and that many data
			// bytes. For example one block of 3 data bytes takes 1 + 4 + 2 + 2 + 2 + 3 = 14 bytes.
			// The count and lengths are trusted, so a short buffer makes Array.Copy throw, and
			// that goes to HandleE.
			alDataList = null;

			int				iCurrentPos;

			int				iNumBytesPartition;
			int				iNumBytesNumberOfDataBlock;
			int				iNumBytesISHType;
			int				iNumBytesISHID;
			int				iNumBytesDataLength;

			Byte[]			abtNumBytesNumberOfDataBlock;
			Byte[]			abtNumBytesISHType;
			Byte[]			abtNumBytesISHID;
			Byte[]			abtNumBytesDataLength;

			int				iDummy;
			int				iDataBlockNum;
			CData			cdCurrentData = new CData();

			try
			{
				iCurrentPos = 0;
				iNumBytesPartition = 1;
				iNumBytesNumberOfDataBlock = 4;
				iNumBytesISHType = 2;
				iNumBytesISHID = 2;
				iNumBytesDataLength = 2;
				abtNumBytesNumberOfDataBlock = new Byte[iNumBytesNumberOfDataBlock];
				abtNumBytesISHType = new Byte[iNumBytesISHType]; 
				abtNumBytesISHID = new Byte[iNumBytesISHID];
				abtNumBytesDataLength = new Byte[iNumBytesDataLength];

				// Skip partition ID
				iCurrentPos = iCurrentPos + iNumBytesPartition;

				// Get number of the data blocks
				Array.Copy(bBuf, iCurrentPos, abtNumBytesNumberOfDataBlock, 0, abtNumBytesNumberOfDataBlock.Length);
				iDummy = 0;
				iDataBlockNum = 0;
				// The block count goes through the converter as a signed int, so a count that
				// decodes to zero or less leaves the list empty.
				m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesNumberOfDataBlock, out iDataBlockNum);

				alDataList = new ArrayList();
				iCurrentPos = iCurrentPos + iNumBytesNumberOfDataBlock;

				// Get each data block
				for (int i = 0; i < iDataBlockNum; i++)
				{
					// Get ISH type
					Array.Copy(bBuf, iCurrentPos, abtNumBytesISHType, 0, abtNumBytesISHType.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesISHType, out iDummy);
					cdCurrentData.usISHType = (UInt16)iDummy;
					iCurrentPos = iCurrentPos + abtNumBytesISHType.Length;

					// Get ISH ID
					Array.Copy(bBuf, iCurrentPos, abtNumBytesISHID, 0, abtNumBytesISHID.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesISHID, out iDummy);
					cdCurrentData.usISHID = (UInt16)iDummy;
					iCurrentPos = iCurrentPos + abtNumBytesISHID.Length;

					// Get data length
					Array.Copy(bBuf, iCurrentPos, abtNumBytesDataLength, 0, abtNumBytesDataLength.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesDataLength, out iDummy);
					cdCurrentData.usDataLength = (UInt16)iDummy;
					iCurrentPos = iCurrentPos + abtNumBytesDataLength.Length;

					// Get data array
					cdCurrentData.abtData = new Byte[cdCurrentData.usDataLength];	// can't reuse array
					Array.Copy(bBuf, iCurrentPos, cdCurrentData.abtData, 0, cdCurrentData.usDataLength);
					alDataList.Add(cdCurrentData);
					iCurrentPos = iCurrentPos + cdCurrentData.usDataLength;
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Convert byte array to ISH type array.
		/// </summary>
		/// <param name="bBuf">Buff array.</param>
		/// <param name="alDataList">ArrayList. </param>
		private void CvtISHTypeArray2ArrayList(Byte[] bBuf, out ArrayList alDataList)
		{
			alDataList = null;
			try
			{
				CCustomException	cce1;

				// The length must be even, since each entry is 2 bytes. An empty buffer passes and
				// gives an empty list.
				if (bBuf.Length != (bBuf.Length / 2 * 2))
				{
					cce1 = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_ISH_TYPE_NO_EVEN_SIZE, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CvtISHTypeArray2ArrayList", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce1;
				}

				int iNumBytesISHType = 2;
				int iCurrentPos = 0;
				int iDummy = 0;
				Byte[] abtNumBytesISHType = new Byte[iNumBytesISHType]; 

				if (alDataList == null) 
					alDataList = new ArrayList();

				for (int i = 0, N = bBuf.Length / iNumBytesISHType; i < N; i++)
				{					
					Array.Copy(bBuf, iCurrentPos, abtNumBytesISHType, 0, abtNumBytesISHType.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesISHType, out iDummy);
					alDataList.Add((UInt16)iDummy);
					iCurrentPos = iCurrentPos + iNumBytesISHType;
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Convert byte array to ISH type ID array.
		/// </summary>
		/// <param name="bBuf">Buff array.</param>
		/// <param name="alDataList">ArrayList. </param>
		private void CvtISHTypeIDArray2ArrayList(Byte[] bBuf, out ArrayList alDataList)
		{
			alDataList = null;
			try
			{
				CCustomException	cce1;

				// Only evenness is checked, while each entry here is 4 bytes. A length such as 6
				// passes, and its last 2 bytes are dropped by the integer division in the loop
				// bound.
				if (bBuf.Length != (bBuf.Length / 2 * 2))
				{
					cce1 = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_ISH_TYPE_NO_EVEN_SIZE, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "CvtISHTypeArray2ArrayList", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce1;
				}

				int		iNumBytesISHType = 2;
				int		iNumBytesISHID = 2;
				int		iCurrentPos = 0;
				int		iDummy = 0;
				Byte[]  abtNumBytesISHType = new Byte[iNumBytesISHType];
				Byte[]  abtNumBytesISHID = new Byte[iNumBytesISHID]; 

				if (alDataList == null) 
					alDataList = new ArrayList();

				for (int i = 0, N = bBuf.Length / (iNumBytesISHType + iNumBytesISHID); i < N; i++)
				{
					CDataTypeID cdt;

					Array.Copy(bBuf, iCurrentPos, abtNumBytesISHType, 0, abtNumBytesISHType.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesISHType, out iDummy);
					cdt.usISHType = (UInt16)iDummy;
					iCurrentPos = iCurrentPos + iNumBytesISHType;

					Array.Copy(bBuf, iCurrentPos, abtNumBytesISHID, 0, abtNumBytesISHID.Length);
					m_cdcDataConvert.LCvtByteArrayToInt(ref abtNumBytesISHID, out iDummy);
					cdt.usISHID = (UInt16)iDummy;
					iCurrentPos = iCurrentPos + iNumBytesISHID;

					alDataList.Add(cdt);
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Convert arraylist to byte array.
		/// </summary>
		/// <param name="alDataList">ArrayList</param>
		/// <param name="iPartition">Partition type</param>
		/// <param name="bBuf">Buffer array.</param>
		private void CvtArrayList2BufArray(
			ref ArrayList	alDataList,
			int				iPartition,
			out byte[]		bBuf)
		{
			// This writes the same layout that CvtBufArray2ArrayList reads. The length written for
			// each block comes from abtData.Length and is stored in 2 bytes, so a block longer
			// than 65535 bytes cannot be described correctly.
			bBuf = null;

			try
			{
				int				iCurrentPos = 0;

				int				iNumBytesPartition = 1;
				int				iNumBytesNumberOfDataBlock = 4;
				int				iNumBytesISHType = 2;
				int				iNumBytesISHID = 2;
				int				iNumBytesDataLength = 2;

				Byte[]			abtPartition;
				Byte[]			abtNumberOfBlock;
				Byte[]			abtCurrentDataISHType;
				Byte[]			abtCurrentDataISHID;
				Byte[]			abtCurrentDataLength;

				int				iNumberOfBlock = alDataList.Count;
				// The buffer size is the 5 byte header plus 6 bytes of header and the data for
				// each block, worked out before anything is written so that one allocation is
				// enough.
				int				iLength = iNumBytesPartition + iNumBytesNumberOfDataBlock;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					iLength = iLength + iNumBytesISHType 
						+ iNumBytesISHID 
						+ iNumBytesDataLength
						+ ((CData)alDataList[i]).abtData.Length;
				}

				bBuf = new Byte[iLength];

				// get partition number 
				iCurrentPos = 0;
				m_cdcDataConvert.LCvtIntToByteArray(iPartition, out abtPartition, iNumBytesPartition);
				Array.Copy(abtPartition, 0, bBuf, iCurrentPos, abtPartition.Length);
				iCurrentPos = iCurrentPos + iNumBytesPartition;

				// get data block number
				m_cdcDataConvert.LCvtIntToByteArray(iNumberOfBlock, out abtNumberOfBlock, iNumBytesNumberOfDataBlock);
				Array.Copy(abtNumberOfBlock, 0, bBuf, iCurrentPos, abtNumberOfBlock.Length);
				iCurrentPos = iCurrentPos + iNumBytesNumberOfDataBlock;

				// copy each block
				CData	cdCurrentData;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					cdCurrentData = (CData)alDataList[i];

					m_cdcDataConvert.LCvtIntToByteArray(Convert.ToInt32(cdCurrentData.usISHType, NumberFormatInfo.InvariantInfo), out abtCurrentDataISHType, iNumBytesISHType);
					Array.Copy(abtCurrentDataISHType, 0, bBuf, iCurrentPos, abtCurrentDataISHType.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHType;

					m_cdcDataConvert.LCvtIntToByteArray(Convert.ToInt32(cdCurrentData.usISHID, NumberFormatInfo.InvariantInfo), out abtCurrentDataISHID, iNumBytesISHID);
					Array.Copy(abtCurrentDataISHID, 0, bBuf, iCurrentPos, abtCurrentDataISHID.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHID;

					m_cdcDataConvert.LCvtIntToByteArray(Convert.ToInt32(cdCurrentData.abtData.Length, NumberFormatInfo.InvariantInfo), out abtCurrentDataLength, iNumBytesDataLength);
					Array.Copy(abtCurrentDataLength, 0, bBuf, iCurrentPos, abtCurrentDataLength.Length);
					iCurrentPos = iCurrentPos + iNumBytesDataLength;

					Array.Copy(cdCurrentData.abtData, 0, bBuf, iCurrentPos, cdCurrentData.abtData.Length);
					// The position moves by usDataLength while the copy above used abtData.Length.
					// These must agree, or the next block overlaps or leaves a gap and the final
					// copy can run past the buffer.
					iCurrentPos = iCurrentPos + Convert.ToInt32(cdCurrentData.usDataLength, NumberFormatInfo.InvariantInfo);
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Convert arraylist of ID list to byte array.
		/// </summary>
		/// <param name="alListID">ArrayList</param>
		/// <param name="iPartition">Partition type</param>
		/// <param name="usISHType">ISH type</param>
		/// <param name="bBuf">Buffer array.</param>
		private void CvtListIDArrayList2BufArray(
			ref ArrayList	alListID,
			int				iPartition,
			UInt16			usISHType,
			out byte[]		bBuf)
		{
			// Every entry gets the same usISHType and its own ID from alListID, which must hold
			// boxed UInt16 values for the cast to work. For example two IDs give 5 + 2 × 4 = 13
			// bytes.
			bBuf = null;

			try
			{
				int				iCurrentPos = 0;

				int				iNumBytesPartition = 1;
				int				iNumBytesNumberOfDataBlock = 4;
				int				iNumBytesISHType = 2;
				int				iNumBytesISHID = 2;

				Byte[]			abtPartition;
				Byte[]			abtNumberOfBlock;
				Byte[]			abtListISHType;
				Byte[]			abtListID;

				int				iNumberOfBlock = alListID.Count;
				int				iLength = iNumBytesPartition + iNumBytesNumberOfDataBlock;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					iLength = iLength + iNumBytesISHType + iNumBytesISHID;
				}

				bBuf = new Byte[iLength];

				// get partition number 
				iCurrentPos = 0;
				m_cdcDataConvert.LCvtIntToByteArray(iPartition, out abtPartition, iNumBytesPartition);
				Array.Copy(abtPartition, 0, bBuf, iCurrentPos, abtPartition.Length);
				iCurrentPos = iCurrentPos + iNumBytesPartition;

				// get data block number
				m_cdcDataConvert.LCvtIntToByteArray(iNumberOfBlock, out abtNumberOfBlock, iNumBytesNumberOfDataBlock);
				Array.Copy(abtNumberOfBlock, 0, bBuf, iCurrentPos, abtNumberOfBlock.Length);
				iCurrentPos = iCurrentPos + iNumBytesNumberOfDataBlock;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					m_cdcDataConvert.LCvtIntToByteArray(usISHType, out abtListISHType, iNumBytesISHType);
					Array.Copy(abtListISHType, 0, bBuf, iCurrentPos, abtListISHType.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHType;

					m_cdcDataConvert.LCvtIntToByteArray((UInt16)alListID[i], out abtListID, iNumBytesISHID);
					Array.Copy(abtListID, 0, bBuf, iCurrentPos, abtListID.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHID;
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Convert arraylist of ISH type ID to byte array.
		/// </summary>
		/// <param name="alTypeID">ArrayList</param>
		/// <param name="iPartition">Partition type</param>
		/// <param name="bBuf">Buffer array.</param>
		private void CvtTypeIDArrayList2BufArray(
			ref ArrayList	alTypeID,
			int				iPartition,
			out byte[]		bBuf)
		{
			// Entries must be CDataTypeID. Each one takes 4 bytes after the 5 byte header, so an
			// empty list still gives a 5 byte buffer with a count of zero.
			bBuf = null;

			try
			{
				int				iCurrentPos = 0;

				int				iNumBytesPartition = 1;
				int				iNumBytesNumberOfDataBlock = 4;
				int				iNumBytesISHType = 2;
				int				iNumBytesISHID = 2;

				Byte[]			abtPartition;
				Byte[]			abtNumberOfBlock;
				Byte[]			abtTypeISHType;
				Byte[]			abtTypeISHID;

				int				iNumberOfBlock = alTypeID.Count;
				int				iLength = iNumBytesPartition + iNumBytesNumberOfDataBlock;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					iLength = iLength + iNumBytesISHType + iNumBytesISHID;
				}

				bBuf = new Byte[iLength];

				// get partition number 
				iCurrentPos = 0;
				m_cdcDataConvert.LCvtIntToByteArray(iPartition, out abtPartition, iNumBytesPartition);
				Array.Copy(abtPartition, 0, bBuf, iCurrentPos, abtPartition.Length);
				iCurrentPos = iCurrentPos + iNumBytesPartition;

				// get data block number
				m_cdcDataConvert.LCvtIntToByteArray(iNumberOfBlock, out abtNumberOfBlock, iNumBytesNumberOfDataBlock);
				Array.Copy(abtNumberOfBlock, 0, bBuf, iCurrentPos, abtNumberOfBlock.Length);
				iCurrentPos = iCurrentPos + iNumBytesNumberOfDataBlock;

				for (int i = 0; i < iNumberOfBlock; i++)
				{
					m_cdcDataConvert.LCvtIntToByteArray(((CDataTypeID)alTypeID[i]).usISHType, out abtTypeISHType, iNumBytesISHType);
					Array.Copy(abtTypeISHType, 0, bBuf, iCurrentPos, abtTypeISHType.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHType;

					m_cdcDataConvert.LCvtIntToByteArray(((CDataTypeID)alTypeID[i]).usISHID, out abtTypeISHID, iNumBytesISHID);
					Array.Copy(abtTypeISHID, 0, bBuf, iCurrentPos, abtTypeISHID.Length);
					iCurrentPos = iCurrentPos + iNumBytesISHID;
				}
			}
			catch (CCustomException cce)
			{
				throw cce;	//	the original cce
			}
			catch (Exception e)
			{
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// Array copy 
		/// </summary>
		/// <param name="aSource">Source array.</param>
		/// <param name="iSourceStartIndex">Source start index position.</param>
		/// <param name="aTarget">Target array.</param>
		/// <param name="iTargetStartIndex">Target start index position.</param>
		/// <param name="iCopyLength">Length of byte</param>
		private void ArrayCopy(Array aSource, int iSourceStartIndex, Array aTarget, int iTargetStartIndex, int iCopyLength)
		{
			try
			{
				// The bounds are checked up front so that an overrun is reported with this class's
				// own error code and not as an argument exception from Array.Copy.
				if (iSourceStartIndex + iCopyLength > aSource.Length
					||
					iTargetStartIndex + iCopyLength > aTarget.Length)
				{
					CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_ARRAY_TRANSCATION_ERROR, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ArrayCopy", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce;
				}

				Array.Copy(aSource, iSourceStartIndex, aTarget, iTargetStartIndex, iCopyLength);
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
		/// Attach CS partition at the end of XMLDocument and be ready to save to XML file.
		/// </summary>
		/// <param name="xdCP">An XML document.</param>
		private void AttachCSPartition(ref XmlDocument xdCP)
		{
			String		sCPPartFWVer = String.Empty;
			String		sCPPartRadioType = String.Empty;
			
			// Each level is created only if it is missing, so calling this again reuses the
			// elements and only refreshes the firmware version and radio type text.
			XmlNode		xnCSPartitionTag = xdCP.DocumentElement.SelectSingleNode(CS_PARTITION);

			if (xnCSPartitionTag == null)
			{
				xnCSPartitionTag = xdCP.CreateElement(CS_PARTITION);
				xdCP.DocumentElement.AppendChild(xnCSPartitionTag);
			}

			// attach codeplug information partition
			XmlNode		xnCPPartTag = xnCSPartitionTag.SelectSingleNode("CS_INFO_TYPE_GRP");

			if (xnCPPartTag == null)
			{
				xnCPPartTag = xdCP.CreateElement("CS_INFO_TYPE_GRP");
				xnCSPartitionTag.AppendChild(xnCPPartTag);
			}

			XmlNode		xnCPTag = xnCPPartTag.SelectSingleNode(CS_INFO_TYPE);

			if (xnCPTag == null)
			{
				xnCPTag = xdCP.CreateElement(CS_INFO_TYPE);
				xnCPPartTag.AppendChild(xnCPTag);
				// Default attributes are added only to new elements, so elements that already
				// exist keep their Applicable and ListID values.
				this.CreateDefAttribute(ref xnCPTag);
			}

			// attach codeplug firmware version
			m_cdiDeviceInfo.GetFirmwareVer(out sCPPartFWVer);

			XmlNode		xnCPFWVerTag = xnCPTag.SelectSingleNode(CS_FWVER);

			if (xnCPFWVerTag == null)
			{
				xnCPFWVerTag = xdCP.CreateElement(CS_FWVER);
				xnCPTag.AppendChild(xnCPFWVerTag);
				this.CreateDefAttribute(ref xnCPFWVerTag);
			}
			xnCPFWVerTag.InnerText = sCPPartFWVer;

			// attach radio type
			m_cdiDeviceInfo.GetRadioType(out sCPPartRadioType);

			xnCPFWVerTag = xnCPTag.SelectSingleNode("CS_RADIOTYPE");

			if (xnCPFWVerTag == null)
			{
				xnCPFWVerTag = xdCP.CreateElement("CS_RADIOTYPE");
				xnCPTag.AppendChild(xnCPFWVerTag);
				this.CreateDefAttribute(ref xnCPFWVerTag);
			}
			xnCPFWVerTag.InnerText = sCPPartRadioType;
		}

		/// <summary>
		/// Read data from a File to a byte array. 
		/// </summary>
		/// <param name="sPathAndFileName">XML file name.</param>
		/// <param name="ByteXML">Byte array</param>
		private void ReadFile(String sPathAndFileName, 
			out Byte[] ByteXML)
		{
			ByteXML = null;
			FileStream 	fs	=	null;
			FileInfo	fi	=	null;
		
			try
			{
				try
				{
					fi = new FileInfo(sPathAndFileName);
		
					if (!fi.Exists)
					{
						CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_FILE_NOT_EXIST, 
							NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ReadFile", 
							Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw cce;
					}

					try
					{
						// Any IOException from opening, including a sharing violation, is reported
						// as "file in use", not as a general read failure.
						fs = fi.Open(FileMode.Open, FileAccess.Read, FileShare.None);
					}
					catch (IOException)
					{
						CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_FILE_IN_USE, 
							NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ReadFile", 
							Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
						throw cce;
					}

					// The whole file is read and then kept open: the stream is stored in m_fs
					// below rather than closed, and FileShare.None keeps other openers out until
					// the next ReadFile call or some other code closes it. A file at or above 2 GB
					// fails at the Int32 conversion and is reported as a read failure.
					long DLen = fi.Length;
					ByteXML = new Byte[DLen];

					//	Read the file
					fs.Read(ByteXML, 0, Convert.ToInt32(DLen, NumberFormatInfo.InvariantInfo));
				}
				catch (UnauthorizedAccessException)
				{
					CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_FILE_OPEN_FAIL, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ReadFile", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce;
				}
				catch (SecurityException)
				{
					CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_FILE_OPEN_FAIL, 
						NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ReadFile", 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw cce;
				}
			}
			catch (CCustomException cce)
			{
				// On failure the stream opened in this call is closed before rethrowing, and m_fs
				// and m_fi keep whatever the previous successful call left there.
				if (fs != null)
				{
					fs.Close();

					fs	=	null;
					fi	=	null;
				}

				throw cce;	//	the original cce
			}
			catch (Exception)
			{
				if (fs != null)
				{
					fs.Close();

					fs	=	null;
					fi	=	null;
				}

				CCustomException	cce = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.HR_BC_CP_FILE_READ_FAIL, 
					NumberFormatInfo.InvariantInfo), this.GetType().ToString(), "ReadFile", 
					Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw cce;

			}

			// Any stream held from an earlier call is closed before the new one takes its place,
			// so at most one file is held open through m_fs at a time.
			if (m_fs != null)
			{
				m_fs.Close();

				m_fs	=	null;
				m_fi	=	null;
			}

			m_fs	=	fs;
			m_fi	=	fi;
		}
		#endregion
	}
}

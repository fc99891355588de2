/*
 * Edits, adds and pastes records in the CP data document (guiData) using XML update documents.
 * Each public entry point (ModifyItem, AddCPItem, PasteItem) wraps its work in StartUpdates and
 * EndUpdates, and after changing the data calls NeedFreshCache and LogChanges with the update
 * document. New records are built from the same-named template element in m_xdPackUnpackDoc.
 * AddItem takes, for each field, the first variant whose CPVER range covers the device version,
 * fills in defaults, and the callers tag records and fields with ListID and, for listlets,
 * ListLetID. HandleAddOperation copies the new records into the CP data and raises the matching
 * member-quantity field, while paste fills in fields missing from the pasted item before handing
 * it to a routine for its type.
 */
using System;
using System.Xml;
using System.Collections;
using custom_exception;

namespace cpservices
{
  internal partial class CCPXmlHandling
  {
		/// <summary>
		/// Loads the caller's update XML and lets ChkIntegrity check it. It then applies the update
		/// to guiData and writes the document back into sXMLBuffer, so the caller receives the
		/// document that was applied and logged.
		/// </summary>
		public void ModifyItem(ref string sXMLBuffer)
		{
			StartUpdates();
			XmlDocument xdUpdDoc=new XmlDocument();
			CCustomExceptionHandler.HandleNew(xdUpdDoc);
			xdUpdDoc.LoadXml(sXMLBuffer);
			ChkIntegrity(ref xdUpdDoc,true);
			XmlNode xnTmpNode=xdUpdDoc.DocumentElement.FirstChild;
            // The first child decides the path: without a LISTLETID attribute the update is
            // applied as a list change, otherwise each child is matched by its ListID and
            // ListLetID pair.
            if(xnTmpNode.Attributes[LISTLETID]==null)
            {
                ModifyList(guiData,xdUpdDoc);
            }
            else
            {
                ModifyListlet(guiData,xdUpdDoc);
            }
			sXMLBuffer=xdUpdDoc.OuterXml;
			// The cache is marked stale only after guiData has changed, and before the change is
			// logged.
			NeedFreshCache();
			LogChanges(xdUpdDoc);
			EndUpdates();
		}

        /// <summary>
        /// Copies each field value of a listlet update into guiData. It walks a reloaded copy of
        /// the update, so the caller's xdUpdDoc is only read.
        /// </summary>
        private void ModifyListlet(XmlDocument xdCPData, XmlDocument xdUpdDoc)
        {
            XmlDocument xdNewUpdDoc=new XmlDocument();
            CCustomExceptionHandler.HandleNew(xdNewUpdDoc);
            xdNewUpdDoc.LoadXml(xdUpdDoc.OuterXml);
            XmlElement xeCPDataRoot = xdCPData.DocumentElement;
            foreach (XmlNode xnTmpField in xdNewUpdDoc.DocumentElement.ChildNodes)
            {
                if (xnTmpField.NodeType == XmlNodeType.Element)
                {
                    string sFldName = xnTmpField.Name;
                    string sListID = xnTmpField.Attributes[LISTID].InnerText;
                    string sListLetID = string.Empty;
                    sListLetID = xnTmpField.Attributes[LISTLETID].InnerText;
                    string sOriginalTxt = xnTmpField.InnerText;
                    // Matches the first descendant with the same element name whose ListID and
                    // ListLetID attributes both match. For a field NAME with ListID 2 and
                    // ListLetID 5 this gives descendant::NAME[@ListID="2"and@ListLetID="5"].
                    string sXPath = "descendant::" + sFldName + "[@ListID=\"" + sListID + "\"" + "and@ListLetID=\"" + sListLetID + "\"]";
                    XmlNode xnUpdateNode = xeCPDataRoot.SelectSingleNode(sXPath);
                    // Only the text is replaced; the field's attributes stay as they were. If no
                    // such field exists in guiData, xnUpdateNode is null and this assignment
                    // throws.
                    xnUpdateNode.InnerText=sOriginalTxt;
                }
            }
        }
        /// <summary>
        /// Fills a TypeStruct from the child of m_xdTypeIDDoc's root named sTypeID: its STRUCTURE
        /// text, whether ACCESS equals READONLY, its ASSOCIATEDTYPE attribute and its LISTLETNEEDED
        /// flag. When an associated type is named, that type's own node supplies
        /// sAssociateStructure and the UInt16 usAssociatedTypeID from CPVAL.
        /// </summary>
        private void GetStructureInfoByTypeIDString(string sTypeID, out TypeStruct tsStructure)
        {
            // Created before the try block, so the out parameter is assigned even when the lookup
            // fails and HandleE returns.
            tsStructure = new TypeStruct();
            CCustomExceptionHandler.HandleNew(tsStructure);
            try
            {
                XmlNode xnTopNode = m_xdTypeIDDoc.DocumentElement;
                // sTypeID is used as a relative XPath, so it matches a direct child element of the
                // root with that name.
                XmlNode xnCPTypeID = xnTopNode.SelectSingleNode(sTypeID);

                if (xnCPTypeID == null)
                {
                    CCustomException ex= CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_INTERNAL, GetType().ToString(), "GetStructureInfoByTypeIDString", Environment.StackTrace);
                    throw ex;
                }
                tsStructure.sTypeID = xnCPTypeID.Name;
                tsStructure.sStructure = xnCPTypeID[STRUCTURE].InnerText;
                if (xnCPTypeID[ACCESS].InnerText.Equals(READONLY))
                {
                    tsStructure.blReadOnly = true;
                }
                else
                {
                    tsStructure.blReadOnly = false;
                }
                if (xnCPTypeID.Attributes[ASSOCIATEDTYPE] != null)
                {
                    tsStructure.sAssociatedTypeID = xnCPTypeID.Attributes[ASSOCIATEDTYPE].Value;
                }
                else
                {
                    tsStructure.sAssociatedTypeID = string.Empty;
                }
                if (xnCPTypeID.Attributes[LISTLETNEEDED] != null)
                {
                    // Only the exact value "1" turns the flag on; any other value, or a missing
                    // attribute, leaves it false.
                    if (xnCPTypeID.Attributes[LISTLETNEEDED].Value.Equals("1"))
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
                // An empty sAssociatedTypeID means no associated type, and the two associated-type
                // fields are not assigned here.
                if (!tsStructure.sAssociatedTypeID.Equals(string.Empty))
                {
                    xnCPTypeID = null;
                    xnCPTypeID = xnTopNode.SelectSingleNode(tsStructure.sAssociatedTypeID);
                    if (xnCPTypeID != null)
                    {
                        tsStructure.sAssociateStructure = xnCPTypeID[STRUCTURE].InnerText;
                        // Parsed with the invariant culture; text that is not a number from 0 to
                        // 65535 throws and reaches the general catch below.
                        tsStructure.usAssociatedTypeID = UInt16.Parse(xnCPTypeID[CPVAL].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                    }
                    else
                    {
                        CCustomException ex = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_INTERNAL, GetType().ToString(), "GetStructureInfoByTypeIDString", Environment.StackTrace);
                        throw ex;
                    }
                }
            }
            catch (CCustomException ex)
            {
                // Custom errors pass through unchanged; any other exception goes to HandleE
                // instead.
                throw ex;
            }
            catch (Exception ex)
            {
                CCustomExceptionHandler.HandleE(ex);
            }
        }

	/// <summary>
	/// Loads sXml into xdDoc and turns any exception from LoadXml into a XPSERR_XML_BUF_INVALID
	/// custom exception; the original exception is not kept.
	/// </summary>
	private void LoadXmlString(ref XmlDocument xdDoc,string sXml)
	{
		try
		{
			xdDoc.LoadXml(sXml);
		}
		catch
		{
            CCustomException ex= CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.XPSERR_XML_BUF_INVALID, GetType().ToString(), "LoadXmlString", Environment.StackTrace);
            throw ex;
		}
	}

    /// <summary>
    /// Returns the first node in list order whose CPVER range covers sDeviceVer, or null when none
    /// does. A node without a CPVER attribute throws inside the loop, and that exception goes to
    /// HandleE. If HandleE returns, the result is null, because a match always breaks out of the
    /// loop before the next read.
    /// </summary>
    private XmlNode LocateFieldByCPVer(XmlNodeList xnlFieldList, string sDeviceVer)
    {
        XmlNode xnCachedRec = null;
        try
        {
            for (int i = 0; i < xnlFieldList.Count; i++)
            {
                string sCPVer = xnlFieldList[i].Attributes["CPVER"].Value;
                if (ApplicableCheck(sCPVer, sDeviceVer))
                {
                    xnCachedRec = xnlFieldList[i];
                    break;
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
        return xnCachedRec;
    }
    /// <summary>
    /// Treats cpVerRange as a comma-separated list and returns true as soon as one trimmed entry
    /// passes CompareCPVersion against deviceVer. For "A, B" the loop tests "A" and moves i past
    /// the comma, then the check after the loop tests "B". A range with no comma skips the loop and
    /// tests the whole trimmed string.
    /// </summary>
    private bool ApplicableCheck(string cpVerRange, string deviceVer)
    {
        bool isApplicable = false;
        int i = 0, j = -1;
        string cpVer = string.Empty;
        while (cpVerRange.IndexOf(',', i) != -1)
        {
            j = cpVerRange.IndexOf(',', i);
            cpVer = cpVerRange.Substring(i, j - i).Trim();
            if (xmlProcessObj.CompareCPVersion(cpVer, deviceVer))
            {
                isApplicable = true;
                break;
            }
            i = j + 1;
        }
        // The text after the last comma is never tested inside the loop, so it is checked here.
        if (!isApplicable)
        {
            cpVer = cpVerRange.Substring(i).Trim();
            if (xmlProcessObj.CompareCPVersion(cpVer, deviceVer))
            {
                isApplicable = true;
            }
        }
        return isApplicable;
    }
		/// <summary>
		/// Adds alListID.Count new records of typeName to guiData, taking the list or listlet path
		/// according to GetCPStrucType. The new IDs come back in alAddedID; for SCANCH listlets the
		/// caller's incoming alAddedID[0] is read first (see AddListlet).
		/// </summary>
		public void AddCPItem(string typeName,ArrayList alListID,ref ArrayList alAddedID)
		{
			StartUpdates();
			XmlDocument xdUpdDoc=new XmlDocument();
            CCustomExceptionHandler.HandleNew(xdUpdDoc);
			// The update document starts as an empty UPDATES root. The add path appends the new
			// group and any changed quantity field to it, and that content is what LogChanges
			// records.
			xdUpdDoc.LoadXml("<UPDATES></UPDATES>");

			string sStructure=GetCPStrucType(typeName);
			if(sStructure==LIST)
			{
				AddList(typeName,alListID,xdUpdDoc,guiData,ref alAddedID);
			}
			else if(sStructure==LISTLET)
			{
				AddListlet(typeName,alListID,xdUpdDoc,guiData,ref alAddedID);
			}
			else
			{
                // Any structure other than LIST or LISTLET is reported as an internal error before
                // guiData is touched.
                CCustomException ex = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_INTERNAL, GetType().ToString(), "GetCPStrucType", Environment.StackTrace);
                throw ex;
			}
			NeedFreshCache();
			LogChanges(xdUpdDoc);
			EndUpdates();
		}
		/// <summary>
		/// Builds the new records in xdUpdDoc without merging them into guiData. With
		/// needListletID, alListID[0] is the parent list's ID and the list's length is the number
		/// of listlets; otherwise alListID's entries are replaced by the newly chosen list IDs.
		/// xnGrpNode receives the UPDATES root, not the new group element.
		/// </summary>
		public void AddItemInUpdDoc(string typeName, ArrayList alListID, out ArrayList alAddedID, ref XmlDocument xdUpdDoc, out XmlNode xnGrpNode,bool needListletID)
		{
            xnGrpNode = null;
			// The number of items to create comes from the list's length, not from its values.
			ushort usNeededNum=(ushort)alListID.Count;
			int j=-1,k=0;
            if (needListletID)
            {
                // For listlets the first entry names the parent list. For lists, j stays -1 as a
                // placeholder for CheckItemNum and GetMinAvailID.
                j = Convert.ToInt32(alListID[0], System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            // Capacity is checked before any ID is taken or any node is created, so a full type
            // fails with CCPS_ERR_NO_MEM_AVAIL and nothing changes.
            if (!CheckItemNum(typeName, j, true, usNeededNum))
            {
                CCustomException ex = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_NO_MEM_AVAIL, GetType().ToString(), "AddItemInUpdDoc", Environment.StackTrace);
                throw ex;
            }
			ArrayList alListletAddedID=new ArrayList();
            if (needListletID)//Listlet
            {
                XmlNode xnPackUnpackRoot = m_xdPackUnpackDoc.DocumentElement;
                XmlNode xnItemNode = xnPackUnpackRoot.SelectSingleNode("//" + typeName);

                // The name of the template's parent element is passed to GetMinAvailID together
                // with the parent list ID, and the new listlet IDs come back in alAddedID.
                string sPackUnpackParent = xnItemNode.ParentNode.Name;
                alAddedID = new ArrayList();
                //Get the ID calculation start
                GetMinAvailID(typeName, sPackUnpackParent, j, usNeededNum, LISTLETID, ref alAddedID);
                // Only the first usNeededNum IDs are kept for tagging the records.
                for (k = 0; k < usNeededNum; k++)
                {
                    alListletAddedID.Add(alAddedID[k]);
                }
            }
            else//List
            {
                alAddedID = new ArrayList();
                GetMinAvailID(typeName, string.Empty, j, usNeededNum, LISTID, ref alAddedID);
                // The caller's ArrayList object is cleared and refilled, so the caller sees the
                // new list IDs and the loop below reads them by index.
                alListID.Clear();
                for (k = 0; k < usNeededNum; k++)
                {
                    alListID.Add(alAddedID[k]);
                }
            }

			//generate the xml document
			XmlNode xnUpdRoot=xdUpdDoc.DocumentElement;   //updates tag
			XmlDocument xdOwnerDoc=xnUpdRoot.OwnerDocument;
			XmlNode xnNewItem=xdOwnerDoc.CreateElement(typeName + "_GRP");

			for (int i=0;i<usNeededNum;i++)
			{
				AddItem(typeName,ref xnNewItem);//an item created
				// For lists this is a new ID. For listlets alListID keeps the caller's values, so
				// listlet i takes its ListID from the caller's entry at the same index.
				j=Convert.ToInt32(alListID[i],System.Globalization.NumberFormatInfo.InvariantInfo);
				XmlAttribute xatListID=xdOwnerDoc.CreateAttribute(LISTID);
				xatListID.Value=j.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
				// AddItem appended the new record as the group's last child, so LastChild is the
				// record just built. The ID goes on the record and, in the loop below, on each of
				// its fields.
				xnNewItem.LastChild.Attributes.Append(xatListID);
				//appending ListID to all the fields
				for (int l=0;l<xnNewItem.LastChild.ChildNodes.Count;l++)
				{
					xatListID=xdOwnerDoc.CreateAttribute(LISTID);
					xatListID.Value=j.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
					xnNewItem.LastChild.ChildNodes[l].Attributes.Append(xatListID);
				}
                //the generation of Listlet tag
                if (needListletID)
                {
					// Listlet IDs are taken from alListletAddedID in the same order, pairing the
					// i-th record with the i-th new ID.
					int iListletID=Convert.ToInt32(alListletAddedID[i],System.Globalization.NumberFormatInfo.InvariantInfo);
                    XmlAttribute xatListLetID = xdOwnerDoc.CreateAttribute(LISTLETID);
                    xatListLetID.Value = iListletID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                    xnNewItem.LastChild.Attributes.Append(xatListLetID);
                    //appending ListLetID to all the fields
                    for (int l = 0; l < xnNewItem.LastChild.ChildNodes.Count; l++)
                    {
                        xatListLetID = xdOwnerDoc.CreateAttribute(LISTLETID);
                        xatListLetID.Value = iListletID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                        xnNewItem.LastChild.ChildNodes[l].Attributes.Append(xatListLetID);
                    }
                }
			}
			// The group element joins the UPDATES root only after all its records are tagged.
			xnUpdRoot.AppendChild(xnNewItem);
            xnGrpNode = xnUpdRoot;
		}

		/// <summary>
		/// List version of AddItemInUpdDoc that also merges the result into xdCPData through
		/// HandleAddOperation. alListID is emptied and refilled with the new list IDs, which also
		/// come back in alAddedID.
		/// </summary>
		private void AddList(string typeName, ArrayList alListID, XmlDocument xdUpdDoc,XmlDocument xdCPData, ref ArrayList alAddedID)
		{
			ushort usNeededNum=(ushort)alListID.Count;
			int  j=-1;//<<DUMMY VALUE, used when listID is not needed
			if (!CheckItemNum(typeName,j,true,usNeededNum))
			{
                CCustomException ex = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_NO_MEM_AVAIL, GetType().ToString(), "AddItemInUpdDoc", Environment.StackTrace);
                throw ex;
			}

			alAddedID = new ArrayList();
			//Get the ID calculation start
			GetMinAvailID(typeName, string.Empty, j, usNeededNum, LISTID, ref alAddedID);
            alListID.Clear();
            int k;
            for (k = 0; k < usNeededNum; k++)
            {
                alListID.Add(alAddedID[k]);
            }
			//generate the xml document
			XmlNode xnUpdRoot=xdUpdDoc.DocumentElement;   //updates tag
			XmlDocument xdOwnerDoc=xnUpdRoot.OwnerDocument;
			XmlNode xnNewItem=xdOwnerDoc.CreateElement(typeName + "_GRP");

			for (int i=0;i<usNeededNum;i++)
			{
				AddItem(typeName,ref xnNewItem);//an item created
				j=Convert.ToInt32(alListID[i],System.Globalization.NumberFormatInfo.InvariantInfo);
				XmlAttribute xatListID=xdOwnerDoc.CreateAttribute(LISTID);
				xatListID.Value=j.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
				xnNewItem.LastChild.Attributes.Append(xatListID);
				//appending ListID to all the fields
				for (int l=0;l<xnNewItem.LastChild.ChildNodes.Count;l++)
				{
					xatListID=xdOwnerDoc.CreateAttribute(LISTID);
					xatListID.Value=j.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
					xnNewItem.LastChild.ChildNodes[l].Attributes.Append(xatListID);
				}
			}
			xnUpdRoot.AppendChild(xnNewItem);
			// Merging comes after the group is appended, because HandleAddOperation reads the
			// group as the root's first child.
			HandleAddOperation(xdUpdDoc,xdCPData);
		}

        /// <summary>
        /// For SCANCH, the caller passes an extra value in alAddedID[0]. It is saved first because
        /// AddItemInUpdDoc replaces alAddedID with the new listlet IDs. After the merge, the value
        /// is written into the RWS_SLSCANCH field addressed by the parent list ID and the first new
        /// listlet ID.
        /// </summary>
        private void AddListlet(string typeName, ArrayList alListID, XmlDocument xdUpdDoc, XmlDocument xdCPData, ref ArrayList alAddedID)
        {
			int iExtraVal=0;
            if (typeName == "SCANCH")
            {
				// This cast and the ones below need boxed int values in the lists; elements of
				// other types throw InvalidCastException.
				iExtraVal=(int)alAddedID[0];
            }
			XmlNode xnItemRoot;
			AddItemInUpdDoc(typeName,alListID,out alAddedID,ref xdUpdDoc,out xnItemRoot,true);
			HandleAddOperation(xdUpdDoc,guiData);
			//for the scanch type there are some extra update needed for scanning
            if (typeName == "SCANCH")
            {
				XmlNode xnExtraVal;
				// Only the first added listlet receives the extra value, even when several were
				// added.
				GetPtrToSpecificNode("RWS_SLSCANCH",(int)alListID[0],(int)alAddedID[0],out xnExtraVal);
				xnExtraVal.InnerText=iExtraVal.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
        }
		/// <summary>
		/// Merges the new items from the update document into the CP data, raises the member
		/// quantity of the group they joined by their number and records that quantity field in
		/// the update document.
		/// </summary>
		private void HandleAddOperation(XmlDocument xdUpdDoc, XmlDocument xdCPData)
		{
			//obtain the pure node
			XmlDocument xdTmp=new XmlDocument();
			// Items are read from this copy; xdUpdDoc itself is changed only at the end, when the
			// quantity field is appended.
			xdTmp.LoadXml(xdUpdDoc.OuterXml);
            XmlElement xeUpdRoot = xdTmp.DocumentElement;
            // The root's first child is the _GRP element built by the add path, and the // search
            // returns the first element with that name, which is that group.
            XmlNode xnTmpRoot = xeUpdRoot.SelectSingleNode("//" + xeUpdRoot.FirstChild.Name);
            // Every item of the group is merged.
            XmlNode xnAddedItem = null;
            foreach (XmlNode xnPureNode in xnTmpRoot.ChildNodes)
            {
                //Append the new items into the guiData
                xnAddedItem = xdCPData.ImportNode(xnPureNode, true);

                string sFindText = "//" + xeUpdRoot.FirstChild.Name;
                // A listlet goes under the CP-data group whose ListID matches its own. A list
                // record, which has no LISTLETID, goes under the first element in xdCPData with
                // the group's name.
                if (xnAddedItem.Attributes[LISTLETID] != null)
                {
                    sFindText += "[@ListID=\"" + xnAddedItem.Attributes[LISTID].InnerText + "\"]";
                }
                XmlNode xnTmpPtr=xdCPData.SelectSingleNode(sFindText);
                xnTmpPtr.AppendChild(xnAddedItem);
            }

			//update the member quantity field of the group the item has been added to
			int iAddedListID=Convert.ToInt32( xnAddedItem.Attributes[LISTID].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
			// iAddedListID, read just above, comes from the last merged item; for SCANCH it
			// selects which list's member quantity is raised.
			int iOriValue=0;
			XmlNode xnAddedField=null;
            if (xeUpdRoot.FirstChild.Name == "SCANCH_GRP")
			{
				GetPtrToSpecificNode("RWS_SLSMQTY",iAddedListID,-1,out xnAddedField);
				iOriValue=Convert.ToInt32(xnAddedField.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
				// The quantity rises by the number of items in the group: a stored 3 with two new
				// items becomes 5.
				iOriValue += xnTmpRoot.ChildNodes.Count;
				xnAddedField.InnerText=iOriValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
			}
            else if (xeUpdRoot.FirstChild.Name == "PHONE_GRP")
			{
				// Phone and call lists use one quantity field, addressed with list ID 0 whatever
				// list the items joined.
				GetPtrToSpecificNode("RWS_PHNLISTMEMQTY",0,-1,out xnAddedField);
				iOriValue=Convert.ToInt32(xnAddedField.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
				iOriValue += xnTmpRoot.ChildNodes.Count;
				xnAddedField.InnerText=iOriValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
			}
            else if (xeUpdRoot.FirstChild.Name == "CALL_GRP")
			{
				GetPtrToSpecificNode("RWS_CALLLISTMEMQTY",0,-1,out xnAddedField);
				iOriValue=Convert.ToInt32(xnAddedField.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
				iOriValue += xnTmpRoot.ChildNodes.Count;
				xnAddedField.InnerText=iOriValue.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			if (xnAddedField!=null)//User of List type doesn't need extra values
			{
				// The changed quantity field is copied into the update document so that LogChanges
				// records it along with the new items; other group names leave xnAddedField null
				// and add nothing.
				XmlNode xnAddedValue=xdUpdDoc.ImportNode(xnAddedField,true);
				xdUpdDoc.DocumentElement.AppendChild(xnAddedValue);
			}
		}

		/// <summary>
		/// Appends one new record of type sTypeID to xnListParentTag. The record has
		/// Applicable="Enabled" and one field for each template field in m_xdPackUnpackDoc that has
		/// a variant covering the device's version. Each field gets an Applicable flag from
		/// ValidateAvail and its default value from GetDefault.
		/// </summary>
		private void AddItem(string sTypeID,ref XmlNode xnListParentTag)
		{
			try
			{
				if(!fldRangeObj.ValidateAvail(sTypeID))//Currently the record is not applicable
				{
					// A type that ValidateAvail rejects fails with CCPS_ERR_ALREADY_EXIST before
					// anything is created.
					CCustomException hrExp=CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_ALREADY_EXIST, GetType().ToString(), FUNC_NAME_ADDITEM, Environment.StackTrace);
					throw hrExp;
				}
                
                string deviceCPVer=null;
                // The device version is fetched once and compared with every field's CPVER range
                // below.
                deviceInfoObj.GetCPVer_4digital(out deviceCPVer);
				XmlDocument xdOwnerDoc=xnListParentTag.OwnerDocument;
				//Add the record into Group tag
				XmlNode xnRecord=xdOwnerDoc.CreateNode(XmlNodeType.Element,sTypeID,"");
                XmlAttribute xatApp = xdOwnerDoc.CreateAttribute("Applicable");
                xatApp.Value = "Enabled";
                xnRecord.Attributes.Append(xatApp);
				XmlNode xnPacUnpacRoot=m_xdPackUnpackDoc.DocumentElement;
				XmlNode xnTargetRec=xnPacUnpacRoot.SelectSingleNode("//"+sTypeID);
				if(xnTargetRec==null)
				{
					CCustomException hrExp=CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.XPSERR_TYPE_ID_INVALID, GetType().ToString(), FUNC_NAME_ADDITEM, Environment.StackTrace);
					throw hrExp;
				}
				// The record is attached only after its template is found, so an unknown type adds
				// nothing to the parent.
				xnListParentTag.AppendChild(xnRecord);

                //Add all the applicable fields into record
                for (int i = 0; i < xnTargetRec.ChildNodes.Count; i++)
				{
					string sTmpFldTag=xnTargetRec.ChildNodes[i].Name;
					// Same-named template children are the version variants of one field;
					// SelectNodes gathers them so LocateFieldByCPVer can pick the first that fits.
					XmlNodeList xnClmnList= xnTargetRec.SelectNodes(sTmpFldTag);
					XmlNode xnCachedRec=null;
                    //Locate a right record in terms of CP Version
                        xnCachedRec = LocateFieldByCPVer(xnClmnList, deviceCPVer);
                    //if there list does't need listID, only one node is discovered, and minimun
                    //memory required has been checked already, so it is impossible to get a null value
					if (xnCachedRec!=null)
					{
						string sFldName=string.Empty;
						sFldName=xnCachedRec.Name;
						XmlNode xnFldDoc=xdOwnerDoc.CreateNode(XmlNodeType.Element,sFldName,string.Empty);
						XmlAttribute xatAppID=xdOwnerDoc.CreateAttribute("Applicable");

						// A field that ValidateAvail rejects is still added, but marked NA instead
						// of being left out.
						if(fldRangeObj.ValidateAvail(sFldName))
							xatAppID.Value="Enabled";
						else
						{
							xatAppID.Value="NA";
						}

						xnFldDoc.Attributes.Append(xatAppID);

						// GetDefault gets the field by reference to fill its value, before the
						// field is attached to the record.
						GetDefault(ref xnFldDoc);

						xnRecord.AppendChild(xnFldDoc);
					}
					// Skips this field's other variants when they sit next to each other. With
					// children A, B, B, C, at i=1 two B nodes are found, i becomes 2 and the loop
					// continues at C.
					i+=xnClmnList.Count-1;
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
        /// Completes a pasted item and hands it to the paste routine for its type. Each template
        /// field of typeName that the item lacks, that fits the device's EEPROM size and that is
        /// not marked visible="no" is added. It gets its default value, an Applicable flag and the
        /// item's ListID, plus ListLetID for listlets. The completed XML is returned through
        /// XMLBuffer.
        /// </summary>
        public void PasteItem(ref int addedID,ref string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut )
		{
			StartUpdates();
			int iParBlkID=-1;
			int iItemID=-1;
			//Parse Input XML doc
			XmlDocument xdUpdDoc=new XmlDocument();
			CCustomExceptionHandler.HandleNew(xdUpdDoc);
			xdUpdDoc.LoadXml(XMLBuffer);
			string sStructure=GetCPStrucType(typeName);
			// The pasted item's ListID becomes the parent block ID stamped on every added field.
			iParBlkID=Convert.ToInt32(xdUpdDoc.DocumentElement.FirstChild.Attributes[LISTID].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
			if(sStructure==LISTLET)
				iItemID = Convert.ToInt32(xdUpdDoc.DocumentElement.FirstChild.Attributes[LISTLETID].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

			XmlNode xnPacUnpNode=m_xdPackUnpackDoc.DocumentElement.SelectSingleNode("//"+ typeName);
			if (xnPacUnpNode== null)
			{
                CCustomException ex= CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_NO_SUCH_TYPE, GetType().ToString(), "PasteItem", Environment.StackTrace);
                throw ex;
			}
			XmlNode xnItemNode=xdUpdDoc.DocumentElement.ChildNodes[0]; //item node
			for(int i=0;i<xnPacUnpNode.ChildNodes.Count;i++)
			{
				XmlNode xnTmpClmnNode=xnPacUnpNode.ChildNodes[i];
                string sTmpClmnName = xnTmpClmnNode.Name;
                string eepromSize=xnTmpClmnNode.Attributes["EEPROM"]==null?string.Empty:xnTmpClmnNode.Attributes["EEPROM"].InnerText;
                // Fields tagged for the other EEPROM size are skipped: "16K" fields on an 8K
                // codeplug and "8K" fields on a 16K one. Untagged fields are never skipped here.
                if (((eepromSize == "16K") && (deviceInfoObj.CodeplugIs8K())) || ((eepromSize == "8K") && (deviceInfoObj.CodeplugIs16K())))
                {
                }
                else
                {
                    // Fields already present in the pasted item keep their values; only missing
                    // ones are created.
                    XmlNode xnTmpNode = xnItemNode.SelectSingleNode(sTmpClmnName);
                    if (xnTmpNode == null)
                    {
                        //does not expose in GUI
                        if (xnTmpClmnNode.Attributes["visible"] == null || xnTmpClmnNode.Attributes["visible"].InnerText != "no")
                        {
                            XmlNode xnTmpFldNode = xdUpdDoc.CreateElement(sTmpClmnName);
                            GetDefault(ref xnTmpFldNode);
                            // CH_PHONESYS is added empty instead of with its default.
                            if (sTmpClmnName == "CH_PHONESYS")
                                xnTmpFldNode.InnerText = string.Empty;
                            

                            bool isApplicableField = false;
                            isApplicableField = fldRangeObj.ValidateAvail(sTmpClmnName);

                            XmlAttribute xatAppID = xdUpdDoc.CreateAttribute("Applicable");
                            if (isApplicableField)
                            {
                                xatAppID.Value = "Enabled";
                            }
                            else
                            {
                                xatAppID.Value = "NA";
                            }
                            xnTmpFldNode.Attributes.Append(xatAppID);
                            XmlAttribute xatTmpAttr = xdUpdDoc.CreateAttribute(LISTID);
                            xatTmpAttr.Value = iParBlkID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                            xnTmpFldNode.Attributes.Append(xatTmpAttr);
                            if (sStructure == LISTLET)
                            {
                                xatTmpAttr = xdUpdDoc.CreateAttribute(LISTLETID);
                                xatTmpAttr.Value = iItemID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                                xnTmpFldNode.Attributes.Append(xatTmpAttr);
                            }
                            // Appended to the item node, the root's first child, after the fields
                            // it already has.
                            xdUpdDoc.DocumentElement.ChildNodes[0].AppendChild(xnTmpFldNode);
                        }
                    }
                }
			}
			// The buffer is written back before the structure check, so the caller's XMLBuffer
			// holds the completed item even if the paste is rejected below.
			XMLBuffer=xdUpdDoc.OuterXml;
			// Only LIST structures are pasted; a LISTLET or any other structure ends with
			// CCPS_ERR_INTERNAL.
			if(sStructure==LIST)
			{
				PasteList(ref addedID,XMLBuffer,typeName,pasteOnSameArchive,isCut, xdUpdDoc,guiData);
			}
			else
			{
                CCustomException ex = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.CCPS_ERR_INTERNAL, GetType().ToString(), "GetCPStrucType", Environment.StackTrace);
                throw ex;
			}

			NeedFreshCache();
			LogChanges(xdUpdDoc);
			EndUpdates();
		}

        /// <summary>
        /// Dispatches a list paste to the routine for typeName. Only the eight names tested below
        /// are accepted, so the switch always finds a case, and any other type fails with
        /// XPSERR_PASTE_TYPE.
        /// </summary>
        private void PasteList(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut, XmlDocument xdUpdDoc,XmlDocument xdCPData )
		{
            if ((typeName != "CHANNEL") && (typeName != "CALL") && (typeName != "MDC_SYS") && (typeName != "QCII_SYS") && (typeName != "DTMF_SYS") && (typeName != "PHONE_SYS") && (typeName != "DTMF_CALL") && (typeName != "MDC_CALL"))
			{
                CCustomException ex= CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.XPSERR_PASTE_TYPE, GetType().ToString(), "GetCPStrucType", Environment.StackTrace);
                throw ex;
			}

            switch (typeName)
            {
                case "CHANNEL":
                    {
					    PasteChannel(ref addedID,XMLBuffer, typeName,pasteOnSameArchive,isCut, xdUpdDoc,xdCPData);
						break;
					}
                case "CALL":
                    {
					    PasteCall(ref addedID,XMLBuffer, typeName, pasteOnSameArchive,isCut,xdUpdDoc,xdCPData);
						break;
					}
				case "MDC_SYS":
					{
                        PasteMDCSys(ref addedID, XMLBuffer, typeName, pasteOnSameArchive, isCut, xdUpdDoc, xdCPData);
						break;
				}
				case "DTMF_SYS":
					{
						PasteDTMFSys(ref addedID,XMLBuffer, typeName, pasteOnSameArchive, isCut, xdUpdDoc,xdCPData);
						break;
				}
				case "QCII_SYS":
					{
						PasteQCIISys(ref addedID,XMLBuffer, typeName, pasteOnSameArchive,isCut, xdUpdDoc,xdCPData);
						break;
				}
				case "PHONE_SYS":
					{
						PastePhoneSys(ref addedID,XMLBuffer, typeName, pasteOnSameArchive,isCut, xdUpdDoc,xdCPData);
						break;
				}
				case "DTMF_CALL":
					{
						PasteDtmfCall(ref addedID,XMLBuffer, typeName, pasteOnSameArchive,isCut, xdUpdDoc,xdCPData);
						break;
				}
				case "MDC_CALL":
					{
						PasteMdcCall(ref addedID,XMLBuffer,  typeName,  pasteOnSameArchive, isCut, xdUpdDoc, xdCPData);
						break;
				}
            }
        }
    }
}

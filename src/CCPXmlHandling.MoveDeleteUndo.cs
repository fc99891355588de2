/*
 * Edits the in-memory codeplug document guiData and keeps one-step undo and redo snapshots of it
 * as serialized XML strings. Move and Delete look up the element type's structure in
 * m_xdTypeIDDoc. They then hand off to list or listlet helpers that reorder or remove nodes,
 * adjust dependent count fields through ModifyList, and describe the change in a small UPDATES
 * document. Both wrap their work in StartUpdates and EndUpdates, which snapshot the document
 * before the edit and push that snapshot onto the undo buffer afterwards. When BeginTransaction
 * has been called, EndUpdates records nothing and CommitTransaction pushes the single snapshot
 * taken at the start. Undo and Redo swap snapshots between the two buffers and reload guiData,
 * while the hex, octal, talkaround and model helpers only read or convert values.
 */
namespace cpservices 
{
	#region USING_DIRECTIVES

	using System;
	using System.Collections;
	using System.Xml;
	using System.Text;
	using System.Security.Cryptography;
	using System.Globalization;
	using cpservices;
    using custom_exception;
	#endregion

    /// <summary>
    /// This class facilitates the writing of updated Xmldocument values and ensures 
    /// that codeplug write dependencies are met and in addition, maintains an internal 
    /// undo/redo buffer. 
    /// </summary>
    internal partial class CCPXmlHandling
    {
        /// <summary>
        /// This method moved the data within CP one list entry to another.
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="srcListID"></param>
        /// <param name="destListID"></param>
        /// <param name="xdUpdDoc"></param>
        /// <param name="xdCPData"></param>
        private void MoveList(string typeName, UInt16 srcListID, UInt16 destListID, XmlDocument xdUpdDoc, XmlDocument xdCPData)
        {
            // Moving an entry onto itself changes nothing, so the method returns before any lookup
            // and writes no LISTID entries under POSITION.
            if (srcListID == destListID)
                return;

            // Only these four element types can be moved; any other name throws COULD_NOT_FIND_IT,
            // even though Move has already confirmed that the type's structure is LIST.
            if ((typeName != "CHANNEL") && (typeName != "CALL") && 
                (typeName != "PHONE") && (typeName != "CALL_LIST"))
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.COULD_NOT_FIND_IT), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }


            // Source and destination are found by a linear scan of every typeName element in
            // document order, comparing the LISTID attribute text with the ID's invariant decimal
            // text; the first match wins.
            UInt16 idxSrc = 0, idxDest = 0;
            XmlNode srcNode = null, destNode = null;
            XmlNodeList nodeList = xdCPData.DocumentElement.SelectNodes("//" + typeName);
            for (UInt16 i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Attributes[LISTID].InnerText == srcListID.ToString(CultureInfo.InvariantCulture))
                {
                    idxSrc = i;
                    srcNode = nodeList[i];
                    break;
                }
            }

            for (UInt16 i = 0; i < nodeList.Count; i++)
            {
                if (nodeList[i].Attributes[LISTID].InnerText == destListID.ToString(CultureInfo.InvariantCulture))
                {
                    idxDest = i;
                    destNode = nodeList[i];
                    break;
                }
            }

            // The reorder happens inside the first typeName_GRP element, so source and destination
            // must both be its direct children, or RemoveChild and the insert calls throw.
            string xpath = "//" + typeName + "_GRP";
            XmlNode xnGrpName = xdCPData.DocumentElement.SelectSingleNode(xpath);
            XmlNode importedSrc;
            // The direction picks the insert side so the moved entry lands in the destination's
            // slot. With order 1,2,3,4, moving 4 onto 2 (index 3 > 1) inserts before 2, giving
            // 1,4,2,3. Moving 1 onto 3 (index 0 < 2) inserts after 3, giving 2,3,1,4.
            if (idxSrc > idxDest)
            {
                // ImportNode into the same document yields a deep copy; the copy is inserted and
                // the original removed, so the entry appears only once afterwards.
                importedSrc = xdCPData.ImportNode(srcNode, true);
                xnGrpName.RemoveChild(srcNode);
                xnGrpName.InsertBefore(importedSrc, destNode);
            }
            else
            {

                importedSrc = xdCPData.ImportNode(srcNode, true);
                xnGrpName.RemoveChild(srcNode);
                xnGrpName.InsertAfter(importedSrc, destNode);
            }
            
            // The elements are selected again because the earlier list reflects the order before
            // the move. Each element's LISTID value is then appended, in its new order, under
            // POSITION, which Move created as the first child of UPDATES.
            nodeList = xdCPData.DocumentElement.SelectNodes("//" + typeName);
            XmlNode xnTypeNameContainer = xdUpdDoc.DocumentElement.FirstChild;
            foreach (XmlNode xnTemp in nodeList)
            {
                XmlNode xnNumberObject = xdUpdDoc.CreateElement(LISTID);
                xnNumberObject.InnerText = xnTemp.Attributes[LISTID].InnerText;
                xnTypeNameContainer.AppendChild(xnNumberObject);
            }			
        }
        
        /// <summary>
        /// Facilitates the movement of data within the codeplug.
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="srcListID"></param>
        /// <param name="srcListLetID"></param>
        /// <param name="destListID"></param>
        /// <param name="destListLetID"></param>
        public void Move(string typeName, UInt16 srcListID, UInt16 srcListLetID, UInt16 destListID, UInt16 destListLetID)
        {
            // Captures the pre-edit snapshot that EndUpdates later pushes onto the undo buffer,
            // unless a transaction is already open.
            StartUpdates();

            //create movement document
            XmlDocument xdUpdDoc = new XmlDocument();
            CCustomExceptionHandler.HandleNew(xdUpdDoc);
            xdUpdDoc.LoadXml("<UPDATES></UPDATES>");
            // The update document takes the shape UPDATES/POSITION[@TypeName], and MoveList fills
            // POSITION with one LISTID element per entry.
            XmlNode xnPositionGroup = xdUpdDoc.CreateElement("POSITION");
            XmlAttribute attributeObj = xdUpdDoc.CreateAttribute("TypeName");
            attributeObj.InnerText = typeName;
            xnPositionGroup.Attributes.Append(attributeObj);
            xdUpdDoc.DocumentElement.AppendChild(xnPositionGroup);

            // The structure type comes from m_xdTypeIDDoc; an unknown type throws inside
            // GetCPStrucType. A known type whose structure isn't LIST throws
            // BAD_CONTAINER_REFERENCE below, so listlet types can't be moved.
            string structype = GetCPStrucType(typeName);
            if (structype == LIST)
            {
                MoveList(typeName, srcListID, destListID, xdUpdDoc, this.guiData);
            }
            else
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.BAD_CONTAINER_REFERENCE), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }
            
            // The cache is marked stale only after guiData has changed, and EndUpdates runs last
            // so the undo entry is the state from before this move.
            NeedFreshCache();
            LogChanges(xdUpdDoc);
            EndUpdates();
        }
		
        /// <summary>
        /// Scans a list of SortedLists and returns the first non-empty one whose first value's
        /// sTypeID equals sDelType. It returns null when alDelItems is null or nothing matches.
        /// Only index 0 of each list is inspected, so a list is matched by its first entry alone.
        /// </summary>
        private SortedList GetDelSortedList(ArrayList alDelItems, string sDelType)
        {
            SortedList retVal = null;
            if (alDelItems != null)
            {
                for (int i = 0; i < alDelItems.Count; i++)
                {
                    SortedList sl = (SortedList)alDelItems[i];
                    if (sl != null && sl.Count > 0)
                    {
                        if (((DeleteItemDataNewID)sl.GetByIndex(0)).sTypeID.Equals(sDelType))
                        {
                            retVal = sl;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Evaluates the string positionally: each character goes through HexCharToInt and is
        /// weighted by 16 raised to its distance from the right end. "12" gives 1*16 + 2 = 18, and
        /// an empty string gives 0. With nine or more characters the weight 16^8 no longer fits a
        /// UInt32, so Convert.ToUInt32 throws OverflowException.
        /// </summary>
        private UInt32 HexStringToDec(string sHex)
        {
            UInt32 uiRet = 0;
            int len = sHex.Length;
            for (int i = 0; i < len; i++)
            {
                UInt32 digit = (UInt32)this.HexCharToInt(Convert.ToChar(sHex.Substring(i, 1)));
                uiRet = uiRet + digit * Convert.ToUInt32(Math.Pow(16, len - 1 - i));
            }
            return uiRet;
        }

        /// <summary>
        /// Divides repeatedly by 16, prepending each remainder so the digits end up most
        /// significant first. count never changes, so the divisor is 16 on every pass. 255 yields
        /// remainders 15 and 15 before the quotient reaches 0, and zero runs the do-loop once and
        /// returns a single digit.
        /// </summary>
        private string DecToHexString(UInt64 ulVal)
        {
            StringBuilder sbTemp = new StringBuilder();
            UInt64 num = ulVal;
            int count = 1;
            do
            {
                int divisor = Convert.ToInt32(Math.Pow(16, count), NumberFormatInfo.InvariantInfo);
                int remainder = (int)(num % (UInt64)divisor);
                char cRemainder = IntToHexChar(remainder);
                sbTemp.Insert(0, cRemainder);
                num = num / (UInt64)divisor;
            } while (num != 0);

            return sbTemp.ToString();
        }

        private char IntToHexChar(int iInt)
        {
            char result;
            // Values outside 0..15 throw custom exception code 1089 before any conversion takes
            // place.
            if (iInt > 15 || iInt < 0)
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(1089u, this.GetType().ToString(), "IntToHexChar",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }
            // 0..9 become their single invariant-culture digit character; larger values are offset
            // from character code 65 ('A') by iInt minus DECIMAL.
            if (iInt >= 0 && iInt <= 9)
            {
                result = iInt.ToString(CultureInfo.InvariantCulture)[0];
            }
            else
            {
                int charConvert = 65;
                charConvert = iInt + charConvert - DECIMAL;
                result = Convert.ToChar(charConvert);

            }
            return result;
        }

        private int HexCharToInt(char cHex)
        {
            int result;
            // Upper-casing first lets lower-case a-f take the same branch as A-F.
            string sTemp = cHex.ToString(CultureInfo.InvariantCulture).ToUpper();
            char cTemp = Convert.ToChar(sTemp);

            if (Char.IsDigit(cTemp))
            {
                result = Convert.ToInt16(cTemp.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) ;
            }
            else
            {
                // Codes 65..70 are 'A'..'F'; each maps to its distance from 'A' plus DECIMAL,
                // which reverses IntToHexChar's letter branch.
                if (cTemp >= 65 && cTemp <= 70)
                {
                    int chAssVal = Convert.ToInt16(cTemp, CultureInfo.InvariantCulture) ;
                    result = chAssVal - 65 + DECIMAL;
                }
                else
                {
                    // Any other character throws code 1089, the same code IntToHexChar uses for
                    // out-of-range values.
                    result = 0;
                    CCustomException cex = CCustomExceptionHandler.CreateException(1089u, this.GetType().ToString(), "HexCharToInt",
                        Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                    throw cex;
                }
            }
            return result;
        }

        /// <summary>
        /// Peels digits off uiOctal with % and / by DECIMAL, least significant first. It then folds
        /// them back from the most significant end as uiRetVal*OCTAL + digit, so the same digit
        /// sequence is read in base OCTAL. Zero produces an empty digit list and returns 0.
        /// </summary>
        private UInt32 OctToNum(UInt32 uiOctal)
        {
            UInt32 uiRetVal = 0;
            ArrayList alOct = new ArrayList();
            for (UInt32 i = uiOctal; i != 0; i = i / DECIMAL)
            {
                alOct.Add(i % DECIMAL);
            }
            for(int i = alOct.Count - 1; i >= 0; i--)
            {
                uiRetVal = uiRetVal * OCTAL + Convert.ToUInt32(alOct[i]);
            }
            return uiRetVal;
        }

        /// <summary>
        /// For each CP_TALKAROUNDEN element whose Applicable attribute is "Enabled" and whose value
        /// is "1", this sets the CP_USELD field with the same list ID to "OFF". It writes guiData
        /// directly and calls neither StartUpdates, EndUpdates nor NeedFreshCache.
        /// </summary>
        public void HandleWriteDpndcy()
        {
            XmlNodeList xnTACh = guiData.SelectNodes("//CP_TALKAROUNDEN");
                
            for (int i = 0; i < xnTACh.Count; i++)
            {
                XmlNode xnTemp = xnTACh[i];
                // Every CP_TALKAROUNDEN element must carry an Applicable attribute, and a matching
                // one must carry LISTID; otherwise reading .Value dereferences null.
                if ((xnTemp.Attributes["Applicable"].Value.Equals("Enabled")) &&
                    (xnTemp.InnerText.Equals("1")))
                {

                    int iChListId = Convert.ToInt32(xnTemp.Attributes[LISTID].Value, CultureInfo.InvariantCulture);
                    XmlNode xnChShortNameEn;
                    // -1 is passed as the third argument, as in every list-level field lookup in
                    // this file. The output node is used without a null check, so the field must
                    // exist for that list.
                    this.GetPtrToSpecificNode("CP_USELD", iChListId, -1, out xnChShortNameEn);
                    xnChShortNameEn.InnerText = "OFF";
                }
            }
		}

        /// <summary>
        /// This method reloads the state stored in the redo buffer. Older 
        /// information is discarded; only the last state is maintained.
        /// </summary>
        public void Redo()
        {
            // The current state is pushed onto undo before the redo snapshot is loaded, so a
            // following Undo returns to the state Redo replaced. A sole existing undo entry is
            // dropped first, so these pushes keep undo at one entry.
            if (m_undoBuffer.Count == 1)
                m_undoBuffer.RemoveAt(0);

            m_undoBuffer.Add(guiData.OuterXml);

            // The last redo entry is read but not removed, so two Redo calls in a row reload the
            // same snapshot. If redo is empty, guiData stays as it is, but its current state is
            // still pushed onto undo.
            if (m_redoBuffer.Count > 0)
            {
                string strXml;
                strXml = Convert.ToString(this.m_redoBuffer[this.m_redoBuffer.Count - 1]);
                guiData.LoadXml(strXml);
            }
            NeedFreshCache();
        }

        /// <summary>
        /// This method reloads the state stored in the undo buffer. Older 
        /// information is discarded; only the last state is maintained.
        /// </summary>
        public void Undo()
        {
            // Mirrors Redo: the current state goes to redo, replacing a sole existing entry, and
            // then the last undo snapshot, if any, is loaded. The undo entry itself stays in the
            // buffer.
            if (m_redoBuffer.Count == 1)
                m_redoBuffer.RemoveAt(0);

            m_redoBuffer.Add(guiData.OuterXml);

            if (m_undoBuffer.Count > 0)
            {
                string strXml;
                strXml = Convert.ToString(m_undoBuffer[m_undoBuffer.Count - 1]);
                guiData.LoadXml(strXml);
            }
            NeedFreshCache();
        }

        public void StartUpdates()
        {
            // start transaction only if not already started
            // if explicitly starting a transaction we will hold onto 
            // this clone otherwise this will get cleaned up when we
            // call end-updates
            if (!m_transStarted)
                m_tempCPData = guiData.OuterXml;
        }

        /// <summary>
        /// This method is called before a modification (xml document to xml document)
        /// is committed as a transaction.
        /// </summary>
        public void EndUpdates()
        {
            // Outside a transaction, the snapshot from StartUpdates is pushed onto undo, replacing
            // a sole existing entry. Inside a transaction nothing is recorded here and
            // CommitTransaction does it instead. An empty snapshot string is never pushed.
            if (!m_transStarted)
            {
                // otherwise, need to record the clone made during StartUpdates
                if (m_undoBuffer.Count == 1)
                    m_undoBuffer.RemoveAt(0);

                if (m_tempCPData != String.Empty)
                    m_undoBuffer.Add(m_tempCPData);
            }
        }

        /// <summary>
        /// BeginTransaction, CommitTransaction is another way to control starting and
        /// ending a transaction.  This is for convenience when we have multiple 
        /// Update* functions being called and we want one transaction for them all
        /// </summary>
		public void BeginTransaction()
		{
			// Setting the flag makes StartUpdates keep this snapshot and EndUpdates skip
			// recording, so every Move or Delete before CommitTransaction is undone as one step.
			m_transStarted = true;
			m_tempCPData = guiData.OuterXml;
		}

        /// <summary>
        /// BeginTransaction, CommitTransaction is another way to control starting and
        /// ending a transaction.  This is for convenience when we have multiple 
        /// Update* functions being called and we want one transaction for them all
        /// </summary>		
        public void CommitTransaction()
		{
			// Pushes the snapshot taken by BeginTransaction, replacing a sole existing entry, and
			// clears the flag so later edits snapshot one by one. Without a prior BeginTransaction
			// it pushes whatever m_tempCPData last held.
			if (m_undoBuffer.Count == 1)
                m_undoBuffer.RemoveAt(0);

            m_undoBuffer.Add(m_tempCPData);
			m_transStarted = false;
		}

        private void LogChanges(XmlDocument xdUpdXmlDoc)
        {
            return;
        }

        /// <summary>
        /// Applies an update document to guiData. The name of the root's first child selects the
        /// element type, and each update element is matched to a stored element by LISTID. Every
        /// attribute of the stored element, plus its text, is then overwritten from the update
        /// element. Each updated item must exist in guiData and carry every attribute the stored
        /// item has; otherwise a null reference is dereferenced. Setting InnerText replaces any
        /// child elements with a single text node.
        /// </summary>
        private void HandleModifyOperation(string sOperationType, ref XmlDocument xdUpdXmlDoc)
        {
            XmlDocument xdTemp = new XmlDocument();
            // The loop works on a reparsed copy, so the caller's xdUpdXmlDoc isn't touched.
            xdTemp.LoadXml(xdUpdXmlDoc.OuterXml);
            XmlElement xsdTemp = xdTemp.DocumentElement;
            string typeName = xsdTemp.FirstChild.Name;
            XmlNodeList xnUpdTypeName = xsdTemp.SelectNodes("//" + typeName);
            XmlNode xnStaticCPXmlData = this.guiData.DocumentElement;
            XmlNodeList xnStaticCPTypeName = xnStaticCPXmlData.SelectNodes("//" + typeName);
            string sListId;
            XmlNode xnCPUpdItem;

            foreach (XmlNode xnUpdItem in xnUpdTypeName)
            {
                sListId = xnUpdItem.Attributes[LISTID].InnerText;
                xnCPUpdItem = null;
                foreach (XmlNode xmlNode in xnStaticCPTypeName)
                {
                    if (xmlNode.Attributes[LISTID].InnerText == sListId)
                    {
                        xnCPUpdItem = xmlNode;
                        break;
                    }
                }

                foreach (XmlAttribute attr in xnCPUpdItem.Attributes)
                {
                    attr.InnerText = xnUpdItem.Attributes[attr.Name].InnerText;
                }
                xnCPUpdItem.InnerText = xnUpdItem.InnerText;

            }

        }

        /// <summary>
        /// Finds typeName/STRUCTURE anywhere in the type-ID document and returns its text, which
        /// Move and Delete compare with LIST and LISTLET. If the entry is missing, it throws
        /// BAD_CONTAINER_REFERENCE.
        /// </summary>
        private string GetCPStrucType(string typeName)
        {
            string xpath = "//" + typeName + "/" + STRUCTURE;
            XmlNode xnType = this.m_xdTypeIDDoc.DocumentElement.SelectSingleNode(xpath);
            if (xnType == null)
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.BAD_CONTAINER_REFERENCE), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }

            return xnType.InnerText;            
        }

        /// <summary>
        /// This method facilitates the deletion of a codeplug element
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="listID"></param>
        /// <param name="listLetID"></param>
        public void Delete(string typeName, ArrayList listID, ArrayList listLetID)
        {
            // Uses the same bracketing as Move: snapshot, edit, mark the cache stale, then record
            // the snapshot for undo.
            StartUpdates();

            //create movement document
            XmlDocument xdUpdDoc = new XmlDocument();
            CCustomExceptionHandler.HandleNew(xdUpdDoc);
            xdUpdDoc.LoadXml("<UPDATES></UPDATES>");
            // DELETED is the root's first child, and DeleteList and DeleteListlet append one entry
            // per removed item to it.
            XmlNode xnDeletedNumObj = xdUpdDoc.CreateElement("DELETED");
            xdUpdDoc.DocumentElement.AppendChild(xnDeletedNumObj);

            string structype = GetCPStrucType(typeName);
            // LIST types are removed whole by list ID. LISTLET types are removed by listlet ID
            // inside the single list given by listID[0].
            if (structype == LIST)
            {
                DeleteList(typeName, listID, listLetID, xdUpdDoc, this.guiData);
            }
            else if (structype == LISTLET)
            {
                DeleteListlet(typeName, listID, listLetID, xdUpdDoc, this.guiData);
            }
            else
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.BAD_CONTAINER_REFERENCE), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }

            NeedFreshCache();
            LogChanges(xdUpdDoc);
            EndUpdates();
        }

        /// <summary>
        /// This method deletes an item in the CP data. Used by DeleteList and DeleteListlet
        /// </summary>
        /// <param name="groupNode"></param>
        /// <param name="typeName"></param>
        /// <param name="IDName"></param>
        /// <param name="delID"></param>
        private void DeleteItem(XmlNode groupNode, string typeName, string IDName, int delID)
        {
            string xpath = string.Empty;
            // Matches only direct children of groupNode whose IDName attribute equals the ID's
            // decimal text, and removes the first match. With no match, RemoveChild receives null
            // and throws.
            xpath = "child::" + typeName + "[@" + IDName + "=\"" + delID.ToString(CultureInfo.InvariantCulture) + "\"]";
            XmlNode xnDel = groupNode.SelectSingleNode(xpath);
            groupNode.RemoveChild(xnDel);
        }

        private void DeleteList(string typeName, ArrayList listID, ArrayList listLetID, XmlDocument xdUpdDoc, XmlDocument xdCPData)
        {
            // Only CALL and PHONE lists can be deleted, and these are the two types
            // HandleDelListDependency maps to a count field.
            if ((typeName != "CALL") && (typeName != "PHONE"))
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.COULD_NOT_FIND_IT), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }

            XmlNode xnGrpName = xdCPData.DocumentElement.SelectSingleNode("//" + typeName + "_GRP");
            // Each ID is removed, its count field decremented once, and a DELETED entry written
            // with LISTLETID "-1". Deleting IDs 2 and 4 when RWS_CALLLISTMEMQTY is 5 leaves it at
            // 3. An empty listID removes nothing and writes no entries.
            for (int i = 0; i < listID.Count; i++)
            {
                int iDelID = Convert.ToInt32(listID[i], CultureInfo.InvariantCulture);
                DeleteItem(xnGrpName, typeName, LISTID, iDelID);
                HandleDelListDependency(typeName, xdCPData);

                XmlNode xnDel = xdUpdDoc.CreateElement(typeName);
                XmlAttribute xattr = xdUpdDoc.CreateAttribute(LISTID);
                xattr.InnerText = iDelID.ToString(CultureInfo.InvariantCulture);
                xnDel.Attributes.Append(xattr);
                xattr = xdUpdDoc.CreateAttribute(LISTLETID);
                xattr.InnerText = "-1".ToString(CultureInfo.InvariantCulture);
                xnDel.Attributes.Append(xattr);
                xdUpdDoc.DocumentElement.FirstChild.AppendChild(xnDel);
            }
        }

        /// <summary>
        /// Keeps a member-count field in step with a list deletion. It reads the current count,
        /// builds a one-element UPDATES document holding the count minus one with the field's
        /// Applicable and LISTID attributes copied, and lets ModifyList write the value back into
        /// xdCPData.
        /// </summary>
        private void HandleDelListDependency(string typeName,  XmlDocument xdCPData)
        {
            string sXPath = string.Empty;
            XmlNode xnChild;
            string sModXPath = string.Empty;

            switch (typeName)
            { 
                case "CALL":
                    sXPath = "RWS_CALLLISTMEMQTY";
                    break;
                case "PHONE":
                    sXPath = "RWS_PHNLISTMEMQTY";
                    break;
                default:
                    break;
            }

            sModXPath = string.Empty;
            // For a type outside the switch, sXPath stays empty and the query is just "//", which
            // SelectSingleNode rejects. DeleteList's type check keeps such types from arriving
            // here.
            sModXPath = "//" + sXPath;
            xnChild = xdCPData.SelectSingleNode(sModXPath);
            int iNewValue = Convert.ToInt32(xnChild.InnerText, CultureInfo.InvariantCulture) - 1;
            XmlDocument xdUpdDoc = new XmlDocument();
            xdUpdDoc.LoadXml("<UPDATES></UPDATES>");
            XmlNode xnModNode = xdUpdDoc.CreateElement(xnChild.Name);
            xnModNode.InnerText = iNewValue.ToString(CultureInfo.InvariantCulture);

            XmlAttribute xaAttr = xdUpdDoc.CreateAttribute("Applicable");
            xaAttr.InnerText = xnChild.Attributes["Applicable"].InnerText;
            xnModNode.Attributes.Append(xaAttr);

            xaAttr = xdUpdDoc.CreateAttribute(LISTID);
            xaAttr.InnerText = xnChild.Attributes[LISTID].InnerText;
            xnModNode.Attributes.Append(xaAttr);

            xdUpdDoc.DocumentElement.AppendChild(xnModNode);
            // ModifyList finds the target by element name plus a ListID attribute whose value it
            // reads from LISTID, so the copied LISTID attribute is what leads it back to this
            // field.
            ModifyList(xdCPData, xdUpdDoc);
            LogChanges(xdUpdDoc);
        }

        private void DeleteListlet(string typeName, ArrayList listID, ArrayList listLetID, XmlDocument xdUpdDoc, XmlDocument xdCPData)
        {
            // Only SCANCH listlets can be removed, and every removal happens inside the one list
            // named by listID[0].
            if ((typeName != "SCANCH"))
            {
                CCustomException cex = CCustomExceptionHandler.CreateException(Convert.ToUInt32
                    (CCustomException.HRESULT.COULD_NOT_FIND_IT), this.GetType().ToString(), "GetCPStrucType",
                    Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                throw cex;
            }

            int iDelListId = Convert.ToInt32(listID[0], CultureInfo.InvariantCulture);

            // The group is the SCANCH_GRP whose ListID matches, and its SCANCH children are then
            // matched by LISTLETID in DeleteItem.
            string sXpath = "//" + typeName + "_GRP[@ListID=\"" + iDelListId + "\"]";
            XmlNode xnGrpName = xdCPData.DocumentElement.SelectSingleNode(sXpath);
            for (int i = 0; i < listLetID.Count; i++)
            {
                int iListLetIdDel = Convert.ToInt32(listLetID[i], CultureInfo.InvariantCulture);
                // The dependency step reads this listlet's RWS_SLSCANCH value, and it runs before
                // DeleteItem removes the listlet.
                HandleDelListletDependency(typeName, iDelListId, iListLetIdDel, xdCPData);
                DeleteItem(xnGrpName, typeName, LISTLETID, iListLetIdDel);

                XmlNode xnDel = xdUpdDoc.CreateElement(typeName);
                XmlAttribute xattr = xdUpdDoc.CreateAttribute(LISTID);
                xattr.InnerText = iDelListId.ToString(CultureInfo.InvariantCulture);
                xnDel.Attributes.Append(xattr);
                xattr = xdUpdDoc.CreateAttribute(LISTLETID);
                xattr.InnerText = iListLetIdDel.ToString(CultureInfo.InvariantCulture);
                xnDel.Attributes.Append(xattr);
                xdUpdDoc.DocumentElement.FirstChild.AppendChild(xnDel);
            }
        }

        /// <summary>
        /// Decrements the list's RWS_SLSMQTY count through ModifyList. It then compares the deleted
        /// listlet's RWS_SLSCANCH value with the list's RWS_SLPRIOCH value, and when they are equal
        /// it writes 255 into RWS_SLPRIOCH.
        /// </summary>
        private void HandleDelListletDependency(string typeName, int listID, int listLetID, XmlDocument xdCPData)
        {
            string sXPath = string.Empty;
            XmlNode xnChild;
            string sModXPath = string.Empty;

            switch (typeName)
            { 
                case "SCANCH":
                    sXPath = "RWS_SLSMQTY";
                    break;
                default:
                    break;
            }

            sModXPath = string.Empty;
            // The count is filtered by ListID because each scan list has its own count field.
            sModXPath = "//" + sXPath + "[@ListID=\"" + listID.ToString(CultureInfo.InvariantCulture) + "\"]";
            xnChild = xdCPData.SelectSingleNode(sModXPath);
            int iNewValue = Convert.ToInt32(xnChild.InnerText, CultureInfo.InvariantCulture) - 1;
            XmlDocument xdUpdDoc = new XmlDocument();
            xdUpdDoc.LoadXml("<UPDATES></UPDATES>");
            XmlNode xnModNode = xdUpdDoc.CreateElement(xnChild.Name);
            xnModNode.InnerText = iNewValue.ToString(CultureInfo.InvariantCulture);

            XmlAttribute xaAttr = xdUpdDoc.CreateAttribute("Applicable");
            xaAttr.InnerText = xnChild.Attributes["Applicable"].InnerText;
            xnModNode.Attributes.Append(xaAttr);

            xaAttr = xdUpdDoc.CreateAttribute(LISTID);
            xaAttr.InnerText = xnChild.Attributes[LISTID].InnerText;
            xnModNode.Attributes.Append(xaAttr);

            xdUpdDoc.DocumentElement.AppendChild(xnModNode);
            ModifyList(xdCPData, xdUpdDoc);

            XmlNode xnScanLetObj = null;
            GetPtrToSpecificNode("RWS_SLSCANCH", listID, listLetID, out xnScanLetObj);
            XmlNode xnPrioLetObj = null;
            GetPtrToSpecificNode("RWS_SLPRIOCH", listID, -1, out xnPrioLetObj);
            // Both values are compared as raw text, so the priority field is reset only on an
            // exact string match.
            if (xnScanLetObj.InnerText == xnPrioLetObj.InnerText)
            {
                sModXPath = string.Empty;
                XmlDocument xdDoc = new XmlDocument();
                xdDoc.LoadXml("<UPDATES></UPDATES>");
                // The priority element is created in and appended to xdUpdDoc, which already holds
                // the count element. The second ModifyList call therefore writes both, but the
                // count text is the single value computed above, so the count isn't lowered twice.
                XmlNode xnModNode1 = xdUpdDoc.CreateElement("RWS_SLPRIOCH");
                xnModNode1.InnerText = 255.ToString();

                XmlAttribute xaAttr1 = xdUpdDoc.CreateAttribute("Applicable");
                xaAttr1.InnerText = xnPrioLetObj.Attributes["Applicable"].InnerText;
                xnModNode1.Attributes.Append(xaAttr1);

                xaAttr1 = xdUpdDoc.CreateAttribute(LISTID);
                xaAttr1.InnerText = listID.ToString();
                xnModNode1.Attributes.Append(xaAttr1);

                xdUpdDoc.DocumentElement.AppendChild(xnModNode1);
                ModifyList(xdCPData, xdUpdDoc);
            }

            LogChanges(xdUpdDoc);
        }

        /// <summary>
        /// Applies each element child of the UPDATES root to the first descendant of the codeplug
        /// root with the same name and ListID value, replacing only its text. Non-element children
        /// such as comments are skipped, and the target's attributes stay as they are. A missing
        /// target throws on the null node.
        /// </summary>
        private void ModifyList(XmlDocument xdCPData, XmlDocument xdUpdDoc)
        {
            XmlDocument xdModData = new XmlDocument();
            CCustomExceptionHandler.HandleNew(xdModData);
            // Iteration runs over a reparsed copy rather than the caller's update document.
            xdModData.LoadXml(xdUpdDoc.OuterXml);
            XmlElement xsdCPData = xdCPData.DocumentElement;                        

            foreach (XmlNode xnModNode in xdModData.DocumentElement.ChildNodes)
            {
                if (xnModNode.NodeType == XmlNodeType.Element)
                {
                    string sModNodeName = xnModNode.Name;
                    string sModNodeListID = xnModNode.Attributes[LISTID].InnerText;
                    string sModNodeVal = xnModNode.InnerText;
                    string sXPath = "descendant::" + sModNodeName + "[@ListID=\"" + sModNodeListID + "\"]";
                    XmlNode xnChild = xsdCPData.SelectSingleNode(sXPath);                    
                    xnChild.InnerText = sModNodeVal;
                }
            }
        }

		/// <summary>
        /// This method determines if the passed parameter conflicts with any of the parameters in the talkaround 
		/// request's CP model.
		/// </summary>
        /// <param name="sFieldName">What CP model field is the value sFieldValue assocaited?</param>
        /// <param name="sFieldValue">Is this value valid in the talkaround pair channel (iListId)?</param>
        /// <param name="iListId">What talkaround pair channel are we concerened with?</param>
        /// <returns>(True)invalid dependency or (False)no dependency</returns>
        public bool CheckTalkaround(string sFieldName, string sFieldValue, int iListID)
        {
            // Returns true at the first Rx/Tx pair whose values differ, using ordinal string
            // equality, so "1.0" and "1.00" count as different. The proposed sFieldValue replaces
            // whichever side sFieldName names; the other side comes from channel iListID.
            // Frequencies are always compared, and each later pair is compared only when both of
            // its fields have Applicable "Enabled".
            XmlNode xnProposed, xnActual;
            string sRx, sTx;
            
            // 1. check frequency
			if (sFieldName.Equals("CH_RXFREQ"))
				sRx = sFieldValue;
			else 
			{
                this.GetPtrToSpecificNode("CH_RXFREQ", iListID, -1, out xnProposed);
				sRx = xnProposed.InnerText;
			}

			if (sFieldName.Equals("CH_TXFREQ"))
				sTx = sFieldValue;
			else
			{
                this.GetPtrToSpecificNode("CH_TXFREQ", iListID, -1, out xnProposed);
				sTx = xnProposed.InnerText;
			}

            // With stored CH_RXFREQ "X", a call for CH_TXFREQ with value "Y" returns true here
            // without checking tones.
            if (sRx.Equals(sTx) == false)
                return true;

			// 2. check talkaround tone
            this.GetPtrToSpecificNode("CH_RXTPLCODE", iListID, -1, out xnProposed);
            this.GetPtrToSpecificNode("CH_TXTPLCODE", iListID, -1, out xnActual);
            // In this and the following checks, xnProposed holds the Rx field and xnActual the Tx
            // field; if either is not Enabled, the pair is skipped rather than treated as a
            // conflict.
            if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
			{
				if (sFieldName.Equals("CH_RXTPLCODE"))
					sRx = sFieldValue;
				else
					sRx = xnProposed.InnerText;

				if (sFieldName.Equals("CH_TXTPLCODE"))
					sTx = sFieldValue;
				else
					sTx = xnActual.InnerText;

                if (sRx.Equals(sTx) == false)
                    return true;
			}

            // 3. Check talkaround frequency
            this.GetPtrToSpecificNode("CH_RXTPLFREQ", iListID, -1, out xnProposed);
            this.GetPtrToSpecificNode("CH_TXTPLFREQ", iListID, -1, out xnActual);
            if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
			{
				if (sFieldName.Equals("CH_RXTPLFREQ"))
					sRx = sFieldValue;
				else
					sRx = xnProposed.InnerText;

				if (sFieldName.Equals("CH_TXTPLFREQ"))
					sTx = sFieldValue;
				else
					sTx = xnActual.InnerText;

                if (sRx.Equals(sTx) == false)
                    return true;
			}

            // 4. Check talkaround squelch type
            this.GetPtrToSpecificNode("CH_RXSQUELCHTYPE", iListID, -1, out xnProposed);
            this.GetPtrToSpecificNode("CH_TXSQUELCHTYPE", iListID, -1, out xnActual);
            if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
			{
				if (sFieldName.Equals("CH_RXSQUELCHTYPE"))
					sRx = sFieldValue;
				else
					sRx = xnProposed.InnerText;

				if (sFieldName.Equals("CH_TXSQUELCHTYPE"))
					sTx = sFieldValue;
				else
					sTx = xnActual.InnerText;

                if (sRx.Equals(sTx) == false)
                    return true;
			}

            // 5. Check talkaround dpl invertion
            this.GetPtrToSpecificNode("CH_RXDPLINVERT", iListID, -1, out xnProposed);
            this.GetPtrToSpecificNode("CH_TXDPLINVERT", iListID, -1, out xnActual);
            if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
			{
				if (sFieldName.Equals("CH_RXDPLINVERT"))
					sRx = sFieldValue;
				else
					sRx = xnProposed.InnerText;

				if (sFieldName.Equals("CH_TXDPLINVERT"))
					sTx = sFieldValue;
				else
					sTx = xnActual.InnerText;

                if (sRx.Equals(sTx) == false)
                    return true;
			}

            // 6. Check talkaround dpl code
            this.GetPtrToSpecificNode("CH_RXDPLCODE", iListID, -1, out xnProposed);
            this.GetPtrToSpecificNode("CH_TXDPLCODE", iListID, -1, out xnActual);
            if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
			{
				if (sFieldName.Equals("CH_RXDPLCODE"))
					sRx = sFieldValue;
				else
					sRx = xnProposed.InnerText;

				if (sFieldName.Equals("CH_TXDPLCODE"))
					sTx = sFieldValue;
				else
					sTx = xnActual.InnerText;

                if (sRx.Equals(sTx) == false)
                    return true;
			}

            // The signalling system pair is compared only when deviceInfoObj reports a 16K
            // codeplug.
            if (deviceInfoObj.CodeplugIs16K())
            {
                // 7. Check talkaround signalling system setting
                this.GetPtrToSpecificNode("CH_RXSIGSYS", iListID, -1, out xnProposed);
                this.GetPtrToSpecificNode("CH_TXSIGSYS", iListID, -1, out xnActual);
                if (xnProposed.Attributes["Applicable"].InnerText == "Enabled" && xnActual.Attributes["Applicable"].InnerText == "Enabled")
                {
                    if (sFieldName.Equals("CH_RXSIGSYS"))
                        sRx = sFieldValue;
                    else
                        sRx = xnProposed.InnerText;

                    if (sFieldName.Equals("CH_TXSIGSYS"))
                        sTx = sFieldValue;
                    else
                        sTx = xnActual.InnerText;

                    if (sRx.Equals(sTx) == false)
                        return true;
                }

            }

            // Reached when no compared pair differed, including the case where every optional pair
            // was skipped.
            return false;
        }

		/// <summary>
		/// Return true if sFieldName corresponds to a field that is disabled for the model corresponding to this device.
		/// </summary>
        /// <param name="sFieldName">channel datafield</param>
        /// <param name="iListID">channel datafield list ID</param>
        /// <returns>if field is disabled by model</returns>
        public bool DisabledByModel(string sFieldName, int iListID)
		{
			string ModelName;
            // MODE5 disables every field, whatever its name or list. For channel fields, meaning a
            // "CH_" prefix or the CHANNEL element itself, MODE7 disables list IDs below 40 and
            // MODE0 below 80. MODE7 with CH_RXFREQ returns true at list 39 and false at list 40,
            // and all other cases return false.
            deviceInfoObj.GetModel(out ModelName);

			if (ModelName == "MODE5")
				return true;

			if (sFieldName.IndexOf("CH_") == 0 || sFieldName == "CHANNEL")
			{
				if ((ModelName == "MODE7" && iListID < 40) || (ModelName == "MODE0" && iListID < 80))
					return true;
			}

			return false;
		}	
    }
}

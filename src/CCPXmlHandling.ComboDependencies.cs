/*
 * Reconciles a combo item's value and TypeID with the field nodes of the master document guiData.
 * It also groups deleted items by type, copies Applicable attributes from the master onto update
 * nodes, and resolves field ranges and alias fields. HndlComboItemValDpd works in one of two
 * modes. With no update document, it edits the master node directly and sets CCPTags.AutoCorrect.
 * With an update document, it edits or appends a deep copy there and leaves the master node as it
 * is. A check-only call turns every difference into an HR_INT_MISMATCH exception instead of a
 * write, and the overload taking xdChkNodes records matching master nodes so that a later call
 * changing them fails.
 */
using System;
using System.Collections;
using System.Xml;
using custom_exception;
using System.Globalization;
using constants;

namespace cpservices
{
	internal partial class CCPXmlHandling
	{

        /// <summary>
        /// Compares the requested item ID (node text) and TypeID with the field node identified by
        /// sFieldID, iListID and iListLetID, then applies or reports the difference. Nodes whose
        /// Applicable attribute is "NA" are skipped, except CP_RXSIGSYSIT and CP_TXSIGSYSIT, which
        /// are compared regardless of it. A missing node is tolerated unless fldRangeObj reports
        /// the field as available, in which case HR_INT_LEVEL is raised.
        /// </summary>
        private void HndlComboItemValDpd(string sFieldID,
                                         string sUpdISHID,
                                         string sUpdISHType,
                                         int    iListID,
                                         int    iListLetID,
                                         bool   blCheckOnly,
                                         bool   blPaste,
                                         ref	XmlDocument xdUpdNodes )
		{
			try
			{

                // With no update document the master node itself is the target: a difference is
                // written straight into it, and CCPTags.AutoCorrect is set to true before each
                // write.
                if (xdUpdNodes == null)        // either we have to load general Xml Document with all nodes
                {                              // or we are checking only performing PASTE operations in GUI
                    try
                    {
                        XmlNode xnToUpdNode;

                        // GetPtrToSpecificNode locates the master node; when it raises
                        // HR_INT_UNKNOWN_NODE, the catch below decides whether that counts as an
                        // error.
                        GetPtrToSpecificNode(sFieldID,
                                             iListID,
                                             iListLetID,
                                             out xnToUpdNode);

                        // Example: Applicable="NA" on CP_RXSIGSYSIT is still compared, while
                        // Applicable="NA" on any other field skips both checks and leaves the node
                        // unchanged.
                        if (!xnToUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                            sFieldID.Equals("CP_RXSIGSYSIT") ||
                            sFieldID.Equals("CP_TXSIGSYSIT"))
                        {
                            // Value and TypeID are checked one after the other, so a check-only
                            // call stops at the first difference: a differing value throws before
                            // TypeID is looked at.
                            if (!xnToUpdNode.InnerText.Equals(sUpdISHID))
                            {
                                if (blCheckOnly == true)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }

                                // The flag is set only just before a write; check-only calls never
                                // reach this line because they throw first.
                                CCPTags.AutoCorrect = true;

                                // The value goes through SetFieldValue, whereas TypeID below is
                                // written on the node's attribute directly.
                                SetFieldValue(sFieldID, iListID, iListLetID, sUpdISHID);
                            }

                            // A master node without a TypeID attribute makes GetNamedItem return
                            // null; the resulting exception is not a custom one and goes to
                            // HandleE.
                            if (!xnToUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType))
                            {
                                if (blCheckOnly == true)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }

                                CCPTags.AutoCorrect = true;

                                xnToUpdNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
                            }
                        }
                    }
                    catch (CCustomException excep)
                    {
                        // An unknown node is an error only when fldRangeObj.ValidateCPVersAvail
                        // returns true for the field. Otherwise the exception is dropped and the
                        // method returns with nothing changed. Any other custom exception is
                        // passed on to the caller.
                        if (CCustomExceptionHandler.GetHRESULTID(excep).Equals((uint)Error.HResult.HR_INT_UNKNOWN_NODE))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                CCustomException primExc = CCustomExceptionHandler.CreateException(
                                    (uint)Error.HResult.HR_INT_LEVEL, GetType().ToString(), "HndlComboItemValDpd", 
                                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                throw primExc;
                            }
                        }
                        else
                            throw excep;
                    }
                    catch (Exception excep)
                    {
                        // Non-custom exceptions, such as a null attribute lookup, go to
                        // CCustomExceptionHandler.HandleE instead of propagating from here.
                        CCustomExceptionHandler.HandleE(excep);
                    }

                    // Ends the no-update-document mode so that none of the update-document logic
                    // below runs.
                    return;
                }


                XmlNode xnUpdNode;
                // Looks for an existing copy of the field in xdUpdNodes; xnUpdNode stays null when
                // none has been added yet.
                GetNodeInUpdNodes(sFieldID,
                                  iListID,
                                  iListLetID,
                                  ref xdUpdNodes,
                                  out xnUpdNode);
                if (xnUpdNode != null)
                {
                    bool blPerformComp = false;
                    // In this branch the Applicable rule is evaluated on the copy in xdUpdNodes,
                    // not on the master node.
                    if (!xnUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                        sFieldID.Equals("CP_RXSIGSYSIT") ||
                        sFieldID.Equals("CP_TXSIGSYSIT"))
                    {
                        blPerformComp = true;
                    }

                    // Value and TypeID are tested together here, so a single HR_INT_MISMATCH
                    // covers either difference, and a write sets both even if only one differs.
                    // CCPTags.AutoCorrect is not touched in this mode.
                    if (blPerformComp == true &&
                        (!xnUpdNode.InnerText.Equals(sUpdISHID) ||
                        !xnUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType)))
                    {
                        if (blCheckOnly == true)
                        {
                            CCustomException primExc = CCustomExceptionHandler.CreateException(
                                (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                            throw primExc;
                        }

                        // Overwrites the pending copy, so for a field already in xdUpdNodes the
                        // latest call's value wins.
                        xnUpdNode.InnerText = sUpdISHID;
                        xnUpdNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
                    }
                }
                else
                {
                    // No copy exists yet, so the master node is compared and, on a difference,
                    // copied; the master document itself is never written in this branch.
                    try
                    {
                        XmlNode xnToUpdNode;

                        GetPtrToSpecificNode(sFieldID,
                                             iListID,
                                             iListLetID,
                                             out xnToUpdNode);

                        bool blPerformComp = false;
                        if (!xnToUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                            sFieldID.Equals("CP_RXSIGSYSIT") ||
                            sFieldID.Equals("CP_TXSIGSYSIT"))
                        {
                            blPerformComp = true;
                        }

                        if (blPerformComp == true)
                        {
                            // Unlike the no-update-document mode, value and TypeID are tested in
                            // one condition, so a difference in either one creates a copy carrying
                            // both requested values.
                            if (!xnToUpdNode.InnerText.Equals(sUpdISHID) ||
                                !xnToUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType))
                            {
                                if (blCheckOnly == true)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }

                                // ImportNode with deep set to true copies the node with its
                                // attributes and text into xdUpdNodes, which AppendChild requires.
                                // Example: master text "3" and TypeID "A" with request ("3", "B")
                                // differ only in type, so a copy with text "3" and TypeID "B" is
                                // appended.
                                XmlNode xnNewInpNode = xdUpdNodes.ImportNode(xnToUpdNode, true);
                                xnNewInpNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
                                xnNewInpNode.InnerText = sUpdISHID;
                                // The copy is appended as a direct child of the document element,
                                // so xdUpdNodes must already have a root element.
                                xdUpdNodes.DocumentElement.AppendChild(xnNewInpNode);
                            }
                        }
                    }
                    catch (CCustomException excep)
                    {
                        // Same unknown-node handling as in the no-update-document mode above:
                        // swallowed unless ValidateCPVersAvail is true for the field.
                        if (CCustomExceptionHandler.GetHRESULTID(excep).Equals((uint)Error.HResult.HR_INT_UNKNOWN_NODE))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                CCustomException primExc = CCustomExceptionHandler.CreateException(
                                    (uint)Error.HResult.HR_INT_LEVEL, GetType().ToString(), "HndlComboItemValDpd", 
                                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                throw primExc;
                            }
                        }
                        else
                            throw excep;
                    }
                    catch (Exception excep)
                    {
                        CCustomExceptionHandler.HandleE(excep);
                    }

                }

            }
			catch(CCustomException custExp)
			{
				// Custom exceptions, including the HR_INT_MISMATCH and HR_INT_LEVEL raised above,
				// reach the caller; all other exceptions go to HandleE.
				throw custExp;
			}
			catch(Exception generalExp)
			{
				CCustomExceptionHandler.HandleE(generalExp);
			}
		}


        /// <summary>
        /// Same comparison as the overload without xdChkNodes, with one addition when the field has
        /// no copy in xdUpdNodes. xdChkNodes records master nodes whose values matched a request,
        /// and a later request that would change such a field raises HR_INT_MISMATCH even when
        /// blCheckOnly is false. With xdChkNodes null, every path behaves exactly like the other
        /// overload.
        /// </summary>
        private void HndlComboItemValDpd(string      sFieldID, 
                                                string      sUpdISHID, 
                                                string      sUpdISHType,
                                            int         iListID,
                                            int         iListLetID,
                                            bool        blCheckOnly, 
                                            bool        blPaste,
                                        ref XmlDocument xdUpdNodes,
                                        ref XmlDocument xdChkNodes )
		{
			try
			{
                // This mode matches the other overload step for step; xdChkNodes is not consulted
                // when there is no update document.
                if (xdUpdNodes == null)        // either we have to load general Xml Document with all nodes
                {                              // or we are checking only performing PASTE operations in GUI
                    try
                    {
                        XmlNode xnToUpdNode;

                        // The master node is looked up the same way as in the other overload, and
                        // a missing node leads to the same HR_INT_UNKNOWN_NODE handling in the
                        // catch below.
                        GetPtrToSpecificNode(sFieldID, 
                                             iListID, 
                                             iListLetID, 
                                             out xnToUpdNode);

                        if (!xnToUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                            sFieldID.Equals("CP_RXSIGSYSIT") ||
                            sFieldID.Equals("CP_TXSIGSYSIT"))
                        {
                            // A differing value is pushed through SetFieldValue before TypeID is
                            // compared, and a check-only call throws at whichever of the two
                            // differs first.
                            if (!xnToUpdNode.InnerText.Equals(sUpdISHID))
                            {
                                if (blCheckOnly == true)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }

                                CCPTags.AutoCorrect = true;

                                SetFieldValue(sFieldID, iListID, iListLetID, sUpdISHID);
                            }

                            if (!xnToUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType))
                            {
                                if (blCheckOnly == true)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }

                                CCPTags.AutoCorrect = true;

                                // TypeID is written directly on the master's attribute, and
                                // AutoCorrect has already been set just above.
                                xnToUpdNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
                            }
                        }
                    }
                    catch (CCustomException excep)
                    {
                        // An unknown node is only raised as HR_INT_LEVEL when the field is
                        // reported available; otherwise the call ends with no change.
                        if (CCustomExceptionHandler.GetHRESULTID(excep).Equals((uint)Error.HResult.HR_INT_UNKNOWN_NODE))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                CCustomException primExc = CCustomExceptionHandler.CreateException(
                                    (uint)Error.HResult.HR_INT_LEVEL, GetType().ToString(), "HndlComboItemValDpd", 
                                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                throw primExc;
                            }
                        }
                        else
                            throw excep;
                    }
                    catch (Exception excep)
                    {
                        // Non-custom exceptions go to HandleE, and the method then returns through
                        // the line below.
                        CCustomExceptionHandler.HandleE(excep);
                    }

                    return;
                }
                

                XmlNode xnUpdNode;
				// A field that already has a copy in xdUpdNodes is updated in place, and
				// xdChkNodes is not consulted for it.
				GetNodeInUpdNodes(	sFieldID, 
                                    iListID,
                                    iListLetID,
									ref xdUpdNodes, 
									out xnUpdNode	);
				if (xnUpdNode != null)
				{
                    bool blPerformComp = false;
                    if (!xnUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                        sFieldID.Equals("CP_RXSIGSYSIT") ||
                        sFieldID.Equals("CP_TXSIGSYSIT"))
                    {
                        blPerformComp = true;
                    }

                    // Example: a copy with text "7" and TypeID "X" against request ("7", "X")
                    // matches, so nothing happens; request ("8", "X") rewrites both the text and
                    // TypeID of the copy.
                    if (blPerformComp == true && 
                        (!xnUpdNode.InnerText.Equals(sUpdISHID) || 
						 !xnUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType)))
					{
						if (blCheckOnly == true)
						{
							CCustomException primExc = CCustomExceptionHandler.CreateException(
								(uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
								Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
							throw primExc;
						}

						// Only the pending copy changes; the master node in guiData stays as it
						// was.
						xnUpdNode.InnerText = sUpdISHID;
						xnUpdNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
					}
				}
				else
				{
                    // There is no copy in xdUpdNodes, so the master node decides: on a difference
                    // it is copied into xdUpdNodes unless xdChkNodes records it, and on a match it
                    // is recorded in or compared against xdChkNodes.
                    try
                    {
                        XmlNode xnToUpdNode;

                        GetPtrToSpecificNode(   sFieldID,
                                                iListID,
                                                iListLetID,
                                                out xnToUpdNode);

                        bool blPerformComp = false;
                        // The Applicable test here uses the master node, because no copy exists in
                        // xdUpdNodes to read it from.
                        if (!xnToUpdNode.Attributes.GetNamedItem("Applicable").Value.Equals("NA") ||
                            sFieldID.Equals("CP_RXSIGSYSIT") ||
                            sFieldID.Equals("CP_TXSIGSYSIT"))
                        {
                            blPerformComp = true;
                        }

                        if (blPerformComp == true)
                        {
                            if (!xnToUpdNode.InnerText.Equals(sUpdISHID) ||
                                !xnToUpdNode.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType))
                            {
                                // A field recorded in xdChkNodes holds the master's value that an
                                // earlier dependency relied on; changing it is a conflict.
                                XmlNode xnInChkNodes = null;
                                // With no check document the lookup is skipped and xnInChkNodes
                                // stays null, so only blCheckOnly can raise the mismatch.
                                if (xdChkNodes != null)
                                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdChkNodes, out xnInChkNodes);

                                // Example: a first call for field F requests the master's own
                                // value and records F in xdChkNodes. A second call requesting a
                                // different value for F finds that record and throws instead of
                                // appending to xdUpdNodes.
                                if (blCheckOnly == true || xnInChkNodes != null)
                                {
                                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                                        (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                    throw primExc;
                                }
                                
                                // Reached only when the request differs from the master and the
                                // field is not recorded, so the change is staged as a copy in
                                // xdUpdNodes and the master is not written.
                                XmlNode xnNewInpNode = xdUpdNodes.ImportNode(xnToUpdNode, true);
                                xnNewInpNode.Attributes.GetNamedItem("TypeID").Value = sUpdISHType;
                                xnNewInpNode.InnerText = sUpdISHID;
                                xdUpdNodes.DocumentElement.AppendChild(xnNewInpNode);
                            }
                            else if (xdChkNodes != null)
                            {
                                XmlNode xnInChkNodes;

                                GetNodeInUpdNodes(sFieldID,
                                                  iListID,
                                                  iListLetID,
                                                  ref xdChkNodes, 
                                                  out xnInChkNodes);

                                // A record found means an earlier call already relied on this
                                // field's master value.
                                if (xnInChkNodes != null)
                                {
                                    // Throws when the stored record's TypeID or text differs from
                                    // the request, even though the master matched.
                                    if (!xnInChkNodes.Attributes.GetNamedItem("TypeID").Value.Equals(sUpdISHType) ||
                                        !xnInChkNodes.InnerText.Equals(sUpdISHID))
                                    {
                                        CCustomException primExc = CCustomExceptionHandler.CreateException(
                                            (uint)Error.HResult.HR_INT_MISMATCH, GetType().ToString(), "HndlComboItemValDpd", 
                                            Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                        throw primExc;
                                    }
                                }
                                else
                                {
                                    // The master node is copied unchanged, since it already equals
                                    // the request. ImportNode makes the copy belong to xdChkNodes
                                    // before it is appended to that document's root.
                                    XmlNode xnNewInpNode = xdChkNodes.ImportNode(xnToUpdNode, true);
                                    xdChkNodes.DocumentElement.AppendChild(xnNewInpNode);
                                }
                            }
                        }
                    }
                    catch (CCustomException excep)
                    {
                        // Unknown nodes are treated as in the branches above, so a missing field
                        // that is not reported available adds nothing to either document.
                        if (CCustomExceptionHandler.GetHRESULTID(excep).Equals((uint)Error.HResult.HR_INT_UNKNOWN_NODE))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                CCustomException primExc = CCustomExceptionHandler.CreateException(
                                    (uint)Error.HResult.HR_INT_LEVEL, GetType().ToString(), "HndlComboItemValDpd", 
                                    Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                                throw primExc;
                            }
                        }
                        else
                            throw excep;
                    }
                    catch (Exception excep)
                    {
                        CCustomExceptionHandler.HandleE(excep);
                    }

				}
			}
			catch(CCustomException custExp)
			{
				// Custom exceptions from any branch, including mismatches found through
				// xdChkNodes, reach the caller; all other exceptions go to HandleE.
				throw custExp;
			}
			catch(Exception generalExp)
			{
				CCustomExceptionHandler.HandleE(generalExp);
			}
		}


        private void ChkFldValueDpd3(   SortedList slDelItemsSingleType, 
                                        ArrayList alAllDelItems,
                                    ref XmlDocument xnUpdNodes )
        {
        }





        /// <summary>
        /// Groups deleted items by type. alDelList holds one SortedList per sTypeID, keyed by the
        /// list index and, when there is one, the list-let index. Example: ("T", 5, -1) is stored
        /// under key 5, and ("T", 5, 2) under key (5 << 32) + 2.
        /// </summary>
        private void Add2DelArrayList(  ArrayList alDelList, 
                                        string sTypeID, 
                                        int iListID,
                                        int iListLetID )
        {
            // One entry object is built per call; it is discarded when an entry with the same key
            // already exists for its type.
            DeleteItemData delItem = new DeleteItemData(sTypeID, iListID, iListLetID);
            bool blTypeFound = false;

            long iIndex;

            // -1 means no list-let index, so the list index is used as the key. A list-let item's
            // key holds its list index too, so items of different lists stay apart.
            if (iListLetID == -1)
                iIndex = iListID;
            else
                iIndex = ((long)iListID << 32) + iListLetID;

            // Each SortedList in alDelList holds the items of a single TypeID, and its type is
            // read from its first entry, so a list must never be empty.
            for (int i = 0; i < alDelList.Count; i++)
            {
                // An empty list has no first entry to read a TypeID from, so it is reported as
                // HR_INT_OUT_OF_RANGE instead of being skipped.
                if (((SortedList)alDelList[i]).Count == 0)
                {
                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                        (uint)Error.HResult.HR_INT_OUT_OF_RANGE, GetType().ToString(), "Add2DelArrayList", 
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw primExc;
                }

                // Entries are cast to DeleteItemData, so every list in alDelList must hold entries
                // of that type.
                if (((DeleteItemData)((SortedList)alDelList[i]).GetByIndex(0)).sTypeID.Equals(sTypeID))
                {
                    blTypeFound = true;

                    SortedList slSingleDelList = (SortedList)alDelList[i];
                    // The SortedList indexer returns null for an absent key. A key already present
                    // keeps its first entry and the new one is dropped, so repeated deletes of the
                    // same item are stored once.
                    if (slSingleDelList[iIndex] != null)
                        break;

                    slSingleDelList.Add(iIndex, delItem);
                    break;
                }
            }
            // No list for this TypeID exists yet: a new one is started with this item as its first
            // entry, which from then on marks the list's type.
            if (!blTypeFound)
            {
                SortedList slNewSingleDelList = new SortedList();
                slNewSingleDelList.Add(iIndex, delItem);
                alDelList.Add(slNewSingleDelList);
            }
        }



        /// <summary>
        /// Same grouping as the other overload, but each entry is a DeleteItemDataNewID that also
        /// carries iNewListID and iNewListLetID. The key is built from the old indices only, so two
        /// calls for the same old item keep the first new IDs given.
        /// </summary>
        private void Add2DelArrayList(  ArrayList alDelList, 
                                        string sTypeID, 
                                        int iListID,
                                        int iListLetID,
                                        int iNewListID,
                                        int iNewListLetID )
        {
            DeleteItemDataNewID delItem = new DeleteItemDataNewID(sTypeID, iListID, iListLetID, iNewListID, iNewListLetID);
            bool blTypeFound = false;

            long iIndex;

            // Example: iListID 5 with iListLetID 2 gives 5 * 2^32 + 2 = 21474836482; iListID 5
            // with iListLetID -1 gives 5.
            if (iListLetID == -1)
                iIndex = iListID;
            else
                iIndex = ((long)iListID << 32) + iListLetID;

            for (int i = 0; i < alDelList.Count; i++)
            {
                // Empty lists are rejected for the same reason as in the other overload: the type
                // check below needs a first entry.
                if (((SortedList)alDelList[i]).Count == 0)
                {
                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                        (uint)Error.HResult.HR_INT_OUT_OF_RANGE, GetType().ToString(), "Add2DelArrayList", 
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw primExc;
                }

                // The first entry is cast to DeleteItemDataNewID, so alDelList must not contain
                // lists built by the other overload.
                if (((DeleteItemDataNewID)((SortedList)alDelList[i]).GetByIndex(0)).sTypeID.Equals(sTypeID))
                {
                    blTypeFound = true;

                    SortedList slSingleDelList = (SortedList)alDelList[i];
                    // A duplicate key ends the search with the existing entry and its new IDs left
                    // in place.
                    if (slSingleDelList[iIndex] != null)
                        break;

                    slSingleDelList.Add(iIndex, delItem);
                    break;
                }
            }
            if (!blTypeFound)
            {
                SortedList slNewSingleDelList = new SortedList();
                slNewSingleDelList.Add(iIndex, delItem);
                alDelList.Add(slNewSingleDelList);
            }
        }


        private void ChkIntegrity2( bool blValueCheck, 
				                    bool blAttributeCheck, 
				                    ref bool blAutoCorrect, 
				                    bool blPaste, 
                                    ushort usCheckType,
				                    ref XmlDocument xdUpdNodes,
				                    ref	XmlDocument xdChkNodes,
                                    ArrayList alDelItems )
        {


        }

        private void ChkIntegrity3( bool blValueCheck, 
                                    bool blAttributeCheck,  
                                    bool blPaste, 
                                    ushort usCheckType,
                                    ref XmlDocument xdUpdNodes,
                                    ref	XmlDocument xdChkNodes,
                                    ArrayList alDelItems )
        {

        }


        /// <summary>
        /// Copies the Applicable attribute from the node GetPtrToSpecificNode returns onto each
        /// matching data node of xdUpdNodes, or of guiData when xdUpdNodes is null. The tree is
        /// walked at most four levels below the root. A data node is an element with no children or
        /// one whose first child is text. A container found at level four ends the walk through
        /// HandleE.
        /// </summary>
        private void CheckApplicAttr(ref XmlDocument xdUpdNodes)
        {
            try
            {
                XmlNode xnNode;
                XmlNode xnLevel1NodeToUpd;
                XmlNode xnLevel2NodeToUpd;
                XmlNode xnLevel3NodeToUpd;
                XmlNode xnLevel4NodeToUpd;

                // With no update document, guiData's own nodes are walked, and each one is
                // compared with the node GetPtrToSpecificNode returns for it.
                if (xdUpdNodes != null)
                    xnNode = xdUpdNodes.DocumentElement;
                else
                    xnNode = guiData.DocumentElement;

                for (int idx = 0; idx < xnNode.ChildNodes.Count; idx++)
                {
                    xnLevel1NodeToUpd = xnNode.ChildNodes[idx];
                    bool blDataNode = false;
                    // Example: <F LISTID="2">5</F> is a data node because its first child is text,
                    // and <F LISTID="2"/> is one because it has no children. <G><F
                    // LISTID="2"/></G> is not, so its children are walked at the next level.
                    if (xnLevel1NodeToUpd.ChildNodes.Count == 0 &&
                        xnLevel1NodeToUpd.NodeType == XmlNodeType.Element)
                    {
                        blDataNode = true;
                    }
                    else if (xnLevel1NodeToUpd.ChildNodes.Count > 0 &&
                             xnLevel1NodeToUpd.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
                    {
                        blDataNode = true;
                    }
                    if (blDataNode == true) 
                    {
                        int iListID;
                        int iListLetID;

                        // Each data node must carry a LISTID attribute, parsed with the invariant
                        // culture. A missing attribute or non-numeric value throws outside the
                        // inner try and ends the whole walk through the general catch.
                        iListID = Convert.ToInt32(xnLevel1NodeToUpd.Attributes.GetNamedItem(LISTID).Value,
                                                  NumberFormatInfo.InvariantInfo);
                        // -1 is used when the node has no LISTLETID attribute, the same marker
                        // Add2DelArrayList treats as having no list-let index.
                        iListLetID = -1;
                        if (xnLevel1NodeToUpd.Attributes.GetNamedItem(LISTLETID) != null)
                        {
                            iListLetID = Convert.ToInt32(xnLevel1NodeToUpd.Attributes.GetNamedItem(LISTLETID).Value,
                                                         NumberFormatInfo.InvariantInfo);
                        }

                        // blAppl records whether the attribute already exists, because an absent
                        // attribute must be created with SetAttribute instead of assigned.
                        bool blAppl = false;
                        string sApplVal = string.Empty;
                        if(xnLevel1NodeToUpd.Attributes.GetNamedItem("Applicable") != null)
                        {
                            blAppl = true;
                            sApplVal = xnLevel1NodeToUpd.Attributes.GetNamedItem("Applicable").Value;
                        }

                        XmlNode xnLevel1NodeToCheck;
                            
                        try
                        {
                            // A node that cannot be resolved is skipped with continue, which moves
                            // on to the next sibling at this level and leaves its attribute
                            // unchanged.
                            GetPtrToSpecificNode(xnLevel1NodeToUpd.Name,
                                                 iListID,
                                                 iListLetID,
                                                 out xnLevel1NodeToCheck);
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        // The resolved node is expected to carry Applicable; if it does not, the
                        // resulting exception ends the walk through the general catch.
                        string sApplValNew = xnLevel1NodeToCheck.Attributes.GetNamedItem("Applicable").Value;

                        if (blAppl == true)
                        {
                            // The attribute is written only when it changes, so an equal value
                            // leaves the node untouched.
                            if (!sApplVal.Equals(sApplValNew))
                            {
                                xnLevel1NodeToUpd.Attributes.GetNamedItem("Applicable").Value = sApplValNew;
                            }
                        }
                        else
                        {
                            ((XmlElement)xnLevel1NodeToUpd).SetAttribute("Applicable", sApplValNew);
                        }
                    }
                    else
                    {
                        // Level two repeats the level-one handling for each child of a level-one
                        // container; its continue moves to the next level-two sibling.
                        for (int idx2 = 0; idx2 < xnLevel1NodeToUpd.ChildNodes.Count; idx2++)
                        {
                            xnLevel2NodeToUpd = xnLevel1NodeToUpd.ChildNodes[idx2];
                            bool blDataNode2 = false;
                            if (xnLevel2NodeToUpd.ChildNodes.Count == 0 &&
                                xnLevel2NodeToUpd.NodeType == XmlNodeType.Element)
                            {
                                blDataNode2 = true;
                            }
                            else if (xnLevel2NodeToUpd.ChildNodes.Count > 0 &&
                                     xnLevel2NodeToUpd.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
                            {
                                blDataNode2 = true;
                            }
                            if (blDataNode2 == true)
                            {
                                int iListID;
                                int iListLetID;

                                iListID = Convert.ToInt32(xnLevel2NodeToUpd.Attributes.GetNamedItem(LISTID).Value,
                                                          NumberFormatInfo.InvariantInfo);
                                iListLetID = -1;
                                if (xnLevel2NodeToUpd.Attributes.GetNamedItem(LISTLETID) != null)
                                {
                                    iListLetID = Convert.ToInt32(xnLevel2NodeToUpd.Attributes.GetNamedItem(LISTLETID).Value,
                                                                 NumberFormatInfo.InvariantInfo);
                                }

                                bool blAppl = false;
                                string sApplVal = string.Empty;
                                if(xnLevel2NodeToUpd.Attributes.GetNamedItem("Applicable") != null)
                                {
                                    blAppl = true;
                                    sApplVal = xnLevel2NodeToUpd.Attributes.GetNamedItem("Applicable").Value;
                                }

                                XmlNode xnLevel2NodeToCheck;
                            
                                try
                                {
                                    GetPtrToSpecificNode(xnLevel2NodeToUpd.Name,
                                                         iListID,
                                                         iListLetID,
                                                         out xnLevel2NodeToCheck);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }

                                string sApplValNew = xnLevel2NodeToCheck.Attributes.GetNamedItem("Applicable").Value;

                                if (blAppl == true)
                                {
                                    if (!sApplVal.Equals(sApplValNew))
                                    {
                                        xnLevel2NodeToUpd.Attributes.GetNamedItem("Applicable").Value = sApplValNew;
                                    }
                                }
                                else
                                {
                                    ((XmlElement)xnLevel2NodeToUpd).SetAttribute("Applicable", sApplValNew);
                                }
                            }
                            else
                            {
                                // Level three applies the same data-node test and attribute copy
                                // to each child of a level-two container.
                                for (int idx3 = 0; idx3 < xnLevel2NodeToUpd.ChildNodes.Count; idx3++)
                                {
                                    xnLevel3NodeToUpd = xnLevel2NodeToUpd.ChildNodes[idx3];
                                    bool blDataNode3 = false;
                                    if (xnLevel3NodeToUpd.ChildNodes.Count == 0 &&
                                        xnLevel3NodeToUpd.NodeType == XmlNodeType.Element)
                                    {
                                        blDataNode3 = true;
                                    }
                                    else if (xnLevel3NodeToUpd.ChildNodes.Count > 0 &&
                                             xnLevel3NodeToUpd.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
                                    {
                                        blDataNode3 = true;
                                    }
                                    if (blDataNode3 == true)
                                    {
                                        int iListID;
                                        int iListLetID;

                                        iListID = Convert.ToInt32(xnLevel3NodeToUpd.Attributes.GetNamedItem(LISTID).Value,
                                                                  NumberFormatInfo.InvariantInfo);
                                        iListLetID = -1;
                                        if (xnLevel3NodeToUpd.Attributes.GetNamedItem(LISTLETID) != null)
                                        {
                                            iListLetID = Convert.ToInt32(xnLevel3NodeToUpd.Attributes.GetNamedItem(LISTLETID).Value,
                                                                         NumberFormatInfo.InvariantInfo);
                                        }

                                        bool blAppl = false;
                                        string sApplVal = string.Empty;
                                        if(xnLevel3NodeToUpd.Attributes.GetNamedItem("Applicable") != null)
                                        {
                                            blAppl = true;
                                            sApplVal = xnLevel3NodeToUpd.Attributes.GetNamedItem("Applicable").Value;
                                        }

                                        XmlNode xnLevel3NodeToCheck;
                            
                                        try
                                        {
                                            GetPtrToSpecificNode(xnLevel3NodeToUpd.Name,
                                                                 iListID,
                                                            iListLetID,
                                                            out xnLevel3NodeToCheck);
                                        }
                                        catch (Exception)
                                        {
                                            continue;
                                        }
                                        
                                        string sApplValNew = xnLevel3NodeToCheck.Attributes.GetNamedItem("Applicable").Value;

                                        if (blAppl == true)
                                        {
                                            if (!sApplVal.Equals(sApplValNew))
                                            {
                                                xnLevel3NodeToUpd.Attributes.GetNamedItem("Applicable").Value = sApplValNew;
                                            }
                                        }
                                        else
                                        {
                                            ((XmlElement)xnLevel3NodeToUpd).SetAttribute("Applicable", sApplValNew);
                                        }
                                    }
                                    else
                                    {
                                        // Level four is the deepest level handled; its children
                                        // must all be data nodes.
                                        for (int idx4 = 0; idx4 < xnLevel3NodeToUpd.ChildNodes.Count; idx4++)
                                        {
                                            xnLevel4NodeToUpd = xnLevel3NodeToUpd.ChildNodes[idx4];
                                            bool blDataNode4 = false;
                                            if (xnLevel4NodeToUpd.ChildNodes.Count == 0 &&
                                                xnLevel4NodeToUpd.NodeType == XmlNodeType.Element)
                                            {
                                                blDataNode4 = true;
                                            }
                                            else if (xnLevel4NodeToUpd.ChildNodes.Count > 0 &&
                                                     xnLevel4NodeToUpd.ChildNodes[0].NodeType.Equals(XmlNodeType.Text))
                                            {
                                                blDataNode4 = true;
                                            }
                                            if (blDataNode4 == true)
                                            {
                                                int iListID;
                                                int iListLetID;

                                                iListID = Convert.ToInt32(xnLevel4NodeToUpd.Attributes.GetNamedItem(LISTID).Value,
                                                                          NumberFormatInfo.InvariantInfo);
                                                iListLetID = -1;
                                                if (xnLevel4NodeToUpd.Attributes.GetNamedItem(LISTLETID) != null)
                                                {
                                                    iListLetID = Convert.ToInt32(xnLevel4NodeToUpd.Attributes.GetNamedItem(LISTLETID).Value,
                                                                                 NumberFormatInfo.InvariantInfo);
                                                }

                                                bool blAppl = false;
                                                string sApplVal = string.Empty;
                                                if(xnLevel4NodeToUpd.Attributes.GetNamedItem("Applicable") != null)
                                                {
                                                    blAppl = true;
                                                    sApplVal = xnLevel4NodeToUpd.Attributes.GetNamedItem("Applicable").Value;
                                                }

                                                XmlNode xnLevel4NodeToCheck;
                            
                                                try
                                                {
                                                    GetPtrToSpecificNode(xnLevel4NodeToUpd.Name,
                                                                         iListID,
                                                                         iListLetID,
                                                                         out xnLevel4NodeToCheck);
                                                }
                                                catch (Exception)
                                                {
                                                    continue;
                                                }
                                        
                                                string sApplValNew = xnLevel4NodeToCheck.Attributes.GetNamedItem("Applicable").Value;

                                                if (blAppl == true)
                                                {
                                                    if (!sApplVal.Equals(sApplValNew))
                                                    {
                                                        xnLevel4NodeToUpd.Attributes.GetNamedItem("Applicable").Value = sApplValNew;
                                                    }
                                                }
                                                else
                                                {
                                                    ((XmlElement)xnLevel4NodeToUpd).SetAttribute("Applicable", sApplValNew);
                                                }

                                            }
                                            else
                                            {
                                                // A container at the fourth level is not descended
                                                // into. This exception is caught by the general
                                                // catch below and handed to HandleE, leaving the
                                                // nodes handled before it already updated.
                                                throw new Exception("This Xml Node shouldn't have any leaf Xml Nodes");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (CCustomException custExp)
            {
                // Custom exceptions are passed to the caller; any other exception, including the
                // level-four one above, goes to HandleE.
                throw custExp;
            }
            catch (Exception generalExp)
            {
                CCustomExceptionHandler.HandleE(generalExp);
            }
        }







        /// <summary>
        /// Replaces the whole content of guiData with the given XML text and then calls
        /// NeedFreshCache, so that call runs after the new document is in place.
        /// XmlDocument.LoadXml throws XmlException on malformed text, in which case NeedFreshCache
        /// is not reached. The undo and redo buffers are left as they are.
        /// </summary>
        public void RecoverCP(string sCPDoc)
        {
            guiData.LoadXml(sCPDoc);
            NeedFreshCache();
        }


        /// <summary>
        /// Empties both the undo and redo buffers; guiData itself is not changed.
        /// </summary>
        public void ClearChangeLog()
        {
            m_undoBuffer.Clear();
            m_redoBuffer.Clear();
        }


        /// <summary>
        /// Returns the range for a field in xnFieldRange. The fixed range from fldRangeObj is used
        /// as is unless its range type is "false" or "special". In that case GetDynamicRange
        /// receives the same document by reference, together with the list indices and null, and
        /// whatever it leaves there is what the caller gets.
        /// </summary>
        public void RetrieveRange(  string sFieldID, 
                                    int iListID,
                                    int iListLetID,
                                ref XmlDocument xnFieldRange )
        {
            string sRangeType;
            fldRangeObj.GetFixedRange(sFieldID, out sRangeType, out xnFieldRange);

            // Any other range type string returns the fixed range unchanged, without the dynamic
            // step.
            if (sRangeType.Equals("false") ||
                sRangeType.Equals("special"))
            {
                GetDynamicRange(sFieldID, iListID, iListLetID, ref xnFieldRange, null);
            }
        }


        /// <summary>
        /// Maps a TypeID to the field that holds its alias and reports in blListLetID whether that
        /// field is addressed with a list-let index as well as a list index. Ten TypeIDs are known;
        /// any other raises HR_INT_OUT_OF_RANGE.
        /// </summary>
        private void GetAliasField( string sTypeID,
                                    out string sAliasField,
                                    out bool blListLetID)
        {
            // Both outputs get a default first; each case then assigns them again explicitly.
            sAliasField = string.Empty;
            blListLetID = false;

            switch (sTypeID)
            {
                case "CNV_PER_CMP_TYPE":
                    sAliasField = "CP_CNVPERSALIAS";
                    blListLetID = false;
                    break;
                // Example: "DIGITAL_UCL_DLL_TYPE" yields "DU_CALLALIAS" with blListLetID true,
                // while "CNV_PER_CMP_TYPE" yields "CP_CNVPERSALIAS" with false.
                case "DIGITAL_UCL_DLL_TYPE":
                    sAliasField = "DU_CALLALIAS";
                    blListLetID = true;
                    break;
                case "ANALOG_UCL_DLL_TYPE":
                    sAliasField = "AU_CALLALIAS";
                    blListLetID = true;
                    break;
                case "SCAN_PER_DLH_TYPE":
                    sAliasField = "SP_SCANLISTALIAS";
                    blListLetID = false;
                    break;
                case "DIGITAL_SIG_SYS_CMP_TYPE":
                    sAliasField = "DSS_ALIAS";
                    blListLetID = false;
                    break;
                case "DIGITAL_ESS_CMP_TYPE":
                    sAliasField = "DESS_ALIAS";
                    blListLetID = false;
                    break;
                case "RX_TG_LIST_DLH_TYPE":
                    sAliasField = "RXTG_RXTGLISTALIAS";
                    blListLetID = false;
                    break;
                case "MDC_SYS_CMP_TYPE":
                    sAliasField = "MDCSYS_MDCSYSALIAS";
                    blListLetID = false;
                    break;
                case "ZN_PER_ASGN_DLH_TYPE":
                    sAliasField = "ZP_ZONEALIAS";
                    blListLetID = false;
                    break;
                // "QCK_TXT_MSG_DLL_TYPE" is one of the three mappings, with the two UCL types,
                // that set blListLetID to true.
                case "QCK_TXT_MSG_DLL_TYPE":
                    sAliasField = "QTMSG_QCKTXTMSG";
                    blListLetID = true;
                    break;
                // Unknown type IDs, including null, which a string switch sends here, are rejected
                // instead of being given an empty alias field.
                default :
                {
                    CCustomException primExc = CCustomExceptionHandler.CreateException(
                        (uint)Error.HResult.HR_INT_OUT_OF_RANGE, GetType().ToString(), "GetAliasField", 
                        Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw primExc;
                }
            }
        }
    }
}

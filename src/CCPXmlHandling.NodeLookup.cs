using System;
using System.Collections;
using System.Xml;
using System.Reflection;
using custom_exception;
using CommunicationController;
using System.Globalization;

namespace cpservices
{
    /// <summary>
    /// Handles GUI data operations at a high level - UI abstraction
    /// </summary>
    internal partial class CCPXmlHandling
    {
        private void GetMinAvailID(string sTypeID, int iListID, ushort usNumOfItems,ref ArrayList alAvailID)
        {
            bool blCLIndicator=false, blother=false;
            if( sTypeID.EndsWith( CL_TYPE_ENTRY_DATA ) )
                blCLIndicator = true;

            // These suffixes are tested before the entry-data branch, so a type that ends in one
            // of them uses the scan-based search.
            if( sTypeID.EndsWith("DLL_TYPE") || sTypeID.EndsWith( DLH_TYPE ) || 
				sTypeID.EndsWith( CMP_TYPE )|| sTypeID.EndsWith( CL_TYPE_ENTRY_INFO ) )
                blother = true;

            //For others use normal searching
            if( blother )
            {
                // The search starts at 0 and takes the lowest ids not in use. With ids 0, 1 and 3
                // in use, asking for 2 gives 2 and 4.
                int iTryID=0,iNumOfAvailID=0;
                XmlElement guiDataCacheRootNode = guiData.DocumentElement;
                // The "//" query gathers nodes of this type from the whole document, so a free id
                // is free across every parent, not only within one list.
                XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTypeID);
                string sAttr=string.Empty;
                // DLL types are numbered by their LISTLETID attribute and the other types by
                // LISTID. Every node found must carry that attribute.
                if( sTypeID.EndsWith("DLL_TYPE") )
                    sAttr = LISTLETID;
                else
                    sAttr = LISTID;

                //while enough ids have been found
                while( iNumOfAvailID < usNumOfItems ) // while there are only "n" avail items only being sought.
                {
                    bool blnIDNotFound = true;
                    // An id already in alAvailID from an earlier call counts as taken, so reusing
                    // the list adds new ids and never duplicates.
                    if( alAvailID.Contains(iTryID) )
                        blnIDNotFound = false;
                    else
                    {
                        //scan existing ids for the same
                        for(int nCnt=0; nCnt < xmlTypeNodes.Count; nCnt++)
                        {
                            //unsliced fields return something like &h0.
                            if(xmlTypeNodes[nCnt].Attributes[sAttr].Value.Equals(iTryID.ToString(NumberFormatInfo.InvariantInfo)) )
                            {
                                blnIDNotFound = false;
                                break;
                            }
                        }
                    }
                    if(blnIDNotFound)
                    {
                        alAvailID.Add(iTryID);
                        iNumOfAvailID++;
                    }
                    iTryID++;	//increment TRY id
                    // The search stops with error 1081 once the trial id passes INT_65535, so the
                    // loop cannot run on without end when the id space is full.
                    if( iTryID > INT_65535 )
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                        throw cce;
                    }
                }

                if( iNumOfAvailID != usNumOfItems )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
            }
            else if( blCLIndicator )
            {
                // Entry-data ids are kept per parent list, so a list id is required here (error
                // 1074).
                if( iListID == -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1074, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                int iNumOfAvailID=0;

                //Get ParentFieldID
                string sParentFieldID = sTypeID.Substring(0, sTypeID.Length - ENTRY_DATA.Length );
                XmlNode nd;
                // The parent field name is the type id with the ENTRY_DATA suffix removed. The new
                // ids are counted among that parent's child nodes only.
                GetPtrToSpecificNode( sParentFieldID, iListID, -1, out nd );

                //get the available entrydatanodes.
                XmlNodeList xmlEntryDataNodes = nd.SelectNodes( sTypeID );
                // Entry-data ids are handed out from the current count of entry-data nodes upward,
                // so existing ids are taken to be 0..Count-1. With 3 nodes and an empty list,
                // asking for 2 gives 3 and 4.
                int iTryID=xmlEntryDataNodes.Count;//_ENTRY_DATANODES = _ENTRY_INFONODES + 1
                int iNumOfItems=0;
                //while enough ids have been found
                while( iNumOfItems < usNumOfItems ) // while there are only "n" avail items only being sought.
                {
                    while( alAvailID.Contains(iTryID) ) iTryID++; //get the unique try id
                    if( iTryID > INT_65535 )
                    {
                        CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                        throw cce;
                    }
                    alAvailID.Add(iTryID);	//add the avail id
                    iNumOfAvailID++;
                    iTryID++;	            //increment TRY id
                    iNumOfItems++;
                }

                if( iNumOfAvailID != usNumOfItems )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }            
            }
            // A type that matches no known suffix gets error 1080, and alAvailID is left as it
            // was.
            if( !blCLIndicator && !blother )
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1080, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }            
        }

        /// <summary>
        /// To check for avialable IDs in the given positions.
        /// </summary>
        /// <param name="sTypeID"></param>
        /// <param name="sParentTag"></param>
        /// <param name="iListID"></param>
        /// <param name="usNumOfItems"></param>
        /// <param name="sAttr"></param>
        /// <param name="alAvailID"></param>
        private void GetMinAvailID(string sTypeID, string sParentTag, int iListID, ushort usNumOfItems, string sAttr, ref ArrayList alAvailID)
        {
            int iTryID=0,iNumOfAvailID=0;
            XmlNodeList xmlTypeNodes;
            XmlElement guiDataCacheRootNode = guiData.DocumentElement;
            // sAttr chooses the scope. LISTID scans the whole document, LISTLETID scans only the
            // children of the parent node at iListID, and any other value gets error 1076.
            if( sAttr.Equals( LISTID ) )
            {
                xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTypeID);
            }
            else if( sAttr.Equals( LISTLETID ) )
            {
                XmlNode xmlParentNode;
                // GetPtrToSpecificNode throws 1060 when the parent at iListID does not exist, so
                // no ids are added in that case.
                GetPtrToSpecificNode( sParentTag, iListID, -1, out xmlParentNode );
                xmlTypeNodes = xmlParentNode.SelectNodes( sTypeID );
            }
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1076, this.GetType().ToString(), "UpdListletLink", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
            //while enough ids have been found
            while( iNumOfAvailID < usNumOfItems ) // while there are only "n" avail items only being sought.
            {
                // This overload follows the same lowest-free-id rule as the one above, but the
                // attribute and scope come from the caller.
                bool blnIDNotFound = true;
                if( alAvailID.Contains(iTryID) )
                    blnIDNotFound = false;
                else
                {
                    //scan existing ids for the same
                    for(int nCnt=0; nCnt < xmlTypeNodes.Count; nCnt++)
                    {
                        //unsliced fields return something like &h0.
                        if(xmlTypeNodes[nCnt].Attributes[sAttr].Value.Equals(iTryID.ToString(NumberFormatInfo.InvariantInfo)) )
                        {
                            blnIDNotFound = false;
                            break;
                        }
                    }
                }
                if(blnIDNotFound)
                {
                    alAvailID.Add(iTryID);
                    iNumOfAvailID++;
                }

                iTryID++;	//increment TRY id
                // As above, trial ids past INT_65535 raise 1081 rather than wrapping around.
                if( iTryID > INT_65535 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
            }

            if( iNumOfAvailID != usNumOfItems )
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1081, this.GetType().ToString(), "GetMinAvailID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
        }

        private void UpdListletLink(string sTypeID, int iListID, int iListLetID, bool blAddFlag, ref XmlDocument xdUpdNodes)
        {
        }
        #region Node insert: LETLIST Helpers
        /// <summary>
        /// Get the field name used to refer to the next LLISH Type(for validation)
        /// </summary>
        /// <param name="sTypeID">The type for which we need the nxt LLISH - DLL_TYPE_NTLLISHTYPE</param>
        /// <returns>Field that needs to be used for the nxt LLISH</returns>
        private string GetFldNameNxtLLISHType(string sTypeID)
        {
            // The field name is the type id with NTLLISHTYPE appended, used to check the next
            // LLISH type.
            return (sTypeID+NTLLISHTYPE);//fn GetFldNameNxtLLISHType
        }

        /// <summary>
        /// Get the field name used to refer to the next LLISH ID(for validation)
        /// </summary>
        /// <param name="sTypeID">The type for which we need the nxt LLISH - DLL_TYPE_NTLLISHID</param>
        /// <returns>Field that needs to be used for the nxt LLISH</returns>
        private string GetFldNameNxtLLISHID(string sTypeID)
        {
            // The field name is the type id with NTLLISHID appended, used to check the next LLISH
            // id.
            return (sTypeID+NTLLISHID);//fn GetFldNameNxtLLISHID
        }
        #endregion

        /// <summary>
        /// Convert the DLT type passed as a parameter to a DLH Type
        /// </summary>
        /// <param name="sDisListType">DLT Type to be converted to a DLH Type</param>
        /// <returns>DLHType corresponding to the DLT Type passed in</returns>
        private string ConvertDLTType2DLHType(string sDisListType)
        {
            //strip off the DLTTYPE and add DLHTYPE - translation
            string sDLHType = sDisListType.Substring(0, sDisListType.Length - DLT_TYPE.Length ) + DLH_TYPE;

            // The last DLT_TYPE.Length characters are removed without checking that they really
            // are DLT_TYPE. A shorter input throws from Substring.
            return sDLHType;

        }//fn ConvertDLTType2DLHType

        public void NeedFreshCache()
        {
            // Cache invalidation is left entirely to nodeCache.
            nodeCache.NeedFreshCache();
        }

        /// <summary>
        /// Retrieves a xml document containing all nodes of the specified typeid+listid+listletid. 
        /// This function returns the translated field contents (from fldmgr.guiData).
        /// </summary>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XmlDocument containing the matching nodes</param>
        public void GetNodeUsingID(string sTagName, int iListID, int iListLetID, out XmlDocument xnXMLNode)
        {
            //ListID - Refers to the ID of the parent list
            //ListLetID - Refers to the ID of the items in a list
            //Exapmle: MIBType1 can have a many ListID's but only one ListLetID for
            //a given ListID
            //DLL_Type1 - One entry per ListID
            //DLL_Type2 - Many entries (items) per ListID/TypeListID
            try
            {

                xnXMLNode = new XmlDocument();
                if( xnXMLNode == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1042, this.GetType().ToString(), "GetNodeUsingID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                // Matches are imported under a new UPDATES root, so callers get copies and never
                // the live guiData nodes.
                XmlNode xmlRoot = xnXMLNode.CreateNode(XmlNodeType.Element, "UPDATES", string.Empty);
                xnXMLNode.AppendChild(xmlRoot);
                XmlElement guiDataCacheRootNode = guiData.DocumentElement;

                // A listlet id has no meaning without its list id, so this combination is rejected
                // with 1075.
                if( iListID == -1 && iListLetID != -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1075, this.GetType().ToString(), "GetNodeUsingID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }

                //Check for 'Applicable' if avail is TRUE
                if( !fldRangeObj.ValidateAvail( sTagName ) )
                {
                    // When the type is not available, the result holds one empty element marked
                    // Applicable="NA" and no data.
                    XmlNode xmlNodeN = xnXMLNode.CreateNode( XmlNodeType.Element, sTagName, string.Empty );
                    ((XmlElement)xmlNodeN).SetAttribute("Applicable", "NA");
                    xmlRoot.AppendChild( xmlNodeN );
                }
                else if( iListID == -1 && iListLetID==-1 )
                {
                    // With both ids at -1, every node of the tag in the document is returned.
                    XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTagName);
                    int iImportNodes = xmlTypeNodes.Count;
                    for(int nCnt=0; nCnt < iImportNodes; nCnt++)
                    {
                        XmlNode xmlNodeN = xnXMLNode.ImportNode(xmlTypeNodes[nCnt],true);
                        xnXMLNode.DocumentElement.AppendChild( xmlNodeN );
                    }

                }
                else
                {
                    XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTagName);
                    bool blListIDMatch = false, blListLetIDMatch = false;

                    for(int nCnt=0; nCnt < xmlTypeNodes.Count; nCnt++)
                    {
                        blListIDMatch = false; blListLetIDMatch = false;
                        // Ids are compared as invariant decimal strings, so an attribute value
                        // such as "05" does not match 5.
                        if( xmlTypeNodes[nCnt].Attributes[LISTID]!=null 
                            && xmlTypeNodes[nCnt].Attributes[LISTID].Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) )
                        {
                            blListIDMatch = true;
                            // A listlet id of -1 matches every node of the list, whether or not it
                            // has a LISTLETID.
                            if( iListLetID != -1 )
                            {
                                if( xmlTypeNodes[nCnt].Attributes[LISTLETID] != null
                                    && xmlTypeNodes[nCnt].Attributes[LISTLETID].Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) )
                                    blListLetIDMatch = true;
                                else
                                    blListLetIDMatch = false;
                            }
                            else
                                blListLetIDMatch = true;
                        }
                        if( blListIDMatch & blListLetIDMatch )
                        {
                            XmlNode xmlNodeN = xnXMLNode.ImportNode(xmlTypeNodes[nCnt],true);
                            xnXMLNode.DocumentElement.AppendChild( xmlNodeN );
                            blListIDMatch = false; blListLetIDMatch = false;
                        }
                    }
                }

            }
            catch( CCustomException ce )
            {
                // Custom exceptions are passed on unchanged so their codes reach the caller.
                throw ce;
            }
            catch( NullReferenceException )
            {
                // A null reference, such as a missing attribute or document root, is reported as
                // 1042.
                CCustomException cce = CCustomExceptionHandler.CreateException(1042, this.GetType().ToString(), "GetNodeUsingID", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw cce; 
            }
            catch( Exception e )
            {
                // Any other exception goes to HandleE with the out document set to null. If
                // HandleE returns, the caller gets null.
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
            }
        }//fn GetNodeUsingID

        /// <summary>
        /// Retrieves a xml document containing all nodes of the specified typeid+listid+listletid. 
        /// This function returns the translated field contents (from fldmgr.guiData).
        /// </summary>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XmlDocument containing the matching nodes</param>
        public void GetMatchingNodes(string sTagName, int iListID, int iListLetID, out XmlDocument xnXMLNode)
        {
            //ListID - Refers to the ID of the parent list
            //ListLetID - Refers to the ID of the items in a list
            //Exapmle: MIBType1 can have a many ListID's but only one ListLetID for
            //a given ListID
            //DLL_Type1 - One entry per ListID
            //DLL_Type2 - Many entries (items) per ListID/TypeListID
            try
            {

                xnXMLNode = new XmlDocument();
                if( xnXMLNode == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1042, this.GetType().ToString(), "GetMatchingNodes", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                XmlNode xmlRoot = xnXMLNode.CreateNode(XmlNodeType.Element, "UPDATES", string.Empty);
                xnXMLNode.AppendChild(xmlRoot);
                XmlElement guiDataCacheRootNode = guiData.DocumentElement;

                if( iListID == -1 && iListLetID != -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1075, this.GetType().ToString(), "GetMatchingNodes", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }

                // This method does not check availability, so it always returns real data.
                // CheckItemNum uses it to count items.
                if( iListID == -1 && iListLetID==-1 )
                {
                    XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTagName);
                    int iImportNodes = xmlTypeNodes.Count;
                    for(int nCnt=0; nCnt < iImportNodes; nCnt++)
                    {
                        XmlNode xmlNodeN = xnXMLNode.ImportNode(xmlTypeNodes[nCnt],true);
                        xnXMLNode.DocumentElement.AppendChild( xmlNodeN );
                    }
                }
                else
                {
                    XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTagName);
                    bool blListIDMatch=false, blListLetIDMatch = false;

                    for(int nCnt=0; nCnt < xmlTypeNodes.Count; nCnt++)
                    {
                        blListIDMatch = false; blListLetIDMatch = false;
                        // The matching rules are the same as in GetNodeUsingID: same list, and the
                        // same listlet unless it is -1.
                        if( xmlTypeNodes[nCnt].Attributes[LISTID] != null 
                            && xmlTypeNodes[nCnt].Attributes[LISTID].Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)) )
                        {
                            blListIDMatch = true;
                            if( iListLetID != -1 )
                            {
                                if( xmlTypeNodes[nCnt].Attributes[LISTLETID] != null
                                    && xmlTypeNodes[nCnt].Attributes[LISTLETID].Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)) )
                                    blListLetIDMatch = true;
                                else
                                    blListLetIDMatch = false;
                            }
                            else
                                blListLetIDMatch = true;
                        }
                        if( blListIDMatch & blListLetIDMatch )
                        {
                            XmlNode xmlNodeN = xnXMLNode.ImportNode(xmlTypeNodes[nCnt],true);
                            xnXMLNode.DocumentElement.AppendChild( xmlNodeN );
                            blListIDMatch = false; blListLetIDMatch = false;
                        }
                    }


                }

            }
            catch( CCustomException ce )
            {
                throw ce;
            }
            catch( NullReferenceException )
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1042, this.GetType().ToString(), "GetMatchingNodes", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce; 
            }
            catch( Exception e )
            {
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
            }
        }//fn GetMatchingNodes

        /// <summary>
        /// Retrieves a pointer to a specific xml node fieldtypes that are sliced. 
        /// Specific to list and listlet ids.
        /// This way the actual field in the GUI instance can be updated.
        /// </summary>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XML Node Pointer to the Specific Node</param>
        public void GetPtrToSpecificNode(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
        {
            try
            {
                // Specific lookups always need a list id (error 1074).
                if( iListID == -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1074, this.GetType().ToString(), "GetPtrToSpecificNode", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                xnXMLNode = null;

                //Find the entry in the list of nodes cached
                nodeCache.GetNode(sTagName, iListID, iListLetID, out xnXMLNode);
                // On a cache hit, the cached node is returned and the document is not queried.
                if(xnXMLNode != null)
                {
                    return;
                }

                // XPathQuery throws 1060 by itself when nothing matches, so a miss ends here as an
                // exception.
                this.XPathQuery(sTagName, iListID, iListLetID, out xnXMLNode);
                if( xnXMLNode == null )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1060, this.GetType().ToString(), "GetPtrToSpecificNode", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                
            }
            catch( CCustomException ce )
            {
                throw ce;
            }
            catch( Exception e )
            {
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
            }

            return ;
        }//fn GetPtrToSpecificNode

        /// <summary>
        /// Retrieves a pointer to a specific xml node fieldtypes that are sliced. 
        /// Specific to list and listlet ids.
        /// This way the actual field in the GUI instance can be updated.
        /// </summary>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XML Node Pointer to the Specific Node</param>
        private void GetPtrToSpecificNodeDirectly(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
        {
            try
            {
                if( iListID == -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1074, this.GetType().ToString(), "GetPtrToSpecificNodeDirectly", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                xnXMLNode = null;

                XmlElement guiDataCacheRootNode = guiData.DocumentElement;

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(guiData.NameTable);
                // The document's namespace is mapped to the empty prefix for the query.
                nsmgr.AddNamespace(string.Empty, guiData.NamespaceURI);

                string sQuery=string.Empty;
                // The attribute names ListID and ListLetID are written into the query text here.
                // For tag X, list 3 and listlet 7, the query is
                // descendant::X[@ListID="3"and@ListLetID="7"]. With a listlet id of -1, only
                // ListID is tested, and the first node in document order is returned.
                if( iListLetID == -1 )
                    sQuery = "descendant::" + sTagName +
                        "[@ListID=\""  + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";
                else
                    sQuery = "descendant::" + sTagName+
                        "[@ListID=\"" + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"" +
                        "and@ListLetID=\"" + iListLetID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";

                // This path never reads or fills nodeCache.
                xnXMLNode = guiDataCacheRootNode.SelectSingleNode( sQuery, nsmgr );

                if( xnXMLNode == null )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1060, this.GetType().ToString(), "GetPtrToSpecificNodeDirectly", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }

            }
            catch( CCustomException ce )
            {
                throw ce;
            }
            catch( Exception e )
            {
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
            }

            return ;
        }//fn GetPtrToSpecificNodeDirectly
        
        /// <summary>
        /// Performs an XPath query against guiData XML document.
        /// </summary>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XML Node Pointer to the Specific Node</param>
        private void XPathQuery(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
        {
            XmlElement guiDataCacheRootNode = guiData.DocumentElement;

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(guiData.NameTable);
            nsmgr.AddNamespace(string.Empty, guiData.NamespaceURI);

            string sQuery=string.Empty;
            // This builds the same query as GetPtrToSpecificNodeDirectly. Only the first match in
            // document order is returned.
            if( iListLetID == -1 )
                sQuery = "descendant::" + sTagName +
                    "[@ListID=\""  + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";
            else
                sQuery = "descendant::" + sTagName+
                    "[@ListID=\"" + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"" +
                    "and@ListLetID=\"" + iListLetID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";

            xnXMLNode = guiDataCacheRootNode.SelectSingleNode( sQuery, nsmgr );

            if( xnXMLNode == null )
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1060, this.GetType().ToString(), "XPathQuery", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
        }//fn XPathQuery
    

        /// <summary>
        /// To get field value directly from guiData.
        /// </summary>
        /// <param name="sTagName">Tag Name.</param>
        /// <param name="iListID">ListID.</param>
        /// <param name="iListLetID">ListLetID.</param>
        /// <param name="sFieldValue">Field Value of the Tag.</param>
        public void GetFieldValueDirect(string sTagName, int iListID, int iListLetID, out string sFieldValue)
        {
            sFieldValue = string.Empty;
            try
            {
                // A list id of -1 is rejected with 1074 before any query is built.
                if(iListID == -1)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(1074, this.GetType().ToString(), "GetFieldValueDirect", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }
                XmlNode pXMLDataNode = null;

                XmlElement guiDataCacheRootNode = guiData.DocumentElement;

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(guiData.NameTable);
                nsmgr.AddNamespace(string.Empty, guiData.NamespaceURI);

                string sQuery=string.Empty;
                if( iListLetID == -1 )
                    sQuery = "descendant::" + sTagName +
                        "[@ListID=\""  + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";
                else
                    sQuery = "descendant::" + sTagName+
                        "[@ListID=\"" + iListID.ToString(NumberFormatInfo.InvariantInfo) + "\"" +
                        "and@ListLetID=\"" + iListLetID.ToString(NumberFormatInfo.InvariantInfo) + "\"]";

                // guiData is read directly, so a node added to the document but not yet cached is
                // still found.
                pXMLDataNode = guiDataCacheRootNode.SelectSingleNode( sQuery, nsmgr );

                if(pXMLDataNode == null)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException(1060, this.GetType().ToString(), "GetFieldValueDirect", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                    throw cce;
                }

                // InnerText joins the text of all descendants, not only the node's own text.
                sFieldValue = pXMLDataNode.InnerText;
            }
            catch (CCustomException ce)
            {
                throw ce;
            }
            catch(Exception e)
            {
                // For errors other than custom exceptions, sFieldValue stays empty if HandleE
                // returns.
                CCustomExceptionHandler.HandleE(e);
            }

            return ;
        }


        /// <summary>
        /// Retrieves a pointer to a specific xml node fieldtypes that are sliced. 
        /// Specific to list and listlet ids.
        /// This way the actual field in the GUI instance can be updated.
        /// </summary>
        /// <param name="sTagName">Tag name.</param>
        /// <param name="iListID">ListID.</param>
        /// <param name="iListLetID">Listlet ID.</param>
        /// <param name="xnXMLNode">Placeholder for Xml Node.</param>
        private bool GetPtrtoXmlNodeRetFound(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
        {
            try
            {
                bool result = true;
                if( iListID == -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1074, this.GetType().ToString(), "GetPtrtoXmlNodeRetFound", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                xnXMLNode = null;

                //Find the entry in the list of nodes cached
                XmlElement guiDataCacheRootNode = guiData.DocumentElement;
                // Only the cached node list for the tag is searched, never the document, so a node
                // that is not cached is reported as not found.
                XmlNodeArrayList nodeList = nodeCache.GetNodeList(sTagName);
                bool nodeFound=false;
                for(int nCnt=0;nCnt<nodeList.Count;nCnt++)
                {
                    if( nodeList[nCnt].Attributes[LISTID]!=null 
                        && nodeList[nCnt].Attributes[LISTID].Value.Equals( iListID.ToString(NumberFormatInfo.InvariantInfo) )  )
                    {
                        if(iListLetID != -1)
                        {
                            if(nodeList[nCnt].Attributes[LISTLETID]!=null 
                                && nodeList[nCnt].Attributes[LISTLETID].Value.Equals( iListLetID.ToString(NumberFormatInfo.InvariantInfo) ) )
                                nodeFound = true;
                        }
                        else
                        {
                            // Unlike GetNodeUsingID, a listlet id of -1 matches only a node that
                            // has no LISTLETID attribute at all.
                            if(nodeList[nCnt].Attributes[LISTLETID]==null)
                                nodeFound = true;
                        }
                    }
                    if(nodeFound)
                    {
                        xnXMLNode = nodeList[nCnt];
                        break;
                    }
                }

                if(!nodeFound)
                {
                    result = false;
                }
                // Returns false when there is no match, instead of throwing 1060 as the other
                // lookups do.
                return result;
            }
            catch( CCustomException ce )
            {
                throw ce;
            }
            catch( Exception e )
            {
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
                return false;
            }
        }//fn GetPtrtoXmlNodeRetFound
        
        /// <summary>
        /// Retrieves a pointer to a specific xml node fieldtypes that are sliced. 
        /// Specific to list and listlet ids.
        /// This way the actual field in the GUI instance can be updated.
        /// </summary>
        /// <param name="xdXml"></param>
        /// <param name="sTagName">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="xnXMLNode">XML Node Pointer to the Specific Node</param>
        private void GetPtrToSpecificNode(ref XmlDocument xdXml, string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
        {
            try
            {
                if( iListID == -1 )
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1074, this.GetType().ToString(), "GetPtrToSpecificNode", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
                xnXMLNode = null;

                // The search runs in the document passed in, not in guiData and not in the cache.
                XmlElement guiDataCacheRootNode = xdXml.DocumentElement;
                XmlNodeList xmlTypeNodes = guiDataCacheRootNode.SelectNodes("//"+sTagName);
                bool nodeFound=false;
                for(int nCnt=0;nCnt<xmlTypeNodes.Count;nCnt++)
                {
                    if(xmlTypeNodes[nCnt].Attributes[LISTID] != null 
                        && xmlTypeNodes[nCnt].Attributes[LISTID].Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
                    {
                        if(iListLetID != -1)
                        {
                            if(xmlTypeNodes[nCnt].Attributes[LISTLETID]!=null 
                                && xmlTypeNodes[nCnt].Attributes[LISTLETID].Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo))  )
                                nodeFound = true;
                        }
                        else
                        {
                            // With a listlet id of -1, only a node without a LISTLETID attribute
                            // matches, as in GetPtrtoXmlNodeRetFound.
                            if(xmlTypeNodes[nCnt].Attributes[LISTLETID]==null)
                                nodeFound = true;
                        }
                    }
                    if(nodeFound)
                    {
                        xnXMLNode = xmlTypeNodes[nCnt];
                        break;
                    }
                }

                if(!nodeFound)
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1060, this.GetType().ToString(), "GetPtrToSpecificNode", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
            }
            catch( CCustomException ce )
            {
                throw ce;
            }
            catch( Exception e )
            {
                xnXMLNode=null;
                CCustomExceptionHandler.HandleE(e);
            }

            return ;
        }//fn GetPtrToSpecificNode

        /// <summary>
        /// Validate field/tag range. 
        /// </summary>
        /// <param name="sFieldID">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="sFieldValue">New value for the field</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected ListLetID</param>
        /// <param name="alDelItems">ArrayList of fields to be deleted</param>
        /// <returns>Returns true if the range check was true, else false</returns>
        public bool ValidateRange(string sFieldID, string sFieldValue, int iListID, int iListLetID, ArrayList alDelItems)
        {
            string sFixedRange;
            XmlDocument xnRange;
            bool blnRetVal = false;

            //sets fixed range for "true" case
            fldRangeObj.GetFixedRange(sFieldID, out sFixedRange, out xnRange);

            //fixed range= true
            if(sFixedRange.Equals("true") || sFixedRange.Equals("special") )
            {
                // "true" and "special" are both checked against the fixed range. Any value other
                // than "true", "special" or "false" gets error 1066.
                blnRetVal = fldRangeObj.ValidateFixedRange(sFieldID, sFieldValue);
            }
                //if Fixed Range= false
            else if(sFixedRange.Equals("false"))
            {
                // The dynamic range is built for this list and listlet and is given alDelItems,
                // which may be null.
                GetDynamicRange(sFieldID, iListID, iListLetID, ref xnRange, alDelItems);

                //Fetchs the first Range
                XmlNode xnFetchRange = xnRange.DocumentElement.SelectSingleNode("RANGE");
                // Only the first RANGE element is used, and its type attribute must be present.
                // Any type other than "value" or "choice" gets error 1065.
                if( xnFetchRange.Attributes["type"].Value.Equals("value") )
                {
                    blnRetVal = fldRangeObj.ValidateValueRange( xnFetchRange, sFieldValue);
                }
                else if( xnFetchRange.Attributes["type"].Value.Equals("choice") )
                {
                    //PAR.elements.xml file has "ID_" appended to all the enumerations
                    //to ensure that the documents are well-formed(field names never begin with
                    //digits)
                    string sTmpFieldValue = sFieldValue;
                    // Choice names cannot start with a digit, so a value made only of digits gets
                    // the ID_ prefix: "12" becomes "ID_12". "-1" keeps its form because '-' is not
                    // a digit. An empty value leaves the flag true and becomes "ID_".
                    bool blDigitsPresent = true;
                    for( int nCnt=0; nCnt < sFieldValue.Length; nCnt++ )
                    {
                        if( !Char.IsDigit(sFieldValue, nCnt) ) 
                        { 
                            blDigitsPresent = false;
                            break;
                        }
                    }
                    if( blDigitsPresent )
                        sTmpFieldValue = "ID_" + sFieldValue;

                    // The value is valid only if the RANGE element has a child element with
                    // exactly that name.
                    if(xnFetchRange[sTmpFieldValue] != null)
                        blnRetVal = true;
                }
                else
                {
                    CCustomException cce = CCustomExceptionHandler.CreateException( 1065, this.GetType().ToString(), "ValidateRange", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                    throw cce;
                }
            }
                //Invalid condition
            else
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1066, this.GetType().ToString(), "ValidateRange", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
            return blnRetVal;
        }


        /// <summary>
        /// Check to see if the number of items being added/deleted fall in the required range. This function
        /// takes into consideration the number of items of a typeid being currently in the gui.
        /// </summary>
        /// <param name="sTypeID">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected listid</param>
        /// <param name="blForAdding">Flag to indicate that the items are being added 
        /// or not (being deleted)</param>
        /// <param name="usNumOfItems">Number of items that would be applicable
        /// if the current action succeeded</param>
        /// <returns>Returns true if the operation is successful, else false</returns>
        public bool CheckItemNum(string sTypeID, int iListID, bool blForAdding, ushort usNumOfItems)
        {
            bool blnRetVal = false;

            // Item counts for a type that is not available are rejected with 1049 before anything
            // is counted.
            if( !fldRangeObj.ValidateAvail( sTypeID ) )
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1049, this.GetType().ToString(), "CheckItemNum", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }

            int iCurItems = 0;
            XmlDocument xmlExistingNodes;
            GetMatchingNodes( sTypeID, iListID, -1, out xmlExistingNodes );
            // The count is the number of nodes of the type under this list, with all listlets
            // included.
            iCurItems = xmlExistingNodes.DocumentElement.ChildNodes.Count;

            int totalItems;
            // The new total is checked as a plain number. With 4 current items, adding 2 checks 6
            // and deleting 2 checks 2. A large delete can go below zero, and the range check then
            // decides.
            if(blForAdding)
                totalItems = iCurItems + usNumOfItems;
            else
                totalItems = iCurItems - usNumOfItems;

            ArrayList alDelList = null;
            // The total is checked as the type's own value against its range, with no listlet and
            // no delete list.
            if( ValidateRange( sTypeID, totalItems.ToString(), iListID, -1, alDelList ) )
                blnRetVal = true;

            return blnRetVal;
        }

        /// <summary>
        /// For non LETLIST items (simple)
        /// </summary>
        /// <param name="sFieldID">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected Letlist ID</param>
        /// <param name="sFieldValue">New value for the field</param>
        private void SetFieldValue(string sFieldID, int iListID, int iListLetID, string sFieldValue)
        {
            XmlNode xmlGUIDataNode;
            // GetPtrToSpecificNode throws when nothing is found, so a missing node ends as an
            // exception before the value is written.
            GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xmlGUIDataNode);

            if( xmlGUIDataNode == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1042, this.GetType().ToString(), "SetFieldValue", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
            // Setting InnerText replaces all child content of the node with one text value.
            xmlGUIDataNode.InnerText = sFieldValue;
        }//fn SetFieldValue

        /// <summary>
        /// Get Field value.
        /// </summary>
        /// <param name="sFieldID">Name of the field type e.g. MIB_TYPE1,DLL_TYPE,POS_ID</param>
        /// <param name="iListID">Affected ListID/TypeListID</param>
        /// <param name="iListLetID">Affected Letlist ID</param>
        /// <param name="sFieldValue">Receives the value of the field</param>
        public void GetFieldValue( string sFieldID, int iListID, int iListLetID, ref string sFieldValue )
        {
            XmlNode xmlGUIDataNode;
            GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xmlGUIDataNode);

            if( xmlGUIDataNode == null)
            {
                CCustomException cce = CCustomExceptionHandler.CreateException( 1042, this.GetType().ToString(), "GetFieldValue", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo) );
                throw cce;
            }
            // InnerText includes the text of all descendants of the node.
            sFieldValue = xmlGUIDataNode.InnerText;
        }//fn GetFieldValue
    }
}

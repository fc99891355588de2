using System;
using System.Xml;
using System.Collections;

using CommunicationController;
using custom_exception;
using constants;

namespace cpservices
{
   internal partial class CCPXmlHandling
   {
      #region Paste Call
      private void PasteDtmfCall(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut,
         XmlDocument xdUpdDoc, XmlDocument xdCPData)
      {

         XmlDocument xmlCallTab = new XmlDocument();
         CCustomExceptionHandler.HandleNew(xmlCallTab);
         xmlCallTab.LoadXml(XMLBuffer);

         // The copied call's DTMFC_SYSTEM holds a system alias at this point and is replaced below
         // by a system ListID.
         XmlNode xnCall = xmlCallTab.DocumentElement.SelectSingleNode("//DTMFC_SYSTEM");

         //Select an enabled sys when paste to another archive, coz selected call will dep on the sys pasted latest
         XmlNode xnSelectedDTMFSys = this.guiData.DocumentElement.SelectSingleNode("//DTMF_SYS[./DTMF_ALIAS/text()="
                + ToXPathLiteral(xnCall.InnerText) + "]");

         // The system with the same alias is reused only if it is enabled.
         if (xnSelectedDTMFSys != null && xnSelectedDTMFSys.SelectSingleNode("DTMF_ENABLE").InnerText == "1")
         {
            xnCall.InnerText = xnSelectedDTMFSys.Attributes[LISTID].InnerText;
         }
         else
         {
            //Always select enabled sys
            //The first enabled sys neither dep on the src sys, nor the selected sys
            //Because DTMFC_SYSTEM is always a INTEGER_DATA, adjust range and autocorrect need not be considered
            XmlNodeList xmlEnabledSysList = this.guiData.DocumentElement.SelectNodes(
               "//DTMF_SYS[./DTMF_ENABLE/text()='1']");

            // Falls back to the first enabled system, so at least one DTMF_SYS must have
            // DTMF_ENABLE equal to 1 here.
            XmlNode xnSelectedSys = xmlEnabledSysList[0];
            xnCall.InnerText = xnSelectedSys.Attributes[LISTID].InnerText;

         }

         XmlNode xmlCallSrc;
         // The call currently at addedID is fetched before the paste so its alias and enable state
         // can be captured. Those nodes are replaced by PasteXmlNode.
         GetPtrToSpecificNode(typeName, addedID, -1, out xmlCallSrc);

         XmlNode xnCallAlias = xmlCallSrc.SelectSingleNode("DTMFC_CALLALIAS");
         string szCallAlias = xnCallAlias.InnerText;

         //store enable state of src call, avoid to be modified when paste on the same archive
         XmlNode xnCallEnable = xmlCallSrc.SelectSingleNode("DTMFC_ENABLE");
         string szCallEnableState = xnCallEnable.InnerText;
         // The Applicable attribute must exist on DTMFC_ENABLE or this dereference fails.
         string szCallEnableApp = xnCallEnable.Attributes["Applicable"].InnerText;


         XmlNode xmlCall = xmlCallTab.DocumentElement.SelectSingleNode(typeName);
         XmlNode xmlCallSys = xmlCall.SelectSingleNode("DTMFC_SYSTEM");
         //Parsing DTMFC index in DTMFC_SYS
         int dtmfIndexInSys = int.Parse(xmlCallSys.InnerText,
            System.Globalization.NumberFormatInfo.InvariantInfo);

         XmlNode xnDTMFSysEnable;
         GetPtrToSpecificNode("DTMF_ENABLE", dtmfIndexInSys, -1, out xnDTMFSysEnable);
         //Force xnSysEnable = 1
         xnDTMFSysEnable.InnerText = "1";
         xnDTMFSysEnable.Attributes["Applicable"].Value = "Disabled";

         //disable saved call's refered sys 
         XmlDocument xmlCallSysEnableUpd = new XmlDocument();
         xmlCallSysEnableUpd.LoadXml("<UPDATES></UPDATES>");

         XmlNode xmlCallSysEnableUpdRoot = xmlCallSysEnableUpd.DocumentElement;
         XmlDocument xmlCallSysEnableUpdDocOwner = xmlCallSysEnableUpdRoot.OwnerDocument;

         // The update document carries the system reference and the call's ListID so ChkIntegrity
         // can check the call against that system.
         XmlNode xmlCallSysEnableNode = xmlCallSysEnableUpdDocOwner.CreateElement("DTMFC_SYSTEM");//Creates an element node
         XmlNode xmlCallSysEnableVNew = xmlCallTab.SelectSingleNode("//DTMFC_SYSTEM");
         xmlCallSysEnableNode.InnerText = xmlCallSysEnableVNew.InnerText;

         XmlAttribute xmlCallSysEnableApplicable = xmlCallSysEnableUpd.CreateAttribute("Applicable");
         xmlCallSysEnableApplicable.Value = "Enabled";
         xmlCallSysEnableNode.Attributes.Append(xmlCallSysEnableApplicable);


         XmlAttribute xmlCallSysEnableListID = xmlCallSysEnableUpd.CreateAttribute(LISTID);
         xmlCallSysEnableListID.Value = (addedID).ToString();
         xmlCallSysEnableNode.Attributes.Append(xmlCallSysEnableListID);

         xmlCallSysEnableUpdRoot.AppendChild(xmlCallSysEnableNode);

         ChkIntegrity(ref xmlCallSysEnableUpdDocOwner, true);




         PasteXmlNode(this.guiData, "DTMF_CALL_GRP", typeName, addedID, xmlCallTab.DocumentElement.FirstChild, ref xmlCallSrc);
         // The paste removed and replaced nodes, so any cached lookup would point at detached
         // nodes. The cache is marked to rebuild on next use.
         NeedFreshCache();

         //change ListID for new call, a little different from PasteQuickKey
         string newID = addedID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
         xmlCall.Attributes[LISTID].InnerText = newID;//modify type's ListAttr
         xmlCallSrc.Attributes[LISTID].InnerText = newID;//modify arch ListAttr

         //call's childnodes ListAttr 
         for (int iChangeListId = 0; iChangeListId < xmlCall.ChildNodes.Count; iChangeListId++)
         {
            xmlCall.ChildNodes[iChangeListId].Attributes[LISTID].InnerText = newID;//type childnodes ListAttr
            xmlCallSrc.ChildNodes[iChangeListId].Attributes[LISTID].InnerText = newID; //arch childnodes ListAttr
         }


         // The alias is looked up again because the earlier node was replaced, then the target's
         // previous alias is written back.
         xnCallAlias = xmlCallSrc.SelectSingleNode("DTMFC_CALLALIAS");
         xnCallAlias.InnerText = szCallAlias;//paste on the same arch, src alias won't be modified

         // The previous enable state is restored only when it was locked with Applicable set to
         // Disabled. Otherwise the pasted value stands.
         if ("Disabled" == szCallEnableApp)
         {
            xnCallEnable = xmlCallSrc.SelectSingleNode("DTMFC_ENABLE");
            xnCallEnable.InnerText = szCallEnableState;
            xnCallEnable.Attributes["Applicable"].InnerText = "Disabled";
         }


         // Dependants of DTMFC_SYSTEM are recomputed for the new call's ListID after all IDs are
         // rewritten.
         UpdateDependency("DTMFC_SYSTEM", addedID.ToString());

      }

      private void PasteMdcCall(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut,
         XmlDocument xdUpdDoc, XmlDocument xdCPData)
      {
         XmlDocument xmlCallTab = new XmlDocument();
         CCustomExceptionHandler.HandleNew(xmlCallTab);
         xmlCallTab.LoadXml(XMLBuffer);

         XmlNode xmlCallSrc;
         GetPtrToSpecificNode(typeName, addedID, -1, out xmlCallSrc);


         // The alias is saved before the paste replaces the node and restored afterwards, so the
         // target keeps its alias.
         XmlNode xnCallAlias = xmlCallSrc.SelectSingleNode("MDCC_CALLALIAS");

         string szCallAlias = xnCallAlias.InnerText;

         //when paste on the same arch, type level won't be changed
         PasteXmlNode(this.guiData, "MDC_CALL_GRP", typeName, addedID, xmlCallTab.DocumentElement.FirstChild, ref xmlCallSrc);

         //when paste on other arch, type level may be changed by dep algo
         NeedFreshCache();

         //change ListID for new call, a little different from PasteQuickKey
         string newID = addedID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
         xmlCallSrc.Attributes[LISTID].InnerText = newID;//modify this->guiData ListAttr
         // Every child of the pasted node gets the call's ListID. The loop has no type-level copy
         // to update, unlike the DTMF paste.
         for (int iChangeListId = 0; iChangeListId < xmlCallSrc.ChildNodes.Count; iChangeListId++)
         {
            xmlCallSrc.ChildNodes[iChangeListId].Attributes[LISTID].InnerText = newID; //this->guiData childnodes ListAttr
         }


         xnCallAlias = xmlCallSrc.SelectSingleNode("MDCC_CALLALIAS");
         xnCallAlias.InnerText = szCallAlias;//type node ListAttr
      }
      private void PasteCall(ref int addedID, string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut,
         XmlDocument xdUpdDoc, XmlDocument xdCPData)
      {
         // addedID is an out value here, decided below either as a new free ID or as the matching
         // call's existing ID.
         addedID = -1;

         XmlDocument xmlCallTab = new XmlDocument();
         CCustomExceptionHandler.HandleNew(xmlCallTab);
         xmlCallTab.LoadXml(XMLBuffer);
         bool flag = false;

         XmlNode xnCallAlias = xmlCallTab.DocumentElement.SelectSingleNode("//RWS_CALLALIAS");
         string szCallAlias = xnCallAlias.InnerText;

         string XPathCall = string.Empty;
         XPathCall = "//CALL";


         XmlNodeList xmlCallTabList = xdCPData.DocumentElement.SelectNodes(XPathCall);
         XmlNode xmlCallSrc = null;

         // Aliases are compared with surrounding spaces trimmed. The first match wins, and
         // xmlCallSrc stays null when none matches.
         foreach (XmlNode node in xmlCallTabList)
         {
            xnCallAlias = node.SelectSingleNode("RWS_CALLALIAS");
            if (xnCallAlias.InnerText.Trim() == szCallAlias.Trim())
            {
               flag = true;
               xmlCallSrc = node;
               break;
            }
         }



         //Coz cut action will less addedid, paste succeed after that antion will paste onto another id
         //therefore, the pasting on same arch situation cannot be considered as same phisical situation
         //Only related to same logical situation, identified by flag
         bool pasteOnLogicalSameArchive;
         // A matching alias on a different archive means the existing call is overwritten in
         // place. In every other case a new call is added.
         if (flag)
         {
            if (pasteOnSameArchive)
            {
               pasteOnLogicalSameArchive = true;
            }
            else
            {
               pasteOnLogicalSameArchive = false;
            }
         }
         else
         {
            pasteOnLogicalSameArchive = true;
         }

         ArrayList arUnusedId;
         if (pasteOnLogicalSameArchive)
         {
            arUnusedId = new ArrayList();
            // Takes the smallest unused ListID of CALL in CALL_GRP. The list must come back
            // non-empty.
            GetMinAvailID("CALL", "CALL_GRP", 0, 1, LISTID, ref arUnusedId);
            addedID = Convert.ToInt32(arUnusedId[0], System.Globalization.NumberFormatInfo.InvariantInfo);
         }
         else
         {
            // Reuses the matched call's ListID so the paste overwrites that entry.
            addedID = Convert.ToInt32(xmlCallSrc.Attributes[LISTID].InnerText,
               System.Globalization.NumberFormatInfo.InvariantInfo);
         }


         XmlNode xmlCall = null;

         if (pasteOnLogicalSameArchive)
         {
            ArrayList arCallIDList = new ArrayList();
            arCallIDList.Add(-1);

            XmlDocument tempCallUpdDoc = new XmlDocument();
            CCustomExceptionHandler.HandleNew(tempCallUpdDoc);
            tempCallUpdDoc.LoadXml("<UPDATES></UPDATES>");

            ArrayList addListStatus = null;

            // A call is appended first so there is a node to replace. It is then found by the
            // ListID chosen above, which assumes AddList used that same ID.
            AddList(typeName, arCallIDList, tempCallUpdDoc, xdCPData, ref addListStatus);

            //store the listid of newly added CALL
            XPathCall = "//CALL[@ListID=\"" + addedID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + "\"]";
            xmlCall = xdCPData.SelectSingleNode(XPathCall);
         }
         else
         {
            xmlCall = xmlCallSrc;
         }

         //cause arch level operates call asynronously by sort
         //Layers of xmlCallSrc may be difference with layers of xmlCallTab
         xnCallAlias = xmlCall.SelectSingleNode("RWS_CALLALIAS");
         // The alias of the node being replaced is captured before the paste, for restoring when
         // pasting onto the same archive.
         szCallAlias = xnCallAlias.InnerText;//type node ListAttr


         PasteXmlNode(xdCPData, "CALL_GRP", typeName, addedID, xmlCallTab.DocumentElement.FirstChild, ref xmlCall);


         //But, type level layers of these node keeps both same
         //paste on the same archeive, the previous node should be retian not the node newly pasted wich maybe differenty at field value
         //paste on not the same archeive, the newly pasted node should be retain if paste on and imitate realy paste
         if (pasteOnSameArchive)
         {
            xnCallAlias = xmlCall.SelectSingleNode("RWS_CALLALIAS");
            xnCallAlias.InnerText = szCallAlias;
         }
         //a litter different from PasteAnalog_ChintOptions, cause there's no need to rebuild Call at archive level

         string newID = addedID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);



         // The update document must already contain a typeName node. Its ListID and those of its
         // children are rewritten to match the pasted call.
         XmlNode xnType = xdUpdDoc.DocumentElement.SelectSingleNode(typeName);
         xnType.Attributes[LISTID].InnerText = newID;//modify type listattr;
         xmlCall.Attributes[LISTID].InnerText = newID;//modify arch listattr

         // The loop runs over the type node's children and indexes the call's children the same
         // way. Both are assumed to have at least as many children in the same order.
         for (int i = 0; i < xnType.ChildNodes.Count; i++)
         {
            xnType.ChildNodes[i].Attributes[LISTID].InnerText = newID; //modify all types childnode's listattr
            xmlCall.ChildNodes[i].Attributes[LISTID].InnerText = newID;//modify all arch childnode's listattr
         }

         if (pasteOnLogicalSameArchive)
         {
            // AppendChild moves the type node out of its current place in the update document into
            // the new CALL_GRP wrapper.
            XmlNode xmlCallNode = xdUpdDoc.CreateElement("CALL_GRP");
            xmlCallNode.AppendChild(xnType);
            xdUpdDoc.DocumentElement.AppendChild(xmlCallNode);
         }

      }
      #endregion

      #region Pasting Logic Region

      /// <summary>
      /// function to set details of xml tag present in type
      /// after finding the required xml tag whose ListId is same as modified in the type
      /// it will delete all the TAGS of that old xml and will replaces them with new ones
      /// into the tags replacing will be set to the appropriate values which are being set by user
      /// </summary>
      /// <param name="xmlCPData">complete codeplug as xmldocument</param>
      /// <param name="groupName">Group name in which the content is added</param>
      /// <param name="typeName">Type name in which the content is added</param>
      /// <param name="listID">list id of the value mentioned in the group</param>
      /// <param name="srcNode">Copied node</param>
      /// <param name="targetNode">Node in wich the content will be replaced</param>
      private void PasteXmlNode(XmlDocument xdCPData, string groupName, string typeName, int listID, XmlNode srcNode, ref XmlNode targetNode)
      {
         // Replaces the node in the group named groupName whose element name is typeName and whose
         // ListID equals listID. The replacement keeps the old node's place in the list. For
         // example, with children A, B, C and B as the target, the neighbour is C and the copy
         // goes in before C. With C as the target, the neighbour is B and the copy goes in after
         // B. With a single child there is no neighbour, so the copy is appended.
         bool bIsNext = true;
         XmlNode xmlNeighbor = null;
         string XPath = "//" + groupName;
         XmlNode xmlGroup = xdCPData.DocumentElement.SelectSingleNode(XPath);
         string strListID = listID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

         // The neighbour has to be found before the removal. After RemoveChild the indexes shift,
         // and a target that was the only child leaves nothing to anchor on.
         for (int i = 0; i < xmlGroup.ChildNodes.Count; i++)
         {
            if (!(xmlGroup.ChildNodes[i].Name != typeName) && xmlGroup.ChildNodes[i].Attributes[LISTID].InnerText == strListID)
            {
               // The first child has no previous sibling, so only a following neighbour can be
               // used. If it is also the last child, xmlNeighbor stays null and the copy is
               // appended.
               if (i == 0)
               {
                  if (i >= xmlGroup.ChildNodes.Count - 1)
                     break;
                  xmlNeighbor = xmlGroup.ChildNodes[i = i + 1];
                  bIsNext = true;
                  break;
               }
               else if (i < xmlGroup.ChildNodes.Count - 1)
               {
                  xmlNeighbor = xmlGroup.ChildNodes[i = i + 1];
                  bIsNext = true;
                  break;
               }
               else
               {
                  // The target is the last of several children, so its previous sibling is the
                  // only neighbour. bIsNext is false so the copy is inserted after that sibling.
                  xmlNeighbor = xmlGroup.ChildNodes[i = i - 1];
                  bIsNext = false;
                  break;
               }
            }
         }

         // targetNode itself is removed, not the node matched in the loop. The caller must pass
         // the node that sits at that ListID, or the neighbour and the removed node will not
         // agree.
         xmlGroup.RemoveChild(targetNode);
         //cause of possible minID adjustment, Cross arch, LISTID of srcNode is nonsense data, coz minID adjust only update upsd.toCp
         targetNode = xdCPData.ImportNode(srcNode, true);

         if (null == xmlNeighbor)
         {
            xmlGroup.AppendChild(targetNode);
            return;
         }

         if (bIsNext)
         {
            xmlGroup.InsertBefore(targetNode, xmlNeighbor);
         }
         else
         {
            xmlGroup.InsertAfter(targetNode, xmlNeighbor);
         }

      }
      /// <summary>
      /// function which converts the "CPValues" to GUIValues so as they
      /// currently get displayed on GUI, so no GUI functions are to be 
      /// changed
      /// Reverse of UnpackSingleField function
      /// </summary>
      /// <param name="sFieldID">tag name of the current field</param>
      /// <param name="sConvType">Convention type</param>
      /// <param name="alCPValue">CPValue Collection</param>
      /// <param name="AutoCorrectReq">flag, indicates if a field has 
      /// been autocorrected againgt some constraint</param>
      /// <param name="sGUIValue">variable to return the converted
      /// GUI value</param>
      private void CvtCPToGUI(string sFieldID, string sConvType, ArrayList alCPValue, ref bool AutoCorrectReq, out string sGUIValue)
      {
         // Only the last element is used, so alCPValue must contain at least one item.
         sGUIValue = alCPValue[alCPValue.Count - 1].ToString();
         return;
      }
      /// <summary>
      /// function to calculate the shift bits for 
      /// mask provided
      /// </summary>
      /// <param name="bMask">mask byte value</param>
      /// <returns>returns the number of shift bits for the mask</returns>
      private byte GetNumOfShiftBits(byte bMask)
      {
         // Returns the position of the lowest set bit of the mask, for example 0x30 gives 4 and
         // 0x01 gives 0. A zero mask finds no bit and returns 8.
         byte iShift = 0;
         try
         {
            byte tmp = 1;
            iShift = 0;

            for (; iShift < 8; iShift++)
            {
               if ((bMask & tmp) != 0)
                  break;

               tmp <<= 1;
            }
         }
         catch (CCustomException e)
         {
            throw e;
         }
         catch (Exception e)
         {
            CCustomExceptionHandler.HandleE(e);
         }
         return iShift;
      }
      /// <summary>
      /// function to unpack a byte with the
      /// mask value
      /// </summary>
      /// <param name="bMask">mask byte value</param>
      /// <param name="bData">byte value to be unwrapped</param>
      /// <returns>unpacked byte value</returns>
      private byte UnpackByte(byte bMask, byte bData)
      {
         byte bRetVal = 0x00;

         try
         {
            // Keeps only the masked bits and moves them down to bit 0. For example, data 0xB7 with
            // mask 0x30 gives 0x30, and shifting right by 4 gives 3. A zero mask yields 0.
            bRetVal = (byte)(bData & bMask);
            bRetVal >>= GetNumOfShiftBits(bMask);
         }
         catch (CCustomException e)
         {
            throw e;
         }
         catch (Exception e)
         {
            CCustomExceptionHandler.HandleE(e);
         }

         return bRetVal;
      }
      /// <summary>
      /// Function unpack a single field
      /// </summary>
      /// <param name="xnField">xml node of the field</param>
      /// <param name="bCPData"> codeplug unpacked collection)</param>
      /// <param name="AutoCorrectReq">flag, indicates if a field has 
      /// been autocorrected againgt some constraint</param>
      /// <param name="sGUIValue">returns the Gui value</param>
      /// <returns>returns whether the operation is success</returns>
      private bool UnpackSingleField(XmlNode xnField, byte[] bCPData, ref bool AutoCorrectionReq, out string sGUIValue)
      {
         bool bVal = false;
         sGUIValue = string.Empty;
         try
         {
            // Offset, length, conversion id and mask are read from the field's description node.
            // The "type" attribute decides whether the field spans bytes or lives in one byte.
            int iOffset = int.Parse(xnField[STR_OFFSET].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
            string sCnvID = xnField[STR_CONVERSION].InnerText;
            string sUnit = xnField.Attributes["type"].Value;
            int iLength = int.Parse(xnField[STR_LENGTH].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

            byte bMask;
            m_cdcDataConvert.CvtHexstringToByte(xnField[STR_MASK].InnerText, out bMask);

            sGUIValue = string.Empty;
            ArrayList alCPValue = new ArrayList();

            alCPValue.Clear();
            byte bCPVal = 0;

            switch (sUnit)
            {
               case STR_BYTE:
                  {
                     // A byte field covers iLength consecutive bytes starting at iOffset. The
                     // range is checked first, so a description that runs past the data raises
                     // error 1046 instead of an index fault.
                     if (iOffset + iLength > bCPData.Length)
                     {
                        CCustomException e = CCustomExceptionHandler.CreateException(
                           1046u,
                           base.GetType().ToString(),
                           FTN_UNPK_SNGLE_FIELD, System.Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                        );
                        throw e;
                     }
                     // The same mask is applied to every byte of the field, one value per byte.
                     for (int i = iOffset; i < iOffset + iLength; i++)
                     {
                        bCPVal = UnpackByte(bMask, bCPData[i]);
                        alCPValue.Add(bCPVal);
                     }
                     break;
                  }

               case STR_BIT:
                  {
                     // A bit field reads a single byte at iOffset, and only that index needs to
                     // lie inside the data.
                     if (iOffset >= bCPData.Length)
                     {
                        CCustomException e = CCustomExceptionHandler.CreateException(
                           1046u,
                           base.GetType().ToString(),
                           FTN_UNPK_SNGLE_FIELD, System.Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                        );
                        throw e;
                     }

                     bCPVal = UnpackByte(bMask, bCPData[iOffset]);
                     alCPValue.Add(bCPVal);
                     break;
                  }

               // Any unit other than byte or bit is rejected with error 1037.
               default:
                  {

                     CCustomException e1 = CCustomExceptionHandler.CreateException(
                           1037u,
                           base.GetType().ToString(),
                           FTN_UNPK_SNGLE_FIELD, System.Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                        );
                     throw e1;
                  }
            }



            string sFieldID = xnField.Name; //get the name of the tag
            // The conversion keeps only the last collected value. For a three-byte field with
            // values 1, 2, 3 the GUI value is "3".
            CvtCPToGUI(sFieldID, sCnvID, alCPValue, ref AutoCorrectionReq, out sGUIValue);


         }
         catch (CCustomException ex)
         {
            throw ex;
         }
         catch (Exception ex)
         {
            CCustomExceptionHandler.HandleE(ex);
         }

         return bVal;
      }
      /// <summary>
      /// function to unpack a group
      /// </summary>
      /// <param name="xnGroupRoot">xml node of the group to be written</param>
      /// <param name="bCPData">codeplug stream data-bytepoints to an asicii code of a char</param>
      /// <param name="iParentOffset">offset of the parent node from archive root</param>
      /// <param name="xnGUIParent">Parent node of the group</param>
      private void UnpackGroup(XmlNode xnGroupRoot, byte[] bCPData, int iParentOffset, XmlNode xnParent)
      {
         // The group description must have the count node as its first child and the step node as
         // its second. The count's offset is relative to the parent offset passed in.
         XmlNodeList xlGroupRoot = xnGroupRoot.ChildNodes;
         XmlDocument xdGUIDoc = xnParent.OwnerDocument;
         XmlNode xnCount = xlGroupRoot[0];
         XmlNode xnStep = xlGroupRoot[1];
         int iOffset = int.Parse(xnCount[STR_OFFSET].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo) + iParentOffset;
         int iStep = int.Parse(xnStep[STR_STEP].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
         int iCount = 2;

         // The type name is the group name minus "_GRP", so "CALL_GRP" looks up the child "CALL".
         // A group name without that suffix would cut off unrelated characters.
         string sTypeName = xnGroupRoot.Name.Substring(0, xnGroupRoot.Name.Length - "_GRP".Length);
         XmlNode xnType = xnGroupRoot[sTypeName];

         bool bAutoCorrect = false;
         string sGUIValue;

         // The base offset is kept so nested groups are measured from the group's start, not from
         // the current instance.
         int iBaseOffset = iOffset;
         for (int i = 0; i < iCount; i++)
         {
            // With base 10 and step 4, the first instance reads from 10 and the second from 14.
            // Each instance is a step-sized slice. Array.Copy throws if the slice runs past the
            // end of the data.
            iOffset = iBaseOffset + i * iStep;

            byte[] bInst = new byte[iStep];
            Array.Copy(bCPData, iOffset, bInst, 0, iStep);

            // Instance elements are named after the parent element, minus "_GRP", which can differ
            // from the description's type name.
            string sName = xnParent.Name.Substring(0, xnParent.Name.Length - "_GRP".Length);
            XmlNode xnConfig = xdGUIDoc.CreateNode(XmlNodeType.Element, sName, string.Empty);

            XmlAttribute xaApplicable = xdGUIDoc.CreateAttribute("Applicable");
            xaApplicable.Value = "Enabled";
            xnConfig.Attributes.Append(xaApplicable);

            // Each instance gets its loop index as ListID. Each of its fields gets the same ListID
            // plus a ListLetID.
            XmlAttribute xaListID = xdGUIDoc.CreateAttribute(LISTID);
            xaListID.Value = i.ToString();
            xnConfig.Attributes.Append(xaListID);

            xnParent.AppendChild(xnConfig);

            int ListLetID = 0;

            foreach (XmlNode xnField in xnType.ChildNodes)//EnableChkGrp may needs.
            {
               // Names containing "_GRP" are nested groups and recurse, and everything else is a
               // plain field.
               if (xnField.Name.IndexOf("_GRP").Equals(-1))
               {
                  UnpackSingleField(xnField, bInst, ref bAutoCorrect, out sGUIValue);
                  XmlNode xnCfgField = xdGUIDoc.CreateNode(XmlNodeType.Element, xnField.Name, string.Empty);

                  XmlAttribute xaFldApplicable = xdGUIDoc.CreateAttribute("Applicable");
                  xaFldApplicable.Value = "Enabled";
                  xnCfgField.Attributes.Append(xaFldApplicable);

                  XmlAttribute xaFldListID = xdGUIDoc.CreateAttribute(LISTID);
                  xaFldListID.Value = i.ToString();
                  xnCfgField.Attributes.Append(xaFldListID);


                  XmlAttribute xaFldListLetID = xdGUIDoc.CreateAttribute(LISTLETID);
                  xaFldListLetID.Value = ListLetID.ToString();
                  xnCfgField.Attributes.Append(xaFldListLetID);

                  xnCfgField.InnerText = sGUIValue;
                  xnConfig.AppendChild(xnCfgField);
               }
               else
               {
                  XmlNode xnCfgGrp = xdGUIDoc.CreateNode(XmlNodeType.Element, xnField.Name, string.Empty);
                  xnConfig.AppendChild(xnCfgGrp);
                  UnpackGroup(xnField, bCPData, iBaseOffset, xnCfgGrp);
               }

               // The counter advances for nested groups too, so field ListLetIDs follow the
               // position in the description, with gaps where groups sit.
               ListLetID++;
            }
         }

      }
      /// <summary>
      /// function to read a section from the codeplug
      /// </summary>
      /// <param name="sSection">section name</param>
      /// <param name="xdGUIDoc">xmldocument in which back ground data is being written</param>
      private void ReadAndUnpackOneSection(string sSection, ref XmlDocument xdGUIDoc)
      {
         bool bAutoCorrect = false;
         XmlNode xnSection = null;
         try
         {
            // The section element is appended to the document root first. Any failure here is
            // reported as an invalid operation under "ReadCodeplug".
            xnSection = xdGUIDoc.CreateNode(XmlNodeType.Element, sSection, "");
            xdGUIDoc.DocumentElement.AppendChild(xnSection);
         }
         catch
         {
            CCustomException e = CCustomExceptionHandler.CreateException(
               Convert.ToUInt32(CCustomException.HRESULT.HR_INVALIDOPERATION, System.Globalization.NumberFormatInfo.InvariantInfo),
               base.GetType().ToString(),
               "ReadCodeplug",
               System.Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
            );
            throw e;
         }

         XmlNode xnSectNode = this.m_xdPackUnpackDoc.DocumentElement[sSection];

         XmlNodeList xlSectChild = xnSectNode.ChildNodes;
         // Index 1 starts after the first child of the section description, so that child is never
         // unpacked as a field.
         int iStartIndex = 1;
         XmlNode xnLoc = xnSectNode[STR_LOCATION];
         int iLength = int.Parse(xnLoc[STR_LENGTH].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
         int iOffset = int.Parse(xnLoc[STR_OFFSET].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
         
         byte[] arTempBytes = new byte[100];//initially 100 elememts, byte 0-99
         arTempBytes[5] = 1;
         arTempBytes[8] = 2;
         arTempBytes[11] = 3;
         

         string sGUIValue;
         for (int i = iStartIndex; i < xlSectChild.Count; i++)
         {
            XmlNode xnSectChild = xlSectChild[i];
            // Plain fields get only an Applicable attribute and no ListID, unlike fields inside
            // groups.
            if (xnSectChild.Name.IndexOf("_GRP").Equals(-1))
            {
               //BELOW CODE IS FOR STANDARD FIELDS ONLY. USE "UnpackGroup" FOR CUSTOM GRP'S.
               UnpackSingleField(xnSectChild, arTempBytes, ref bAutoCorrect, out sGUIValue);
               XmlNode xnCfg = xdGUIDoc.CreateNode(XmlNodeType.Element, xnSectChild.Name, string.Empty);

               XmlAttribute xaApplicable = xdGUIDoc.CreateAttribute("Applicable");
               xaApplicable.Value = "Enabled";
               xnCfg.Attributes.Append(xaApplicable);

               xnCfg.InnerText = sGUIValue;
               xnSection.AppendChild(xnCfg);
            }
            else
            {
               XmlNode xnCfgGrp = xdGUIDoc.CreateNode(XmlNodeType.Element, xnSectChild.Name, string.Empty);
               xnSection.AppendChild(xnCfgGrp);
               // Top-level groups are unpacked with a parent offset of 0, so their count offset is
               // absolute within the data.
               UnpackGroup(xnSectChild, arTempBytes, 0, xnCfgGrp);
            }
         }
        
      }
      /// <summary>
      /// This function does the entire job of reading and unpacking a codeplug
      /// </summary>
      public void ReadCodeplug(ref IRadioCodeplugController interfaceRCPCtrl,
                               ref string RetrievedXML,
                               ref bool AutoCorrectionReq,
                               CCPTags.SetProgressBar pfSetProgressBar)
      {


         // guiData is cleared and reloaded with the root tag before unpacking, so anything held
         // from a previous read is discarded. Only the channel section is read.
         XmlDocument xdGUIDoc = this.guiData;
         xdGUIDoc.RemoveAll();
         xdGUIDoc.LoadXml(CPROOTTAG);

         
         ReadAndUnpackOneSection(CHANNEL_SECTION, ref xdGUIDoc);
     
      }
      #endregion
      internal class XmlNodeArrayList
      {
         private ArrayList nodeList;

         public XmlNodeArrayList()
         {
            this.nodeList = new ArrayList();
         }


         /// <summary>
         /// Same as Add. Both append the node unchanged.
         /// </summary>
         public void add(XmlNode aNode)
         {
            this.nodeList.Add(aNode);
         }

         public XmlNode this[int index]
         {
            get
            {
               return (XmlNode)this.nodeList[index];
            }
         }

         public void Add(XmlNode aNode)
         {
            this.nodeList.Add(aNode);
         }

         public int Count
         {
            get
            {
               return this.nodeList.Count;
            }
         }

      }


      /// <summary>
      /// Lazily built lookup from tag name to ListID to ListLetID to node over guiData. After
      /// NeedFreshCache the next access empties all tables, and tags are re-read on demand.
      /// </summary>
      internal class NodeCache
      {
         private bool bNeedFresh = true;
         private Hashtable nodeHashTable = new Hashtable();
         private Hashtable nodeListTable = new Hashtable();

         private CCPXmlHandling m_CPXmlHandling;

         public NodeCache(CCPXmlHandling aCPXmlHandling)
         {
            m_CPXmlHandling = aCPXmlHandling;
            this.NeedFreshCache();
         }

         public void NeedFreshCache()
         {
            bNeedFresh = true;
         }

         public void ClearCache()
         {
            nodeHashTable.Clear();
            nodeListTable.Clear();
         }

         /// <summary>
         /// Returns null when the tag has no node with that ListID and ListLetID pair.
         /// </summary>
         public void GetNode(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
         {
            xnXMLNode = null;
            CheckCacheStatus();

            if (this.nodeHashTable.ContainsKey(sTagName))
            {
               FindNodeInTable(sTagName, iListID, iListLetID, out xnXMLNode);
               return;
            }
            else
            {
               SetNodesInTable(sTagName);
               FindNodeInTable(sTagName, iListID, iListLetID, out xnXMLNode);
            }

         }

         private void GetNodeListImp(string sTagName, out XmlNodeArrayList nodeList)
         {
            nodeList = null;
            CheckCacheStatus();

            if (this.nodeHashTable.ContainsKey(sTagName))
            {
               FindNodeListInTable(sTagName, out nodeList);
               return;
            }
            else
            {
               SetNodesInTable(sTagName);
               FindNodeListInTable(sTagName, out nodeList);
            }
         }
         /// <summary>
         /// to resolve redimension iter  DTMFC_CALLID issue  
         /// </summary>
         /// <param name="sTagName"></param>
         /// <param name="nodeList"></param>
         private void FindNodeListInTable(string sTagName, out XmlNodeArrayList nodeList)
         {
            // Flattened lists are cached per tag. Their order follows Hashtable enumeration, not
            // document order.
            if (this.nodeListTable.ContainsKey(sTagName))
            {
               nodeList = (XmlNodeArrayList)this.nodeListTable[sTagName];
               return;
            }
            else
            {
               XmlNodeArrayList tmpNodeList = new XmlNodeArrayList();
               Hashtable sysListHash = (Hashtable)this.nodeHashTable[sTagName];
               foreach (int sysListID in sysListHash.Keys)
               {
                  Hashtable callListIDHash = (Hashtable)sysListHash[sysListID];
                  foreach (int callListID in callListIDHash.Keys)
                  {
                     XmlNode xnXMLNode = (XmlNode)callListIDHash[callListID];
                     tmpNodeList.Add(xnXMLNode);
                  }
               }
               this.nodeListTable.Add(sTagName, tmpNodeList);
               nodeList = tmpNodeList;
            }

         }

         private void FindNodeInTable(string sTagName, int iListID, int iListLetID, out XmlNode xnXMLNode)
         {
            xnXMLNode = null;
            Hashtable iListIDTable = (Hashtable)this.nodeHashTable[sTagName];
            if (iListIDTable.ContainsKey(iListID))
            {
               Hashtable srcListLetIDTable = (Hashtable)iListIDTable[iListID];
               if (srcListLetIDTable.ContainsKey(iListLetID))
               {
                  xnXMLNode = (XmlNode)srcListLetIDTable[iListLetID];
                  return;
               }
            }
            else
            {
               xnXMLNode = null;
            }
         }


         private void SetNodesInTable(string sTagName)
         {
            XmlElement xnRoot = m_CPXmlHandling.guiData.DocumentElement;
            XmlNodeList xnList = xnRoot.SelectNodes("//" + sTagName);

            Hashtable iList = new Hashtable();
            for (int i = 0; i < xnList.Count; i++)
            {
               // Nodes without a ListID are not cached. Nodes without a ListLetID are stored under
               // -1.
               if (xnList[i].Attributes[LISTID] != null)
               {
                  int iListID = int.Parse(xnList[i].Attributes[LISTID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);

                  if (iList.ContainsKey(iListID))
                  {
                     Hashtable srcListLetIDTable = (Hashtable)iList[iListID];
                     // A second node with the same ListID and ListLetID is left out, so the first
                     // in document order answers, as the XPath lookup does.
                     if (xnList[i].Attributes[LISTLETID] != null)
                     {
                        int iListLetID = int.Parse(xnList[i].Attributes[LISTLETID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);
                        if (!srcListLetIDTable.ContainsKey(iListLetID))
                           srcListLetIDTable.Add(iListLetID, xnList[i]);
                     }
                     else if (!srcListLetIDTable.ContainsKey(-1))
                        srcListLetIDTable.Add(-1, xnList[i]);
                  }
                  else
                  {
                     Hashtable srcListLetIDTable = new Hashtable();
                     if (xnList[i].Attributes[LISTLETID] != null)
                        srcListLetIDTable.Add(int.Parse(xnList[i].Attributes[LISTLETID].Value, System.Globalization.NumberFormatInfo.InvariantInfo), xnList[i]);
                     else
                        srcListLetIDTable.Add(-1, xnList[i]);
                     iList.Add(iListID, srcListLetIDTable);
                  }

               }
            }
            // Add throws if the tag is already present, so this runs only for tags not yet cached.
            nodeHashTable.Add(sTagName, iList);
         }

         public XmlNodeArrayList GetNodeList(string sTagName)
         {
            XmlNodeArrayList nodeList = null;
            GetNodeListImp(sTagName, out nodeList);
            return nodeList;
         }

         private void CheckCacheStatus()
         {
            if (bNeedFresh)
            {
               ClearCache();
               bNeedFresh = false;
            }
         }
      }


      public struct TypeStruct
      {
         public string sTypeID;
         public string sStructure;
         public string sAssociatedTypeID;
         public ushort usAssociatedTypeID;
         public string sAssociateStructure;
         /// <summary>
         /// sAssociateStructure=CHC_GRP/CONT/IDX_SINGLE
         /// </summary>
         public bool blIsListLetNeeded;
         public bool blReadOnly;
      }

   }


   /// <summary>
   /// identifies an item by type, list id and list-let id
   /// </summary>
   public struct DeleteItemData
   {
      public string sTypeID;
      public int iListID;
      public int iListLetID;
      public DeleteItemData(string sTypeIDVal, int iListIDVal, int iListLetIDVal)
      {
         sTypeID = sTypeIDVal;
         iListID = iListIDVal;
         iListLetID = iListLetIDVal;
      }
   }

   /// <summary>
   /// Carries an item's current ListID and ListLetID together with the IDs it is to take.
   /// </summary>
   public struct DeleteItemDataNewID
   {
      public string sTypeID;
      public int iListID;
      public int iListLetID;
      public int iNewListID;
      public int iNewListLetID;
      public DeleteItemDataNewID(string sTypeIDVal, int iListIDVal, int iListLetIDVal, int iNewLIDVal, int iNewLLIDVal)
      {
         sTypeID = sTypeIDVal;
         iListID = iListIDVal;
         iListLetID = iListLetIDVal;
         iNewListID = iNewLIDVal;
         iNewListLetID = iNewLLIDVal;
      }
   }
}

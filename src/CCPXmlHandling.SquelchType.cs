/*
 * Keeps a channel's squelch-related fields consistent. When a CH_RXSQUELCHTYPE or CH_TXSQUELCHTYPE
 * value is CSQ, TPL or DPL, the dependent code, invert, frequency, mute and burst fields are
 * marked Enabled or Disabled through their "Applicable" attribute. Deep copies of those fields are
 * then appended to a caller-supplied updates document. The file also holds a linear string lookup,
 * a check whether an alias value is used by another list entry, and a routine that wraps one field
 * in an UPDATES document and passes it to ChkIntegrity. Every field node is located through
 * GetPtrToSpecificNode or GetMatchingNodes by field name and list ID.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Diagnostics;
using custom_exception;

namespace cpservices
{
internal partial class CCPXmlHandling
{
   /// <summary>
   /// Edits the "Applicable" attributes on the live field nodes in place, then appends imported
   /// copies to xdUpdatedNodes, so that document must already have a root element. The list ID is
   /// read from the LISTID attribute with invariant number formatting.
   /// </summary>
   public void UpdSqtypeDpd(XmlNode xnFieldNode, ref XmlDocument xdUpdatedNodes)
   {
     string sFieldName = xnFieldNode.Name;
     string sEncCtrlValue = xnFieldNode.InnerText;
     int iListID = Convert.ToInt32(xnFieldNode.Attributes[LISTID].Value, NumberFormatInfo.InvariantInfo); 
     // Every lookup below passes -1 as the channel ID.
     int iChID = -1;
     //If this channels model doesn't match our device model we cannot write to it
     if (DisabledByModel(sFieldName, iListID))
        return;
     if (sFieldName == "CH_RXSQUELCHTYPE")
     {
       XmlNode xnRxDpdNode, xnRxDpdInvtNode, xnRxTpdFreqNode, xnRxTpdCodeNode, xnMuteRuleNode;
       XmlNode xnSignallingSysNode = null, xnPlReqNode = null;
       GetPtrToSpecificNode("CH_RXDPLCODE", iListID, iChID, out xnRxDpdNode);
       GetPtrToSpecificNode("CH_RXDPLINVERT", iListID, iChID, out xnRxDpdInvtNode);
       GetPtrToSpecificNode("CH_RXTPLFREQ", iListID, iChID, out xnRxTpdFreqNode);
       GetPtrToSpecificNode("CH_RXTPLCODE", iListID, iChID, out xnRxTpdCodeNode);
       GetPtrToSpecificNode("CH_MUTERULE", iListID, iChID, out xnMuteRuleNode);

       // Only 16K codeplugs have the signalling-system and PL-required nodes. PL-required is first
       // set to Enabled, and the switch below may disable it again. For a value other than CSQ,
       // TPL or DPL, no case matches, but the five nodes are still imported unchanged.
       if (deviceInfoObj.CodeplugIs16K())
       {           
         GetPtrToSpecificNode("CH_RXSIGSYS", iListID, iChID, out xnSignallingSysNode);
         GetPtrToSpecificNode("CH_PLREQFORDATA", iListID, iChID, out xnPlReqNode);
         xnPlReqNode.Attributes["Applicable"].Value = "Enabled";
       }
       switch (sEncCtrlValue)
       {
         case "CSQ":
           xnRxDpdNode.Attributes["Applicable"].Value = "Disabled";
           xnRxDpdInvtNode.Attributes["Applicable"].Value = "Disabled";
           xnRxTpdFreqNode.Attributes["Applicable"].Value = "Disabled";
           xnRxTpdCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnMuteRuleNode.Attributes["Applicable"].Value = "Disabled";
           // Besides disabling the mute rule, CSQ also resets its text to STDUMT_STDMT.
           xnMuteRuleNode.InnerText = "STDUMT_STDMT";
           if (deviceInfoObj.CodeplugIs16K())
             xnPlReqNode.Attributes["Applicable"].Value = "Disabled";
           break;
         case "TPL":
           xnRxDpdNode.Attributes["Applicable"].Value = "Disabled";
           xnRxDpdInvtNode.Attributes["Applicable"].Value = "Disabled";
           xnRxTpdFreqNode.Attributes["Applicable"].Value = "Enabled";
           xnRxTpdCodeNode.Attributes["Applicable"].Value = "Enabled";
           xnMuteRuleNode.Attributes["Applicable"].Value = "Enabled";
           // Under TPL or DPL, PL-required stays Enabled unless the receive signalling system is
           // "NONE".
           if ((deviceInfoObj.CodeplugIs16K()) && 
		   (xnSignallingSysNode.InnerText=="NONE"))
             xnPlReqNode.Attributes["Applicable"].Value = "Disabled";
           break;
         case "DPL":
           xnRxDpdNode.Attributes["Applicable"].Value = "Enabled";
           xnRxDpdInvtNode.Attributes["Applicable"].Value = "Enabled";
           xnRxTpdFreqNode.Attributes["Applicable"].Value = "Disabled";
           xnRxTpdCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnMuteRuleNode.Attributes["Applicable"].Value = "Enabled";
           if ((deviceInfoObj.CodeplugIs16K()) &&
                   (xnSignallingSysNode.InnerText == "NONE"))
             xnPlReqNode.Attributes["Applicable"].Value = "Disabled";
           break;
       }
       // ImportNode(…, true) makes deep copies owned by xdUpdatedNodes, because a node from the
       // source document cannot be appended there directly. The copies are appended in the order
       // these nodes were fetched.
       XmlNode node1 = xdUpdatedNodes.ImportNode(xnRxDpdNode, true);
       XmlNode node2 = xdUpdatedNodes.ImportNode(xnRxDpdInvtNode, true);
       XmlNode node3 = xdUpdatedNodes.ImportNode(xnRxTpdFreqNode, true);
       XmlNode node4 = xdUpdatedNodes.ImportNode(xnRxTpdCodeNode, true);
       XmlNode node5 = xdUpdatedNodes.ImportNode(xnMuteRuleNode, true);
       xdUpdatedNodes.DocumentElement.AppendChild(node1);
       xdUpdatedNodes.DocumentElement.AppendChild(node2);
       xdUpdatedNodes.DocumentElement.AppendChild(node3);
       xdUpdatedNodes.DocumentElement.AppendChild(node4);
       xdUpdatedNodes.DocumentElement.AppendChild(node5);
       // The PL-required copy is added only on 16K codeplugs, matching the only case where it was
       // fetched.
       if (deviceInfoObj.CodeplugIs16K())
         xdUpdatedNodes.DocumentElement.AppendChild(xdUpdatedNodes.ImportNode(xnPlReqNode, true));
     }
     // CH_RXONLY is looked up for every field that passes the model check, including the receive
     // squelch type. The transmit block then runs only when its text is "0" and the field is
     // CH_TXSQUELCHTYPE.
     XmlNode xnRxOnlyNode;
     GetPtrToSpecificNode("CH_RXONLY", iListID, iChID, out xnRxOnlyNode);
     if (xnRxOnlyNode.InnerText == "0" && sFieldName == "CH_TXSQUELCHTYPE")
     {
       XmlNode xnTxDpdNode, xnTxDpdInvtNode, xnTxTpdFreqNode, xnTxTpdCodeNode, xnTurnOffCodeNode, xnTpdReverseBurstNode;
       GetPtrToSpecificNode("CH_TXDPLCODE", iListID, iChID, out xnTxDpdNode);
       GetPtrToSpecificNode("CH_TXDPLINVERT", iListID, iChID, out xnTxDpdInvtNode);
       GetPtrToSpecificNode("CH_TXTPLFREQ", iListID, iChID, out xnTxTpdFreqNode);
       GetPtrToSpecificNode("CH_TXTPLCODE", iListID, iChID, out xnTxTpdCodeNode);
       GetPtrToSpecificNode("CH_TURNOFFCODE", iListID, iChID, out xnTurnOffCodeNode);
       GetPtrToSpecificNode("CH_TPLREVBURST", iListID, iChID, out xnTpdReverseBurstNode);

       // Same pattern as receive, except the turn-off code is enabled only for DPL and the reverse
       // burst only for TPL. No PL-required handling happens on this side.
       switch (sEncCtrlValue)
       {
         case "CSQ":
           xnTxDpdNode.Attributes["Applicable"].Value = "Disabled";
           xnTxDpdInvtNode.Attributes["Applicable"].Value = "Disabled";
           xnTxTpdFreqNode.Attributes["Applicable"].Value = "Disabled";
           xnTxTpdCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnTurnOffCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnTpdReverseBurstNode.Attributes["Applicable"].Value = "Disabled";
           break;
         case "TPL":
           xnTxDpdNode.Attributes["Applicable"].Value = "Disabled";
           xnTxDpdInvtNode.Attributes["Applicable"].Value = "Disabled";
           xnTxTpdFreqNode.Attributes["Applicable"].Value = "Enabled";
           xnTxTpdCodeNode.Attributes["Applicable"].Value = "Enabled";
           xnTurnOffCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnTpdReverseBurstNode.Attributes["Applicable"].Value = "Enabled";
           break;
         case "DPL":
           xnTxDpdNode.Attributes["Applicable"].Value = "Enabled";
           xnTxDpdInvtNode.Attributes["Applicable"].Value = "Enabled";
           xnTxTpdFreqNode.Attributes["Applicable"].Value = "Disabled";
           xnTxTpdCodeNode.Attributes["Applicable"].Value = "Disabled";
           xnTurnOffCodeNode.Attributes["Applicable"].Value = "Enabled";
           xnTpdReverseBurstNode.Attributes["Applicable"].Value = "Disabled";
           break;
       }
       XmlNode node1 = xdUpdatedNodes.ImportNode(xnTxDpdNode, true);
       XmlNode node2 = xdUpdatedNodes.ImportNode(xnTxDpdInvtNode, true);
       XmlNode node3 = xdUpdatedNodes.ImportNode(xnTxTpdFreqNode, true);
       XmlNode node4 = xdUpdatedNodes.ImportNode(xnTxTpdCodeNode, true);
       XmlNode node5 = xdUpdatedNodes.ImportNode(xnTurnOffCodeNode, true);
       XmlNode node6 = xdUpdatedNodes.ImportNode(xnTpdReverseBurstNode, true);
       xdUpdatedNodes.DocumentElement.AppendChild(node1);
       xdUpdatedNodes.DocumentElement.AppendChild(node2);
       xdUpdatedNodes.DocumentElement.AppendChild(node3);
       xdUpdatedNodes.DocumentElement.AppendChild(node4);
       xdUpdatedNodes.DocumentElement.AppendChild(node5);
       xdUpdatedNodes.DocumentElement.AppendChild(node6);
     }
   }

   /// <summary>
   /// Returns the first index whose entry equals content by ordinal string comparison, or -1 when
   /// there is no match or the table is empty. Example: {"67.0","71.9"} with "71.9" returns 1.
   /// </summary>
   public int GetTPLIndex(string[] table, string content)
   {
     for (int i = 0; i < table.Length; i++)
       if (table[i] == content)
         return i;
     return -1;
   }
   
   /// <summary>
   /// Maps the alias field to the node type that carries it. Any other field name throws the custom
   /// exception with code 1089 before any search. It returns true on the first other entry holding
   /// the same alias text.
   /// </summary>
   private bool bAliasDuplicate(string sFieldName, string sFieldValue, int iListID)
   {
     XmlDocument xdTmpDoc;
     string sNodeName = "";
     switch (sFieldName)
     {
       case "CH_ALIAS": sNodeName = "CHANNEL"; break;
       case "RWS_CALLALIAS": sNodeName = "CALL"; break;
       case "RWS_PHNALIAS": sNodeName = "PHONE"; break;
       default:
         custom_exception.CCustomException ex = CCustomExceptionHandler.CreateException(
                    1089u, this.GetType().ToString(), "CheckAliasDuplicate", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
                throw ex;
     }

     // The -1 arguments fetch every node of this type across all lists and channels.
     GetMatchingNodes(sNodeName, -1, -1, out xdTmpDoc);
     foreach (XmlNode xnNode in xdTmpDoc.DocumentElement.ChildNodes)
     {
       int iListIDofNode = int.Parse(xnNode.Attributes[LISTID].InnerText);
       // The entry with the caller's own list ID is skipped, so a record never counts as its own
       // duplicate. Example: checking "A" for list 3 against entries {3:"A", 5:"B"} returns false.
       if (iListIDofNode != iListID)
       {
         XmlNode xnchNode = xnNode.SelectSingleNode(sFieldName);
         if (xnchNode.InnerText == sFieldValue)
           return true;
       }
     }
     return false;
   }

   /// <summary>
   /// Builds a one-element UPDATES document carrying the field's current value,
   /// Applicable="Enabled" and the list ID, then runs the integrity check on it with true. This
   /// lets dependent fields be recomputed from the stored value.
   /// </summary>
   private void UpdateDependency(string sFieldName, string sListID)
   {
     XmlDocument xdChildDependencies = new XmlDocument();
     xdChildDependencies.LoadXml("<UPDATES></UPDATES>");
     XmlNode xnRootNode = xdChildDependencies.DocumentElement;
     // The root's OwnerDocument is xdChildDependencies itself, so xmldoc names the same document
     // that is passed by ref below.
     XmlDocument xmldoc = xnRootNode.OwnerDocument;
     XmlNode xnTempNode = xmldoc.CreateElement(sFieldName);
     XmlNode xnTmpFldNode;
     // The list ID string is parsed to an int for the lookup, while the original string is copied
     // verbatim into the LISTID attribute.
     GetPtrToSpecificNode(sFieldName, int.Parse(sListID), -1, out xnTmpFldNode);
     xnTempNode.InnerText = xnTmpFldNode.InnerText;
     XmlAttribute xAttrbApplicable = xdChildDependencies.CreateAttribute("Applicable");
     xAttrbApplicable.Value = "Enabled";
     xnTempNode.Attributes.Append(xAttrbApplicable);
     XmlAttribute xAttrbListID = xdChildDependencies.CreateAttribute(LISTID);
     xAttrbListID.Value = sListID;
     xnTempNode.Attributes.Append(xAttrbListID);
     xnRootNode.AppendChild(xnTempNode);
     ChkIntegrity(ref xmldoc, true);
   }
}
}

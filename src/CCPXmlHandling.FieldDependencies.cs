/*
 * Checks or applies a dependent field's value or Applicable attribute after another field changes.
 * Each method first finds the field's node and then picks a target. With no update document it
 * edits that node directly, and value writes go through SetFieldValue after setting the shared
 * CCPTags.AutoCorrect flag. With an update document it edits the entry already there, or appends
 * an imported copy that carries the new value, while an optional check document holds values that
 * must match later or be moved back. In check-only mode a difference raises custom exception 1086
 * or 1087 instead of writing. In most methods a custom exception with id 1060 becomes 1048 when
 * fldRangeObj.ValidateCPVersAvail accepts the field; otherwise it is swallowed, other custom
 * exceptions are rethrown and any other exception goes to CCustomExceptionHandler.HandleE.
 */
namespace cpservices
{
    using System;
    using custom_exception;
    using System.Xml;
    using constants;
    using secure;
    using System.IO;
    using CommunicationController;
    using System.Diagnostics ;
    using System.Security.Principal;
    using System.Security.AccessControl;
    using System.Globalization;

    /// <summary>
    /// This is a class to handle all the CP XML File related operations.
    /// </summary>
    internal partial class CCPXmlHandling
    {
        /// <summary>
        /// To Handle Updation/Checking of field value dependency.
        /// </summary>
        private void HndlFldValueDpd(string sFieldID, string sUpdatedValue, int iListID, int iListLetID, bool blCheckOnly, bool blPaste, ref XmlDocument xdUpdNodes)
        {
            // This outer block lets custom exceptions from any branch reach the caller unchanged.
            // Any other exception that escapes the inner handlers, such as a failing
            // GetNodeInUpdNodes call in the else branch, goes to HandleE.
            try
            {
                // A null update document means the change is written straight to the node from
                // GetPtrToSpecificNode. Otherwise the main node is only read, and the change is
                // recorded in xdUpdNodes.
                if (xdUpdNodes == null)
                {
                    // The value stays empty unless the Applicable test below passes, and it is
                    // only read inside that block.
                    string sFieldValue = string.Empty;
                    try
                    {
                        XmlNode xnNode ;
                        // If this lookup or any later step in the block throws a custom exception,
                        // the catch below decides whether it is converted, rethrown or swallowed.
                        GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnNode);
                        //The "CP_RXSIGSYSITID", CP_RXSIGSYSITTYPE", "CP_TXSIGSYSITID", "CP_TXSIGSYSITTYPE" fields 
                        //will be shown/hidden based on value of SystemType field
                        //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                        //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                        if (!((xnNode.Attributes["Applicable"].Value.Equals("NA")) && 
                            !(sFieldID.Equals("CP_RXSIGSYSITID")) && !(sFieldID.Equals("CP_RXSIGSYSITTYPE")) &&
                            !(sFieldID.Equals("CP_TXSIGSYSITID")) && !(sFieldID.Equals("CP_TXSIGSYSITTYPE")) &&
                            !(sFieldID.Equals("RC_INTANLGFX")) && !(sFieldID.Equals("RC_EXTANLGFX"))))
                        {
                            // Reached when Applicable is not "NA", or when the field is one of the
                            // six listed ids. For RC_INTANLGFX with Applicable "NA", the inner
                            // conjunction is false and its negation is true, so the value is still
                            // compared. Any other field marked "NA" is skipped without error.
                            sFieldValue = xnNode.InnerText;
                            // String.Equals compares ordinally and is case-sensitive, so "5" and
                            // "5.0", or "Yes" and "yes", count as a change.
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                // In check-only mode nothing is written: the first mismatch stops
                                // the method with exception 1086.
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    // This throw is inside the inner try, so the CCustomException
                                    // catch below receives it first. Its id is not 1060, so the
                                    // else branch rethrows it, and the outer wrapper rethrows it
                                    // again to the caller.
                                    throw objException;
                                }
                                // The flag is a static member set before the write and never reset
                                // in this file, so it stays true after this call even if
                                // SetFieldValue fails.
                                constants.CCPTags.AutoCorrect = true;
                                // The direct write goes through SetFieldValue rather than
                                // assigning InnerText, unlike the update-document branches below.
                                SetFieldValue(sFieldID, iListID, iListLetID, sUpdatedValue);
                            }
                        }
                    }
                    catch (custom_exception.CCustomException cce)
                    {
                        // Id 1060 is handled specially: the field is re-checked with fldRangeObj,
                        // and the outcome decides between a new error and a silent return with
                        // nothing changed.
                        if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                        {
                            // When this returns false, the 1060 exception is dropped and execution
                            // continues after the try, so the method returns normally.
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                // The new 1048 exception is thrown from inside a catch clause, so
                                // the sibling System.Exception catch does not see it; it goes to
                                // the outer wrapper, which rethrows it.
                                throw objException;
                            }
                        }
                        else
                            throw cce;
                    }
                    catch (System.Exception e)
                    {
                        // Non-custom failures land here, for example a NullReferenceException when
                        // the node has no Applicable attribute. Execution continues after HandleE
                        // returns.
                        CCustomExceptionHandler.HandleE(e);
                    }//eof try-catch
                }//eof if
                else
                {
                    XmlNode xnNodeUpd;
                    // xnNodeUpd comes back null when xdUpdNodes has no entry for this field, list
                    // and list element; the two cases are handled separately below.
                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);
                    //It is not necessary that in Update.xml the version value will be there. 
                    //Hence Updation needs to be handled differently
                    if (xnNodeUpd != null)
                    {
                        // Same Applicable rule as the direct branch, written positively. It is
                        // true when the entry is not marked "NA" or the field id is one of the six
                        // exempt ids.
                        bool blValidateAvai = false;
                        //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                        //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                        if ((!xnNodeUpd.Attributes["Applicable"].Value.Equals("NA"))
                            || (sFieldID.Equals("CP_RXSIGSYSITID")) || (sFieldID.Equals("CP_RXSIGSYSITTYPE"))
                            || (sFieldID.Equals("CP_TXSIGSYSITID")) || (sFieldID.Equals("CP_TXSIGSYSITTYPE")) ||
                            ((sFieldID.Equals("RC_INTANLGFX") || (sFieldID.Equals("RC_EXTANLGFX")))))
                        {
                            blValidateAvai = true;
                        }
                        if (blValidateAvai)
                        {
                            // The value is compared against the entry already recorded in
                            // xdUpdNodes, not against the main node, so an earlier recorded change
                            // counts as the current value.
                            string sFieldValue = xnNodeUpd.InnerText;
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                // A mismatch with the recorded entry in check-only mode raises
                                // 1086, the same code as in the direct branch.
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // Only the recorded entry changes; the main node is not touched,
                                // and AutoCorrect is not set on this path.
                                xnNodeUpd.InnerText = sUpdatedValue;
                            }
                        }//eof if - NA attr check
                    }
                    else
                    {
                        // No entry is recorded yet, so the main node is read. If its value
                        // differs, a modified copy is added to xdUpdNodes.
                        string sFieldValue = string.Empty;
                        try
                        {
                            XmlNode xnNode; 
                            // Lookup failures here go through the same 1060/1048 handling as the
                            // direct branch.
                            GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                            //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                            //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                            bool blApplAvail = false;
                            // Same six-id exemption as above, applied to the main node's
                            // Applicable attribute.
                            if ((!xnNode.Attributes["Applicable"].Value.Equals("NA"))
                                || (sFieldID.Equals("CP_RXSIGSYSITID")) || (sFieldID.Equals("CP_RXSIGSYSITTYPE"))
                                || (sFieldID.Equals("CP_TXSIGSYSITID")) || (sFieldID.Equals("CP_TXSIGSYSITTYPE"))
                                || (sFieldID.Equals("RC_INTANLGFX")) || (sFieldID.Equals("RC_EXTANLGFX")))
                            {
                                blApplAvail = true;
                            }
                            if (blApplAvail)
                            {
                                // Example: the main node holds "3" and sUpdatedValue is "5".
                                // Outside check-only mode a copy holding "5" is appended to
                                // xdUpdNodes. If both are "3", nothing is recorded.
                                sFieldValue = xnNode.InnerText;
                                if (!(sFieldValue.Equals(sUpdatedValue)))
                                {
                                    if (blCheckOnly)
                                    {
                                        custom_exception.CCustomException objException =
                                            CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                            Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                        throw objException;
                                    }
                                    // ImportNode with deep set to true creates a copy owned by
                                    // xdUpdNodes, including attributes such as Applicable and all
                                    // children. The main node keeps its old value.
                                    XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                                    xnNodeToBeAdded.InnerText = sUpdatedValue;
                                    // The copy becomes a direct child of the update document's
                                    // root element, after any entries already there.
                                    xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                }
                            }
                        }
                        catch (custom_exception.CCustomException cce)
                        {
                            // Same id 1060 handling as in the direct branch: it is converted to
                            // 1048 or dropped, and other custom exceptions are rethrown.
                            if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                            {
                                if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                            }
                            else
                                throw cce;
                        }
                        catch (System.Exception e)
                        {
                            // Other failures, such as a missing Applicable attribute or a null
                            // DocumentElement in xdUpdNodes, are passed to HandleE, and the method
                            // returns.
                            CCustomExceptionHandler.HandleE(e);
                        }//eof inner try-catch
                    }//eof xnNodeUpd null check
                }//eof else-ChckOnly
            }//eof try
            catch (custom_exception.CCustomException ce)
            {
                throw ce;
            }//eof wrapper try custom exception catch
            catch (System.Exception e)
            {
                CCustomExceptionHandler.HandleE(e);
            }//eof wrapper try-catch
        }//eof HndlFldValueDpd method

        /// <summary>
        /// To Handle Updation of field value dependency on Itm not Fld
        /// </summary>
        private void HndlFldValueDpdItmFld(string sFieldID, string sUpdatedValue, int iListID, int iListLetID, bool blCheckOnly, bool blPaste, ref XmlDocument xdUpdNodes, ref XmlDocument xdChkNodes)
        {
            // This variant uses no list of exempt field ids: any node whose Applicable is "NA" is
            // skipped in every branch. A second document, xdChkNodes, changes what happens when
            // the field has no entry in xdUpdNodes.
            try
            {
                // As in HndlFldValueDpd, a null xdUpdNodes means the main node is edited directly.
                if (xdUpdNodes == null)
                {
                    string sFieldValue = string.Empty;
                    try
                    {
                        XmlNode xnNode; 
                        // Custom exceptions from this lookup, including the check-only 1086 thrown
                        // below, reach the catch after this block.
                        GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                        //The "CP_RXSIGSYSITID" field will be shown/hidden 
                        //based on value of SystemType field
                        if (!(xnNode.Attributes["Applicable"].Value.Equals("NA")))
                        {
                            // Even the CP_RXSIGSYSITID field is skipped here when its Applicable
                            // is "NA", unlike in the HndlFldValueDpd overloads.
                            sFieldValue = xnNode.InnerText;
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // AutoCorrect is set just before the direct write, as in
                                // HndlFldValueDpd.
                                constants.CCPTags.AutoCorrect = true;
                                // The direct write goes through SetFieldValue, so the main node
                                // takes the new value immediately.
                                SetFieldValue(sFieldID, iListID, iListLetID, sUpdatedValue);
                            }
                        }
                    }
                    catch (custom_exception.CCustomException cce)
                    {
                        // Id 1060 becomes 1048 only when ValidateCPVersAvail accepts the field;
                        // otherwise the method returns quietly.
                        if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                        else
                            throw cce;
                    }
                    catch (System.Exception e)
                    {
                        // Non-custom exceptions, such as a missing Applicable attribute, are
                        // passed to HandleE and the method returns.
                        CCustomExceptionHandler.HandleE(e);
                    }//eof try-catch
                }//eof if
                else
                {
                    XmlNode xnNodeUpd;
                    // The field is looked up first in xdUpdNodes; a null result sends control to
                    // the xdChkNodes branch below.
                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);
                    if (xnNodeUpd != null)
                    {
                        //The "CP_RXSIGSYSITID" field will be shown/hidden 
                        //based on value of SystemType field
                        if (!(xnNodeUpd.Attributes["Applicable"].Value.Equals("NA")))
                        {
                            // The recorded entry's text is the value compared; the main node is
                            // not read on this path.
                            string sFieldValue = xnNodeUpd.InnerText;
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // The recorded entry is overwritten in place, and no new node is
                                // added.
                                xnNodeUpd.InnerText = sUpdatedValue;
                            }
                        }//eof if - NA attr Check
                    }
                    else
                    {
                        // When a check document is supplied and the field has no update entry, no
                        // values are compared. Check-only mode fails at once, and otherwise the
                        // update value is always recorded.
                        if (xdChkNodes != null)
                        {
                            if (blCheckOnly)
                            {
                                // This 1086 is thrown outside the inner try, so only the outer
                                // wrapper catches it, and it rethrows it unchanged.
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                            try
                            {
                                XmlNode xnNode; 
                                // The main node only supplies the element to copy; its current
                                // value is not compared with sUpdatedValue here.
                                GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                                //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                                //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                                if (!(xnNode.Attributes["Applicable"].Value.Equals("NA")))
                                {
                                    // Example: the main node holds "7" and sUpdatedValue is also
                                    // "7". A copy holding "7" is still appended to xdUpdNodes,
                                    // because this branch never compares values.
                                    XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                                    xnNodeToBeAdded.InnerText = sUpdatedValue;
                                    xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                }
                            }
                            catch (custom_exception.CCustomException cce)
                            {
                                // Same 1060/1048 conversion as the other branches; the copy above
                                // is not added if the lookup failed.
                                if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                                {
                                    if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                                    {
                                        custom_exception.CCustomException objException =
                                            CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                            Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                        throw objException;
                                    }
                                }
                                else
                                    throw cce;
                            }
                            catch (System.Exception e)
                            {
                                // Other exceptions from the lookup or the append go to HandleE.
                                CCustomExceptionHandler.HandleE(e);
                            }//eof inner-inner try-catch
                        }
                        else
                        {
                            //If the field is not in xdChkNodes then this means that the 
                            //case is a Default Template Case. Hence there is no need to 
                            //check for the field in Update.xml (And add the same if the 
                            //passed value is not equal to the default value for the field)
                            //As xdChkNodes and xdUpdNodes are different, we need to 
                            //check for the node in template.xml
                            string sFieldValue = string.Empty;
                            try
                            {
                                // Here the main node's value is compared, so a copy is added only
                                // when the value actually changes.
                                XmlNode xnNode; 
                                GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                                //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                                //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                                if (!(xnNode.Attributes["Applicable"].Value.Equals("NA")))
                                {
                                    // With no check document, the main node's current text serves
                                    // as the default that the new value is compared against.
                                    sFieldValue = xnNode.InnerText;
                                    if (!(sFieldValue.Equals(sUpdatedValue)))
                                    {
                                        // A mismatch in check-only mode raises 1086 from inside
                                        // the inner try; the catch below rethrows it because its
                                        // id is not 1060.
                                        if (blCheckOnly)
                                        {
                                            custom_exception.CCustomException objException =
                                                CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                            throw objException;
                                        }
                                        // The deep copy keeps the main node's attributes; only its
                                        // text is replaced before it is appended.
                                        XmlNode xnNodeToBeAdded = 
                                            xdUpdNodes.ImportNode(xnNode, true);
                                        xnNodeToBeAdded.InnerText = sUpdatedValue;
                                        xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                    }
                                }//eof if - NA attr check for template.xml field value
                            }
                            catch (custom_exception.CCustomException cce)
                            {
                                // Same 1060 handling: 1048 when ValidateCPVersAvail accepts the
                                // field, otherwise a silent return.
                                if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                                {
                                    if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                                    {
                                        custom_exception.CCustomException objException =
                                            CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpdItmFld",
                                            Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                        throw objException;
                                    }
                                }
                                else
                                    throw cce;
                            }
                            catch (System.Exception e)
                            {
                                // Remaining non-custom exceptions are passed to HandleE.
                                CCustomExceptionHandler.HandleE(e);
                            }//eof inner inner try-catch
                        }//eof xdChkNodes null check
                    }//eof xnNodeUpd empty check
                }//eof else -if
            }//eof try
            catch (custom_exception.CCustomException ce)
            {
                throw ce;
            }//eof wrapper try-custom exception catch
            catch (System.Exception e)
            {
                CCustomExceptionHandler.HandleE(e);
            }//eof wrapper try-catch
        }//eof HndlFldValueDpdItmFld method

        /// <summary>
        /// To Handle Updation/Checking of field value dependency.
        /// </summary>
        private void HndlFldValueDpd(string sFieldID, string sUpdatedValue, int iListID, int iListLetID, bool blCheckOnly, bool blPaste, ref XmlDocument xdUpdNodes, ref XmlDocument xdChkNodes)
        {
            // This overload follows the six-argument HndlFldValueDpd except when the value matches
            // the main node and xdChkNodes is given: the expected value is then checked against,
            // or recorded in, xdChkNodes.
            try
            {
                // A null xdUpdNodes means direct editing; xdChkNodes is not used on this path.
                if (xdUpdNodes == null)
                {
                    string sFieldValue = string.Empty;
                    try
                    {
                        XmlNode xnNode;
                        // Exceptions from the lookup, and the check-only 1086 thrown below, go to
                        // the catch after this block.
                        GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnNode);
                        //The "CP_RXSIGSYSITID" field will be shown/hidden 
                        //based on value of SystemType field
                        //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                        //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                        if ((!xnNode.Attributes["Applicable"].Value.Equals("NA")) || 
                            (sFieldID.Equals("CP_RXSIGSYSITID")) || (sFieldID.Equals("CP_RXSIGSYSITTYPE")) ||
                            (sFieldID.Equals("CP_TXSIGSYSITID")) || (sFieldID.Equals("CP_TXSIGSYSITTYPE")) ||
                            ((sFieldID.Equals("RC_INTANLGFX")) || (sFieldID.Equals("RC_EXTANLGFX"))))
                        {
                            // Reached when Applicable is not "NA" or the field is one of the six
                            // exempt ids. The text is then compared ordinally with the requested
                            // value.
                            sFieldValue = xnNode.InnerText;
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // AutoCorrect is set before SetFieldValue so the shared flag
                                // records that a dependent value was changed.
                                constants.CCPTags.AutoCorrect = true;
                                SetFieldValue(sFieldID, iListID, iListLetID, sUpdatedValue);
                            }
                        }
                    }
                    catch (custom_exception.CCustomException cce)
                    {
                        // Id 1060 becomes 1048 when ValidateCPVersAvail accepts the field;
                        // otherwise it is swallowed and nothing is written.
                        if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                        else
                            throw cce;
                    }
                    catch (System.Exception e)
                    {
                        // Non-custom failures go to HandleE, and the method then returns normally.
                        CCustomExceptionHandler.HandleE(e);
                    }//eof try-catch
                }//eof if
                else
                {
                    XmlNode xnNodeUpd; 
                    // The update document is searched first; xdChkNodes is consulted only when the
                    // field is absent there.
                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);
                    //It is not necessary that in Update.xml the version value will be there. 
                    //Hence Updation needs to be handled differently
                    if (xnNodeUpd != null)
                    {
                        // True when the recorded entry's Applicable is not "NA" or the field id is
                        // one of the six exempt ids.
                        bool blValidateAvai = false;
                        //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                        //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values
                        if ((!xnNodeUpd.Attributes["Applicable"].Value.Equals("NA"))
                            || (sFieldID.Equals("CP_RXSIGSYSITID")) || (sFieldID.Equals("CP_RXSIGSYSITTYPE"))
                            || (sFieldID.Equals("CP_TXSIGSYSITID")) || (sFieldID.Equals("CP_TXSIGSYSITTYPE"))
                            || ((sFieldID.Equals("RC_INTANLGFX") || (sFieldID.Equals("RC_EXTANLGFX")))))
                        {
                            blValidateAvai = true;
                        }
                        if (blValidateAvai)
                        {
                            // The recorded entry is compared, not the main node, so an earlier
                            // recorded change is the value this call checks against.
                            string sFieldValue = xnNodeUpd.InnerText;
                            if (!(sFieldValue.Equals(sUpdatedValue)))
                            {
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // The existing entry is changed in place; xdChkNodes is not
                                // consulted when an update entry exists.
                                xnNodeUpd.InnerText = sUpdatedValue;
                            }
                        }//eof if - NA attr Check
                    }
                    else
                    {
                        // No update entry exists, so the main node decides the action: a differing
                        // value is recorded, and an equal value is verified through xdChkNodes.
                        string sFieldValue = string.Empty;
                        try
                        {
                            XmlNode xnNode;
                            GetPtrToSpecificNode(sFieldID, iListID, iListLetID, out xnNode);
                            // The flag is set only by the Applicable test that follows; the
                            // remaining steps run only when it is true.
                            bool blApplAvail = false;                            
                            //Internal and ExternalAntenna Gain fields will have a value for every system type except Inductive Loops.
                            //Hence for such fields if the value of Applicability is 'NA' we dont need to de-serialize the values                                                        
                            if ((!xnNode.Attributes["Applicable"].Value.Equals("NA"))
                                || (sFieldID.Equals("CP_RXSIGSYSITID")) || (sFieldID.Equals("CP_RXSIGSYSITTYPE"))
                                || (sFieldID.Equals("CP_TXSIGSYSITID")) || (sFieldID.Equals("CP_TXSIGSYSITTYPE"))
                                || (sFieldID.Equals("RC_INTANLGFX")) || (sFieldID.Equals("RC_EXTANLGFX")))
                            {
                                blApplAvail = true;
                            }
                            if (blApplAvail)
                            {
                                // Ordinal comparison with sUpdatedValue; the two outcomes lead to
                                // the two branches below.
                                sFieldValue = xnNode.InnerText;
                                if (!(sFieldValue.Equals(sUpdatedValue)))
                                {
                                    if (blCheckOnly)
                                    {
                                        custom_exception.CCustomException objException =
                                            CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                            Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                        throw objException;
                                    }
                                    // A deep copy with the new text goes into xdUpdNodes, and the
                                    // main node keeps its old value.
                                    XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                                    xnNodeToBeAdded.InnerText = sUpdatedValue;
                                    xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                }
                                else if (xdChkNodes != null)
                                {
                                    // The value already equals the main node's value, so no update
                                    // entry is needed; instead the check document must hold the
                                    // same value or receive one.
                                    XmlNode xnNodeChk;
                                    //The field may have been removed from the chk nodes.
                                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdChkNodes, out xnNodeChk);
                                    // A null result means the check document has no entry for this
                                    // field yet.
                                    if (xnNodeChk != null)
                                    {
                                        // This mismatch raises 1086 even when blCheckOnly is
                                        // false. Example: main node "2", sUpdatedValue "2" and
                                        // check entry "4" gives an exception, while a check entry
                                        // of "2" passes.
                                        if (!(xnNodeChk.InnerText.Equals(sUpdatedValue)))
                                        {
                                            custom_exception.CCustomException objException =
                                                CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldValueDpd",
                                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                            throw objException;
                                        }
                                    }
                                    else
                                    {
                                        // The copy keeps the main node's unchanged text, so the
                                        // check document now records the current value as the
                                        // expected one.
                                        XmlNode xnNodeToBeAdded = xdChkNodes.ImportNode(xnNode, true);
                                        xdChkNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                    }
                                }//eof Handling Not Available in ChkNodes

                            }//eof if - NA attr check for template xml field value
                        }
                        catch (custom_exception.CCustomException cce)
                        {
                            // Same id 1060 handling; the 1086 from the check entry has a different
                            // id, so it is rethrown.
                            if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                            {
                                if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldValueDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                            }
                            else
                                throw cce;
                        }
                        catch (System.Exception e)
                        {
                            // Non-custom exceptions, for example from a missing Applicable
                            // attribute or a null root element, go to HandleE.
                            CCustomExceptionHandler.HandleE(e);
                        }//eof inner try-catch
                    }//eof xnNodeUpd null check
                }//eof else
            }//eof try
            catch (custom_exception.CCustomException ce)
            {
                throw ce;
            }//eof wrapper try-custom exception catch
            catch (System.Exception e)
            {
                // The outer catch passes remaining exceptions to HandleE and rethrows custom ones
                // unchanged.
                CCustomExceptionHandler.HandleE(e);
            }//eof wrapper try-catch
        }//eof HndlFldValueDpd method


        /// <summary>
        /// To Handle Updation/Checking of dependency on field attribute Applicable
        /// </summary>
        private void HndlFldAttrDpd(string sFieldID, string sUpdatedApplValue, int iListID, int iListLetID, bool blCheckOnly, ref XmlDocument xdUpdNodes)
        {
            // This method has no outer wrapper: custom exceptions from the inner catches and
            // anything thrown outside them reach the caller directly.
            if (xdUpdNodes == null)
            {
                // Holds the node's current Applicable value, filled by the lookup below.
                string sFieldApplVal = string.Empty;
                try
                {
                    XmlNode xnNode; 
                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                    // For an attribute, InnerText returns its value, so this reads the current
                    // Applicable value. A missing attribute throws a NullReferenceException, which
                    // goes to the System.Exception catch.
                    sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                    // A field already marked "NA" is never changed by this method, while any other
                    // value may be changed, including to "NA".
                    if (!(sFieldApplVal.Equals("NA")))
                    {
                        if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                        {
                            // Only the attribute changes on the direct path; the field's text is
                            // left as it is, and AutoCorrect is not set.
                            if (!blCheckOnly)
                            {
                                xnNode.Attributes["Applicable"].Value = sUpdatedApplValue;
                            }
                            else
                            {
                                // Attribute mismatches in check-only mode raise 1087, which the
                                // catch below rethrows because its id is not 1060.
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                    }
                }
                catch (custom_exception.CCustomException cce)
                {
                    // Id 1060 becomes 1048 when ValidateCPVersAvail accepts the field; otherwise
                    // it is dropped and nothing changes.
                    if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                    {
                        if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                        {
                            custom_exception.CCustomException objException =
                                CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldAttrDpd",
                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                            throw objException;
                        }
                    }
                    else
                        throw cce;
                }
                catch (System.Exception e)
                {
                    // Other exceptions, such as a null node or a missing attribute, go to HandleE.
                    CCustomExceptionHandler.HandleE(e);
                }
            }//eof if - xdUpdNodes NULL check
            else
            {
                XmlNode xnNodeUpd; 
                // This call is outside any try, so an exception from it goes straight to the
                // caller.
                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);                
                if (xnNodeUpd != null)
                {
                    // This read is also unguarded: an entry without an Applicable attribute gives
                    // a NullReferenceException that reaches the caller.
                    string sFieldApplVal = xnNodeUpd.Attributes["Applicable"].InnerText;
                    if (!(sFieldApplVal.Equals("NA")))
                    {
                        // Example: recorded Applicable "A" and requested "B". Check-only mode
                        // raises 1087; otherwise the entry's attribute becomes "B". A recorded
                        // "NA" is left as it is.
                        if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                        {
                            if (blCheckOnly)
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                            // Only the attribute of the recorded entry changes; its text stays as
                            // recorded.
                            xnNodeUpd.Attributes["Applicable"].Value = sUpdatedApplValue;
                        }
                    }//eof if - NA attr check
                }
                else
                {                    
                    // No recorded entry exists, so the main node is read and, if its attribute
                    // differs, a copy carrying the new Applicable value is recorded.
                    try
                    {
                        XmlNode xnNode; 
                        GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);                        
                        string sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                        if (!(sFieldApplVal.Equals("NA")))
                        {
                            if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                            {
                                if (blCheckOnly)
                                {
                                    // In this branch a check-only mismatch raises 1086, not the
                                    // 1087 used in the other two branches, so callers see a
                                    // different id when the field had no update entry.
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldAttrDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // The copy keeps the main node's text; only its Applicable
                                // attribute is changed before it is appended.
                                XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                                xnNodeToBeAdded.Attributes["Applicable"].Value = sUpdatedApplValue;                                
                                // The copy becomes a direct child of xdUpdNodes' root element.
                                xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                            }
                        }
                    }
                    catch (custom_exception.CCustomException cce)
                    {
                        // Same 1060/1048 handling as the direct branch; other custom exceptions
                        // are rethrown.
                        if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                        else
                            throw cce;
                    }
                    catch (System.Exception e)
                    {
                        // Non-custom exceptions are handled by HandleE, and the method returns.
                        CCustomExceptionHandler.HandleE(e);
                    }
                }
            }            
        }//eof HndlFldAttrDpd method

        /// <summary>
        /// To Handle Updation/Checking of dependency on field attribute Applicable.
        /// Version Number is Render dependant.
        /// </summary>
        private void HndlFldAttrDpd(string sFieldID, string sUpdatedApplValue, int iListID, int iListLetID, bool blCheckOnly, ref XmlDocument xdUpdNodes, ref XmlDocument xdChkNodes)
        {
            // The direct path is the same as in the six-argument HndlFldAttrDpd; xdChkNodes
            // matters only when xdUpdNodes is supplied.
            if (xdUpdNodes == null)
            {
                string sFieldApplVal = string.Empty;
                try
                {
                    XmlNode xnNode; 
                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                    // Attribute InnerText gives the current Applicable value of the main node.
                    sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                    if (!(sFieldApplVal.Equals("NA")))
                    {
                        if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                        {
                            if (!blCheckOnly)
                            {
                                // The main node's attribute is overwritten; xdChkNodes is not read
                                // on this path.
                                xnNode.Attributes["Applicable"].Value = sUpdatedApplValue;
                            }
                            else
                            {
                                // A check-only mismatch here raises 1087 and is rethrown by the
                                // catch below.
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                    }
                }
                catch (custom_exception.CCustomException cce)
                {
                    // Id 1060 becomes 1048 only when ValidateCPVersAvail accepts the field.
                    if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                    {
                        if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                        {
                            custom_exception.CCustomException objException =
                                CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldAttrDpd",
                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                            throw objException;
                        }
                    }
                    else
                        throw cce;
                }
                catch (System.Exception e)
                {
                    // Other failures are passed to HandleE, and the method returns normally.
                    CCustomExceptionHandler.HandleE(e);
                }
            }//eof if - xdUpdNodes NULL check
            else
            {
                XmlNode xnNodeUpd ;
                // Unguarded lookup: an exception from it goes straight to the caller, since this
                // method has no outer try.
                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);
                if (xnNodeUpd != null)
                {
                    string sFieldApplVal = xnNodeUpd.Attributes["Applicable"].InnerText;
                    if (!(sFieldApplVal.Equals("NA")))
                    {
                        if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                        {
                            if (blCheckOnly)
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                            // Before the attribute changes, a value kept in xdChkNodes for this
                            // field is moved back into the update entry and removed from
                            // xdChkNodes, so each value is held in one document only.
                            if (xdChkNodes != null)
                            {
                                //When going from Supported to Not Supported we need to remove NA attr fields 
                                //as fields coming in this case would be only of type "Not Supported"
                                XmlNode xnNodeChk; 
                                // xdChkNodes is searched with the same helper and the same
                                // identifying arguments as xdUpdNodes.
                                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdChkNodes, out xnNodeChk);
                                
                                if(xnNodeChk != null)
                                {
                                    // The update entry takes over the value from the check
                                    // document before that entry is removed.
                                    xnNodeUpd.InnerText = xnNodeChk.InnerText;
                                    // RemoveChild on DocumentElement needs xnNodeChk to be a
                                    // direct child of the root; entries appended by this file's
                                    // methods are placed there.
                                    xdChkNodes.DocumentElement.RemoveChild(xnNodeChk);
                                }
                            }
                            // The attribute is written last, whether or not a value was moved from
                            // xdChkNodes.
                            xnNodeUpd.Attributes["Applicable"].Value = sUpdatedApplValue;                               
                        }
                    }//eof if - NA attr check
                }
                else
                {                    
                    try
                    {
                        XmlNode xnNode; 
                        // Runs only when the field has no update entry; the main node supplies
                        // both the current attribute and the element to copy.
                        GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);                        
                        string sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                        // Fields whose main Applicable is "NA" are left as they are, and
                        // xdChkNodes is not touched for them.
                        if (!(sFieldApplVal.Equals("NA")))
                        {
                            if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                            {
                                if (blCheckOnly)
                                {
                                    custom_exception.CCustomException objException =
                                        CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldAttrDpd",
                                        Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                    throw objException;
                                }
                                // The imported copy starts with the main node's text, which the
                                // check document's value may replace below.
                                XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                                xnNodeToBeAdded.Attributes["Applicable"].Value = sUpdatedApplValue;                                
                                // If the check document holds this field, its text replaces the
                                // copied text and its entry is removed, as in the branch above.
                                if (xdChkNodes != null)
                                {
                                    //When going from Supported to Not Supported we need to remove NA attr fields 
                                    //as fields coming in this case would be only of type "Not Supported"
                                    XmlNode xnNodeChk;
                                    GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdChkNodes, out xnNodeChk);
                                    if (xnNodeChk != null)
                                    {
                                        xnNodeToBeAdded.InnerText = xnNodeChk.InnerText;
                                        // This removal uses DocumentElement, so it only works for
                                        // entries that are direct children of the check document's
                                        // root.
                                        xdChkNodes.DocumentElement.RemoveChild(xnNodeChk);
                                    }
                                }
                                // Appended after its text and attribute are final, so xdUpdNodes
                                // receives the completed entry.
                                xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                            }
                            else if (xdChkNodes != null)
                            {
                                //When this happens in HndlFldAttrDpd it means that the original version is Not Supported.
                                //The Appl was hence set to NA. When going from Appl='Not Supported' to Appl='Supported' 
                                //we need to add back the corresponding field
                                XmlNode xnNodeChk; 
                                // The attribute already has the requested value. An existing check
                                // entry is brought in line, and a missing one is recorded.
                                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdChkNodes, out xnNodeChk);
                                if (xnNodeChk != null)
                                {
                                    // Only the attribute of the check entry changes; its stored
                                    // value is kept for a later move back into xdUpdNodes.
                                    xnNodeChk.Attributes["Applicable"].Value = sUpdatedApplValue;
                                }
                                else
                                {
                                    // The copy carries the main node's text and its Applicable,
                                    // which equals sUpdatedApplValue on this path.
                                    XmlNode xnNodeToBeAdded = 
                                        xdChkNodes.ImportNode(xnNode, true);
                                    xdChkNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                                }
                            }
                        }
                    }
                    catch (custom_exception.CCustomException cce)
                    {
                        // Same 1060/1048 handling; 1086 from check-only mode has a different id
                        // and is rethrown.
                        if (CCustomExceptionHandler.GetHRESULTID(cce).Equals((uint)1060))
                        {
                            if (fldRangeObj.ValidateCPVersAvail(sFieldID))
                            {
                                custom_exception.CCustomException objException =
                                    CCustomExceptionHandler.CreateException(1048, this.GetType().ToString(), "HndlFldAttrDpd",
                                    Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                                throw objException;
                            }
                        }
                        else
                            throw cce;
                    }
                    catch (System.Exception e)
                    {
                        // Other exceptions, including an ArgumentException from RemoveChild, are
                        // passed to HandleE.
                        CCustomExceptionHandler.HandleE(e);
                    }
                }
            }//eof else - if
        }//eof HndlFldAttrDpd method


        /// <summary>
        /// To Handle Updation/Checking of dependency on the single field Applicability
        /// for a modified Feature Support field. 
        /// </summary>
        private void HndlFldAttrDpd_ModNAAttr(string sFieldID, string sUpdatedApplValue, int iListID, int iListLetID, bool blCheckOnly, ref XmlDocument xdUpdNodes)
        {
            //check if the field is available for this RequiredRender
            //No Error should be shown if a modified field is not supported by selected version.
            if (!fldRangeObj.ValidateAvail(sFieldID))
                return;
            // When fldRangeObj.ValidateAvail rejects the field, the method has already returned,
            // so unsupported fields raise nothing. Unlike HndlFldAttrDpd, a current "NA" is not
            // skipped here, and no try/catch is used.
            if (xdUpdNodes == null)
            {
                string sFieldApplVal = string.Empty;
                XmlNode xnNode; 
                // Any exception from this lookup, including id 1060, reaches the caller unchanged
                // because no 1060 handling exists here.
                GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);
                sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                // Example: current "NA" and requested "X". Check-only mode raises 1087; otherwise
                // the attribute becomes "X". HndlFldAttrDpd would leave an "NA" field as it is.
                if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                {
                    if (!blCheckOnly)
                    {
                        // Only the attribute of the main node changes; the field's text is left as
                        // it is.
                        xnNode.Attributes["Applicable"].Value = sUpdatedApplValue;
                    }
                    else
                    {
                        custom_exception.CCustomException objException =
                            CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd_ModNAAttr",
                            Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                        throw objException;
                    }
                }
            }//eof if - xdUpdNodes NULL check
            else
            {
                XmlNode xnNodeUpd ;
                // The recorded entry in xdUpdNodes takes precedence over the main node when one
                // exists.
                GetNodeInUpdNodes(sFieldID, iListID, iListLetID, ref xdUpdNodes, out xnNodeUpd);
                if (xnNodeUpd != null)
                {
                    string sFieldApplVal = xnNodeUpd.Attributes["Applicable"].InnerText;
                    // The comparison includes "NA", so a recorded "NA" can be changed to another
                    // value here.
                    if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                    {
                        if (blCheckOnly)
                        {
                            custom_exception.CCustomException objException =
                                CCustomExceptionHandler.CreateException(1087, this.GetType().ToString(), "HndlFldAttrDpd_ModNAAttr",
                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                            throw objException;
                        }
                        // Overwrites the recorded entry's attribute in place.
                        xnNodeUpd.Attributes["Applicable"].Value = sUpdatedApplValue;
                    }//eof if - NA attr check
                }
                else
                {
                    string sFieldApplVal;
                    XmlNode xnNode; 
                    // No recorded entry exists, so the main node's attribute is compared and, if
                    // it differs, a copy with the new attribute is appended.
                    GetPtrToSpecificNode(sFieldID, iListID, iListLetID,  out xnNode);                            
                    sFieldApplVal = xnNode.Attributes["Applicable"].InnerText;
                    if (!(sFieldApplVal.Equals(sUpdatedApplValue)))
                    {
                        if (blCheckOnly)
                        {
                            // As in HndlFldAttrDpd, this branch raises 1086 rather than 1087 when
                            // check-only mode finds a difference.
                            custom_exception.CCustomException objException =
                                CCustomExceptionHandler.CreateException(1086, this.GetType().ToString(), "HndlFldAttrDpd_ModNAAttr",
                                Environment.StackTrace.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                            throw objException;
                        }
                        // The deep copy keeps the main node's text; only Applicable is set before
                        // it is appended to the root of xdUpdNodes.
                        XmlNode xnNodeToBeAdded = xdUpdNodes.ImportNode(xnNode, true);
                        xnNodeToBeAdded.Attributes["Applicable"].Value = sUpdatedApplValue;                                
                        xdUpdNodes.DocumentElement.AppendChild(xnNodeToBeAdded);
                    }
                }
            }
        }//eof HndlFldAttrDpd_ModNAAttr method
    }//eof class CCPXmlHandling
}//eof namespace cpservices

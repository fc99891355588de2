/*
 * Validates a batch of changed field rows, the child elements of an XmlDocument's root, and
 * carries each change on to the fields that depend on it. For each row it fills or range-checks
 * the value and snaps radio frequencies to a channel grid. It then switches on the field name to
 * change the Applicable attribute or the text of related nodes, which it finds through
 * GetPtrToSpecificNode. Changed related nodes are deep-copied with ImportNode and appended to the
 * same root, so the caller gets the edited rows and their consequences in one document. Several
 * cases read the guiData, deviceInfoObj and fldRangeObj members to decide whether shared
 * signalling, phone and DTMF systems are still in use.
 */
using System;
using System.Globalization;
using System.Xml;

using custom_exception;
using CommunicationController;

namespace cpservices
{
    internal partial class CCPXmlHandling
    {
        /// <summary>
        /// Works through every row present when the call starts. blAutoCorrect chooses between
        /// resetting an out-of-range value to its default and throwing a CCustomException. A
        /// validation error, alias clash or parse failure ends the whole call. The document is
        /// edited in place, so rows and copies handled before the failure are already changed or
        /// appended by then. xdUpdatedNodes is passed by reference, and UpdSqtypeDpd receives it
        /// the same way.
        /// </summary>
        public  void ChkIntegrity(ref XmlDocument xdUpdatedNodes, bool blAutoCorrect) 
        {
            // The count is taken once, before any AppendChild below adds to the root. Appended
            // copies therefore sit past iRec and the loop never treats them as fresh edits.
            // Re-reading Count on each pass would run dependency logic on those copies too.
            int iRec = xdUpdatedNodes.DocumentElement.ChildNodes.Count;
            for (int indexRec = 0; indexRec < iRec; indexRec++)
            {
                // Each row's element name is the field identifier that the switch below tests, and
                // its InnerText is the proposed value. fldValue is read again after any step that
                // rewrites the row, so later checks see the final text and not the value first
                // read.
                XmlNode xnCurRow = xdUpdatedNodes.DocumentElement.ChildNodes[indexRec];
                string fldName = xnCurRow.Name;
                string fldValue = xnCurRow.InnerText;
                // Every row needs a LISTID attribute holding an invariant-culture integer. If the
                // attribute is absent, the indexer yields null and reading Value throws; a
                // non-numeric value makes Convert.ToInt32 throw FormatException.
                int listId = Convert.ToInt32(xnCurRow.Attributes[LISTID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);
                int listLetId;
                // LISTLETID is optional, and rows without it get listLetId -1. That is the same
                // value passed explicitly below whenever a lookup targets a node with no
                // sub-index.
                if (xnCurRow.Attributes[LISTLETID] != null)
                {
                    listLetId = Convert.ToInt32(xnCurRow.Attributes[LISTLETID].Value, NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    listLetId = -1;
                }

                // An empty RWS_CALLNUMBER is filled from the node that GetPtrToSpecificNode
                // returns for the same field and indices. fldValue is then read again so
                // ValidateRange checks the filled text and not the blank.
                if (fldName == "RWS_CALLNUMBER" && "" == fldValue)
                {
                    XmlNode xnCallNo = null;
                    GetPtrToSpecificNode(fldName, listId, listLetId, out xnCallNo);
                    xnCurRow.InnerText = xnCallNo.InnerText;
                    fldValue = xnCurRow.InnerText;
                }

                // Range validation runs before frequency snapping, so it sees the value as entered
                // or filled. When it fails, the row is either reset through GetDefault or the
                // batch stops with error 1089, depending on blAutoCorrect.
                bool isMembershipValid = ValidateRange(fldName, fldValue, listId, listLetId, null);
                if (!isMembershipValid)
                {
                    if (blAutoCorrect)
                    {
                        // GetDefault receives the row itself by ref. Reading InnerText back into
                        // fldValue makes the default the value that the frequency rounding and the
                        // switch work with.
                        GetDefault(ref xnCurRow);
                        fldValue = xnCurRow.InnerText;
                    }
                    else
                    {
                        CCustomException expCcp = CCustomExceptionHandler.CreateException(1089, this.GetType().ToString(), "ChkFldAttributeDpd", Environment.StackTrace);
                        throw expCcp;
                    }
                }

                // Make sure that rx and tx frequency are on a channel boundary (5 KHz for analog, 6.25 KHz for digital).
                // Do this after validation to avoid invalid range error message.
                if (fldName == "CH_TXFREQ" || fldName == "CH_RXFREQ")
                {
                    // The value is parsed as MHz and scaled to whole Hz. The cast truncates any
                    // fraction of a hertz. The scaled number must fit an int, which caps the input
                    // just above 2147.48 MHz.
                    double dblFrequency = Convert.ToDouble(fldValue, NumberFormatInfo.InvariantInfo);
                    int iFrequency = (int)(dblFrequency * 1000000);
                    // Each remainder is the distance down to the last point on the 5 kHz or 6.25
                    // kHz grid. The complements computed next are the distances up to the next
                    // point on each grid.
                    int nLower5KhzErr = iFrequency % 5000;
                    int nLower625KhzErr = iFrequency % 6250;

                    int nUpper5KhzErr = 5000 - nLower5KhzErr;
                    int nUpper625KhzErr = 6250 - nLower625KhzErr;

                    // Taking the smaller distance in each direction lets the value snap to
                    // whichever grid point is nearer, from either grid. Example: 146521000 Hz has
                    // lower errors 1000 and 2250 and upper errors 4000 and 4000. The smallest move
                    // is 1000 down, giving 146520000.
                    int nLowerErrToUse = Math.Min(nLower5KhzErr, nLower625KhzErr);
                    int nUpperErrToUse = Math.Min(nUpper5KhzErr, nUpper625KhzErr);
                    // A tie goes to the else branch and rounds down. Example: 146524000 Hz has
                    // lower errors 4000 and 5250 and upper errors 1000 and 1000. Since 4000 >
                    // 1000, 1000 is added, giving 146525000. A value already on either grid has a
                    // lower error of 0 and is left unchanged.
                    if (nLowerErrToUse > nUpperErrToUse)
                    {
                        iFrequency += nUpperErrToUse;
                    }
                    else
                    {
                        iFrequency -= nLowerErrToUse;
                    }

                    // Converting back divides by one million and formats with six decimals, so
                    // 146525000 becomes 146.525000. The row text is overwritten, so the switch
                    // below and the caller both see the snapped value.
                    dblFrequency = iFrequency;
                    dblFrequency = dblFrequency / 1000000;
                    fldValue = dblFrequency.ToString("F6", NumberFormatInfo.InvariantInfo);

                    xnCurRow.InnerText = fldValue;
                }

                // Only the field names listed as cases cause dependency work. Any other name
                // reaches default, and the row stays as validated and rounded. In most cases a
                // related node is changed where GetPtrToSpecificNode points, and the change is
                // then reported by appending a deep copy to xdUpdatedNodes.
                switch (fldName)
                {
                    case "CH_ALIAS":
                    case "RWS_CALLALIAS":
                    case "RWS_PHNALIAS":
                        // The three alias fields must be unique. bAliasDuplicate receives the
                        // name, value and listId, and a duplicate throws the same error code as a
                        // failed range check. Setting blAutoCorrect does not soften this: the
                        // whole batch fails.
                        if (bAliasDuplicate(fldName, fldValue, listId))
                        {
                            CCustomException expCcp = CCustomExceptionHandler.CreateException(1089, this.GetType().ToString(), "ChkIntegrity", Environment.StackTrace);
                            throw expCcp;
                        }
                        else
                            break;
                    // RWS_TOWT for the same indices follows RWS_TOT. A copy is appended only when
                    // its Applicable attribute was in the opposite state, so an already consistent
                    // node does not appear in the result.
                    case "RWS_TOT":
                        XmlNode xnDependent = null;
                        GetPtrToSpecificNode("RWS_TOWT", listId, listLetId, out xnDependent);
                        // The comparison is with the exact string 0, so any other text counts as a
                        // nonzero timeout and takes the re-enable path.
                        if (fldValue.Equals("0"))
                        {
                            // Disable towt
                            if (xnDependent.Attributes["Applicable"].Value.Equals("Enabled"))
                            {
                                // The attribute is changed on the node before it is imported, so
                                // the copy carries the new state. Importing first would report the
                                // old state.
                                xnDependent.Attributes["Applicable"].Value = "Disabled";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnDependent, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                        }
                        else
                        {
                            // Enable towt
                            if (xnDependent.Attributes["Applicable"].Value.Equals("Disabled"))
                            {
                                // DisabledByModel can veto re-enabling. The copy is appended
                                // either way, so the result records the node in whatever state the
                                // model check left it.
                                if (!DisabledByModel("RWS_TOWT", 0))
                                    xnDependent.Attributes["Applicable"].Value = "Enabled";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnDependent, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                        }
                        break;
                    // The RWS_PRIMECH node at list 0 with no sub-index is checked first. When its
                    // Applicable attribute reads NA, the break below leaves the outer switch and
                    // no prime-channel dependency is touched.
                    case "RWS_PRIMECH":
                        {
                            XmlNode xnZonePrimeCh = null;
                            GetPtrToSpecificNode("RWS_PRIMECH", 0, -1, out xnZonePrimeCh);
                            XmlAttribute xmlValAttr = xnZonePrimeCh.Attributes["Applicable"];
                            if (xmlValAttr.InnerText == "NA")
                            {
                                break;
                            }
                            XmlNode xnZonePrimeTime = null;
                            GetPtrToSpecificNode("RWS_PRICHHANGTIME", listId, listLetId, out xnZonePrimeTime);
                            // SELECTED disables the hang time. Any other value is treated as a
                            // channel number: the hang time is re-enabled if the model allows, and
                            // that channel's CH_ENABLED is disabled.
                            if (fldValue.Equals("SELECTED"))
                            {
                                xnZonePrimeTime.Attributes["Applicable"].Value = "Disabled";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnZonePrimeTime, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else
                            {
                                if (xnZonePrimeTime.Attributes["Applicable"].Value.Equals("Disabled"))
                                {
                                    if (!DisabledByModel("RWS_PRICHHANGTIME", 0))
                                        xnZonePrimeTime.Attributes["Applicable"].Value = "Enabled";
                                    XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnZonePrimeTime, true);
                                    xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                }

                                // int.Parse throws on a value that is neither SELECTED nor a valid
                                // integer. The parsed number is used directly as the list index of
                                // CH_ENABLED, so the value 12 disables the CH_ENABLED node at list
                                // 12.
                                int iChNo = int.Parse(fldValue, NumberFormatInfo.InvariantInfo);
                                XmlNode xnPrimeChEnable = null;
                                GetPtrToSpecificNode("CH_ENABLED", iChNo, -1, out xnPrimeChEnable);
                                xnPrimeChEnable.Attributes["Applicable"].Value = "Disabled";
                                XmlNode xmlImported1 = xdUpdatedNodes.ImportNode(xnPrimeChEnable, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported1);
                            }

                            // Make the old prime channel enabled (if necessary).
                            XmlNode xnPrimeCh = null;
                            // The RWS_PRIMECH node at list 0 is fetched again and its text
                            // compared with fldValue. If it names a channel other than the new one
                            // and is not SELECTED, that channel is treated as the former prime
                            // channel, and its CH_ENABLED is re-enabled unless the model forbids
                            // it. If the node already holds fldValue, nothing is re-enabled.
                            GetPtrToSpecificNode("RWS_PRIMECH", 0, -1, out xnPrimeCh);
                            if (xnPrimeCh.InnerText != "SELECTED" && xnPrimeCh.InnerText != fldValue)
                            {
                                int iChNo = int.Parse(xnPrimeCh.InnerText, NumberFormatInfo.InvariantInfo);
                                // From here xnPrimeCh holds the former channel's CH_ENABLED node
                                // and no longer refers to RWS_PRIMECH.
                                GetPtrToSpecificNode("CH_ENABLED", iChNo, -1, out xnPrimeCh);
                                if (!DisabledByModel("CH_ENABLED", iChNo))
                                    xnPrimeCh.Attributes["Applicable"].Value = "Enabled";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnPrimeCh, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                        }
                        break;
                    //Update receive-only dependancies
                    case "CH_RXONLY":
                        {
                            string tagValue;
                            // GetModel hands the model tag back through its out parameter, and the
                            // tag is compared as an exact string.
                            deviceInfoObj.GetModel(out tagValue);
                            // On MODE5, every rx-only change leaves the transmit fields alone. On
                            // MODE7 this holds for listId below 40, and on MODE0 for listId below
                            // 80. Example: on MODE7, listId 39 exits here and listId 40 carries
                            // on.
                            if (tagValue == "MODE5" || 
                                (tagValue == "MODE7" && listId < 40) ||
                                (tagValue == "MODE0" && listId < 80))
                            {
                                break;
                            }
                            XmlNode xnTxFreq = null;
                            XmlNode xnTxPwr = null;
                            XmlNode xnBcLo = null;
                            XmlNode xnVoxen = null;
                            XmlNode xnTa = null;
                            XmlNode xnPttId = null;
                            XmlNode xnTxIdsq = null;
                            XmlNode xnTxDpl = null;
                            XmlNode xnTxDplpol = null;
                            XmlNode xnTxTplFreq = null;
                            XmlNode xnTxTplCol = null;
                            XmlNode xnTurnOff = null;
                            XmlNode xnTaEn = null;
                            XmlNode xnTplBurst = null;
                            XmlNode xnSigSys = null;

                            // All transmit-side nodes of this channel and sub-index are fetched
                            // before branching, because both branches and the final append step
                            // use them.
                            GetPtrToSpecificNode("CH_TXFREQ", listId, listLetId, out xnTxFreq);
                            GetPtrToSpecificNode("CH_TXPWRLEVEL", listId, listLetId, out xnTxPwr);
                            GetPtrToSpecificNode("CH_BCLO", listId, listLetId, out xnBcLo);
                            GetPtrToSpecificNode("CH_VOXEN", listId, listLetId, out xnVoxen);
                            GetPtrToSpecificNode("CH_TA", listId, listLetId, out xnTa);
                            GetPtrToSpecificNode("CH_PTTIDEN", listId, listLetId, out xnPttId);
                            GetPtrToSpecificNode("CH_TXSQUELCHTYPE", listId, listLetId, out xnTxIdsq);
                            GetPtrToSpecificNode("CH_TXDPLCODE", listId, listLetId, out xnTxDpl);
                            GetPtrToSpecificNode("CH_TXDPLINVERT", listId, listLetId, out xnTxDplpol);
                            GetPtrToSpecificNode("CH_TXTPLFREQ", listId, listLetId, out xnTxTplFreq);
                            GetPtrToSpecificNode("CH_TXTPLCODE", listId, listLetId, out xnTxTplCol);
                            GetPtrToSpecificNode("CH_TURNOFFCODE", listId, listLetId, out xnTurnOff);
                            GetPtrToSpecificNode("CH_TALKACTEN", listId, listLetId, out xnTaEn);
                            GetPtrToSpecificNode("CH_TPLREVBURST", listId, listLetId, out xnTplBurst);
                            // On a 16K codeplug, CH_TXSIGSYS is also fetched and set Enabled
                            // first. The rx-only branch may disable it again, and it is appended
                            // only under the same 16K check further down.
                            if (deviceInfoObj.CodeplugIs16K())
                            {
                                GetPtrToSpecificNode("CH_TXSIGSYS", listId, listLetId, out xnSigSys);
                                xnSigSys.Attributes["Applicable"].Value = "Enabled";
                            }

                            // The value 1 marks the channel receive-only. Every transmit field is
                            // disabled, CH_TA text is cleared to 0 and CH_TALKACTEN text is set to
                            // 0. Any other value restores transmit fields, subject to the model
                            // and to global settings.
                            if (fldValue.Equals("1"))
                            {
                                xnTxFreq.Attributes["Applicable"].Value = "Disabled";
                                xnTxPwr.Attributes["Applicable"].Value = "Disabled";
                                xnBcLo.Attributes["Applicable"].Value = "Disabled";
                                xnVoxen.Attributes["Applicable"].Value = "Disabled";
                                xnTa.Attributes["Applicable"].Value = "Disabled";
                                xnTa.InnerText = "0";
                                xnPttId.Attributes["Applicable"].Value = "Disabled";
                                xnTxIdsq.Attributes["Applicable"].Value = "Disabled";
                                xnTxDpl.Attributes["Applicable"].Value = "Disabled";
                                xnTxDplpol.Attributes["Applicable"].Value = "Disabled";
                                xnTxTplFreq.Attributes["Applicable"].Value = "Disabled";
                                xnTxTplCol.Attributes["Applicable"].Value = "Disabled";
                                xnTurnOff.Attributes["Applicable"].Value = "Disabled";
                                xnTplBurst.Attributes["Applicable"].Value = "Disabled";
                                xnTaEn.InnerText = "0";
                                if (deviceInfoObj.CodeplugIs16K())
                                {
                                    xnSigSys.Attributes["Applicable"].Value = "Disabled";
                                }
                            }
                            else
                            {

                                // Restoring depends on CH_TXFREQ. When the model disables transmit
                                // frequency for this listId, the frequency, BCLO, VOX, PTT ID,
                                // power and tx squelch type nodes are not touched in this branch.
                                // The squelch-tone switch and the talkaround step still run.
                                if (!DisabledByModel("CH_TXFREQ", listId))
                                {
                                    xnTxFreq.Attributes["Applicable"].Value = "Enabled";
                                    xnBcLo.Attributes["Applicable"].Value = "Enabled";
                                    xnVoxen.Attributes["Applicable"].Value = "Enabled";
                                    // PTT ID depends on the codeplug. On 8K it follows the global
                                    // RWS_DTMFPTTIDTYPE and is only ever enabled in this branch.
                                    // Otherwise it follows the CH_TXSIGSYS node fetched under the
                                    // 16K check: it is enabled for MDCC_ or DTMF_ prefixes and
                                    // otherwise disabled with text 0.
                                    if (deviceInfoObj.CodeplugIs8K())
                                    {
                                        XmlNode xnDtmfPttid = null;
                                        GetPtrToSpecificNode("RWS_DTMFPTTIDTYPE", 0, -1, out xnDtmfPttid);
                                        if (xnDtmfPttid.InnerText != "NONE")
                                        {
                                            xnPttId.Attributes["Applicable"].Value = "Enabled";
                                        }
                                    }
                                    else if (xnSigSys.InnerText.StartsWith("MDCC_") ||
                                        xnSigSys.InnerText.StartsWith("DTMF_"))
                                    {
                                        xnPttId.Attributes["Applicable"].Value = "Enabled";
                                    }
                                    else
                                    {
                                        (xnPttId.Attributes["Applicable"]).Value = "Disabled";
                                        xnPttId.InnerText = "0";
                                    }

                                    // Tx power is made applicable only when the global MD_FIXTXPWR
                                    // reads VARIABLE. Otherwise its attribute is left as it is.
                                    XmlNode xnPwrField = null;
                                    GetPtrToSpecificNode("MD_FIXTXPWR", 0, -1, out xnPwrField);
                                    if (xnPwrField.InnerText == "VARIABLE")
                                    {
                                        xnTxPwr.Attributes["Applicable"].Value = "Enabled";
                                    }

                                    xnTxIdsq.Attributes["Applicable"].Value = "Enabled";
                                }

                                // The channel's current tx squelch type decides which tone group
                                // is usable. CSQ disables both groups. TPL disables DPL code,
                                // invert and turn-off code and may enable the TPL group. DPL does
                                // the reverse. Any other type leaves these nodes unchanged.
                                switch (xnTxIdsq.InnerText)
                                {
                                    case "CSQ":
                                        xnTxDpl.Attributes["Applicable"].Value = "Disabled";
                                        xnTxDplpol.Attributes["Applicable"].Value = "Disabled";
                                        xnTxTplFreq.Attributes["Applicable"].Value = "Disabled";
                                        xnTxTplCol.Attributes["Applicable"].Value = "Disabled";
                                        xnTplBurst.Attributes["Applicable"].Value = "Disabled";
                                        xnTurnOff.Attributes["Applicable"].Value = "Disabled";
                                        break;
                                    case "TPL":
                                        xnTxDpl.Attributes["Applicable"].Value = "Disabled";
                                        xnTxDplpol.Attributes["Applicable"].Value = "Disabled";
                                        xnTurnOff.Attributes["Applicable"].Value = "Disabled";
                                        // Disabling the DPL group always happens here, while
                                        // enabling the TPL frequency, code and reverse burst
                                        // depends on the model check against CH_TXTPLFREQ for this
                                        // listId.
                                        if (!DisabledByModel("CH_TXTPLFREQ", listId))
                                        {
                                            xnTxTplFreq.Attributes["Applicable"].Value = "Enabled";
                                            xnTxTplCol.Attributes["Applicable"].Value = "Enabled";
                                            xnTplBurst.Attributes["Applicable"].Value = "Enabled";
                                        }
                                        break;
                                    case "DPL":
                                        xnTxTplFreq.Attributes["Applicable"].Value = "Disabled";
                                        xnTxTplCol.Attributes["Applicable"].Value = "Disabled";
                                        xnTplBurst.Attributes["Applicable"].Value = "Disabled";
                                        // The TPL group is always disabled here, while enabling
                                        // DPL code, invert and turn-off code depends on the model
                                        // check against CH_TXDPLCODE.
                                        if (!DisabledByModel("CH_TXDPLCODE", listId))
                                        {
                                            xnTxDpl.Attributes["Applicable"].Value = "Enabled";
                                            xnTxDplpol.Attributes["Applicable"].Value = "Enabled";
                                            xnTurnOff.Attributes["Applicable"].Value = "Enabled";
                                        }
                                        break;
                                }

                                // Talkaround is recomputed with this row's field name and value.
                                // If it is allowed, CH_TALKACTEN becomes 0 and CH_TA is enabled
                                // unless the model vetoes it. If not, CH_TA is cleared and
                                // disabled and CH_TALKACTEN becomes 1.
                                if (CheckTalkaround(fldName, fldValue, listId))
                                {
                                    xnTaEn.InnerText = "0";
                                    if (!DisabledByModel("CH_TA", listId))
                                        xnTa.Attributes["Applicable"].Value = "Enabled";
                                }
                                else
                                {
                                    xnTa.InnerText = "0";
                                    xnTaEn.InnerText = "1";
                                    xnTa.Attributes["Applicable"].Value = "Disabled";
                                }
                            }

                            // All fourteen transmit nodes are copied after every edit above is
                            // done, whether or not each one changed. The result therefore lists
                            // the full transmit set for the toggled channel. CH_TXSIGSYS is added
                            // only on 16K codeplugs, the only case in which it was fetched.
                            XmlNode xmlImported1 = xdUpdatedNodes.ImportNode(xnTxFreq, true);
                            XmlNode xmlImported2 = xdUpdatedNodes.ImportNode(xnTxPwr, true);
                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnBcLo, true);
                            XmlNode xmlImported4 = xdUpdatedNodes.ImportNode(xnVoxen, true);
                            XmlNode xmlImported5 = xdUpdatedNodes.ImportNode(xnTa, true);
                            XmlNode xmlImported6 = xdUpdatedNodes.ImportNode(xnPttId, true);
                            XmlNode xmlImported7 = xdUpdatedNodes.ImportNode(xnTxIdsq, true);
                            XmlNode xmlImported8 = xdUpdatedNodes.ImportNode(xnTxDpl, true);
                            XmlNode xmlImported9 = xdUpdatedNodes.ImportNode(xnTxDplpol, true);
                            XmlNode xmlImported10 = xdUpdatedNodes.ImportNode(xnTxTplFreq, true);
                            XmlNode xmlImported11 = xdUpdatedNodes.ImportNode(xnTxTplCol, true);
                            XmlNode xmlImported12 = xdUpdatedNodes.ImportNode(xnTurnOff, true);
                            XmlNode xmlImported13 = xdUpdatedNodes.ImportNode(xnTaEn, true);
                            XmlNode xmlImported14 = xdUpdatedNodes.ImportNode(xnTplBurst, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported1);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported2);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported4);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported5);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported6);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported7);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported8);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported9);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported10);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported11);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported12);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported13);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported14);

                            if (deviceInfoObj.CodeplugIs16K())
                            {
                                XmlNode xmlImported15 = xdUpdatedNodes.ImportNode(xnSigSys, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported15);
                            }
                            break;
                        }
                    //Update CTCSS and DPL dependancies
                    case "CH_RXFREQ":
                    // Changes to channel frequency, subtone, TPL, DPL or squelch type all end with
                    // a talkaround recalculation for the channel. TPL code and frequency edits
                    // also keep the partner field matched, and squelch-type edits are handed to
                    // UpdSqtypeDpd.
                    case "CH_TXFREQ":
                    case "CH_RXSUBTONE":
                    case "CH_TXSUBTONE":
                    case "CH_RXTPLCODE":
                    case "CH_TXTPLCODE":
                    case "CH_RXTPLFREQ":
                    case "CH_TXTPLFREQ":
                    case "CH_RXSQUELCHTYPE":
                    case "CH_TXSQUELCHTYPE":
                    case "CH_RXDPLINVERT":
                    case "CH_TXDPLINVERT":
                    case "CH_RXDPLCODE":
                    case "CH_TXDPLCODE":
                        {
                            // TPLCODE_TABLE and TPLFREQ_TABLE are used as parallel tables.
                            // GetTPLIndex finds fldValue's position in one, and the same index
                            // selects the partner in the other. Example: if the new code is at
                            // index 5 of TPLCODE_TABLE, the CH_RXTPLFREQ node receives
                            // TPLFREQ_TABLE[5].
                            if (fldName == "CH_RXTPLCODE")
                            {
                                XmlNode xnChData = null;
                                GetPtrToSpecificNode("CH_RXTPLFREQ", listId, listLetId, out xnChData);
                                int iTpl = GetTPLIndex(TPLCODE_TABLE, fldValue);
                                xnChData.InnerText = TPLFREQ_TABLE[iTpl];

                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChData, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else if (fldName == "CH_TXTPLCODE")
                            {
                                XmlNode xnChData = null;
                                GetPtrToSpecificNode("CH_TXTPLFREQ", listId, listLetId, out xnChData);
                                int iTpl = GetTPLIndex(TPLCODE_TABLE, fldValue);
                                xnChData.InnerText = TPLFREQ_TABLE[iTpl];

                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChData, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else if (fldName == "CH_RXTPLFREQ")
                            {
                                // A frequency edit runs the mapping the other way: it finds the
                                // value in TPLFREQ_TABLE and writes the code at the same index
                                // into the code node.
                                XmlNode xnChData = null;
                                GetPtrToSpecificNode("CH_RXTPLCODE", listId, listLetId, out xnChData);
                                int iTpl = GetTPLIndex(TPLFREQ_TABLE, fldValue);
                                xnChData.InnerText = TPLCODE_TABLE[iTpl];

                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChData, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else if (fldName == "CH_TXTPLFREQ")
                            {
                                XmlNode xnChData = null;
                                GetPtrToSpecificNode("CH_TXTPLCODE", listId, listLetId, out xnChData);
                                int iTpl = GetTPLIndex(TPLFREQ_TABLE, fldValue);
                                xnChData.InnerText = TPLCODE_TABLE[iTpl];

                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChData, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }

                            // For squelch-type edits, the row itself and the document go to
                            // UpdSqtypeDpd before talkaround is reconsidered. Its changes
                            // therefore land in xdUpdatedNodes ahead of the CH_TA copy.
                            if (fldName == "CH_RXSQUELCHTYPE" || fldName == "CH_TXSQUELCHTYPE")
                            {
                                UpdSqtypeDpd(xnCurRow, ref xdUpdatedNodes);
                            }

                            XmlNode xnTaField = null;
                            XmlNode xnTaEnField = null;
                            XmlNode xnChRxOnlyField = null;
                            GetPtrToSpecificNode("CH_TA", listId, listLetId, out xnTaField);
                            GetPtrToSpecificNode("CH_TALKACTEN", listId, listLetId, out xnTaEnField);
                            // CH_RXONLY is fetched with sub-index -1 whatever this row's listLetId
                            // is. A receive-only channel loses talkaround whatever the new value,
                            // and because || short-circuits, CheckTalkaround is not even called
                            // for it.
                            GetPtrToSpecificNode("CH_RXONLY", listId, -1, out xnChRxOnlyField);
                            if (xnChRxOnlyField.InnerText.Equals("1") || !CheckTalkaround(fldName, fldValue, listId))
                            {
                                xnTaField.InnerText = "0";
                                xnTaEnField.InnerText = "1";
                                xnTaField.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnTaEnField.InnerText = "0";
                                if (!DisabledByModel("CH_TA", listId))
                                    xnTaField.Attributes["Applicable"].Value = "Enabled";
                            }

                            XmlNode xmlImported1 = xdUpdatedNodes.ImportNode(xnTaField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported1);
                        }
                        break;
                    // The global DTMF PTT ID type drives the CH_PTTIDEN of every channel under
                    // CHANNEL_GRP, not just this list. Each channel child needs a direct
                    // CH_PTTIDEN child, because SelectSingleNode with a bare name searches only
                    // the children.
                    case "RWS_DTMFPTTIDTYPE":
                        {
                            XmlNode xnChannelGrp = null;
                            GetPtrToSpecificNode("CHANNEL_GRP", 0, -1, out xnChannelGrp);
                            // NONE disables every enabled PTT ID and clears its text to 0. A copy
                            // is appended only for nodes that actually switched.
                            if (fldValue.Equals("NONE"))
                            {
                                foreach (XmlNode xnChannel in xnChannelGrp.ChildNodes)
                                {
                                    XmlNode xnChPttIden = xnChannel.SelectSingleNode("CH_PTTIDEN");
                                    if (xnChPttIden.Attributes["Applicable"].Value.Equals("Enabled"))
                                    {
                                        xnChPttIden.Attributes["Applicable"].Value = "Disabled";
                                        xnChPttIden.InnerText = "0";
                                        XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChPttIden, true);
                                        xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                    }
                                }
                            }
                            else
                            {
                                // Any other type revisits the disabled PTT IDs. One is enabled
                                // only if the model allows it for that channel's own LISTID and
                                // that channel's CH_RXONLY text is not 1. A copy is appended for
                                // every disabled node visited, including those that stay disabled.
                                foreach (XmlNode xnChannel in xnChannelGrp.ChildNodes)
                                {
                                    XmlNode xnChPttIden = xnChannel.SelectSingleNode("CH_PTTIDEN");
                                    if (xnChPttIden.Attributes["Applicable"].Value.Equals("Disabled"))
                                    {
                                        // The model check is made for the channel in the loop.
                                        if (!DisabledByModel("CH_PTTIDEN", Convert.ToInt32(xnChannel.Attributes[LISTID].Value, NumberFormatInfo.InvariantInfo)))
                                        {
                                            XmlNode xnChRxOnly = xnChannel.SelectSingleNode("CH_RXONLY");
                                            if (xnChRxOnly.InnerText != "1")
                                            {
                                                xnChPttIden.Attributes["Applicable"].Value = "Enabled";
                                            }
                                        }

                                        XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnChPttIden, true);
                                        xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                    }
                                }
                            }
                        }
                        break;
                    //Update button assignment dependancies
                    case "RWS_SB1SHORT":
                    // A short-press change on one of the five buttons is paired with the same
                    // button's long-press field by the inner switch. Both nodes are fetched with
                    // the row's listId and listLetId.
                    case "RWS_SB2SHORT":
                    case "RWS_FB1SHORT":
                    case "RWS_FB2SHORT":
                    case "RWS_FB3SHORT":
                        {
                            string sShortField = "";
                            string sLongField = "";

                            // Each case maps the short field to itself and to its long partner,
                            // for example RWS_FB2SHORT to RWS_FB2LONG. Other names cannot reach
                            // this switch because the outer case labels filter them.
                            switch (fldName)
                            {
                                case "RWS_SB1SHORT":
                                    sShortField = "RWS_SB1SHORT";
                                    sLongField = "RWS_SB1LONG";
                                    break;
                                case "RWS_SB2SHORT":
                                    sShortField = "RWS_SB2SHORT";
                                    sLongField = "RWS_SB2LONG";
                                    break;
                                case "RWS_FB1SHORT":
                                    sShortField = "RWS_FB1SHORT";
                                    sLongField = "RWS_FB1LONG";
                                    break;
                                case "RWS_FB2SHORT":
                                    sShortField = "RWS_FB2SHORT";
                                    sLongField = "RWS_FB2LONG";
                                    break;
                                case "RWS_FB3SHORT":
                                    sShortField = "RWS_FB3SHORT";
                                    sLongField = "RWS_FB3LONG";
                                    break;
                            }

                            XmlNode xnShort = null;
                            XmlNode xnLong = null;
                            GetPtrToSpecificNode(sShortField, listId, listLetId, out xnShort);
                            GetPtrToSpecificNode(sLongField, listId, listLetId, out xnLong);
                            //if Monitor assigned to short press then unassign long press unless it is sticky monitor
                            if (fldValue.Equals("MONITOR"))
                            {
                                // A long press of STICKY_MONITOR is kept when short becomes
                                // MONITOR. This matches the long-press case, which sets short to
                                // MONITOR whenever long is made STICKY_MONITOR.
                                if (xnLong.InnerText != "STICKY_MONITOR")
                                {
                                    xnLong.InnerText = "UNASSIGNED";
                                    XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnLong, true);
                                    xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                }
                            }
                            else
                            {
                                // When the new value is not MONITOR but the short node still reads
                                // MONITOR, the long press is cleared too. This test reads the node
                                // GetPtrToSpecificNode returned, not fldValue.
                                if (xnShort.InnerText == "MONITOR")
                                {
                                    xnLong.InnerText = "UNASSIGNED";
                                    XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnLong, true);
                                    xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                }
                            }
                            //If battery level check then ensure long press is unassigned
                            if (fldValue.Equals("BATTERY_LEVEL_CHECK"))
                            {
                                // This runs after the monitor rules, so a new BATTERY_LEVEL_CHECK
                                // clears the long press even where the monitor rules kept it. The
                                // long node can thus be appended twice in one pass, with the later
                                // copy showing the final text.
                                xnLong.InnerText = "UNASSIGNED";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnLong, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else
                            {
                                if (xnShort.InnerText.Equals("BATTERY_LEVEL_CHECK"))
                                {
                                    xnLong.InnerText = "UNASSIGNED";
                                    XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnLong, true);
                                    xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                }
                            }

                        }
                        break;
                    case "RWS_SB1LONG":
                    case "RWS_SB2LONG":
                    case "RWS_FB1LONG":
                    case "RWS_FB2LONG":
                    case "RWS_FB3LONG":
                        {
                            // An UNASSIGNED long press needs no follow-up. The break leaves the
                            // outer switch and the loop moves on to the next row.
                            if (fldValue == "UNASSIGNED")
                            {
                                break;
                            }
                            string sShortField = "";
                            string sLongField = "";

                            switch (fldName)
                            {
                                case "RWS_SB1LONG":
                                    sShortField = "RWS_SB1SHORT";
                                    sLongField = "RWS_SB1LONG";
                                    break;
                                case "RWS_SB2LONG":
                                    sShortField = "RWS_SB2SHORT";
                                    sLongField = "RWS_SB2LONG";
                                    break;
                                case "RWS_FB1LONG":
                                    sShortField = "RWS_FB1SHORT";
                                    sLongField = "RWS_FB1LONG";
                                    break;
                                case "RWS_FB2LONG":
                                    sShortField = "RWS_FB2SHORT";
                                    sLongField = "RWS_FB2LONG";
                                    break;
                                case "RWS_FB3LONG":
                                    sShortField = "RWS_FB3SHORT";
                                    sLongField = "RWS_FB3LONG";
                                    break;
                            }

                            XmlNode xnShort = null;
                            XmlNode xnLong = null;
                            GetPtrToSpecificNode(sShortField, listId, listLetId, out xnShort);
                            GetPtrToSpecificNode(sLongField, listId, listLetId, out xnLong);
                            //if Sticky Monitor assigned to long press then assign short press to monitor
                            if (fldValue.Equals("STICKY_MONITOR"))
                            {
                                // Making short MONITOR here keeps the button consistent with the
                                // short-press rule, which leaves STICKY_MONITOR on the long side
                                // only when short is MONITOR.
                                xnShort.InnerText = "MONITOR";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnShort, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                            else
                            {
                                // For any other long value, short is cleared when the long node
                                // still reads STICKY_MONITOR, or reads UNASSIGNED while short is
                                // MONITOR. Both tests read node text, not fldValue. Example: long
                                // node STICKY_MONITOR, new value BATTERY_LEVEL_CHECK, short
                                // MONITOR gives short UNASSIGNED.
                                if (xnLong.InnerText == "STICKY_MONITOR" || (xnLong.InnerText == "UNASSIGNED" &&
                                     xnShort.InnerText == "MONITOR"))
                                {
                                    xnShort.InnerText = "UNASSIGNED";
                                    XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnShort, true);
                                    xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                                }
                            }
                            //if long press is changed out of battery check then ensure short press is unassigned
                            if (fldValue.Equals("UNASSIGNED") && xnLong.InnerText == "UNASSIGNED")
                            {
                                break;
                            }
                            // A short press still reading BATTERY_LEVEL_CHECK is cleared once the
                            // long press holds any assignment. After the example above, short
                            // already reads UNASSIGNED, so this step appends nothing more.
                            if (xnShort.InnerText.Equals("BATTERY_LEVEL_CHECK"))
                            {
                                xnShort.InnerText = "UNASSIGNED";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnShort, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                        }
                        break;
                    // Changing a list's DTMFC_SYSTEM sets the DTMF_ENABLE node of the previous
                    // system to Enabled or Disabled, depending on whether anything else still uses
                    // that system. It then disables the DTMF_ENABLE node of the new system.
                    case "DTMFC_SYSTEM":
                        {
                            // Get display type of the model
                            string dtmfModel;
                            bool blGetRetValue;
                            // When the MD_DISPLAYTYPE lookup succeeds and returns 1, the case ends
                            // without touching any DTMF_ENABLE node. If the lookup fails, the case
                            // goes ahead.
                            deviceInfoObj.GetMDFFdValue("MD_DISPLAYTYPE", out dtmfModel, out blGetRetValue);
                            if (blGetRetValue && dtmfModel == "1")
                            {
                                break;
                            }

                            //This denotes the numeric value of the DTMFC sys that we are working on. Stored in fldValue
                            int dtmfSys = int.Parse(fldValue, System.Globalization.NumberFormatInfo.InvariantInfo);

                            //Stays true while no other channel uses the previously selected sys
                            bool prevSysFree = true;

                            //Previously selected sys of this channel
                            int prevDtmfSys = 0;

                            //Parsed attribute of the listID of the PCII sys being checked
                            int dtmfListId = 0;

                            XmlNode xnPrevDtmfSys = null;
                            GetPtrToSpecificNode("DTMFC_SYSTEM", listId, -1, out xnPrevDtmfSys);
                            // The node for this listId is read as the previously selected system
                            // number, so its text must parse as an integer.
                            prevDtmfSys = int.Parse(xnPrevDtmfSys.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

                            //Check all PCII sys nodes that have not been updated
                            System.Xml.XmlNodeList gdNodes = guiData.DocumentElement.SelectNodes("//DTMFC_SYSTEM");
                            // A DTMFC_SYSTEM entry in guiData counts as a user only if this batch
                            // has no row for its ListID, since batch rows are about to change.
                            // Example: previous system 2 with an untouched list 4 also on 2 sets
                            // prevSysFree false. The XPath is built as a literal such as
                            // //DTMFC_SYSTEM[@ListID='4'].
                            for (int i = 0; i < gdNodes.Count; i++)
                            {
                                dtmfSys = int.Parse(gdNodes[i].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                                dtmfListId = int.Parse(gdNodes[i].Attributes[LISTID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);
                                XmlNode chNode = xdUpdatedNodes.SelectSingleNode("//DTMFC_SYSTEM[@ListID='" + dtmfListId + "']");
                                if (chNode == null && prevDtmfSys == dtmfSys)
                                {
                                    prevSysFree = false;
                                    break;
                                }
                            }

                            //Check the rx signal systems of all channels
                            if (prevSysFree)
                            {
                                System.Xml.XmlNodeList rxCheckNodes = guiData.DocumentElement.SelectNodes("//CH_RXSIGSYS");
                                for (int i = 0; i < rxCheckNodes.Count; i++)
                                {
                                    if ("NONE" != rxCheckNodes[i].InnerText)
                                    {
                                        // Values other than NONE have the form prefix_number: the
                                        // text before the first underscore is the prefix, and the
                                        // rest must parse as an integer. Example: DTMF_2 gives
                                        // prefix DTMF and number 2, which keeps previous system 2
                                        // in use. A value without an underscore makes IndexOf
                                        // return -1, and Substring then throws.
                                        int indexOfSelector = rxCheckNodes[i].InnerText.IndexOf("_");
                                        string rxSigSys = rxCheckNodes[i].InnerText.Substring(0, indexOfSelector);
                                        dtmfSys = int.Parse(rxCheckNodes[i].InnerText.Substring(indexOfSelector + 1), System.Globalization.NumberFormatInfo.InvariantInfo);
                                        if (rxSigSys == "DTMF" && prevDtmfSys == dtmfSys)
                                        {
                                            prevSysFree = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            //Check the tx signal systems of all channels
                            if (prevSysFree)
                            {
                                // Transmit values are checked the same way. Unlike the
                                // DTMFC_SYSTEM loop, neither signalling loop skips channels that
                                // already have rows in this batch.
                                System.Xml.XmlNodeList txCheckNodes = guiData.DocumentElement.SelectNodes("//CH_TXSIGSYS");
                                for (int i = 0; i < txCheckNodes.Count; i++)
                                {
                                    if ("NONE" != txCheckNodes[i].InnerText)
                                    {
                                        int indexOfSelector = txCheckNodes[i].InnerText.IndexOf("_");
                                        string txSigSys = txCheckNodes[i].InnerText.Substring(0, indexOfSelector);
                                        dtmfSys = int.Parse(txCheckNodes[i].InnerText.Substring(indexOfSelector + 1), System.Globalization.NumberFormatInfo.InvariantInfo);
                                        if (txSigSys == "DTMF" && prevDtmfSys == dtmfSys)
                                        {
                                            prevSysFree = false;
                                            break;
                                        }
                                    }
                                }
                            }

                            // DTMF_ENABLE is indexed directly by system number, so previous system
                            // 2 maps to the node at list 2. It becomes Enabled only when all three
                            // checks left prevSysFree true.
                            XmlNode xnDtmfEnable = null;
                            GetPtrToSpecificNode("DTMF_ENABLE", prevDtmfSys, -1, out xnDtmfEnable);
                            if (prevSysFree)
                            {
                                xnDtmfEnable.Attributes["Applicable"].Value = "Enabled";
                            }
                            else
                            {
                                xnDtmfEnable.Attributes["Applicable"].Value = "Disabled";
                            }

                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnDtmfEnable, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            //The newly selected sys can not be enabled
                            int intParsedVal = int.Parse(fldValue, System.Globalization.NumberFormatInfo.InvariantInfo);
                            // The new value is parsed again and its DTMF_ENABLE node is disabled.
                            // If the previous and new numbers are equal, the same node is appended
                            // twice and the later copy reads Disabled.
                            GetPtrToSpecificNode("DTMF_ENABLE", intParsedVal, -1, out xnDtmfEnable);
                            xnDtmfEnable.Attributes["Applicable"].Value = "Disabled";
                            xmlImported = xdUpdatedNodes.ImportNode(xnDtmfEnable, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            break;
                        }
                    // A receive signalling change first sets the old system's enable node by
                    // usage, then reserves the new system. It also adjusts CH_SIGSQUELCH and
                    // CH_PLREQFORDATA and recomputes talkaround.
                    case "CH_RXSIGSYS":
                        {
                            // Pre-check values for update
                            string inpVal = fldValue, chCheckedSigSys = string.Empty;
                            int chNumSplit = 0, sysNumVal = 0, indexOfSelector = 0;
                            bool enableDpd = true;

                            // Get the present channel signalling system
                            XmlNode xnChCheck = null;
                            // The node for this listId, fetched with sub-index -1, is taken as the
                            // channel's present system. If it reads NONE, the whole old-system
                            // step is skipped.
                            GetPtrToSpecificNode("CH_RXSIGSYS", listId, -1, out xnChCheck);
                            string chCheck = xnChCheck.InnerText;

                            if ("NONE" != chCheck)
                            {
                                indexOfSelector = chCheck.IndexOf("_");
                                chCheckedSigSys = chCheck.Substring(0, indexOfSelector);
                                chNumSplit = int.Parse(chCheck.Substring(indexOfSelector + 1), System.Globalization.NumberFormatInfo.InvariantInfo);

                                //Check to see if the system is in use by PCII
                                if ("DTMF" == chCheckedSigSys)
                                {
                                    string dtmfModel;
                                    bool blGetRetValue;
                                    deviceInfoObj.GetMDFFdValue("MD_DISPLAYTYPE", out dtmfModel, out blGetRetValue);

                                    // The DTMFC_SYSTEM clash test runs only when the display type
                                    // lookup succeeds and returns 0. Otherwise a DTMF system goes
                                    // straight to the channel checks.
                                    if (blGetRetValue && dtmfModel == "0")
                                    {
                                        System.Xml.XmlNodeList gdNodes = guiData.DocumentElement.SelectNodes("//DTMFC_SYSTEM");
                                        for (int i = 0; i < gdNodes.Count; i++)
                                        {
                                            sysNumVal = int.Parse(gdNodes[i].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                                            if (chNumSplit == sysNumVal)
                                            {
                                                enableDpd = false;
                                                break;
                                            }
                                        }
                                    }
                                }

                                //Check to see if another channel not yet updated uses the system on the rx side
                                if (enableDpd)
                                {
                                    // On the receive side, a channel counts only if it has no
                                    // CH_RXSIGSYS row in this batch and its text matches the old
                                    // value exactly; for example, MDCC_1 matches only MDCC_1.
                                    System.Xml.XmlNodeList rxNodes = guiData.DocumentElement.SelectNodes("//CH_RXSIGSYS");
                                    for (int i = 0; i < rxNodes.Count; i++)
                                    {
                                        int rxListId = int.Parse(rxNodes[i].Attributes[LISTID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);
                                        XmlNode chNode = xdUpdatedNodes.SelectSingleNode("//CH_RXSIGSYS[@ListID='" + rxListId + "']");
                                        if (chNode == null && chCheck == rxNodes[i].InnerText)
                                        {
                                            enableDpd = false;
                                            break;
                                        }
                                    }
                                }

                                //Check to see if any channel uses the system on the tx side
                                if (enableDpd)
                                {
                                    // The transmit side is compared for every channel, including
                                    // ones in this batch. Any tx use of the same prefix and number
                                    // keeps the old system disabled.
                                    System.Xml.XmlNodeList txNodes = guiData.DocumentElement.SelectNodes("//CH_TXSIGSYS");
                                    for (int i = 0; i < txNodes.Count; i++)
                                    {
                                        if (chCheck == txNodes[i].InnerText)
                                        {
                                            enableDpd = false;
                                            break;
                                        }
                                    }
                                }

                                // Enable or disable the previous system
                                switch (chCheckedSigSys)
                                {
                                    // The prefix picks the enable node family, each indexed by the
                                    // number after the underscore: DTMF maps to DTMF_ENABLE, MDCC
                                    // to MDC_ENABLE and QCII to QCII_ENABLE. Any other prefix
                                    // leaves every enable node alone. xnChCheck is reused to hold
                                    // that enable node.
                                    case "DTMF":
                                        {
                                            GetPtrToSpecificNode("DTMF_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                    case "MDCC":
                                        {
                                            GetPtrToSpecificNode("MDC_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                    case "QCII":
                                        {
                                            GetPtrToSpecificNode("QCII_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                }
                            }

                            // Finish Pre-check and update
                            XmlNode xnPCIISys = null;
                            XmlNode xnSqSysSelected = null;
                            XmlNode xnSqSysSelectedDpd = null;
                            XmlNode xnSqTypeSelected = null;

                            // These three nodes belong to the edited channel and sub-index.
                            // CH_RXSQUELCHTYPE is only read, to decide CH_PLREQFORDATA, and is not
                            // appended.
                            GetPtrToSpecificNode("CH_SIGSQUELCH", listId, listLetId, out xnSqSysSelected);
                            GetPtrToSpecificNode("CH_PLREQFORDATA", listId, listLetId, out xnSqSysSelectedDpd);
                            GetPtrToSpecificNode("CH_RXSQUELCHTYPE", listId, listLetId, out xnSqTypeSelected);

                            //Set appropriate available/not-available value
                            if (inpVal == "NONE")
                            {
                                // With no receive system, no enable node is reserved. Both squelch
                                // nodes are appended in their disabled state.
                                xnSqSysSelected.Attributes["Applicable"].Value = "Disabled";
                                xnSqSysSelected.InnerText = "OR"; //Deafult should be OR, but no where is this mention explicitly.

                                //Update node select
                                XmlNode xmlImportedNode = xdUpdatedNodes.ImportNode(xnSqSysSelected, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedNode);

                                //sq_plreq node should be enabled only if sq_sys is present
                                xnSqSysSelectedDpd.Attributes["Applicable"].Value = "Disabled";

                                //Update node attribute
                                XmlNode xmlImportedNodeForNoSqType = xdUpdatedNodes.ImportNode(xnSqSysSelectedDpd, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedNodeForNoSqType);
                            }
                            else
                            {

                                //ensure sq_sys is always enabled for updates on both sides
                                xnSqSysSelected.Attributes["Applicable"].Value = "Enabled";

                                //Update node select
                                XmlNode xmlImportedNode = xdUpdatedNodes.ImportNode(xnSqSysSelected, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedNode);

                                if (xnSqTypeSelected.InnerText == "CSQ")
                                {
                                    //If CSQ then disable sq_plreq
                                    xnSqSysSelectedDpd.Attributes["Applicable"].Value = "Disabled";
                                }
                                else
                                {
                                    //If no CSQ then enable sq_plreq
                                    xnSqSysSelectedDpd.Attributes["Applicable"].Value = "Enabled";
                                }

                                XmlNode xmlImportedNodeForSqType = xdUpdatedNodes.ImportNode(xnSqSysSelectedDpd, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedNodeForSqType);

                                // The new value is split like the old one; for example, QCII_4
                                // disables QCII_ENABLE at list 4. chCheckedSigSys and chNumSplit
                                // are overwritten, so the old system's parts are not available
                                // after this point.
                                indexOfSelector = inpVal.IndexOf("_");
                                chCheckedSigSys = inpVal.Substring(0, indexOfSelector);

                                // Get number value after the selector
                                chNumSplit = int.Parse(inpVal.Substring(indexOfSelector + 1), NumberFormatInfo.InvariantInfo);

                                // The newly selected system can not be used elsewhere
                                switch (chCheckedSigSys)
                                {
                                    case "DTMF":
                                        {
                                            GetPtrToSpecificNode("DTMF_ENABLE", chNumSplit, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                    case "MDCC":
                                        {
                                            GetPtrToSpecificNode("MDC_ENABLE", chNumSplit, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                    case "QCII":
                                        {
                                            GetPtrToSpecificNode("QCII_ENABLE", chNumSplit, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                }
                            }


                            XmlNode xnTaField = null;
                            XmlNode xnTaEnField = null;
                            XmlNode xnTaRxOfld = null;
                            // Talkaround has three outcomes. Receive-only forces CH_TA off and
                            // CH_TALKACTEN to 0. Otherwise CheckTalkaround either enables CH_TA,
                            // unless the model vetoes it, with CH_TALKACTEN 0, or disables it with
                            // CH_TALKACTEN 1. Both nodes are appended in every outcome.
                            GetPtrToSpecificNode("CH_TA", listId, listLetId, out xnTaField);
                            GetPtrToSpecificNode("CH_TALKACTEN", listId, listLetId, out xnTaEnField);
                            GetPtrToSpecificNode("CH_RXONLY", listId, -1, out xnTaRxOfld);
                            if (xnTaRxOfld.InnerText.Equals("1"))
                            {
                                //Talkaround override code, disable TalkArndCh even though its possible, since RXonly mode is on
                                xnTaField.InnerText = "0";
                                xnTaField.Attributes["Applicable"].Value = "Disabled";
                                xnTaEnField.InnerText = "0";
                            }
                            else if (CheckTalkaround(fldName, fldValue, listId))
                            {

                                if (!DisabledByModel("CH_TA", listId))
                                    xnTaField.Attributes["Applicable"].Value = "Enabled";
                                xnTaEnField.InnerText = "0";

                            }
                            else
                            {
                                //Disable talkaround capability
                                xnTaField.InnerText = "0";
                                xnTaField.Attributes["Applicable"].Value = "Disabled";
                                xnTaEnField.InnerText = "1";
                            }
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnTaField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnTaEnField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;

                    // Note: code is similar to above CH_RXSIGSYS (rx sys), with the rx and tx checks of the previous system swapped
                    case "CH_TXSIGSYS":
                        {
                            // newSigSys is assigned only when the new value is not NONE. For NONE
                            // it therefore matches neither MDCC nor DTMF in the PTT ID rule below.
                            string inpVal = fldValue, chCheckedSigSys = string.Empty, newSigSys = string.Empty;
                            int chNumSplit = 0, sysNumVal = 0, indexOfSelector = 0;
                            bool enableDpd = true;

                            XmlNode xnChCheck = null;
                            GetPtrToSpecificNode("CH_TXSIGSYS", listId, -1, out xnChCheck);
                            string chCheck = xnChCheck.InnerText;

                            if ("NONE" != chCheck)
                            {
                                indexOfSelector = chCheck.IndexOf("_");
                                chCheckedSigSys = chCheck.Substring(0, indexOfSelector);
                                chNumSplit = int.Parse(chCheck.Substring(indexOfSelector + 1), System.Globalization.NumberFormatInfo.InvariantInfo);

                                //Check to see if the system is in use by PCII
                                if ("DTMF" == chCheckedSigSys)
                                {
                                    string dtmfModel;
                                    bool blGetRetValue;
                                    deviceInfoObj.GetMDFFdValue("MD_DISPLAYTYPE", out dtmfModel, out blGetRetValue);

                                    if (blGetRetValue && dtmfModel == "0")
                                    {
                                        System.Xml.XmlNodeList gdNodes = guiData.DocumentElement.SelectNodes("//DTMFC_SYSTEM");
                                        for (int i = 0; i < gdNodes.Count; i++)
                                        {
                                            sysNumVal = int.Parse(gdNodes[i].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
                                            if (chNumSplit == sysNumVal)
                                            {
                                                enableDpd = false;
                                                break;
                                            }
                                        }
                                    }
                                }

                                //Check to see if any channel uses the system on the rx side
                                if (enableDpd)
                                {
                                    // Use on the receive side by any channel, whether in this
                                    // batch or not, keeps the old transmit system disabled.
                                    System.Xml.XmlNodeList rxNodes = guiData.DocumentElement.SelectNodes("//CH_RXSIGSYS");
                                    for (int i = 0; i < rxNodes.Count; i++)
                                    {
                                        if (chCheck == rxNodes[i].InnerText)
                                        {
                                            enableDpd = false;
                                            break;
                                        }
                                    }
                                }

                                //Check to see if another channel not yet updated uses the system on the tx side
                                if (enableDpd)
                                {
                                    // On the transmit side, only channels without a CH_TXSIGSYS
                                    // row in this batch count, and the text must match exactly.
                                    System.Xml.XmlNodeList txNodes = guiData.DocumentElement.SelectNodes("//CH_TXSIGSYS");
                                    for (int i = 0; i < txNodes.Count; i++)
                                    {
                                        int txListId = int.Parse(txNodes[i].Attributes[LISTID].Value, System.Globalization.NumberFormatInfo.InvariantInfo);
                                        XmlNode chNode = xdUpdatedNodes.SelectSingleNode("//CH_TXSIGSYS[@ListID='" + txListId + "']");
                                        if (chNode == null && chCheck == txNodes[i].InnerText)
                                        {
                                            enableDpd = false;
                                            break;
                                        }
                                    }
                                }

                                // Enable or disable the previous system
                                switch (chCheckedSigSys)
                                {
                                    case "DTMF":
                                        {
                                            GetPtrToSpecificNode("DTMF_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                    case "MDCC":
                                        {
                                            GetPtrToSpecificNode("MDC_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                    case "QCII":
                                        {
                                            GetPtrToSpecificNode("QCII_ENABLE", chNumSplit, -1, out xnChCheck);
                                            xnChCheck.Attributes["Applicable"].Value = enableDpd ? "Enabled" : "Disabled";
                                            XmlNode xmlImportedEnable = xdUpdatedNodes.ImportNode(xnChCheck, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImportedEnable);
                                            break;
                                        }
                                }
                            }

                            // Finish Pre-check and update
                            XmlNode xnPCIISys = null;

                            // A value other than NONE reserves its enable node by disabling it.
                            // The squelch nodes handled in the receive case are not touched for
                            // transmit.
                            if (inpVal != "NONE")
                            {
                                indexOfSelector = inpVal.IndexOf("_");
                                // The prefix goes to newSigSys, and sysNumVal, used earlier for
                                // the DTMFC_SYSTEM comparison, now takes the new number; for
                                // example, DTMF_3 gives 3.
                                newSigSys = inpVal.Substring(0, indexOfSelector);

                                // Get number value after the selector
                                sysNumVal = int.Parse(inpVal.Substring(indexOfSelector + 1), NumberFormatInfo.InvariantInfo);

                                // The newly selected system can not be used elsewhere
                                switch (newSigSys)
                                {
                                    case "DTMF":
                                        {
                                            GetPtrToSpecificNode("DTMF_ENABLE", sysNumVal, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                    case "MDCC":
                                        {
                                            GetPtrToSpecificNode("MDC_ENABLE", sysNumVal, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                    case "QCII":
                                        {
                                            GetPtrToSpecificNode("QCII_ENABLE", sysNumVal, -1, out xnPCIISys);
                                            xnPCIISys.Attributes["Applicable"].Value = "Disabled";
                                            XmlNode xmlImported3 = xdUpdatedNodes.ImportNode(xnPCIISys, true);
                                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported3);
                                            break;
                                        }
                                }
                            }

                            XmlNode xnPttId = null;


                            // CH_PTTIDEN is fetched with sub-index -1. It is applicable only for
                            // MDCC or DTMF systems, and any other system or NONE disables it and
                            // clears its text to 0.
                            GetPtrToSpecificNode("CH_PTTIDEN", listId, -1, out xnPttId);

                            if (newSigSys == "MDCC" || newSigSys == "DTMF")
                            {
                                xnPttId.Attributes["Applicable"].Value = "Enabled";
                            }
                            else
                            {
                                xnPttId.Attributes["Applicable"].Value = "Disabled";
                                xnPttId.InnerText = "0";
                            }

                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnPttId, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            XmlNode xnTaField = null;
                            XmlNode xnTaEnField = null;
                            XmlNode xnTaRxOfld = null;
                            // The same three-outcome talkaround rule as the receive case applies,
                            // with CheckTalkaround given the transmit field name and value.
                            GetPtrToSpecificNode("CH_TA", listId, listLetId, out xnTaField);
                            GetPtrToSpecificNode("CH_TALKACTEN", listId, listLetId, out xnTaEnField);
                            GetPtrToSpecificNode("CH_RXONLY", listId, -1, out xnTaRxOfld);
                            if (xnTaRxOfld.InnerText.Equals("1"))
                            {
                                //Talkaround override code, disable TalkArndCh even though its possible, since RXonly mode is on
                                xnTaField.InnerText = "0";
                                xnTaField.Attributes["Applicable"].Value = "Disabled";
                                xnTaEnField.InnerText = "0";
                            }
                            else if (CheckTalkaround(fldName, fldValue, listId))
                            {

                                if (!DisabledByModel("CH_TA", listId))
                                    xnTaField.Attributes["Applicable"].Value = "Enabled";
                                xnTaEnField.InnerText = "0";

                            }
                            else
                            {
                                //Disable talkaround capability
                                xnTaField.InnerText = "0";
                                xnTaField.Attributes["Applicable"].Value = "Disabled";
                                xnTaEnField.InnerText = "1";
                            }
                            xmlImported = xdUpdatedNodes.ImportNode(xnTaField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnTaEnField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    // Changing a channel's phone system sets the previous system's PHONE_ENABLE by
                    // usage and disables the new one's. PHONE_ENABLE lists are indexed one lower
                    // than the phone number, so system 3 maps to list 2.
                    case "CH_PHONESYS":
                        {
                            // Pre-check values for update
                            string inpVal = fldValue;
                            bool enableDpd = true;

                            //This denotes the numeric value of the PHONE SYS that we are working on. Stored in fldValue
                            int phoneSys = int.Parse(inpVal, System.Globalization.NumberFormatInfo.InvariantInfo);

                            //Get the phone node
                            XmlNode xnPhoneSys = null;
                            // The node for this listId holds the prior phone system number. It
                            // must parse as an integer, or the case throws before changing
                            // anything.
                            GetPtrToSpecificNode("CH_PHONESYS", listId, -1, out xnPhoneSys);

                            //Get the previously selected phone sys
                            int prevPhoneSys = int.Parse(xnPhoneSys.InnerText, NumberFormatInfo.InvariantInfo);

                            // A prior value of 0 or below skips the guiData scan, and no
                            // PHONE_ENABLE node is set for it.
                            if (prevPhoneSys > 0)
                            {

                                //Get node list from the current XML document, of all PhoneSys values
                                System.Xml.XmlNodeList gdNodesAll = guiData.DocumentElement.SelectNodes("//CH_PHONESYS");

                                //Loop for the size of the node list
                                for (int i = 0; i < gdNodesAll.Count; i++)
                                {

                                    //Get the phonesys value
                                    phoneSys = int.Parse(gdNodesAll[i].InnerText, NumberFormatInfo.InvariantInfo);

                                    //Channels not yet updated that still use the previous phone sys keep it in use
                                    int listIdFromGdNode = int.Parse(gdNodesAll[i].Attributes[LISTID].Value, NumberFormatInfo.InvariantInfo);
                                    // An untouched channel still on the prior system keeps its
                                    // PHONE_ENABLE disabled, while channels with a row in this
                                    // batch are ignored. Example: prior system 2 used by untouched
                                    // list 5 disables PHONE_ENABLE at list 1.
                                    if (xdUpdatedNodes.SelectSingleNode("//CH_PHONESYS[@ListID='" + listIdFromGdNode + "']") == null && (prevPhoneSys == phoneSys))
                                    {
                                        enableDpd = false;
                                        break;
                                    }
                                }
                                XmlNode xnPhoneEnable = null;
                                GetPtrToSpecificNode("PHONE_ENABLE", prevPhoneSys - 1, -1, out xnPhoneEnable);
                                if (enableDpd)
                                {
                                    xnPhoneEnable.Attributes["Applicable"].Value = "Enabled";
                                }
                                else
                                {
                                    xnPhoneEnable.Attributes["Applicable"].Value = "Disabled";
                                }

                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnPhoneEnable, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }


                            //Update the user selected data
                            phoneSys = int.Parse(inpVal, System.Globalization.NumberFormatInfo.InvariantInfo);
                            // A new value above 0 disables its PHONE_ENABLE. If it equals the
                            // prior value, the same node is appended twice and the later copy
                            // reads Disabled.
                            if (phoneSys > 0)
                            {
                                XmlNode xnPHNENable = null;
                                GetPtrToSpecificNode("PHONE_ENABLE", phoneSys - 1, -1, out xnPHNENable);
                                xnPHNENable.Attributes["Applicable"].Value = "Disabled";
                                XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnPHNENable, true);
                                xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                            }
                        }
                        break;
                    //Keep the QCII tone codes in step with the selected frequencies
                    case "QCII_AFREQ":
                        {
                            string conVal = String.Empty;
                            bool defRange = false;
                            try
                            {
                                // fldRangeObj converts the frequency into the code choice for
                                // QCII_ACODE. Only the CP_VALUE_NOT_FOUND error is tolerated, and
                                // any other CCustomException is rethrown. After a tolerated miss,
                                // conVal holds whatever it had when the call ended, and that is
                                // still written.
                                fldRangeObj.CvtCPToGUIChoice("QCII_ACODE", fldValue, ref defRange, out conVal);
                            }
                            catch (CCustomException cef)
                            {
                                if (cef.ErrorID != (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND) { throw cef; }
                            }

                            XmlNode xmlNodeFreq = null;
                            // xmlNodeFreq holds QCII_ACODE here, the code node of the same channel
                            // and sub-index, which receives the converted value.
                            GetPtrToSpecificNode("QCII_ACODE", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    // The B, C and D frequencies repeat the same tolerant conversion into
                    // QCII_BCODE, QCII_CCODE and QCII_DCODE.
                    case "QCII_BFREQ":
                        {
                            string conVal = String.Empty;
                            bool defRange = false;
                            try
                            {
                                fldRangeObj.CvtCPToGUIChoice("QCII_BCODE", fldValue, ref defRange, out conVal);
                            }
                            catch (CCustomException cef)
                            {
                                if (cef.ErrorID != (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND) { throw cef; }
                            }

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_BCODE", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_CFREQ":
                        {
                            string conVal = String.Empty;
                            bool defRange = false;
                            try
                            {
                                fldRangeObj.CvtCPToGUIChoice("QCII_CCODE", fldValue, ref defRange, out conVal);
                            }
                            catch (CCustomException cef)
                            {
                                if (cef.ErrorID != (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND) { throw cef; }
                            }

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_CCODE", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_DFREQ":
                        {
                            string conVal = String.Empty;
                            bool defRange = false;
                            try
                            {
                                fldRangeObj.CvtCPToGUIChoice("QCII_DCODE", fldValue, ref defRange, out conVal);
                            }
                            catch (CCustomException cef)
                            {
                                if (cef.ErrorID != (uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND) { throw cef; }
                            }

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_DCODE", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    //Keep the QCII frequencies in step with the selected tone codes
                    case "QCII_ACODE":
                        {
                            string conVal = String.Empty;
                            // The reverse mapping turns the chosen code into its frequency with
                            // CvtGUIChoiceToCP. Nothing is caught here, so any exception from the
                            // conversion ends the call.
                            fldRangeObj.CvtGUIChoiceToCP(fldName, fldValue, out conVal);

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_AFREQ", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    // The B, C and D codes fill QCII_BFREQ, QCII_CFREQ and QCII_DFREQ the same
                    // way, each with its own field name passed to the converter.
                    case "QCII_BCODE":
                        {
                            string conVal = String.Empty;
                            fldRangeObj.CvtGUIChoiceToCP(fldName, fldValue, out conVal);

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_BFREQ", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_CCODE":
                        {
                            string conVal = String.Empty;
                            fldRangeObj.CvtGUIChoiceToCP(fldName, fldValue, out conVal);

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_CFREQ", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_DCODE":
                        {
                            string conVal = String.Empty;
                            fldRangeObj.CvtGUIChoiceToCP(fldName, fldValue, out conVal);

                            XmlNode xmlNodeFreq = null;
                            GetPtrToSpecificNode("QCII_DFREQ", listId, listLetId, out xmlNodeFreq);
                            xmlNodeFreq.InnerText = conVal;
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xmlNodeFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;

                    //Disable the MDC ptt sidetone when no ptt id or only a post ptt id is sent
                    case "MDC_PTTIDTYPE":
                        {
                            XmlNode xnMDCSidetone = null;
                            GetPtrToSpecificNode("MDC_PTTSIDETONE", listId, listLetId, out xnMDCSidetone);
                            // Only the exact values NONE and POST disable MDC_PTTSIDETONE, and any
                            // other type enables it. The copy is appended in both cases.
                            if ((fldValue == "NONE") || (fldValue == "POST"))
                            {
                                xnMDCSidetone.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnMDCSidetone.Attributes["Applicable"].Value = "Enabled";
                            }
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnMDCSidetone, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;

                    //Update values: if the mdc_dos automute value changes from 0, enable automute type and auto mute delay, and vice versa.
                    case "MDC_DOS_AUTOMUTE":
                        {
                            XmlNode xnMDCAutomuteType = null;
                            XmlNode xnMDCAutomute = null;
                            GetPtrToSpecificNode("MDC_DOSCRITYPE", listId, listLetId, out xnMDCAutomuteType);
                            GetPtrToSpecificNode("MDC_DOS_COAST", listId, listLetId, out xnMDCAutomute);

                            // MDC_DOSCRITYPE and MDC_DOS_COAST change together. Only the exact
                            // text 0 disables them, so any other text enables both.
                            if (fldValue.Equals("0"))
                            {
                                xnMDCAutomuteType.Attributes["Applicable"].Value = "Disabled";
                                xnMDCAutomute.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnMDCAutomuteType.Attributes["Applicable"].Value = "Enabled";
                                xnMDCAutomute.Attributes["Applicable"].Value = "Enabled";
                            }

                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnMDCAutomuteType, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnMDCAutomute, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;

                    // DTMF_PTTSIDETONE follows the same NONE-or-POST rule as the MDC sidetone
                    // above.
                    case "DTMF_PTTIDTYPE":
                        {
                            XmlNode xnDTMFSidetone = null;
                            GetPtrToSpecificNode("DTMF_PTTSIDETONE", listId, listLetId, out xnDTMFSidetone);
                            if ((fldValue == "NONE") || (fldValue == "POST"))
                            {
                                xnDTMFSidetone.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnDTMFSidetone.Attributes["Applicable"].Value = "Enabled";
                            }
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnDTMFSidetone, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "DTMF_CALLTYPE":
                        {
                            XmlNode xnDTMFCalledField = null, xnDTMFatResetField = null, xnDTMFarrTypeField = null, xnDTMFIndAckEnField = null;
                            GetPtrToSpecificNode("DTMF_CALLLED", listId, listLetId, out xnDTMFCalledField);
                            GetPtrToSpecificNode("DTMF_ATAUTORESET", listId, listLetId, out xnDTMFatResetField);
                            GetPtrToSpecificNode("DTMF_ARTTYPE", listId, listLetId, out xnDTMFarrTypeField);
                            GetPtrToSpecificNode("DTMF_INDIVACKEN", listId, listLetId, out xnDTMFIndAckEnField);

                            // For any type other than NONE, all four call fields start out
                            // enabled. SELECTIVE_CALL then disables DTMF_ATAUTORESET and
                            // DTMF_INDIVACKEN, and CALLALERT disables DTMF_ARTTYPE. Other types
                            // keep all four enabled. All four copies are appended in every case.
                            if (fldValue == "NONE")
                            {
                                xnDTMFCalledField.Attributes["Applicable"].Value = "Disabled";
                                xnDTMFatResetField.Attributes["Applicable"].Value = "Disabled";
                                xnDTMFarrTypeField.Attributes["Applicable"].Value = "Disabled";
                                xnDTMFIndAckEnField.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnDTMFCalledField.Attributes["Applicable"].Value = "Enabled";
                                xnDTMFatResetField.Attributes["Applicable"].Value = "Enabled";
                                xnDTMFarrTypeField.Attributes["Applicable"].Value = "Enabled";
                                xnDTMFIndAckEnField.Attributes["Applicable"].Value = "Enabled";

                                if (fldValue == "SELECTIVE_CALL")
                                {
                                    xnDTMFatResetField.Attributes["Applicable"].Value = "Disabled";
                                    xnDTMFIndAckEnField.Attributes["Applicable"].Value = "Disabled";
                                }
                                else if (fldValue == "CALLALERT")
                                {
                                    xnDTMFarrTypeField.Attributes["Applicable"].Value = "Disabled";
                                }
                            }

                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnDTMFCalledField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnDTMFatResetField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnDTMFarrTypeField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnDTMFIndAckEnField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_CALLTYPE":
                        {
                            XmlNode xnQCIICalledField = null, xnQCIIatResetField = null, xnQCIIarrTypeField = null, xnQCIIStarCmdFormType = null,
                                    xnQCIICallAFreq = null, xnQCIICallBFreq = null, xnQCIICallCFreq = null, xnQCIICallDFreq = null,
                                    xnQCIICallACode = null, xnQCIICallBCode = null, xnQCIICallCCode = null, xnQCIICallDCode = null;

                            //get all channel child node reference
                            GetPtrToSpecificNode("QCII_CALLLED", listId, listLetId, out xnQCIICalledField);
                            GetPtrToSpecificNode("QCII_ATAUTORESET", listId, listLetId, out xnQCIIatResetField);
                            GetPtrToSpecificNode("QCII_ARTTYPE", listId, listLetId, out xnQCIIarrTypeField);
                            GetPtrToSpecificNode("QCII_CALLFORMAT", listId, listLetId, out xnQCIIStarCmdFormType);
                            GetPtrToSpecificNode("QCII_AFREQ", listId, listLetId, out xnQCIICallAFreq);
                            GetPtrToSpecificNode("QCII_BFREQ", listId, listLetId, out xnQCIICallBFreq);
                            GetPtrToSpecificNode("QCII_CFREQ", listId, listLetId, out xnQCIICallCFreq);
                            GetPtrToSpecificNode("QCII_DFREQ", listId, listLetId, out xnQCIICallDFreq);
                            GetPtrToSpecificNode("QCII_ACODE", listId, listLetId, out xnQCIICallACode);
                            GetPtrToSpecificNode("QCII_BCODE", listId, listLetId, out xnQCIICallBCode);
                            GetPtrToSpecificNode("QCII_CCODE", listId, listLetId, out xnQCIICallCCode);
                            GetPtrToSpecificNode("QCII_DCODE", listId, listLetId, out xnQCIICallDCode);

                            // NONE disables all twelve QCII nodes. Any other type enables them and
                            // then narrows them by call type and by the current QCII_CALLFORMAT
                            // text.
                            if (fldValue == "NONE")
                            {
                                xnQCIICalledField.Attributes["Applicable"].Value = "Disabled";
                                xnQCIIatResetField.Attributes["Applicable"].Value = "Disabled";
                                xnQCIIarrTypeField.Attributes["Applicable"].Value = "Disabled";
                                xnQCIIStarCmdFormType.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallAFreq.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallBFreq.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallCFreq.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallDFreq.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallACode.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallBCode.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallCCode.Attributes["Applicable"].Value = "Disabled";
                                xnQCIICallDCode.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnQCIICalledField.Attributes["Applicable"].Value = "Enabled";
                                xnQCIIatResetField.Attributes["Applicable"].Value = "Enabled";
                                xnQCIIarrTypeField.Attributes["Applicable"].Value = "Enabled";
                                xnQCIIStarCmdFormType.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallAFreq.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallBFreq.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallCFreq.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallDFreq.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallACode.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallBCode.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallCCode.Attributes["Applicable"].Value = "Enabled";
                                xnQCIICallDCode.Attributes["Applicable"].Value = "Enabled";

                                // SELECTIVE_CALL disables only QCII_ATAUTORESET here, and
                                // CALLALERT only QCII_ARTTYPE.
                                if (fldValue == "SELECTIVE_CALL")
                                {
                                    xnQCIIatResetField.Attributes["Applicable"].Value = "Disabled";
                                }
                                else if (fldValue == "CALLALERT")
                                {
                                    xnQCIIarrTypeField.Attributes["Applicable"].Value = "Disabled";
                                }

                                // The format narrows the tone slots. A2B and ABLB fail both tests
                                // and lose C and D. ABCD and ABADCD keep all four. Any other
                                // format keeps C but loses D.
                                if (xnQCIIStarCmdFormType.InnerText == "A2B" || xnQCIIStarCmdFormType.InnerText == "ABLB")
                                {
                                    xnQCIICallCFreq.Attributes["Applicable"].Value = "Disabled";
                                    xnQCIICallCCode.Attributes["Applicable"].Value = "Disabled";
                                }
                                if (xnQCIIStarCmdFormType.InnerText != "ABADCD" && xnQCIIStarCmdFormType.InnerText != "ABCD")
                                {
                                    xnQCIICallDFreq.Attributes["Applicable"].Value = "Disabled";
                                    xnQCIICallDCode.Attributes["Applicable"].Value = "Disabled";
                                }
                            }
                            //update xml nodes
                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xnQCIICalledField, true);
                            // All twelve nodes are appended whether or not their state changed,
                            // including QCII_CALLFORMAT, whose attribute was set above.
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIIatResetField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIIarrTypeField, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIIStarCmdFormType, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallAFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallBFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallCFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallDFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallACode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallBCode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallCCode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xnQCIICallDCode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "QCII_CALLFORMAT":
                        {
                            XmlNode xqCIICallCFreq = null, xqCIICallDFreq = null, xqCIICallCCode = null, xqCIICallDCode = null;

                            //get all channel child node reference
                            GetPtrToSpecificNode("QCII_CFREQ", listId, listLetId, out xqCIICallCFreq);
                            GetPtrToSpecificNode("QCII_DFREQ", listId, listLetId, out xqCIICallDFreq);
                            GetPtrToSpecificNode("QCII_CCODE", listId, listLetId, out xqCIICallCCode);
                            GetPtrToSpecificNode("QCII_DCODE", listId, listLetId, out xqCIICallDCode);

                            // All four C and D nodes are reset to Enabled before the same two
                            // format rules run, so switching from A2B to ABCD re-enables them all.
                            // The call type is not checked here.
                            xqCIICallCFreq.Attributes["Applicable"].Value = "Enabled";
                            xqCIICallDFreq.Attributes["Applicable"].Value = "Enabled";
                            xqCIICallCCode.Attributes["Applicable"].Value = "Enabled";
                            xqCIICallDCode.Attributes["Applicable"].Value = "Enabled";
                            if (fldValue == "A2B" || fldValue == "ABLB")
                            {
                                xqCIICallCFreq.Attributes["Applicable"].Value = "Disabled";
                                xqCIICallCCode.Attributes["Applicable"].Value = "Disabled";
                            }
                            if (fldValue != "ABADCD" && fldValue != "ABCD")
                            {
                                xqCIICallDFreq.Attributes["Applicable"].Value = "Disabled";
                                xqCIICallDCode.Attributes["Applicable"].Value = "Disabled";
                            }

                            XmlNode xmlImported = xdUpdatedNodes.ImportNode(xqCIICallCFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xqCIICallDFreq, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xqCIICallCCode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);

                            xmlImported = xdUpdatedNodes.ImportNode(xqCIICallDCode, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(xmlImported);
                        }
                        break;
                    case "CH_SL":
                        // CH_SL affects CH_AUTOSCAN only on a 16K codeplug, where NA disables it
                        // and any other value enables it. On other codeplugs the row passes with
                        // no dependent change.
                        if (deviceInfoObj.CodeplugIs16K())
                        {
                            XmlNode xnChAutoscan = null;

                            GetPtrToSpecificNode("CH_AUTOSCAN", listId, listLetId, out xnChAutoscan);
                            if (fldValue == "NA")
                            {
                                xnChAutoscan.Attributes["Applicable"].Value = "Disabled";
                            }
                            else
                            {
                                xnChAutoscan.Attributes["Applicable"].Value = "Enabled";
                            }
                            XmlNode XMLAutoscan = xdUpdatedNodes.ImportNode(xnChAutoscan, true);
                            xdUpdatedNodes.DocumentElement.AppendChild(XMLAutoscan);
                        }
                        break;
                    // Fields with no listed dependants need nothing beyond the validation and
                    // rounding already applied to the row.
                    default:
                        break;
                }
            }
        }        
    }
}

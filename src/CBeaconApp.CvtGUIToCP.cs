/*
 * Converts one GUI setting value, given as text, into the byte form stored on the device, with the
 * arithmetic chosen by the conversion-type code sConvType. First, four signalling fields replace
 * the incoming text with a value derived from the channel's stored signalling-system node, which
 * is read through m_xhCPXmlHandling by listID. Most cases scale or offset a parsed number and pass
 * it to an m_cdcDataConvert helper, which returns iLength bytes in uiCPValue. The bitmap, subtone
 * and PLL cases instead read OFFSET and MASK from m_xdUnpackPackDoc and merge bytes straight into
 * sectionData at baseAddress plus that offset through PackByte. Custom errors are rethrown to the
 * caller, and other exceptions go to CCustomExceptionHandler.HandleE.
 */
using System;
using System.Xml;
using System.Collections;
using custom_exception;

namespace cpservices
{
	internal partial class CBeaconApp
	{
		// 変換処理(専用)
		private void CvtGUIToCP(string sFieldID, string sConvType, string sGUIValue, out ArrayList uiCPValue, int iLength, XmlElement guiCP, ref byte[] sectionData, int baseAddress, int listID)
		{
			// The output list starts empty. Cases that never assign it (the subtone and PLL cases,
			// and BEACON_CVT16) return an empty list, and the two bitmap cases append to this same
			// instance.
			uiCPValue = new ArrayList();
			CCustomExceptionHandler.HandleNew(uiCPValue);
			try
			{
				// These locals are shared by every case. A switch block is a single scope in C#,
				// so variables declared inside one case (nodeSigSys, dValue, _Kona_Section,
				// _Ume_SubSection, _UmeNode) are reused by later cases. Moving or deleting the
				// declaring case breaks the cases that follow it.
				int iValue = 0;
				int iGUIValue = 0;
				long lGUIValue = 0L;
				long lValue = 0L;
				double fValue = 0.0;
				string szRadioType = String.Empty;

				/* 04.06.03 Add Start */
				// FuncTypesMを除き共通処理の前に処理を行う項目はここに記述する
				switch(sFieldID)
				{
					// The type is taken from the stored receive signalling system, not from the
					// incoming text: a stored value such as "MDCC_1" becomes "MDC". When none of
					// the listed prefixes match, sGUIValue keeps the text the caller passed.
					case "CH_RXSIGTYPE":
						XmlNode nodeSigSys;
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_RXSIGSYS", listID, -1, out nodeSigSys);
						if (nodeSigSys.InnerText.StartsWith("NONE"))
						{
							sGUIValue = "NONE";
						}
						else if (nodeSigSys.InnerText.StartsWith("MDCC_"))
						{
							sGUIValue = "MDC";
						}
						else if (nodeSigSys.InnerText.StartsWith("DTMF_"))
						{
							sGUIValue = "DTMF";
						}
						else if (nodeSigSys.InnerText.StartsWith("QCII_"))
						{
							sGUIValue = "QCII";
						}
						break;
					// The index reuses the same node and drops its first five characters, the
					// length of every "XXXX_" prefix, so "DTMF_0" yields "0". Only the exact text
					// "NONE" leaves sGUIValue unchanged.
					case "CH_RXSIGINDEX":
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_RXSIGSYS", listID, -1, out nodeSigSys);
						if (nodeSigSys.InnerText.Equals("NONE"))
						{
							// ① "NONE"の場合、制御しない。(無視)
						}
						else
						{
							// ② 上記以外
							// "XX_?"の形式(XXは"MDCC"、"DTMF"、"QCII"。?は(None/0/1)、'_'は文字列に直す)
							sGUIValue = nodeSigSys.InnerText.Remove(0,5);
						}
						break;
					// The transmit pair repeats the receive logic against CH_TXSIGSYS, so any
					// change to one pair's prefixes or strip length has to be mirrored in the
					// other.
					case "CH_TXSIGTYPE":
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXSIGSYS", listID, -1, out nodeSigSys);
						if (nodeSigSys.InnerText.StartsWith("NONE"))
						{
							sGUIValue = "NONE";
						}
						else if (nodeSigSys.InnerText.StartsWith("MDCC_"))
						{
							sGUIValue = "MDC";
						}
						else if (nodeSigSys.InnerText.StartsWith("DTMF_"))
						{
							sGUIValue = "DTMF";
						}
						else if (nodeSigSys.InnerText.StartsWith("QCII_"))
						{
							sGUIValue = "QCII";
						}
						break;
					case "CH_TXSIGINDEX":
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXSIGSYS", listID, -1, out nodeSigSys);
						if (nodeSigSys.InnerText.Equals("NONE"))
						{
							// ① "NONE"の場合、制御しない。(無視)
						}
						else
						{
							// ② 上記以外
							// "XX_?"の形式(XXは"MDCC"、"DTMF"、"QCII"。?は(None/0/1)、'_'は文字列に直す)
							sGUIValue = nodeSigSys.InnerText.Remove(0,5);
						}
						break;
				}
				/* 04.06.03 Add End */

				// 変換パターンによって処理を変更
				switch(sConvType)
				{
					// Text fields are stored one byte per character and right-padded to iLength
					// with a filler that depends on the field.
					case STR_CVT02:
						#region CVT_ALIAS
						byte bFiller = 0;
						// 各種エイリアス
						// 注意:内部で半角トリムを行います。
						if(sFieldID == "CH_ALIAS" || sFieldID == "RWS_CALLALIAS" || sFieldID == "RWS_PHNALIAS")
						{
							bFiller = 0x20; // ASCIIコードの半角スペース
							// 半角トリムする
							sGUIValue = sGUIValue.Trim();
						}
						else if(sFieldID == "RWS_PWD")
						{
							// 遠隔無線通話認証の暗証番号
							bFiller = 0xFF;
						}
						else
						{
							bFiller = 0x00;
						}

						// Each char is cast to byte, so only its low eight bits are kept. For
						// example, "AB" with iLength 5 on CH_ALIAS becomes 0x41 0x42 0x20 0x20
						// 0x20.
						for(int i = 0; i < sGUIValue.Length; i++)
						{
							char cGUIValue = sGUIValue[i];
							uiCPValue.Add((byte)cGUIValue);
						}

						// The padding count is iLength minus the text length. When the text
						// already has iLength characters or more, the loop does not run and no
						// filler is added.
						for (int i = 0; i < (iLength - sGUIValue.Length); i++)
						{
							uiCPValue.Add(bFiller);
						}
						break;
						#endregion

					// BCD packing of the text is left entirely to CvtBCD2ByteArrayList, and the
					// list it returns replaces the empty one created above.
					case STR_CVT03:
						#region CVT_BCD
						// BCDデータ型
						uiCPValue = m_cdcDataConvert.CvtBCD2ByteArrayList(sGUIValue, iLength);
						break;
						#endregion

					case STR_CVT04:
						#region CVT_BIT1_BIRDGE
						// 1bitフラグ
						// Remark: ON:0, OFF:8
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Negative GUI values are folded into 8 and above: -3 becomes 3 + 8 = 11,
						// while 0 to 7 pass through. For magnitudes below 8, the sign therefore
						// ends up as the value 8 in bit 3.
						if (iGUIValue < 0)
						{
							iGUIValue = (iGUIValue) * -1 + 8;
						}

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iGUIValue, iLength);
						break;
						#endregion

					case STR_CVT05:
						#region CVT_BUSY_LOCK
						// 最大出力電力
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// GUI値(Enum) -> CP値(double)
						m_cdiDeviceInfo.GetRadioType(out szRadioType);
						// On portable radios, RC_TXLOWPWR and RC_TXHGHPWR are sent as the parsed
						// value truncated to int. Every other field, and every non-portable radio,
						// uses the logarithmic form.
						if (szRadioType.Equals("PORTABLE"))
						{
							//W5R/U5R/W7R
							//CP値をそのまま送信する
							if((sFieldID.Equals("RC_TXLOWPWR")) || (sFieldID.Equals("RC_TXHGHPWR")))
							{
								iValue = (int)fValue;
							}
							else
							{
								// The value becomes 1000 × log10(1000 × value), rounded half up.
								// For example, 5 gives log10(5000) ≈ 3.69897, so 3698.97 + 0.5
								// truncates to 3699. An input of 0 makes Log10 return negative
								// infinity before the int cast.
								fValue = 1000 * (Math.Log10(1000 * fValue));
								// デバイスに送信するため少数第一位を四捨五入する
								// ※小数点以下の計算を分離(計算精度担保のため)
								iValue = (int)(fValue + 0.5);
							}
						}
						else
						{
							fValue = 1000 * (Math.Log10(1000 * fValue));
							// デバイスに送信するため少数第一位を四捨五入する
							// ※小数点以下の計算を分離(計算精度担保のため)
							iValue = (int)(fValue + 0.5);
						}

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT06:
						#region CVT_CH_BWIDTH
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// C# integer division truncates toward zero, so every input from 151 to
						// 209 maps to 0, the same as 180.
						iValue = (iGUIValue - 180) / 30;	// 180kHz => 0, 210kHz => 1, 240kHz => 2,

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT07:
						#region CVT_CH_DET_TIME
						// 受信終了フレームキャリア検出を行う
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The division truncates, so 15 gives 1 - 1 = 0, the same as 10. Inputs
						// from 0 to 9 give -1.
						iValue = (iGUIValue / 10) - 1; // 10ms => 0, 20ms => 1

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT08:
						#region CVT_CH_DET_TM2
						// 受信終了フレームキャリア検出を行う
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Same pattern with a step of 5: 12 gives 2 - 1 = 1, the same as 10.
						iValue = (iGUIValue / 5) - 1; // 5ms => 0, 10ms => 1

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT09:
					case STR_CVT10:
						#region CVT_CH_FDUPLEX
						// Both conversion types store the parsed 64-bit value unchanged. Only the
						// encoding into iLength bytes by CvtLong2ByteArrayList is applied.
						lGUIValue = Int64.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						lValue = lGUIValue;

						uiCPValue = m_cdcDataConvert.CvtLong2ByteArrayList(lValue, iLength);
						break;
						#endregion

					case STR_CVT11:
						#region CVT_CH_MUTE
						// ミュート解除時間
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Division by -3 truncates toward zero, so -10 gives 3, and a positive
						// input such as 6 gives -2.
						iValue = iGUIValue / (-3);	// -3 => 1, -6 => 2, -9 => 3, -12 => 4, -15 => 5, -18 => 6, -21 => 7 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT12:
						#region CVT_CH_OFFSET
						// 受信周波数制御(ゾーン内のチャンネルおき)
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The int cast truncates instead of rounding, so a value that is not a
						// whole multiple of 0.025 is rounded down; for example, 0.04 gives 1.
						iValue = (int)(fValue / 0.025);	// 0 / 0.025 = 0, 25/ 0.025 = 1000

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT13:
						#region CVT_CH_OFFSET2
						// 受信周波数制御(ゾーン内のチャンネルおき)
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Same truncation with a step of 0.25: 0.3 gives 1.
						iValue = (int)(fValue / 0.25);	// 0 / 0.25 = 0, 125 / 0.25 = 500

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT14:
						#region CVT_CH_POWCONT1
						// 最大出力電力
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division, so 150 is stored as 1, the same as 100.
						iValue = iGUIValue / 100;	// 0 => 0, 100 => 1 , 200 => 2, 300 => 3, 400 => 4

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT15:
						#region CVT_CH_POWCONT3
						// Low/High 出力電力
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 20 gives 1, and 44 still gives 2.
						iValue = iGUIValue / 15;	// 0 => 0, 15 => 1 , 30 => 2 ...
						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT16:
						#region CVT_CH_POWCONT4
						// 最大出力電力
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 60 gives 2.
						iValue = iGUIValue / 25;	// 0 => 0, 25 => 1 , 50 => 2 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT17:
						#region CVT_CH_POWCONT5
						// 最大出力電力
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 600 gives 2.
						iValue = iGUIValue / 250;	// 0 => 0, 250 => 1 , 500 => 2 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT18:
						#region CVT_ENC_TYPE
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 45 gives 1.
						iValue = iGUIValue / 30;	// 0 => 0, 30 => 1 , 60 => 2 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT19:
						#region CVT_FREQ_DEV
						// 周波数偏位
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The value is parsed as a double, divided by 5 and truncated, so 12.5
						// gives 2.
						iValue = (int)(fValue / 5);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT20:
						#region CVT_HOOK
						// 制御信号出力時間
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 75 gives 1.
						iValue = iGUIValue / 50;	// 0 => 0, 50 => 1 , 100 => 2 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT21:
						#region CVT_HOOK_RESET
						// 制御信号復旧時間
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 90 gives 1.
						iValue = iGUIValue / 60;	// 0 => 0, 60 => 1 , 120 => 2 ...

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT22:
						#region CVT_HYSTERESIS
						// ダイアルバックヒステリシス値
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The cast truncates the halved steps: 2.7 / 0.5 = 5.4 gives 5.
						iValue = (int)(fValue / 0.5);	// 0 / 0.5 = 0, 5 / 0.5 = 10

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT23:
						#region CVT_IDLE_CHNUM
						// アイドルチャンネル
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The GUI numbering is one higher than the stored value, so 1 is stored as
						// 0 and 0 would be stored as -1.
						iValue = iGUIValue - 1;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT24:
						#region CVT_IDLE_CHNUM2
						// アイドルチャンネル
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// 255 passes through unchanged and every other value is shifted up by one:
						// 0 becomes 1, 9 becomes 10 and 255 stays 255.
						if (iGUIValue != 255)
						{
							iValue = iGUIValue + 1;
						}
						else
						{
							iValue = iGUIValue;
						}

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT25:
						#region CVT_NAME
						// 各種ネーム
						uiCPValue = m_cdcDataConvert.CvtUnicodeString2ByteArrayList(sGUIValue, iLength);
						break;
						#endregion

					// Both types map the GUI choice to its CP index through the field's range
					// table instead of by arithmetic.
					case STR_CVT26:
					case STR_CVT28:
					{
						#region CVT_NWID, CVT_RCV_SCAN
						// TYPE2 NWID, 受信電界強度レベル
						String szIndex = String.Empty;
						// m_cfrFldRange turns the choice text into a CP index string. An empty
						// result means the choice was not found and raises custom error 1055.
						m_cfrFldRange.CvtGUIChoiceToCP(sFieldID, sGUIValue, out szIndex);
						if (szIndex.Equals(String.Empty))
						{
							CCustomException cce =
								CCustomExceptionHandler.CreateException(1055, this.GetType().ToString(), "CvtGUIToCP", Environment.StackTrace.ToString());
							throw cce;
						}
						else
						{
							try
							{
								// A non-numeric index is reported with the same code 1055 instead
								// of the FormatException, so callers see one error for both
								// failures.
								iValue = Int32.Parse(szIndex, System.Globalization.NumberFormatInfo.InvariantInfo);
							}
							catch
							{
								CCustomException cce =
									CCustomExceptionHandler.CreateException(1055, this.GetType().ToString(), "CvtGUIToCP", Environment.StackTrace.ToString());
								throw cce;
							}
							uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						}
						break;
						#endregion
					}
					
					case STR_CVT29:
						#region CVT_OTH01
						// 便宜上Kona無線機用として記載、他のデバイスでも使用する
						double dValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The product is truncated to int before the integer division by 5:
						// 150.0125 gives 150012500, which gives 30002500.
						iValue = (int)(dValue * 1000000) / 5;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT30:
						#region CVT_OTH02
						// 便宜上Kona無線機用として記載、他のデバイスでも使用する
						dValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Unlike STR_CVT29, the division by 5 is done in double and only the final
						// quotient is truncated.
						iValue = (int)(dValue * 1000000/5);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT31:
						#region CVT_OTH03
						// 便宜上Kona無線機用として記載、他のデバイスでも使用する
						dValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Tenths are kept by multiplying by 10 and truncating: 2.5 gives 25, and
						// 2.55 also gives 25.
						iValue = (int)(dValue * 10);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT33:
						#region CVT_OTH04
						// 便宜上Kona無線機用として記載、他のデバイスでも使用する
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncation also applies between steps, so 425 gives 75 / 50 = 1.
						iValue = (iGUIValue - 350) / 50;	// 350 => 0, 400 => 1

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT34:
					case BEACON_CVT11:
						#region CVT_RPT_TIME
						// 便宜上ARDEN無線機用として記載、他のデバイスでも使用する
						// ARDEN
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Both constants share the tenths encoding, multiplying by 10 and
						// truncating: 1.5 gives 15.
						iValue = (int)(fValue * 10);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion

					case STR_CVT36:
						// BCHR packing is delegated entirely, and the returned list replaces
						// uiCPValue.
						uiCPValue = m_cdcDataConvert.CvtBCHR2ByteArrayList(sGUIValue, iLength);
						break;

					case STR_CVT37:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 500 gives 2.
						iValue = iGUIValue / 240;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT38:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The value is offset by 200 and divided by 25: 260 gives 60 / 25 = 2, and
						// 150 gives -2.
						iValue = (iGUIValue - 200) / 25;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT39:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 1200 gives 2.
						iValue = iGUIValue / 500;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT40:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Multiplying by 65536 moves the value into bits 16 and up: 3 becomes
						// 196608 (0x30000) before CvtSignedInt2ByteArrayList encodes it.
						iValue = iGUIValue * 65536;

						uiCPValue = m_cdcDataConvert.CvtSignedInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT41:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Same shift by 65536 as STR_CVT40, but the result goes through the
						// unsigned encoder CvtInt2ByteArrayList.
						iValue = iGUIValue * 65536;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT42:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// 2097152 is 2^21, so 1 becomes 0x200000 and -1 becomes -2097152 before
						// signed encoding.
						iValue = iGUIValue * 2097152;

						uiCPValue = m_cdcDataConvert.CvtSignedInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT43:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The parsed value is stored unchanged through the signed encoder.
						iValue = iGUIValue;

						uiCPValue = m_cdcDataConvert.CvtSignedInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT44:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The parsed integer is passed through CvtIntOCT2DEC, and that helper's
						// result is what gets encoded.
						iValue = m_cdcDataConvert.CvtIntOCT2DEC(iGUIValue);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT45:
						// The text is handed to CvtBCH2ByteArrayList, the same helper STR_CVT53
						// uses after reshaping its text.
						uiCPValue = m_cdcDataConvert.CvtBCH2ByteArrayList(sGUIValue, iLength);
						break;

					case STR_CVT46:
						iValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The value is offset by 116 and divided by 3 with truncation: -116 gives
						// 0, -110 gives 2 and -100 gives 16 / 3 = 5.
						iValue = (iValue + 116) / 3;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT47:
						uiCPValue = m_cdcDataConvert.CvtBCDString2ByteArrayList(sGUIValue, iLength);
						break;

					case STR_CVT48:
					case STR_CVT51:
						iValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Negative values are raised by 256, giving their two's-complement byte
						// value: -1 becomes 255 and -128 becomes 128. Values of 0 and above pass
						// unchanged.
						if (iValue < 0)
						{
							iValue += 256;
						}

						uiCPValue = m_cdcDataConvert.CvtSignedInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT49:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The value is offset by 360 and divided by 30: 420 gives 2.
						iValue = (iGUIValue - 360) / 30;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT50:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 600 gives 3.
						iValue = iGUIValue / 200;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT52:
						// The GUI text "0" to "255" selects a fixed literal value, and the empty
						// string selects 65535. Every entry is a literal, so any change has to be
						// made entry by entry.
						switch(sGUIValue)
						{
							case "":	iValue = 65535;	break;
							case "0":	iValue = 0;	break;
							case "1":	iValue = 31;	break;
							case "2":	iValue = 277;	break;
							case "3":	iValue = 252;	break;
							case "4":	iValue = 805;	break;
							case "5":	iValue = 826;	break;
							case "6":	iValue = 966;	break;
							case "7":	iValue = 985;	break;
							case "8":	iValue = 1354;	break;
							case "9":	iValue = 1365;	break;
							case "10":	iValue = 1449;	break;
							case "11":	iValue = 1462;	break;
							case "12":	iValue = 1647;	break;
							case "13":	iValue = 1648;	break;
							case "14":	iValue = 1676;	break;
							case "15":	iValue = 1683;	break;
							case "16":	iValue = 6182;	break;
							case "17":	iValue = 6201;	break;
							case "18":	iValue = 6341;	break;
							case "19":	iValue = 6362;	break;
							case "20":	iValue = 6915;	break;
							case "21":	iValue = 6940;	break;
							case "22":	iValue = 7136;	break;
							case "23":	iValue = 7167;	break;
							case "24":	iValue = 7532;	break;
							case "25":	iValue = 7539;	break;
							case "26":	iValue = 7567;	break;
							case "27":	iValue = 7568;	break;
							case "28":	iValue = 7753;	break;
							case "29":	iValue = 7766;	break;
							case "30":	iValue = 7850;	break;
							case "31":	iValue = 7861;	break;
							case "32":	iValue = 10315;	break;
							case "33":	iValue = 10324;	break;
							case "34":	iValue = 10408;	break;
							case "35":	iValue = 10423;	break;
							case "36":	iValue = 11118;	break;
							case "37":	iValue = 11121;	break;
							case "38":	iValue = 11149;	break;
							case "39":	iValue = 11154;	break;
							case "40":	iValue = 11521;	break;
							case "41":	iValue = 11550;	break;
							case "42":	iValue = 11746;	break;
							case "43":	iValue = 11773;	break;
							case "44":	iValue = 11812;	break;
							case "45":	iValue = 11835;	break;
							case "46":	iValue = 11975;	break;
							case "47":	iValue = 11992;	break;
							case "48":	iValue = 12397;	break;
							case "49":	iValue = 12402;	break;
							case "50":	iValue = 12430;	break;
							case "51":	iValue = 12433;	break;
							case "52":	iValue = 13128;	break;
							case "53":	iValue = 13143;	break;
							case "54":	iValue = 13227;	break;
							case "55":	iValue = 13236;	break;
							case "56":	iValue = 13607;	break;
							case "57":	iValue = 13624;	break;
							case "58":	iValue = 13764;	break;
							case "59":	iValue = 13787;	break;
							case "60":	iValue = 13826;	break;
							case "61":	iValue = 13853;	break;
							case "62":	iValue = 14049;	break;
							case "63":	iValue = 14078;	break;
							case "64":	iValue = 18731;	break;
							case "65":	iValue = 18740;	break;
							case "66":	iValue = 18888;	break;
							case "67":	iValue = 18903;	break;
							case "68":	iValue = 18958;	break;
							case "69":	iValue = 18961;	break;
							case "70":	iValue = 19181;	break;
							case "71":	iValue = 19186;	break;
							case "72":	iValue = 19553;	break;
							case "73":	iValue = 19582;	break;
							case "74":	iValue = 19586;	break;
							case "75":	iValue = 19613;	break;
							case "76":	iValue = 20292;	break;
							case "77":	iValue = 20315;	break;
							case "78":	iValue = 20391;	break;
							case "79":	iValue = 20408;	break;
							case "80":	iValue = 20749;	break;
							case "81":	iValue = 20754;	break;
							case "82":	iValue = 20974;	break;
							case "83":	iValue = 20977;	break;
							case "84":	iValue = 21032;	break;
							case "85":	iValue = 21047;	break;
							case "86":	iValue = 21195;	break;
							case "87":	iValue = 21204;	break;
							case "88":	iValue = 21575;	break;
							case "89":	iValue = 21592;	break;
							case "90":	iValue = 21668;	break;
							case "91":	iValue = 21691;	break;
							case "92":	iValue = 22370;	break;
							case "93":	iValue = 22397;	break;
							case "94":	iValue = 22401;	break;
							case "95":	iValue = 22430;	break;
							case "96":	iValue = 24928;	break;
							case "97":	iValue = 24959;	break;
							case "98":	iValue = 24963;	break;
							case "99":	iValue = 24988;	break;
							case "100":	iValue = 25157;	break;
							case "101":	iValue = 25178;	break;
							case "102":	iValue = 25254;	break;
							case "103":	iValue = 25273;	break;
							case "104":	iValue = 25642;	break;
							case "105":	iValue = 25653;	break;
							case "106":	iValue = 25801;	break;
							case "107":	iValue = 25814;	break;
							case "108":	iValue = 26383;	break;
							case "109":	iValue = 26384;	break;
							case "110":	iValue = 26604;	break;
							case "111":	iValue = 26611;	break;
							case "112":	iValue = 31046;	break;
							case "113":	iValue = 31065;	break;
							case "114":	iValue = 31141;	break;
							case "115":	iValue = 31162;	break;
							case "116":	iValue = 31331;	break;
							case "117":	iValue = 31356;	break;
							case "118":	iValue = 31360;	break;
							case "119":	iValue = 31391;	break;
							case "120":	iValue = 31756;	break;
							case "121":	iValue = 31763;	break;
							case "122":	iValue = 31983;	break;
							case "123":	iValue = 31984;	break;
							case "124":	iValue = 32553;	break;
							case "125":	iValue = 32566;	break;
							case "126":	iValue = 32714;	break;
							case "127":	iValue = 32725;	break;
							case "128":	iValue = 35149;	break;
							case "129":	iValue = 35154;	break;
							case "130":	iValue = 35246;	break;
							case "131":	iValue = 35249;	break;
							case "132":	iValue = 35432;	break;
							case "133":	iValue = 35447;	break;
							case "134":	iValue = 35467;	break;
							case "135":	iValue = 35476;	break;
							case "136":	iValue = 35847;	break;
							case "137":	iValue = 35864;	break;
							case "138":	iValue = 36068;	break;
							case "139":	iValue = 36091;	break;
							case "140":	iValue = 36642;	break;
							case "141":	iValue = 36669;	break;
							case "142":	iValue = 36801;	break;
							case "143":	iValue = 36830;	break;
							case "144":	iValue = 37227;	break;
							case "145":	iValue = 37236;	break;
							case "146":	iValue = 37256;	break;
							case "147":	iValue = 37271;	break;
							case "148":	iValue = 37454;	break;
							case "149":	iValue = 37457;	break;
							case "150":	iValue = 37549;	break;
							case "151":	iValue = 37554;	break;
							case "152":	iValue = 37921;	break;
							case "153":	iValue = 37950;	break;
							case "154":	iValue = 38082;	break;
							case "155":	iValue = 38109;	break;
							case "156":	iValue = 38660;	break;
							case "157":	iValue = 38683;	break;
							case "158":	iValue = 38887;	break;
							case "159":	iValue = 38904;	break;
							case "160":	iValue = 41222;	break;
							case "161":	iValue = 41241;	break;
							case "162":	iValue = 41445;	break;
							case "163":	iValue = 41466;	break;
							case "164":	iValue = 41507;	break;
							case "165":	iValue = 41532;	break;
							case "166":	iValue = 41664;	break;
							case "167":	iValue = 41695;	break;
							case "168":	iValue = 42060;	break;
							case "169":	iValue = 42067;	break;
							case "170":	iValue = 42159;	break;
							case "171":	iValue = 42160;	break;
							case "172":	iValue = 42857;	break;
							case "173":	iValue = 42870;	break;
							case "174":	iValue = 42890;	break;
							case "175":	iValue = 42901;	break;
							case "176":	iValue = 47392;	break;
							case "177":	iValue = 47423;	break;
							case "178":	iValue = 47555;	break;
							case "179":	iValue = 47580;	break;
							case "180":	iValue = 47621;	break;
							case "181":	iValue = 47642;	break;
							case "182":	iValue = 47846;	break;
							case "183":	iValue = 47865;	break;
							case "184":	iValue = 48234;	break;
							case "185":	iValue = 48245;	break;
							case "186":	iValue = 48265;	break;
							case "187":	iValue = 48278;	break;
							case "188":	iValue = 48975;	break;
							case "189":	iValue = 48976;	break;
							case "190":	iValue = 49068;	break;
							case "191":	iValue = 49075;	break;
							case "192":	iValue = 49254;	break;
							case "193":	iValue = 49273;	break;
							case "194":	iValue = 49285;	break;
							case "195":	iValue = 49306;	break;
							case "196":	iValue = 49987;	break;
							case "197":	iValue = 50012;	break;
							case "198":	iValue = 50080;	break;
							case "199":	iValue = 50111;	break;
							case "200":	iValue = 50476;	break;
							case "201":	iValue = 50483;	break;
							case "202":	iValue = 50639;	break;
							case "203":	iValue = 50640;	break;
							case "204":	iValue = 50697;	break;
							case "205":	iValue = 50710;	break;
							case "206":	iValue = 50922;	break;
							case "207":	iValue = 50933;	break;
							case "208":	iValue = 55360;	break;
							case "209":	iValue = 55391;	break;
							case "210":	iValue = 55459;	break;
							case "211":	iValue = 55484;	break;
							case "212":	iValue = 56165;	break;
							case "213":	iValue = 56186;	break;
							case "214":	iValue = 56198;	break;
							case "215":	iValue = 56217;	break;
							case "216":	iValue = 56586;	break;
							case "217":	iValue = 56597;	break;
							case "218":	iValue = 56809;	break;
							case "219":	iValue = 56822;	break;
							case "220":	iValue = 56879;	break;
							case "221":	iValue = 56880;	break;
							case "222":	iValue = 57036;	break;
							case "223":	iValue = 57043;	break;
							case "224":	iValue = 59437;	break;
							case "225":	iValue = 59442;	break;
							case "226":	iValue = 59598;	break;
							case "227":	iValue = 59601;	break;
							case "228":	iValue = 60168;	break;
							case "229":	iValue = 60183;	break;
							case "230":	iValue = 60395;	break;
							case "231":	iValue = 60404;	break;
							case "232":	iValue = 60775;	break;
							case "233":	iValue = 60792;	break;
							case "234":	iValue = 60804;	break;
							case "235":	iValue = 60827;	break;
							case "236":	iValue = 60994;	break;
							case "237":	iValue = 61021;	break;
							case "238":	iValue = 61089;	break;
							case "239":	iValue = 61118;	break;
							case "240":	iValue = 61451;	break;
							case "241":	iValue = 61460;	break;
							case "242":	iValue = 61672;	break;
							case "243":	iValue = 61687;	break;
							case "244":	iValue = 62254;	break;
							case "245":	iValue = 62257;	break;
							case "246":	iValue = 62413;	break;
							case "247":	iValue = 62418;	break;
							case "248":	iValue = 62785;	break;
							case "249":	iValue = 62814;	break;
							case "250":	iValue = 62882;	break;
							case "251":	iValue = 62909;	break;
							case "252":	iValue = 63076;	break;
							case "253":	iValue = 63099;	break;
							case "254":	iValue = 63111;	break;
							case "255":	iValue = 63128;	break;
							// Any other text, including "256" or " 1" with a space, raises
							// CP_VALUE_NOT_FOUND.
							default:
							{
								CCustomException cce =
									CCustomExceptionHandler.CreateException((uint)CPSERVICESERROR.CP_VALUE_NOT_FOUND, this.GetType().ToString(), "CvtGUIToCP", Environment.StackTrace.ToString());
								throw cce;
							}
						}

						// The looked-up value is encoded into iLength bytes, like the arithmetic
						// cases.
						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT53:
						// An "E" is prefixed, and zeros are inserted right after it until the text
						// is four characters long: "5" becomes "E5", then "E05", then "E005".
						// "123" becomes "E123", and longer input is not shortened.
						sGUIValue = sGUIValue.Insert(0, "E");
						int insertPos = 1;
						while (sGUIValue.Length < 4)
						{
							sGUIValue = sGUIValue.Insert(insertPos, "0");
							insertPos++;
						}

						uiCPValue = m_cdcDataConvert.CvtBCH2ByteArrayList(sGUIValue, iLength);
						break;

					case STR_CVT54:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// The +1 stores the first step as 1 instead of 0: 400 gives 1, 450 gives 2
						// and 500 gives 3.
						iValue = (iGUIValue - 400) / 50 + 1;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT55:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 25 gives 2.
						iValue = iGUIValue / 10;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT56:
						iGUIValue = Int32.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Truncating division: 2500 gives 2.
						iValue = iGUIValue / 1000;

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case STR_CVT57:
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Division by 0.05 followed by truncation toward zero: 2 gives 40.
						iValue = (int)(fValue / 0.05);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case BEACON_CVT1:
						fValue = Double.Parse(sGUIValue, System.Globalization.NumberFormatInfo.InvariantInfo);
						// Tenths by multiplying by 10 and truncating, the same form as STR_CVT34:
						// 2.5 gives 25.
						iValue = (int)(fValue * 10);

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;

					case BEACON_CVT2:
						#region CVT_OTH17
						// 便宜上Kona無線機用として記載、他のデバイスでも使用する
						XmlNodeList xnlCallStripPL = guiCP.SelectNodes("//RWS_CALLSTRIPPL");
						XmlNode _cpSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//RWS_CALLSTRIPPLS");
						string _length1 = _cpSection["LENGTH"].InnerText;
						int len_kona = Convert.ToInt32(_length1, System.Globalization.NumberFormatInfo.InvariantInfo);
						byte cnt = 0;
						byte _settings = 0x00;
						for(int i = 0; i<xnlCallStripPL.Count; i++)
						{
							// Only the exact text "1" sets the bit; any other text, including an
							// empty one, leaves it 0.
							if(xnlCallStripPL[i].InnerText == "1")
							{
								_settings |= (byte)( 1 << cnt );
							}
							else
							{
								_settings &= (byte)(~(1 << cnt));
							}
							cnt++;

							// After every eighth flag, the finished byte is appended and the bit
							// position restarts at 0.
							if((i+1) % 8 == 0)
							{
								uiCPValue.Add(_settings);
								// 初期化処理
								_settings = 0x00;
								cnt = 0;
							}
						}
						// The byte in progress is appended after the loop only if it holds flags.
						// With 10 flags this gives 2 bytes; with 8 flags, 1 byte.
						if (cnt != 0)
							uiCPValue.Add(_settings);

						// Offset, Mask axtract from UnpackPackDoc
		
						XmlNode _Kona_Section = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//RWS_CALLSTRIPPLS");
						// The bitmap is written into sectionData starting at baseAddress plus the
						// OFFSET of the RWS_CALLSTRIPPLS entry, one byte per list element, each
						// merged under that entry's MASK through PackByte.
						int _KonaMaskCallstripple_conversionAddress = Convert.ToInt32(_Kona_Section["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
						m_cdcDataConvert.CvtHexstringToByte(_Kona_Section["MASK"].InnerText, out byte _callstrippleMask);
		
						for(int i = 0; i < uiCPValue.Count; i++)
						{
							PackByte(_callstrippleMask, (byte)uiCPValue[i], ref sectionData[baseAddress + _KonaMaskCallstripple_conversionAddress + i]);
						}

						// uiCPValue still holds the packed bytes, so the caller receives them in
						// addition to the direct writes into sectionData.
						break;
						#endregion

						#region UME subtone
					case BEACON_CVT3:
						// The receive subtone byte is written only into sectionData at the
						// CH_RXSUBTONE OFFSET under its MASK; uiCPValue stays empty.
						XmlNode _Ume_SubSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RXSUBTONE");
						int _UmeMaskSubtone_conversionAddress = Convert.ToInt32(_Ume_SubSection["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
						m_cdcDataConvert.CvtHexstringToByte(_Ume_SubSection["MASK"].InnerText, out byte _sccMask);

						XmlNode _RxSql;
						byte subTone=0x00;
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_RXSQUELCHTYPE", listID, -1, out _RxSql);

						// Squelch type "CSQ" stores 0. Text equal to BEACON_CVT1 takes the code
						// from CH_RXTPLCODE, and any other text takes it from CH_RXDPLCODE.
						if (_RxSql.InnerText=="CSQ")
						{
							subTone = 0x00;
						}
						else if (_RxSql.InnerText==BEACON_CVT1)
						{
							// GetRanges takes parallel one-element lists of field name, listID and
							// index -1, the same pair used for the node lookups, and returns the
							// field's choices as an XML string through ref.
							ArrayList _RxTplListType = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxTplListType);
							_RxTplListType.Add("CH_RXTPLCODE");

							ArrayList _RxTplListID = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxTplListID);
							_RxTplListID.Add(listID);

							ArrayList _RxTplListIndex = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxTplListIndex);
							_RxTplListIndex.Add(-1);

							string _RxTplComboBoxItemsRange = string.Empty;
							GetRanges(_RxTplListType, _RxTplListID, _RxTplListIndex, ref _RxTplComboBoxItemsRange);

							XmlNode _RxTpl;
							m_xhCPXmlHandling.GetPtrToSpecificNode("CH_RXTPLCODE", listID, -1, out _RxTpl);

							XmlDocument _RxTplComboBoxItemsRangeDoc = new XmlDocument();
							CCustomExceptionHandler.HandleNew(_RxTplComboBoxItemsRangeDoc);

							// The first RANGE element of that XML holds one child element per
							// choice. The child whose element name equals the stored code text
							// supplies the byte from its CP attribute.
							_RxTplComboBoxItemsRangeDoc.LoadXml(_RxTplComboBoxItemsRange);
							XmlNode _RxTplComboBoxItemsRangeNode = _RxTplComboBoxItemsRangeDoc.DocumentElement.SelectSingleNode("//RANGE");
							// The loop stops at the first match. If no child name matches, subTone
							// keeps its initial 0, the same value that CSQ stores.
							for(int i=0; i<_RxTplComboBoxItemsRangeNode.ChildNodes.Count;i++)
							{
								if (_RxTpl.InnerText == _RxTplComboBoxItemsRangeNode.ChildNodes[i].Name)
								{
									// Convert.ToByte parses the CP text as decimal, so a value
									// above 255 throws OverflowException, which reaches the
									// general catch below.
									subTone = Convert.ToByte(_RxTplComboBoxItemsRangeNode.ChildNodes[i].Attributes["CP"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
									break;
								}
							}
						}
						else
						{
							// This branch repeats the lookup above with CH_RXDPLCODE as the field,
							// using the same first-match rule and the same fallback of 0.
							ArrayList _RxDplListType = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxDplListType);
							_RxDplListType.Add("CH_RXDPLCODE");

							ArrayList _RxDplListID = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxDplListID);
							_RxDplListID.Add(listID);

							ArrayList _RxDplListIndex = new ArrayList();
							CCustomExceptionHandler.HandleNew(_RxDplListIndex);
							_RxDplListIndex.Add(-1);

							string _RxDplComboBoxItemsRange = string.Empty;
							GetRanges(_RxDplListType, _RxDplListID, _RxDplListIndex, ref _RxDplComboBoxItemsRange);

							XmlNode _RxDpl;
							m_xhCPXmlHandling.GetPtrToSpecificNode("CH_RXDPLCODE", listID, -1, out _RxDpl);

							XmlDocument _RxDplComboBoxItemsRangeDoc = new XmlDocument();
							CCustomExceptionHandler.HandleNew(_RxDplComboBoxItemsRangeDoc);

							_RxDplComboBoxItemsRangeDoc.LoadXml(_RxDplComboBoxItemsRange);
							XmlNode _RxDplComboBoxItemsRangeNode = _RxDplComboBoxItemsRangeDoc.DocumentElement.SelectSingleNode("//RANGE");
							for(int j=0; j<_RxDplComboBoxItemsRangeNode.ChildNodes.Count;j++)
							{
								if (_RxDpl.InnerText == _RxDplComboBoxItemsRangeNode.ChildNodes[j].Name)
								{
									subTone = Convert.ToByte(_RxDplComboBoxItemsRangeNode.ChildNodes[j].Attributes["CP"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
									break;
								}
							}
						}
						// One byte is written, at baseAddress plus the CH_RXSUBTONE OFFSET,
						// through PackByte with that entry's MASK.
						PackByte(_sccMask, subTone, ref sectionData[baseAddress + _UmeMaskSubtone_conversionAddress]);

						break;

					// The transmit subtone repeats the receive logic with CH_TXSQUELCHTYPE,
					// CH_TXTPLCODE or CH_TXDPLCODE, and the CH_TXSUBTONE OFFSET and MASK, so the
					// two blocks must be changed together.
					case BEACON_CVT4:
						_Ume_SubSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TXSUBTONE");
						int _UmeTxMaskSubtone_conversionAddress = Convert.ToInt32(_Ume_SubSection["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
						m_cdcDataConvert.CvtHexstringToByte(_Ume_SubSection["MASK"].InnerText, out byte _sccMaskTx);
						XmlNode _TxSql;
						byte subToneTx=0x00;
						m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXSQUELCHTYPE", listID, -1, out _TxSql);

						if (_TxSql.InnerText=="CSQ")
						{
							subToneTx = 0x00;
						}
						else if (_TxSql.InnerText==BEACON_CVT1)
						{
							ArrayList _TxTplListType = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxTplListType);
							_TxTplListType.Add("CH_TXTPLCODE");

							ArrayList _TxTplListID = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxTplListID);
							_TxTplListID.Add(listID);

							ArrayList _TxTplListIndex = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxTplListIndex);
							_TxTplListIndex.Add(-1);

							string _TxTplComboBoxItemsRange = string.Empty;
							GetRanges(_TxTplListType, _TxTplListID, _TxTplListIndex, ref _TxTplComboBoxItemsRange);

							XmlNode _TxTpl;
							m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXTPLCODE", listID, -1, out _TxTpl);

							XmlDocument _TxTplComboBoxItemsRangeDoc = new XmlDocument();
							CCustomExceptionHandler.HandleNew(_TxTplComboBoxItemsRangeDoc);

							_TxTplComboBoxItemsRangeDoc.LoadXml(_TxTplComboBoxItemsRange);
							XmlNode _TxTplComboBoxItemsRangeNode = _TxTplComboBoxItemsRangeDoc.DocumentElement.SelectSingleNode("//RANGE");
							for(int i=0; i<_TxTplComboBoxItemsRangeNode.ChildNodes.Count;i++)
							{
								if (_TxTpl.InnerText == _TxTplComboBoxItemsRangeNode.ChildNodes[i].Name)
								{
									subToneTx = Convert.ToByte(_TxTplComboBoxItemsRangeNode.ChildNodes[i].Attributes["CP"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
									break;
								}
							}
						}
						else
						{
							ArrayList _TxDplListType = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxDplListType);
							_TxDplListType.Add("CH_TXDPLCODE");

							ArrayList _TxDplListID = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxDplListID);
							_TxDplListID.Add(listID);

							ArrayList _TxDplListIndex = new ArrayList();
							CCustomExceptionHandler.HandleNew(_TxDplListIndex);
							_TxDplListIndex.Add(-1);

							string _TxDplComboBoxItemsRange = string.Empty;
							GetRanges(_TxDplListType, _TxDplListID, _TxDplListIndex, ref _TxDplComboBoxItemsRange);

							XmlNode _TxDpl;
							m_xhCPXmlHandling.GetPtrToSpecificNode("CH_TXDPLCODE", listID, -1, out _TxDpl);

							XmlDocument _TxDplComboBoxItemsRangeDoc = new XmlDocument();
							CCustomExceptionHandler.HandleNew(_TxDplComboBoxItemsRangeDoc);

							_TxDplComboBoxItemsRangeDoc.LoadXml(_TxDplComboBoxItemsRange);
							XmlNode _TxDplComboBoxItemsRangeNode = _TxDplComboBoxItemsRangeDoc.DocumentElement.SelectSingleNode("//RANGE");
							for(int j=0; j<_TxDplComboBoxItemsRangeNode.ChildNodes.Count;j++)
							{
								if (_TxDpl.InnerText == _TxDplComboBoxItemsRangeNode.ChildNodes[j].Name)
								{
									subToneTx = Convert.ToByte(_TxDplComboBoxItemsRangeNode.ChildNodes[j].Attributes["CP"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
									break;
								}
							}
						}
						PackByte(_sccMaskTx, subToneTx, ref sectionData[baseAddress + _UmeTxMaskSubtone_conversionAddress]);

						break;
					#endregion

						#region UME2 freq conv CVT_OTH20~25
					// Six conversion types share one PLL calculation. BEACON_CVT5 to 7 work on the
					// receive frequency and 8 to 10 on the transmit frequency, and each writes
					// only one of the three outputs: N, A or the step flag.
					case BEACON_CVT5:
					case BEACON_CVT6:
					case BEACON_CVT7:
					case BEACON_CVT8:
					case BEACON_CVT9:
					case BEACON_CVT10:

						string _ProcessingFreqField = string.Empty;
						// Both the frequency field and the register to write are chosen by testing
						// sConvType again, so the case labels and these tests must list the same
						// six constants.
						if(sConvType == BEACON_CVT5 || sConvType == BEACON_CVT6 || sConvType == BEACON_CVT7)
						{
							_ProcessingFreqField = "CH_RXFREQ";
						}
						else
						{
							_ProcessingFreqField = "CH_TXFREQ";
						}
						XmlNode _UmeFreqNode;
						m_xhCPXmlHandling.GetPtrToSpecificNode(_ProcessingFreqField, listID, -1, out _UmeFreqNode);
						// The stored frequency text is parsed as a double and is later scaled by
						// 1,000,000 into a whole-number step base.
						double _CurrentFreqMHz = Convert.ToDouble(_UmeFreqNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);

						//4MHz/6MHzの値取得
						int _UmeFreqPllSectionTypeAddressR = 0;
						byte _UmeFreqPllSectionTypeMaskR = 0x00;
						int _UmeFreqPllSectionTypeAddressN = 0;
						int _UmeFreqPllSectionTypeMaskN = 0;
						int _UmeFreqPllSectionTypeAddressA = 0;
						byte _UmeFreqPllSectionTypeMaskA = 0x00;

						string _UmeFreqArea;
						XmlNode _UmeFreqAreaNode;
						XmlNode _UmeFreqSection;

						XmlNode _UmeSection;
						_UmeFreqAreaNode = guiCP.SelectSingleNode("//MD_FREQBAND");
						// Only these three MD_FREQBAND strings count as VHF; every other band text
						// is treated as UHF.
						if(_UmeFreqAreaNode.InnerText == "STR_136_TO_174" || _UmeFreqAreaNode.InnerText == "STR_216_TO_223" || _UmeFreqAreaNode.InnerText == "STR_245_TO_247" )
						{
							_UmeFreqArea = "VHF";
						}
						else
						{
							_UmeFreqArea = "UHF";
						}

						if(_ProcessingFreqField == "CH_RXFREQ")
						{
							if(_UmeFreqArea == "UHF")
							{
								// Only the receive frequency is shifted by 45.1 before the PLL
								// values are derived: down for UHF and up for VHF, so 450.0
								// becomes 404.9. The transmit frequency is used as stored.
								_CurrentFreqMHz -= 45.1;
							}
							else
							{
								_CurrentFreqMHz += 45.1;
							}

							// OFFSET and MASK for all three registers are read from
							// m_xdUnpackPackDoc, even though each case writes only one of them.
							_UmeSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_R");
							_UmeFreqPllSectionTypeAddressR = Convert.ToInt32(_UmeSection["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							m_cdcDataConvert.CvtHexstringToByte(_UmeSection["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskR);

							_UmeFreqSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_N");
							_UmeFreqPllSectionTypeAddressN = Convert.ToInt32(_UmeFreqSection["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							// The N mask is read as an int because N is written as two bytes, and
							// its low and high bytes are applied separately.
							m_cdcDataConvert.CvtHexstringToInt(_UmeFreqSection["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskN);

							XmlNode _UmeSection2;
							_UmeSection2 = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_RX_PLL_A");
							_UmeFreqPllSectionTypeAddressA = Convert.ToInt32(_UmeSection2["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							m_cdcDataConvert.CvtHexstringToByte(_UmeSection2["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskA);

						}
						else
						{
							_UmeSection = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_R");
							_UmeFreqPllSectionTypeAddressR = Convert.ToInt32(_UmeSection["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							m_cdcDataConvert.CvtHexstringToByte(_UmeSection["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskR);

							XmlNode _UmeSection1;
							_UmeSection1 = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_N");
							_UmeFreqPllSectionTypeAddressN = Convert.ToInt32(_UmeSection1["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							m_cdcDataConvert.CvtHexstringToInt(_UmeSection1["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskN);

							XmlNode _UmeSection2;
							_UmeSection2 = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_TX_PLL_A");
							_UmeFreqPllSectionTypeAddressA = Convert.ToInt32(_UmeSection2["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
							m_cdcDataConvert.CvtHexstringToByte(_UmeSection2["MASK"].InnerText, out _UmeFreqPllSectionTypeMaskA);
						}

						// Convert.ToInt64 rounds to the nearest integer instead of truncating, so
						// 404.9 × 1000000 becomes 404900000 even if the double product lands just
						// below it.
						long _UmeCurrentFreq = Convert.ToInt64(_CurrentFreqMHz*1000000, System.Globalization.NumberFormatInfo.InvariantInfo);

						byte _UmeFreqPllAreaValue = 0x00;
						uint _UmePllNValue = 0;
						byte _UmePllAValue = 0x00;
						int _UmeInputFreqFunctionValue = 0;

						// The 6250 step is tested first, so a frequency divisible by both steps,
						// such as any multiple of 25000, gets flag 1 and step 6250. Flag 0 with
						// step 5000 is used only when 6250 does not divide the frequency.
						if(_UmeCurrentFreq % (6.25 * 1000) == 0)
						{
							_UmeFreqPllAreaValue = 0x01;
							_UmeInputFreqFunctionValue = (int)(6.25 * 1000);
						}
						else if(_UmeCurrentFreq % (5.0 * 1000) == 0)
						{
							_UmeFreqPllAreaValue = 0x00;
							_UmeInputFreqFunctionValue = (int)(5.0 * 1000);
						}
						else
						{
							// A frequency that fits neither step raises custom error 1106 before
							// anything is written to sectionData.
							CCustomException cce = CCustomExceptionHandler.CreateException(1106, this.GetType().ToString(), "CvtGUIToCP", Environment.StackTrace.ToString());
							throw cce;
						}

						// Worked example: a transmit frequency of 150.0 gives 150000000, which is
						// divisible by 6250, so there are 24000 steps, N = 24000 / 128 = 187 and A
						// = 24000 % 128 = 64, and the flag byte is 1.
						long _UmeFreqSteps = (_UmeCurrentFreq / _UmeInputFreqFunctionValue);

						// N is the quotient and A the remainder of the step count divided by 128.
						// BEACON_CVT5 and 8 write N, 6 and 9 write A, and 7 and 10 write the step
						// flag.
						_UmePllNValue = (uint)(_UmeFreqSteps / 128);
						_UmePllAValue = (byte)(_UmeFreqSteps % 128);

						// RX or TX
						if( sConvType == BEACON_CVT5 || sConvType == BEACON_CVT8 )
						{
							// NまたはA
							PackByte((byte)(_UmeFreqPllSectionTypeMaskN%256), (byte)(_UmePllNValue%256), ref sectionData[baseAddress + _UmeFreqPllSectionTypeAddressN]);
							// The high byte of N goes to the next address, using the mask and
							// value divided by 256. Bits of N above 65535 are dropped by the byte
							// cast.
							PackByte((byte)(_UmeFreqPllSectionTypeMaskN/256), (byte)(_UmePllNValue/256), ref sectionData[baseAddress + _UmeFreqPllSectionTypeAddressN+1]);
						}
						else if( sConvType == BEACON_CVT6 || sConvType == BEACON_CVT9 )
						{
							// R
							PackByte(_UmeFreqPllSectionTypeMaskA, _UmePllAValue, ref sectionData[baseAddress + _UmeFreqPllSectionTypeAddressA]);
						}
						else
						{
							// 6/4MHz
							PackByte(_UmeFreqPllSectionTypeMaskR, _UmeFreqPllAreaValue, ref sectionData[baseAddress + _UmeFreqPllSectionTypeAddressR]);
						}
						break;
					#endregion

						#region UME add CVT_OTH26 7bit On/Off
					case BEACON_CVT12:
						// Every CH_ENABLED node in the document that guiCP belongs to becomes one
						// bit of the channel on/off bitmap, in document order.
						XmlNodeList xnlChEnabled = guiCP.SelectNodes("//CH_ENABLED");
						_Kona_Section = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_ONOFF");
						string _length2 = _Kona_Section["LENGTH"].InnerText;
						int len_onoff = Convert.ToInt32(_length2, System.Globalization.NumberFormatInfo.InvariantInfo);
						byte _cnt = 0;
						byte _onOff = 0x00;

						// Same bit layout as the call-strip bitmap: CH_ENABLED flag i goes to bit
						// i % 8 of byte i / 8, and a final byte is appended only if it holds flags.
						for(int i = 0; i<xnlChEnabled.Count; i++)
						{
							// Only the exact text "1" sets the bit; any other text leaves it 0.
							if(xnlChEnabled[i].InnerText == "1")
							{
								_onOff |= (byte)( 1 << _cnt );
							}
							else
							{
								_onOff &= (byte)(~(1 << _cnt));
							}
							_cnt++;

							if((i+1) % 8 == 0)
							{
								uiCPValue.Add(_onOff);
								
								_onOff = 0x00;
								_cnt = 0;
							}
						}
						if (_cnt != 0)
							uiCPValue.Add(_onOff);
		
						// Each bitmap byte i is merged into sectionData at baseAddress plus the
						// CH_ONOFF OFFSET plus i under that entry's MASK, and the bytes also
						// remain in uiCPValue.
						_Kona_Section = m_xdUnpackPackDoc.DocumentElement.SelectSingleNode("//CH_ONOFF");
						int _UmeOnOffConversionAddress = Convert.ToInt32(_Kona_Section["OFFSET"].InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
						m_cdcDataConvert.CvtHexstringToByte(_Kona_Section["MASK"].InnerText, out byte _usingChannelMask);

		
						for(int i = 0; i < uiCPValue.Count; i++)
						{
							PackByte(_usingChannelMask, (byte)uiCPValue[i], ref sectionData[baseAddress + _UmeOnOffConversionAddress + i]);
						}
						break;
						#endregion

					case BEACON_CVT13:
						#region att OTH27 0:PrimeCh, 1:非PrimeCh
						XmlNode _UmeNode;
						m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_PRIMECH", listID, -1, out _UmeNode);
						// The comparison is exact and case-sensitive: only "SELECTED" stores 0,
						// and any other text stores 1.
						if("SELECTED" == _UmeNode.InnerText)
						{
							iValue = 0;
						}
						else
						{
							iValue = 1;
						}

						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion
				
					case BEACON_CVT14:
						#region att OTH28 0:自局着信あり, 1:自局着信なし
						m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_TOT", listID, -1, out _UmeNode);
						// RWS_TOT must hold an integer. 0 stores 0 and any other value, negative
						// ones included, stores 1. Non-numeric text makes Convert.ToInt32 throw,
						// which reaches the general catch.
						int _UmeTotValue = Convert.ToInt32(_UmeNode.InnerText, System.Globalization.NumberFormatInfo.InvariantInfo);
						if (_UmeTotValue == 0)
						{
							iValue = 0;
						}
						else
						{
							iValue = 1;
						}
						uiCPValue = m_cdcDataConvert.CvtInt2ByteArrayList(iValue, iLength);
						break;
						#endregion
		
					case BEACON_CVT15:
						#region att OTH29 年月日
						m_xhCPXmlHandling.GetPtrToSpecificNode("RWS_PROGDATE", listID, -1, out _UmeNode);

						string _UmeDate = _UmeNode.InnerText;
						
						// The stored text is split into two-character decimal pairs, one byte
						// each: "123456" gives 12, 34, 56. An odd last character is ignored, and
						// iLength is not used, so the output length follows the text.
						for (int i=0; i<_UmeDate.Length/2; i++)
						{
							uiCPValue.Add(Convert.ToByte(_UmeDate.Substring(i*2,2), System.Globalization.NumberFormatInfo.InvariantInfo));
						}
						break;
						#endregion

					// This type is accepted without conversion: uiCPValue stays empty and
					// sectionData is untouched.
					case BEACON_CVT16:
						break;

					default:
					{
						// Any conversion type code not listed above raises custom error 1056.
						CCustomException cce =
							CCustomExceptionHandler.CreateException(1056, this.GetType().ToString(), "CvtGUIToCP", Environment.StackTrace.ToString());
						throw cce;
					}
				}
			}
			catch (CCustomException ex)
			{
				// Custom exceptions from the cases above (1055, 1056, 1106 and
				// CP_VALUE_NOT_FOUND), and any thrown by the helpers, are passed on to the caller.
				throw ex;
			}
			catch (Exception e)
			{
				// Other exceptions, such as parse failures or a missing XML node, are handed to
				// HandleE instead of being rethrown here. uiCPValue then holds whatever the
				// failing case had set before the failure.
				CCustomExceptionHandler.HandleE(e);
			}
		}
	}
}

/*
 * Converts between numbers, bytes and text: hex characters and strings to numbers, integers to and
 * from byte sequences in low-first or high-first order, signed values as two's complement over a
 * chosen width, packed BCD digit strings, octal written as decimal digits, and UTF-16 strings.
 * Positional weights come from Math.Pow, and byte lists are ArrayLists of boxed bytes or plain
 * byte arrays. The string packers pad the digit text to 2*iLength characters and feed each
 * character to CvtHexstringToByte, and the BCD and hex text readers turn each nibble into a
 * character with IntToHexChar. Each method except the constructor rethrows CCustomException and
 * passes any other exception to CCustomExceptionHandler.HandleE; if that call returns, the method
 * returns or assigns whatever result it had built. No state is kept between calls.
 */
using System;
using System.Collections;
using custom_exception;

namespace cpservices
{
  /// <summary>
  /// Has no fields, so results depend only on the arguments of each call.
  /// </summary>
  internal class CDataConvert
  {
    public CDataConvert()
    {
    }

    #region 与协议无关的转换函数

    #region CPValue = f(UIValue)
    // 函数功能：将0到15之间的整数转换为对应的十六进制字符,如11转换为B
    public char IntToHexChar(int iInt)
    {
      char currResult = '\0';
      try
      {
        // Values outside 0..15 are rejected with custom exception 1073 before any conversion.
        if (iInt > 15 || iInt < 0)
        {
          CCustomException ex = CCustomExceptionHandler.CreateException(1073, this.GetType().ToString(), "IntToHexChar", Environment.StackTrace.ToString());
          throw ex;
        }
        if (iInt >= 0 && iInt <= 9)
        {
          // 0 to 9 map to their own decimal digit character.
          currResult = iInt.ToString()[0];
        }
        else
        {
          // 65 is the character code of 'A', so 10 gives 'A' and 11 gives 65 + 11 - 10 = 66, 'B';
          // letters are always uppercase.
          int toHexChar = 65;
          toHexChar = toHexChar + iInt - 10;
          currResult = Convert.ToChar(toHexChar);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      // Stays '\0' only if HandleE returns after an unexpected exception.
      return (currResult);
    }

    // 函数功能： 将十六进制字符串,如:"2F",转换为byte
    // 例： CvtHexstringToByte("1f",out byteRet)
    public void CvtHexstringToByte(string sHex, out byte byteValue)
    {
      // The whole value is summed as an int and narrowed to a byte only at the end.
      int tempValue = 0;
      try
      {
        int lenTemp = 0;
        lenTemp = sHex.Length;
        int tempDigit = 0;
        // Walks from the rightmost character, giving each one the weight 16^(distance from the
        // end): "1f" gives 15*1 + 1*16 = 31. An empty string skips the loop and yields 0.
        for (int i = (lenTemp - 1); i >= 0; i--)
        {
          char currChar = sHex[i];
          // Stops at an 'x' or 'X', so "0x1F" reads only "1F" and the prefix adds nothing.
          if (currChar.Equals('X') || currChar.Equals('x'))
            break;
          switch (currChar)
          {
            case 'A':
            case 'a':
              tempDigit = 10;
              break;
            case 'B':
            case 'b':
              tempDigit = 11;
              break;
            case 'C':
            case 'c':
              tempDigit = 12;
              break;
            case 'D':
            case 'd':
              tempDigit = 13;
              break;
            case 'E':
            case 'e':
              tempDigit = 14;
              break;
            case 'F':
            case 'f':
              tempDigit = 15;
              break;
            // Any non-letter character must parse as a single decimal digit; anything else, such
            // as a space or sign, raises custom exception 1098.
            default:
              string szCurrChar = currChar.ToString();
              try
              {
                tempDigit = int.Parse(szCurrChar);
              }
              catch
              {
                CCustomException ex = CCustomExceptionHandler.CreateException(1098, this.GetType().ToString(), "CvtHexstringToByte", Environment.StackTrace.ToString());
                throw ex;
              }
              break;
          }
          tempValue = tempValue + (int)Math.Pow(16, (lenTemp - i - 1)) * tempDigit;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      // Only inputs of at most two hex digits after any x prefix give a value that fits in a byte.
      byteValue = (byte)tempValue;
    }

    /// <summary>
    /// 将byte数组转换为int。
    /// </summary>
    /// <param name="uiCPValue">byte数组。</param>
    /// <param name="iCPValue">转换结果。</param>
    public void CvtByteArrayToInteger(ArrayList uiCPValue, out int iCPValue)
    {
      // Stays 0 for an empty list.
      iCPValue = 0;
      try
      {
        // Low-first: element i has weight 256^i, so [0x34, 0x12] gives 0x1234 = 4660. Each element
        // must be a boxed byte, because (byte) unboxing of any other boxed type throws
        // InvalidCastException.
        int iCPValueCount = uiCPValue.Count;
        for (int i = 0; i < iCPValueCount; i++)
        {
          int temp = (byte)uiCPValue[i];
          iCPValue = iCPValue + (int)Math.Pow(256, i) * temp;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    /// <summary>
    /// 将byte数组转换为long。
    /// </summary>
    /// <param name="uiCPValue">byte数组。</param>
    /// <param name="lCPValue">转换结果。</param>
    public void CvtByteArrayToLong(ArrayList uiCPValue, out long lCPValue)
    {
      lCPValue = 0;
      try
      {
        // Same low-first sum as CvtByteArrayToInteger, in a long so up to eight bytes fit; [0x00,
        // 0x00, 0x00, 0x00, 0x01] gives 2^32.
        int iCPValueCount = uiCPValue.Count;
        for (int i = 0; i < iCPValueCount; i++)
        {
          long temp = (byte)uiCPValue[i];
          lCPValue = lCPValue + (long)Math.Pow(256, i) * temp;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    /// <summary>
    /// 将byte数组转换为有符号int。
    /// </summary>
    /// <param name="uiCPValue">byte数组。</param>
    /// <param name="iCPValue">转换结果。</param>
    public void CvtByteArrayToSignedInteger(ArrayList uiCPValue, out int iCPValue)
    {
      iCPValue = 0;
      uint uintMidValue = 0;
      // Half of the largest unsigned value for the width, using integer division: 1 byte gives
      // 255/2 = 127, 2 bytes give 65535/2 = 32767. It is computed before the try block, so a null
      // list fails here outside the handlers.
      uintMidValue = (uint)(Math.Pow(256, (double)uiCPValue.Count) - 1) / 2; //中间值
      try
      {
        uint uintTemp = 0;
        int iUiValueCount = uiCPValue.Count;
        // Unlike CvtByteArrayToInteger, this reads high-first: element i has weight
        // 256^(count-i-1), so [0x01, 0x02] gives 258.
        for (int i = 0; i < iUiValueCount; i++)
        {
          int intTemp = (byte)uiCPValue[i];
          uintTemp = uintTemp + (uint)(Math.Pow(256, (iUiValueCount - i - 1)) * intTemp);
        }
        // Values above the midpoint are negative in two's complement; subtracting 2*mid + 2 equals
        // subtracting 256^count. One byte 0xFF gives 255 - 254 - 2 = -1, and 0x80 gives 128 - 256
        // = -128.
        if (uintTemp > uintMidValue)
        {
          iCPValue = (int)uintTemp - (int)uintMidValue * 2 - 2;
        }
        else
          iCPValue = (int)uintTemp;
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    /// <summary>
    /// 将整数转换为byte数组，数组长度为length
    /// </summary>
    /// <param name="iCPValue">需要进行转换的整数</param>
    /// <param name="iLength">原始数据的长度</param>
    /// <returns>长度为length的byte数组</returns>
    public ArrayList CvtInt2ByteArrayList(int iCPValue, int iLength)
    {
      ArrayList alResult = new ArrayList();
      try
      {
        CCustomExceptionHandler.HandleNew(alResult);
        // The loop counter only counts iLength bytes; each pass takes the current low byte and
        // shifts the value down, so the list is low-first. 0x1234 with iLength 3 gives [0x34,
        // 0x12, 0x00]. Higher bytes beyond iLength are dropped, and iLength of 0 or less gives an
        // empty list.
        for (int i = iLength - 1; i >= 0; i--)
        {
          int index = 0;
          index = iCPValue - (iCPValue / 256) * 256;
          iCPValue /= 256;
          alResult.Add((byte)index);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (alResult);
    }

    /// <summary>
    /// 将长整数转换为byte数组，数组长度为length
    /// </summary>
    /// <param name="lCPValue">需要进行转换的长整数</param>
    /// <param name="iLength">原始数据的长度</param>
    /// <returns>长度为length的byte数组</returns>
    public ArrayList CvtLong2ByteArrayList(long lCPValue, int iLength)
    {
      ArrayList alResult = new ArrayList();
      try
      {
        CCustomExceptionHandler.HandleNew(alResult);
        // Same low-first split as CvtInt2ByteArrayList on a long, so up to eight bytes carry data.
        for (int i = iLength - 1; i >= 0; i--)
        {
          long index = 0;
          index = lCPValue - (lCPValue / 256) * 256;
          lCPValue /= 256;
          alResult.Add((byte)index);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return alResult;
    }

    //功能：将有符号整数转换为byte数组（高位在前）
    //入参：整数,数组长度
    //出参：数组
    public ArrayList CvtSignedInt2ByteArrayList(int iCPValue,int iLength)
    {
      ArrayList currResult = new ArrayList();
      try
      {
        CCustomExceptionHandler.HandleNew(currResult);
        uint uintTemp = 0;  
        // 256^iLength - 1 is the largest value the width holds: 255 for one byte, 65535 for two.
        uint uintEdge = (uint)Math.Pow(256, iLength) - 1;
    
        // Negative values become their two's complement over iLength bytes by adding 256^iLength:
        // -1 with two bytes gives 65535, -2 with one byte gives 254 (0xFE).
        if(iCPValue < 0)
        {
          uintTemp = (uint)((long)uintEdge + iCPValue + 1);
        }
        else
        {
          uintTemp = (uint)iCPValue;
        }
        // High-first: each pass divides by 256^i from the top weight down, so 300 with two bytes
        // gives 300/256 = 1, remainder 44, and the list [0x01, 0x2C]. CvtByteArrayToSignedInteger
        // reads this order back, turning [0xFF, 0xFF] into -1.
        for(int i = iLength-1;i>=0;i--)
        {
          uint iIndex = 0;
          iIndex = uintTemp/(uint)Math.Pow(256, i);
          uintTemp = uintTemp-iIndex*(uint)Math.Pow(256, i);
          currResult.Add((byte)iIndex);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }

    /// <summary>
    /// 将字符串转换为unicode编码的byte数组（每个字符高位在前），不足部分补0。
    /// </summary>
    /// <param name="sGUIValue">字符</param>
    /// <param name="iLength">输出字节数组长度</param>
    /// <returns>byte数组</returns>
    public ArrayList CvtUnicodeString2ByteArrayList(string sGUIValue, int iLength)
    {
      ArrayList currResult = new ArrayList();
      CCustomExceptionHandler.HandleNew(currResult);
      try
      {
        int length = sGUIValue.Length;
        // Each character is split into two bytes, high byte first: 'A' (0x0041) adds 0x00 then
        // 0x41.
        for (int i = 0; i < length; i++)
        {
          int temp = (int)Convert.ToChar(sGUIValue[i]);
          for (int j = 1; j >= 0; j--)
          {
            int index = 0;
            index = temp / (int)Math.Pow(256, j);
            temp = temp - index * (int)Math.Pow(256, j);
            currResult.Add((byte)index);
          }
        }
        // Pads with zero bytes up to iLength. When the string needs more than iLength bytes, no
        // padding is added and the list is longer than iLength.
        for (int i = 0; i < iLength - 2 * length; i++)
        {
          byte bTemp = 0;
          currResult.Add(bTemp);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }

    /// <summary>
    /// 将字符转换为BCD码格式，如222 到 02 22
    /// </summary>
    /// <param name="sBCDString">字符</param>
    /// <param name="iLength">输出字节数组长度</param>
    /// <returns>byte数组</returns>
    public ArrayList CvtBCD2ByteArrayList(string sBCDString, int iLength)
    {
      ArrayList currResult = new ArrayList();
      CCustomExceptionHandler.HandleNew(currResult);
      try
      {
        // i becomes the length of the text after padding, and every substring offset is measured
        // back from it.
        int i = sBCDString.Length;

        int iTemp = i;
        // Left-pads with '0' to 2*iLength digits: "222" with iLength 2 becomes "0222", giving
        // 0x02, 0x22. Longer input is not cut, and the loop then uses only its rightmost 2*iLength
        // digits.
        while (iTemp < 2 * iLength)
        {
          sBCDString = "0" + sBCDString;
          iTemp++;
        }
        if (i < 2 * iLength)
          i = 2 * iLength;

        byte bLow = 0;
        byte bHigh = 0;

        // j counts down, so the first pair taken is the leftmost in use and the bytes come out in
        // the same order as the text.
        for (int j = iLength - 1; j >= 0; j--)
        {
          // bHigh is the left digit of each pair and becomes the high nibble; bLow becomes the low
          // nibble.
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 2, 1), out bHigh);
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 1, 1), out bLow);
          // Each nibble comes from one character, so it is at most 15; any hex letter (10 to 15)
          // is rejected with custom exception 1073, leaving only decimal digits.
          if ((bHigh > 9 && bHigh <= 15) || (bLow > 9 && bLow <= 15))
          {
            CCustomException ex = CCustomExceptionHandler.CreateException(1073,this.GetType().ToString(), "CvtBCD2ByteArrayList", Environment.StackTrace.ToString());
            throw ex;
          }
          int Temp = bHigh*16 + bLow;
          currResult.Add((byte)Temp);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }

    //功能：16进制字符串转换成ByteArrayList,不检查数字是否大于9,
    //      结果中字节的顺序与CvtBCD2ByteArrayList相反。
    //结果：byte数组。
    public ArrayList CvtBCH2ByteArrayList(string sBCDString, int iLength)
    {
      ArrayList currResult = new ArrayList();
      CCustomExceptionHandler.HandleNew(currResult);
      try
      {
        int i = sBCDString.Length;

        int iTemp = i;
        while (iTemp < 2 * iLength)
        {
          sBCDString = "0" + sBCDString;
          iTemp++;
        }
        if (i < 2 * iLength)
          i = 2 * iLength;

        byte bLow = 0;
        byte bHigh = 0;

        // Same padding as CvtBCD2ByteArrayList, but j counts up, so the rightmost pair becomes the
        // first byte: "1234" with iLength 2 gives 0x34, 0x12. BCHToTxt reads this order back.
        for (int j = 0; j <= iLength - 1; j++)
        {
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 2, 1), out bHigh);
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 1, 1), out bLow);
          int Temp = bHigh * 16 + bLow;
          currResult.Add((byte)Temp);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }

    //CRBT特殊的16进制转byte方式，长度不足用F补足
    //入参：CP值十六进制序列，
    //出参：byte数组
    public ArrayList CvtBCHR2ByteArrayList(string sBCDString, int iLength)
    {
      ArrayList currResult = new ArrayList();
      CCustomExceptionHandler.HandleNew(currResult);
      try
      {
        int i = sBCDString.Length;
        int iTemp = i;
        // Pads on the right with 'F' rather than on the left: "123" with iLength 2 becomes "123F",
        // giving 0x12, 0x3F. Input longer than 2*iLength keeps only its rightmost 2*iLength
        // characters.
        while(iTemp < 2*iLength)
        {
          sBCDString += "F";
          iTemp++;
        }
        if(i < 2*iLength)
          i = 2*iLength;

        byte bLow = 0;
        byte bHigh = 0;

        for (int j = iLength - 1; j >= 0; j--)
        {
          CvtHexstringToByte(sBCDString.Substring(i - j*2 - 2, 1), out bHigh);
          CvtHexstringToByte(sBCDString.Substring(i - j*2 - 1, 1), out bLow);
          int Temp = bHigh*16 + bLow;
          currResult.Add((byte) Temp);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }

    //功能：bcd string ->byteArrayList
    //入参：CP值十六进制序列
    //出参：byte数组,若长度不足，前面部分补为0
    public ArrayList CvtBCDString2ByteArrayList(string sBCDString, int iLength)
    {
      ArrayList currResult = new ArrayList();
      CCustomExceptionHandler.HandleNew(currResult);
      try
      {
        int i = sBCDString.Length;

        int iTemp = i;
        // Left-pads with '0' like CvtBCD2ByteArrayList and keeps the text order, but hex letters
        // pass through: "A1" with iLength 2 becomes "00A1", giving 0x00, 0xA1.
        while (iTemp < 2 * iLength)
        {
          sBCDString = "0" + sBCDString;
          iTemp++;
        }
        if (i < 2 * iLength)
          i = 2 * iLength;

        byte bLow = 0;
        byte bHigh = 0;

        for (int j = iLength - 1; j >= 0; j--)
        {
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 2, 1), out bHigh);
          CvtHexstringToByte(sBCDString.Substring(i - j * 2 - 1, 1), out bLow);
          int Temp = bHigh * 16 + bLow;
          currResult.Add((byte)Temp);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (currResult);
    }
    #endregion
    #region 于协议无关的字符\数值检查
    //功能：bcd码转换为数字串，遇到F结束，并去掉无效的头0字符。
    //入参：bcd码
    //出参：string
    public string BCDToTxt(byte[] bBCD)
    {
      string sTemp = string.Empty;  
      try
      {
        // Bytes are read in array order, high nibble first, so {0x12, 0x3F} gives "123".
        for (int i = 0; i < bBCD.Length; i++)
        {
          int iDigit10 = bBCD[i] / 16;
          char chDigit10 = this.IntToHexChar(iDigit10);
          int iDigit1 = bBCD[i] - iDigit10 * 16;
          char chDigit1 = this.IntToHexChar(iDigit1);
          // Nibbles 10 to 14 raise custom exception 1073; 15 is allowed because it marks the end
          // of the digits.
          if ((iDigit10 > 9 && iDigit10 < 15) || (iDigit1 > 9 && iDigit1 < 15))
          {
            CCustomException ex = CCustomExceptionHandler.CreateException(1073, this.GetType().ToString(), "BCDToTxt", Environment.StackTrace.ToString());
            throw ex;
          }
          // A high nibble of F ends the text before this byte; a low nibble of F keeps the high
          // digit and then ends.
          if (iDigit10 == 15)
            break;
          if (iDigit1 == 15)
          {
            sTemp += chDigit10.ToString();
            break;
          }
          sTemp += chDigit10.ToString() + chDigit1.ToString();
        }

        //返回的字符串中去掉无效的头0字符
        if (sTemp.Length > 0)
        {
          int iPos = 0;
          // Skips leading '0's: "0012" becomes "12", and an all-zero string such as "000" becomes
          // "0".
          while (sTemp[iPos] == '0')
          {
            iPos++;
            if (iPos >= sTemp.Length)
              break;
          }
          if (iPos >= sTemp.Length)
            sTemp = "0";
          else
            sTemp = sTemp.Substring(iPos);
        }
        else
        {
          // An empty result, from an empty array or a first byte with high nibble F, raises custom
          // exception 1108.
          CCustomException ex = CCustomExceptionHandler.CreateException(1108, this.GetType().ToString(), "BCDToTxt", Environment.StackTrace.ToString());
          throw ex;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return sTemp;
    }

    //功能：将bcd编码流转换为字符串，遇到大于9的半字节结束。
    //入参：bcd码数组
    //出参：string
    public string BCDSTR2TXT(byte[] bBCD)
    {
      string currResult = string.Empty;

      try
      {
        // Same nibble scan as BCDToTxt, but any nibble above 9 simply ends the text. No error is
        // raised, leading zeros stay and an empty string can be returned: {0x12, 0xA3} gives "12"
        // and {0x1A} gives "1".
        for(int i=0; i<bBCD.Length ;i++)
        {
          int iDigit10 = bBCD[i]/16;
          char chDigit10 = IntToHexChar(iDigit10);

          int iDigit1 = bBCD[i] - iDigit10 * 16;
          char chDigit1 = IntToHexChar(iDigit1);

          if(iDigit10 > 9)   //10模式的第一位
            break;

          if(iDigit1 > 9)   //10模式的第二位
          {
            currResult+=chDigit10.ToString();
            break;
          }

          currResult+=chDigit10.ToString()+chDigit1.ToString();
        }
      }
      catch(CCustomException err)
      {
        throw err;
      }
      catch(System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return(currResult);
    }

    //函数功能：将byte数组从最后一个字节开始转换为对应的十六进制字符串。
    public string BCHToTxt(byte[] bBCD)
    {
      string sTemp = string.Empty;
      try
      {
        // Reads bytes from last to first, two uppercase hex characters each, so {0x34, 0x12} gives
        // "1234". Every nibble is in 0..15, so IntToHexChar never rejects one here.
        for (int i = bBCD.Length - 1; i >= 0; i--)
        {
          int iDigit10 = bBCD[i] / 16;
          char chDigit10 = IntToHexChar(iDigit10);
          int iDigit1 = bBCD[i] - iDigit10 * 16;
          char chDigit1 = IntToHexChar(iDigit1);
          sTemp += chDigit10.ToString() + chDigit1.ToString();
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (sTemp);
    }

    #endregion
    //功能：byte数组转换为int（低位在前）。
    //入参：byte数组
    //出参：int
    public void LCvtByteArrayToInt(ref byte[] bDB,out int iCPValue)
    {
      iCPValue = 0;
      try
      {
        // An empty array raises custom exception 1042.
        if(bDB.Length <=0)
        {
          CCustomException ex = CCustomExceptionHandler.CreateException(1042,this.GetType().ToString(), "LCvtByteArrayToInt", Environment.StackTrace.ToString());
          throw ex;
        }
        iCPValue = 0;
        // Low-first: byte i has weight 256^i, so {0x01, 0x02} gives 0x0201 = 513.
        for (int i=0;i<bDB.Length;i++)
        {
          iCPValue =iCPValue +(int)Math.Pow(256,i)*bDB[i];
        }      
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }
    //功能：byte数组转换为int。
    //     该方法为数组的从高位到低位计算，与LCvtByteArrayToInt的计算方式相反。
    //入参：byte数组
    //出参：int
    public void BCvtByteArrayToInt(ref byte[] bDB,out int iCPValue)
    {
      iCPValue = 0;
      try
      {
        int length = bDB.Length;
        // An empty array raises custom exception 1042.
        if(length <=0)
        {
          CCustomException ex = CCustomExceptionHandler.CreateException(1042,this.GetType().ToString(), "LCvtByteArrayToInt", Environment.StackTrace.ToString());
          throw ex;
        }
        iCPValue = 0;
        // High-first: byte i has weight 256^(length-i-1), so {0x01, 0x02} gives 0x0102 = 258.
        for (int i=0;i<length;i++)
        {
          iCPValue =iCPValue +(int)Math.Pow(256,(length-i-1))*bDB[i];
        }      
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    //功能：将int转换为byte数组（低位在前），iLength为-1时按数值计算长度。
    //入参：int
    //出参：byte数组
    public void LCvtIntToByteArray(int iCPValue,out byte[] bDB,int iLength)
    {
      bDB = null;
      try
      {
        // Minimum byte count from log base 256 of the value: 1 gives 1 and 256 gives 2.
        int iLog = (int)Math.Floor(Math.Log(iCPValue,256)) + 1;
        // -1 asks for the minimum length: 4660 (0x1234) has a base-256 log of about 1.52, so two
        // bytes, {0x34, 0x12}.
        if(iLength == -1)
        {
          iLength = iLog;
        }
        else
        {
          // A requested length too short to hold the value raises custom exception 1104.
          if(iLength<iLog)
          {
            CCustomException ex = CCustomExceptionHandler.CreateException(1104,this.GetType().ToString(), "LCvtIntToByteArray", Environment.StackTrace.ToString());
            throw ex;
          }
        }
        bDB = new byte[iLength];
        if(iLength>iLog)
        {
          for(int i=0;i<iLength;i++)
          {
            bDB[i] = 0x00;
          }
        }
        int iIndex = 0;
        // Fills low byte first, so 4660 with iLength 4 gives {0x34, 0x12, 0x00, 0x00}.
        for(int i=0;i<iLength;i++)
        {
          iIndex = iCPValue - (iCPValue / 256) * 256;
          iCPValue /= 256;
          bDB[i] = (byte)iIndex;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    //功能：将 1033（十进制） -》2011（八进制）
    //入参：DEC
    //出参：OCT
    public int CvtIntDEC2OCT(int iDEC)
    {
      int retValue = 0;
      try
      {
        int i = 0;
        i = 1;
        int k = 0;
        // Each base-8 remainder is written as a decimal digit at the next power of ten. For 1033
        // the remainders are 1, 1, 0, 2, giving 2011. Zero or negative input skips the loop and
        // returns 0.
        while (iDEC > 0)
        {
          k = iDEC%8;
          iDEC = iDEC/8;
          retValue = retValue + (int)Math.Pow(10,i-1)*k;
          i++;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (retValue);
    }
    //功能：将1033（八进制） -》539（十进制）
    //入参：OCT
    //出参：DEC
    public int CvtIntOCT2DEC(int iOCT)
    {
      int retValue = 0;
      try
      {
        int i = 1;
        int k = 0;
        // Reads each decimal digit as an octal digit with weight 8^(i-1): 1033 gives 3 + 3*8 +
        // 0*64 + 1*512 = 539. A digit of 8 or 9 raises custom exception 1107, and zero or negative
        // input returns 0.
        while (iOCT > 0)
        {
          k = iOCT%10;          //按十进制中位数的变化
          iOCT = iOCT/10;
          if(k>7)
          {
            CCustomException ex = CCustomExceptionHandler.CreateException(1107,this.GetType().ToString(), "CvtIntDEC2OCT",Environment.StackTrace.ToString());
            throw ex;
          }
          retValue = retValue + (int)Math.Pow(8,i-1)*k;
          i++;
        }

      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (retValue);
    }

    //功能：byte数组转换为unicode字符串（每个字符低位在前），遇到0结束。
    //入参：byte数组
    //出参：unicode字符串
    public string LCvtArrayListToUnicodeString(ArrayList alCPValue)
    {
      string str = string.Empty;
      try
      {
        int temp = 0;
        // Takes Count/2 pairs, so a trailing odd byte is ignored. Each pair is low byte first, and
        // elements must be boxed bytes.
        for (int i = 0; i < alCPValue.Count/2; i++) 
        {
          temp = (byte) alCPValue[i*2] + (byte) alCPValue[i*2 + 1]*256;
          // The first zero code unit ends the string: {0x41, 0x00, 0x42, 0x00, 0x00, 0x00} gives
          // "AB".
          if(temp == 0)
            break;
          str += ((char) temp).ToString();
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (str);
    }

    //功能：byte数组转换为unicode字符串（每个字符低位在前），遇到0结束。
    //入参：byte数组
    //出参：unicode字符串
    public string LCvtByteArray2UnicodeString(byte[] ByteArray)
    {
      string str = string.Empty;
      try
      {
        int temp = 0;
        // Same low-first pairing and zero stop as LCvtArrayListToUnicodeString, over a byte array;
        // it reads the output of LCvtUnicodeString2ByteArray back.
        for(int i = 0;i< ByteArray.Length/2;i++) 
        {
          temp = ByteArray[i*2] + ByteArray[i*2 + 1] * 256;
          if(temp == 0)
            break;
          str += ((char) temp).ToString();
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (str);
    }

    //功能：byte数组转换为unicode字符串（每个字符高位在前），遇到0结束。
    //入参：byte数组
    //出参：unicode字符串
    public string BCvtByteArray2UnicodeString(byte[] ByteArray)
    {
      string str = string.Empty;
      try
      {
        int temp = 0;
        for(int i = 0;i< ByteArray.Length/2;i++) 
        {
          // High byte first, so {0x00, 0x41} gives "A". It reads the output of
          // CvtUnicodeString2ByteArrayList back, and the zero padding ends the string.
          temp = ByteArray[i*2] * 256 + ByteArray[i*2 + 1];
          if(temp == 0)
            break;
          str += ((char) temp).ToString();
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      return (str);
    }

    //功能：数组转换为int（低位在前）。
    public void LCvtArrayList2Int(ref ArrayList alCPValue,out int iCPValue)
    {
      iCPValue = 0;
      try
      {
        // An empty list raises custom exception 1042.
        if(alCPValue.Count <=0)
        {
          CCustomException ex = CCustomExceptionHandler.CreateException(1042,this.GetType().ToString(), "LCvtArrayList2Int", Environment.StackTrace.ToString());
          throw ex;
        }
        iCPValue = 0;
        // Runs from the highest index down, but each element's weight depends only on its index,
        // so the sum is the same as a forward loop: [0x34, 0x12] gives 4660.
        for (int i =alCPValue.Count-1;i>=0;i--)
        {
          // Elements may be boxed bytes, as the converters here produce, or ints. Low element
          // first.
          iCPValue = iCPValue + (int)Math.Pow(256,i)*Convert.ToInt32(alCPValue[i]);
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }    
    }

    /// <summary>
    /// Writes the string as UTF-16 into an array of exactly iLength bytes, and zero-fills the rest.
    /// </summary>
    public void LCvtUnicodeString2ByteArray(string sGUIValue, out byte[] ByteTemp, int iLength)
    {
      // Encoding.Unicode is little-endian UTF-16, so 'A' becomes 0x41, 0x00, the order
      // LCvtByteArray2UnicodeString reads.
      System.Text.Encoding ucode = System.Text.Encoding.Unicode;
      ByteTemp = null;
      try
      {
        ByteTemp = new byte[iLength];
        byte[] TempBytes = ucode.GetBytes(sGUIValue);
        // If the encoded string is longer than iLength, ArrayCopy raises custom exception 1104 and
        // nothing is copied.
        ArrayCopy(TempBytes, 0, ByteTemp, 0, TempBytes.Length);
        for (int i = TempBytes.Length; i < (iLength); i++)
        {
          ByteTemp[i] = 0;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }

    /// <summary>
    /// Checks that both ranges fit before calling Array.Copy, so an overrun raises custom exception
    /// 1104 instead of a library exception.
    /// </summary>
    private void ArrayCopy(System.Array aSource, int iSourceStartIndex, System.Array aTarget, int iTargetStartIndex, int iCopyLength)
    {
      try
      {
        // Only the upper ends are checked; a negative index or length reaches Array.Copy, whose
        // exception goes to HandleE.
        if (iSourceStartIndex + iCopyLength > aSource.Length || iTargetStartIndex + iCopyLength > aTarget.Length)
        {
          CCustomException ex = CCustomExceptionHandler.CreateException(1104, this.GetType().ToString(), "ArrayCopy", Environment.StackTrace.ToString());
          throw ex;
        }

        Array.Copy(aSource, iSourceStartIndex, aTarget, iTargetStartIndex, iCopyLength);
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
    }
    /// <summary>
    /// Same right-to-left digit sum and x-prefix stop as CvtHexstringToByte, but the full int is
    /// returned without narrowing: "0x1F4" gives 4 + 15*16 + 1*256 = 500.
    /// </summary>
    public void CvtHexstringToInt(string sHex, out int returnValue)
    {
      int tempValue = 0;
      try
      {
        int lenTemp = 0;
        // An empty string skips the loop and yields 0.
        lenTemp = sHex.Length;
        int tempDigit = 0;
        for (int i = (lenTemp - 1); i >= 0; i--)
        {
          char currChar = sHex[i];
          if (currChar.Equals('X') || currChar.Equals('x'))
            break;
          switch (currChar)
          {
            case 'A':
            case 'a':
              tempDigit = 10;
              break;
            case 'B':
            case 'b':
              tempDigit = 11;
              break;
            case 'C':
            case 'c':
              tempDigit = 12;
              break;
            case 'D':
            case 'd':
              tempDigit = 13;
              break;
            case 'E':
            case 'e':
              tempDigit = 14;
              break;
            case 'F':
            case 'f':
              tempDigit = 15;
              break;
            // Characters other than A to F in either case must parse as a decimal digit, or custom
            // exception 1098 is raised.
            default:
              string szCurrChar = currChar.ToString();
              try
              {
                tempDigit = int.Parse(szCurrChar);
              }
              catch
              {
                CCustomException ex = CCustomExceptionHandler.CreateException(1098, this.GetType().ToString(), "CvtHexstringToByte", Environment.StackTrace.ToString());
                throw ex;
              }
              break;

          }
          tempValue = tempValue + (int)Math.Pow(16, (lenTemp - i - 1)) * tempDigit;
        }
      }
      catch (CCustomException err)
      {
        throw err;
      }
      catch (System.Exception err)
      {
        CCustomExceptionHandler.HandleE(err);
      }
      returnValue = tempValue;
    }

    #endregion
  }
}

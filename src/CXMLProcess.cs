namespace cpservices
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.IO.Compression;
    using custom_exception;

    /// <summary>
	/// This provides structure for name value pair for XML attribute
    /// </summary>
    public struct AttribNameValue
    {
        public string sAttribName;
        public string sAttribVal;
		
        /// <summary>
		/// This provides constructor to fill the AttributeNameValuePair structure
        /// </summary>
        public AttribNameValue(string sSetAttrName, string sSetAttrVal)
        {
            sAttribName = sSetAttrName;
            sAttribVal = sSetAttrVal;
        }
    };

	/// <summary>
    /// This class encapsulates methods for XML file process.
    /// </summary>
	internal class CXMLProcess
	{
		/// CPMAJVERSLGTH - Major Version Characters Length 
		const int CPMAJVERSLGTH = 2;

		/// CPMAJVERSINDEX - Major Version Index
		const int CPMAJVERSINDEX = 0;

		/// CPMINVERSINDEX - Minor Version Index from Hyphen
		const int CPMINVERSINDEX = 2;

		
		/// Constructor
		public CXMLProcess(){}

        /// <summary>
        /// This provides a method for GetAttribute - 
        /// given XmlNode and Attribute string returns an Attribute value
        /// The caller method must provide valid inputs
        /// </summary>
        /// <param name="xnXMLContents"> XMLNode </param>
        /// <param name="sAttributeName"> Attribute Name </param>
        /// <returns> Attribute value if the attribute exists; otherwise null </returns>
		public string GetAttribute(ref XmlNode xnXMLContents, string sAttributeName)
		{
			// A null node is reported through the custom exception handler with code 1042 rather
			// than letting the indexer raise a NullReferenceException.
			if(xnXMLContents == null)
			{		
				CCustomException ex;
				ex = CCustomExceptionHandler.CreateException(1042u, this.GetType().ToString(), "GetAttribute",System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw ex;
			}

			// A missing attribute is not an error here; callers must test the result for null.
			if(xnXMLContents.Attributes[sAttributeName] != null)
			{
				return (xnXMLContents.Attributes[sAttributeName]).Value;
			}
			return null;
		}
		
		/// <summary>
		/// This provides a method for SetAttribute - if the attribute exist, 
		/// update the attribute value
		/// If the attribute didn't exist, throw an exception
		/// The caller method must provide valid inputs
		/// </summary>
		/// <param name = "xnXMLContents" > XMLNode </param>
		/// <param name = "sAttributeName" > Attribute Name </param>
		/// <param name = "sAttributeValue" > Attribute Value </param>
		/// <returns>void</returns>
		public void SetAttribute(ref XmlNode xnXMLContents, string sAttributeName, string sAttributeValue)
		{
			if(xnXMLContents == null)
			{
				CCustomException ex;
				ex = CCustomExceptionHandler.CreateException(1042u, this.GetType().ToString(), "SetAttribute",System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw ex;
			}

			// Only an existing attribute is updated; this method never creates one, so a missing
			// attribute raises code 1061.
			if(xnXMLContents.Attributes[sAttributeName] != null)
			{
				(xnXMLContents.Attributes[sAttributeName]).Value = sAttributeValue;
			}
			else
			{	// throw exception
				CCustomException ex;
				ex = CCustomExceptionHandler.CreateException(1061u, this.GetType().ToString(),	"SetAttribute", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw ex;
			}
		}
		
		/// <summary>
		/// This method is to SetValue for field (list attribute)
		/// </summary>
		public void SetFieldValue(string sTagName, int iListID, int iListLetID, string sFieldValue, ref XmlNode xnXMLDocRoot)
		{
			// The "//" prefix searches the whole document from any node, not just the children of
			// the given root, and the first matching node in document order wins.
			XmlNodeList xnlXMLDocList = xnXMLDocRoot.SelectNodes("//" + sTagName);
			bool bSet = false;
			XmlNode xnXMLDocRootChildLevel1;
			for (int iLevel1Index = 0; iLevel1Index < xnlXMLDocList.Count; iLevel1Index++)
			{
				xnXMLDocRootChildLevel1 = xnlXMLDocList[iLevel1Index];
				// Every node with this tag must carry a ListID; one without it aborts the search
				// with code 1082, even if a later node would have matched.
				if(xnXMLDocRootChildLevel1.Attributes["ListID"] == null)
				{	// throw exception
					CCustomException ex;
                    ex = CCustomExceptionHandler.CreateException(1082u, this.GetType().ToString(), "SetFieldValue", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ex;
				}
				// ListID is compared as invariant-culture text, so "07" in the XML never matches
				// the integer 7.
				if((xnXMLDocRootChildLevel1.Attributes["ListID"]).Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
				{
					// A ListLetID of -1 means "no list letter": it then matches only nodes that
					// have no ListLetID attribute, never a node that has one.
					if (iListLetID != -1)
					{
						if (xnXMLDocRootChildLevel1.Attributes["ListLetID"] != null)
						{
							if((xnXMLDocRootChildLevel1.Attributes["ListLetID"]).Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)))
							{
								xnXMLDocRootChildLevel1.InnerText = sFieldValue;
								bSet = true;
								break;
							}
						}
					}
					else
					{
						if (xnXMLDocRootChildLevel1.Attributes["ListLetID"] == null)
						{
							xnXMLDocRootChildLevel1.InnerText = sFieldValue;
							bSet = true;
							break;
						}
					}
				}
			}
			// Finding no node, or only nodes whose ListID/ListLetID pair differs, raises code 1060
			// instead of silently doing nothing.
			if(!bSet)
			{	// throw exception
				CCustomException ex;
				ex = CCustomExceptionHandler.CreateException(1060u, this.GetType().ToString(),	"SetFieldValue", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw ex;
			}
		}

		/// <summary>
		/// This method is to GetValue for field (list attribute)
		/// </summary>
		public void GetFieldValue(string sTagName, int iListID, int iListLetID, ref XmlNode xnXMLDocRoot,
			ref string sFieldValue)
		{
			// The search rules match SetFieldValue exactly, so a value written there can be read
			// back here with the same tag and IDs.
			XmlNodeList xnlXMLDocList = xnXMLDocRoot.SelectNodes("//" + sTagName);
			bool bSet = false;
			XmlNode xnXMLDocRootChildLevel1;
			for (int iLevel1Index = 0; iLevel1Index < xnlXMLDocList.Count; iLevel1Index++)
			{
				xnXMLDocRootChildLevel1 = xnlXMLDocList[iLevel1Index];
				if(xnXMLDocRootChildLevel1.Attributes["ListID"] == null)
				{	// throw exception
					CCustomException ex;
                    ex = CCustomExceptionHandler.CreateException(1082u, this.GetType().ToString(), "GetFieldValue", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ex;
				}
				if((xnXMLDocRootChildLevel1.Attributes["ListID"]).Value.Equals(iListID.ToString(NumberFormatInfo.InvariantInfo)))
				{
					if (iListLetID != -1)
					{
						if (xnXMLDocRootChildLevel1.Attributes["ListLetID"] != null)
						{
							if((xnXMLDocRootChildLevel1.Attributes["ListLetID"]).Value.Equals(iListLetID.ToString(NumberFormatInfo.InvariantInfo)))
							{
								sFieldValue = xnXMLDocRootChildLevel1.InnerText;
								bSet = true;
								break;
							}
						}
					}
					else
					{
						if (xnXMLDocRootChildLevel1.Attributes["ListLetID"] == null)
						{
							sFieldValue = xnXMLDocRootChildLevel1.InnerText;
							bSet = true;
							break;
						}
					}
				}
			}
			// On a miss the ref string is left unchanged and code 1060 is thrown.
			if(!bSet)
			{	// throw exception
				CCustomException ex;
				ex = CCustomExceptionHandler.CreateException(1060u, this.GetType().ToString(),	"GetFieldValue", System.Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
				throw ex;
			}
		}

		/// <summary>
		/// This provides a diagnostic operation for comparing codeplug version value and device version
		/// Returns true if codeplug version value match with device
		/// Returns false otherwise 
		/// </summary>
		/// <param name="sCPVers">Codeplug Vers to compare</param>
		/// <param name="sDevCPVers">Device Vers </param>
		/// <returns> Returns boolean if device vers match </returns>
		public bool CompareCPVersion(string sCPVers, string sDevCPVers)
		{
			bool bRetVal = false;
			// "All" matches every device version; the match is case-sensitive.
			if(sCPVers.Equals("All"))
			{
				bRetVal = true;
			}
			else if (sCPVers.Length.Equals(4))
			{
				// A four-character version needs an exact match, for example "0312" matches only
				// "0312".
				if(sCPVers.Equals(sDevCPVers))
				{
					bRetVal = true;
				}
			}
			else if (sCPVers.Length.Equals(5))
			{
				bool bDigitOnly = true;
				// Only the first four characters must be digits; the fifth is the "+" or "-"
				// suffix.
				for(int iDigitCount = 0; iDigitCount < 4; iDigitCount++)
				{
					if(!Char.IsDigit(sCPVers[iDigitCount]))
					{// not a digit, get out of the loop
						bDigitOnly = false;
						break;
					}
				}
				if(!bDigitOnly)
				{
					bRetVal = false;
				}
				else if (sCPVers.Substring(4).Equals("+"))
				{
					// The comparison is an ordinal-style string compare, which orders correctly
					// only while both sides are four digits; "0312+" matches a device "0315" but
					// not "0309".
					if(sDevCPVers.CompareTo(sCPVers.Substring(0,4)) >= 0)
					{
						bRetVal = true;
					}
				}
				else if (sCPVers.Substring(4).Equals("-"))
				{
					// "0312-" matches device versions up to and including "0312".
					if(sDevCPVers.CompareTo(sCPVers.Substring(0,4)) <= 0)
					{
						bRetVal = true;
					}
				}
				else
				{
					bRetVal = false;
				}
			}
			else if (sCPVers.Length.Equals(9))
			{
				bool bDigitOnly = true;
				// A nine-character form is a range "LLLL~HHHH"; position 4 must be the tilde and
				// every other position a digit.
				for(int iDigitCount = 0; iDigitCount < 9; iDigitCount++)
				{
					if(iDigitCount == 4)
					{
						if(Equals((sCPVers[iDigitCount]), '~'))
						{// ok here's another check
							continue;
						}
						else
						{// not the range separator, get out of the loop
							bDigitOnly = false;
							break;
						}
					}
					if(!Char.IsDigit(sCPVers[iDigitCount]))
					{// not a digit, get out of the loop
						bDigitOnly = false;
						break;
					}
				}
				if(!bDigitOnly)
				{
					bRetVal = false;
				}
				// The range test runs only when the format check passed.
				else if(sDevCPVers.CompareTo(sCPVers.Substring(0, 4)) >= 0 &&
				sDevCPVers.CompareTo(sCPVers.Substring(5)) <= 0)
				{
					bRetVal = true;
				}
			}
			else
			{
				// Any other length, including the empty string, never matches.
				bRetVal = false;
			}
			return bRetVal;
		}

		/// <summary>
		/// This provides a diagnostic operation for comparing Main Options feature validity
		/// Returns true if valid
		/// Returns false otherwise 
		/// </summary>
		/// <param name="sFdValue">Codeplug Value to compare</param>
		/// <param name="sDevFdValue">Device Value </param>
		/// <returns>bool</returns>
		public bool CompareFdValue(string sFdValue, string sDevFdValue)
		{
			// Split up the data into separate values.
			string[] sValueArr = null;
			bool bRetVal = false;

			// The codeplug value is a comma list; each item is tried in turn and the first match
			// ends the search, for example "3,5~9,12+" matches the device value 7.
			sValueArr = sFdValue.Split(",".ToCharArray()); // get array of all items value

			foreach (string sValue in sValueArr)
			{
				// Get instance of tiled for "~"
				int iOpIndex = sValue.IndexOf('~');
    
				// default value set for comparing
				int iDevValue = 0; 				
				// declared low value for comparison
				int iCompareLowValue = 0;  
				// declared high value for comparison
				int iCompareHighValue = 0; 
    
				// if ~ value found in the string 
				// Compare with between comparer value
				if (-1 != iOpIndex)
				{
					// Get device value
					iDevValue = System.Int32.Parse(sDevFdValue);
					// Get low value
					iCompareLowValue = System.Int32.Parse(sValue.Substring(0, iOpIndex));
					// Get high value
					iCompareHighValue = System.Int32.Parse(sValue.Substring((iOpIndex + 1)));

					// match found in between comapre values of lowand high
					if ((iDevValue >= iCompareLowValue) && (iDevValue <= iCompareHighValue))
					{
						// For a range item such as "5~9", both bounds are inclusive.
						bRetVal = true;
						break;
					}
				}

				// Get instance of tiled for "+"
				iOpIndex = sValue.IndexOf("+");       
        
				// if "+" value found in the string
				// compare the value greater than comparerholder value
				if(-1 != iOpIndex)
				{
					// Get device value
					iDevValue = System.Int32.Parse(sDevFdValue);
					// Get low value
					iCompareLowValue = System.Int32.Parse(sValue.Substring(0, iOpIndex));

					// if device value greater comparer value then match found 
					if(iDevValue >= iCompareLowValue)
					{
						// An item such as "12+" matches any device value of 12 or more.
						bRetVal = true;
						break;
					}
				}
      
				// Get instance of tiled for "-"
				iOpIndex = sValue.IndexOf("-");
        
				// if "-" value found in the string
				// compare the value less than comparerholder value
				if(-1 != iOpIndex)
				{
					// Get device value
					iDevValue = System.Int32.Parse(sDevFdValue);
					// Get high value
					iCompareHighValue = System.Int32.Parse(sValue.Substring(0, iOpIndex));
					// An item such as "4-" matches any device value of 4 or less.
					if (iDevValue <= iCompareHighValue)
					{
						bRetVal = true;
						break;
					}
				}
				
				// if no operation found in the string 
				// compare with CompareTo method
				if (0 == sDevFdValue.CompareTo(sValue))
				{
					bRetVal = true;
					break;
				}
			}
			// An empty list, or one with no matching item, returns false.
			return bRetVal;
		}
    }
}

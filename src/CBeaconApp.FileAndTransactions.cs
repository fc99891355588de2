/*
 * Part of CBeaconApp that writes encrypted XML to disk, passes undo, redo, update and transaction
 * calls on to m_xhCPXmlHandling, checks a template's version, and packs user tone procedure
 * settings into section data. WriteFile and the class share m_fs and m_fi: a read-only stream held
 * on the current file has to be closed before that file can be rewritten, and is reopened
 * afterwards. The public wrappers all rethrow CCustomException unchanged and pass any other
 * exception to CCustomExceptionHandler.HandleE, sometimes with a specific code. CalculateUserTPL
 * takes the offset and mask from m_xdUnpackPackDoc and the frequency from the GUI XML, then writes
 * nine bytes at baseAddress plus that offset.
 */
using System;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Security;

using System.Reflection.Emit;

using CommunicationController;
using custom_exception;

namespace cpservices
{
	/// <summary>
	///CBeaconApp  - Top level Component interface for Client Programmer GUI and 
	///               Client Programmer Manager Core dll.
	/// </summary>
	internal partial class CBeaconApp
	{
		#region structure
		/// <summary>
		/// Holds a type ID in both string and UInt16 form with its structure, the same pair for an
		/// associated type, and two flags.
		/// </summary>
		public struct TypeStruct
		{
			public string sTypeID;
			public UInt16 usTypeID;
			public string sStructure;
			public string sAssociatedTypeID;
			public UInt16 usAssociatedTypeID;
			public string sAssociateStructure;
			public bool blIsListLetNeeded;
			public bool blReadOnly;

		}
		#endregion structure

		#region Methods


		/// <summary>
		/// Encrypts ByteXML with EncryptAndSaveXML and writes it to the path, reporting each kind
		/// of failure as a CCustomException code. On success m_fi describes the written file and
		/// m_fs is open on it read-only.
		/// </summary>
		private void WriteFile( string sPathAndFileName, ref Byte[] ByteXML )
		{
			bool blFileExistsOrigin = false;
			bool blFileExistsRestore = false;
			bool blWasFileHidden = false;
			bool blFileCreated = false;

            FileStream fsOriginal = null;
            FileInfo fiInfo = null;

			// m_fs is opened with FileShare.Read, so while it stays open on this path the write
			// below cannot open the file. blFileExistsRestore makes every exit path, failed ones
			// included, reopen m_fs on m_fi.
			if ( m_fs != null && m_fi != null && sPathAndFileName.Equals(m_fi.FullName) )
			{
				if ( m_fs != null )
				{
					m_fs.Close();
					m_fs = null;
				}
				blFileExistsRestore = true;
			}

			try
			{
				try
				{
					//Check content whether is null
					if ( ByteXML == null )
					{
						// A null buffer is rejected before the file is touched, so nothing on disk
						// changes.
						CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_Ctmpnp_Cont), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
						throw e;
					}

					// Check whether the file is exist first =begin=
					fiInfo = new FileInfo( sPathAndFileName );
					blFileExistsOrigin =fiInfo.Exists;
					// Read-only files are refused rather than having the flag cleared.
					if( fiInfo.Exists && ((fiInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) )
					{
						CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_FBSF_RF), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
						throw e;
					}
					if( fiInfo.Exists && ((fiInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) )
					{
						// Attributes is replaced by Archive alone, which clears Hidden so the file
						// can be opened for writing. blWasFileHidden makes both the success path
						// and the failure paths set Hidden back.
						fiInfo.Attributes = FileAttributes.Archive;
						blWasFileHidden = true;
					}
					// Check whether the file is exist first =end=

					try
					{
						// Open an original file
						fsOriginal = fiInfo.Open(FileMode.Create, FileAccess.Write, FileShare.Read);

					}
					catch( IOException )
					{
						// FileMode.Create truncates an existing file, so once the open succeeds
						// the old content is gone.
						CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_CTF_WF), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
						throw e;
					}

					try
					{
						// Write file content
						byte[] bEncrypted = new byte[ByteXML.Length];
						// bEncrypted is passed by ref, so the length written is the one it has
						// after encryption, not necessarily ByteXML.Length.
						EncryptAndSaveXML(ByteXML, ref bEncrypted);
						fsOriginal.Write(bEncrypted, 0, bEncrypted.Length );
					}
					catch (IOException)
					{
						// FileInfo caches Exists, so Refresh is needed. A file that was absent
						// before this call but is present now counts as created here, and the
						// cleanup deletes it.
						fiInfo.Refresh();
						if( !blFileExistsOrigin && fiInfo.Exists )
						{
							blFileCreated = true;
						}
						CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_MW_OL), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
						throw e;
					}

					// Restore file archive flags if changed
					if( blWasFileHidden )
					{
						fiInfo.Attributes = FileAttributes.Hidden;
						blWasFileHidden = false;
					}
				}
				catch ( UnauthorizedAccessException )
				{
					CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_GFK_NA), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
					throw e;
				}
				catch ( System.Security.SecurityException )
				{
					CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_GFK_NA), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
					throw e;
				}
			}
			catch( CCustomException e )
			{
				// Restore file archive flags if changed
				if( blWasFileHidden )
				{
					// The hidden flag is put back before the exception is rethrown.
					fiInfo.Attributes = FileAttributes.Hidden;
				}
				// Release all resources
				if ( fsOriginal != null )
				{
					// The stream is closed before Delete because an open handle would keep the
					// file in use.
					fsOriginal.Close();
					if( blFileCreated )
					{
						fiInfo.Delete();
					}
					fsOriginal = null;
					fiInfo = null;
				}
				if( blFileExistsRestore == true )
				{
					// Reopens the read handle that was closed at entry, so the class keeps holding
					// the file as it did before the call.
					m_fs = m_fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				// Rethrow exception captured
				throw e;
			}
			catch( Exception )
			{
				// Any failure that is not a CCustomException gets the same cleanup, then is
				// reported under the single code cpem_CNC_AF.
				if( blWasFileHidden )
				{
					fiInfo.Attributes = FileAttributes.Hidden;
				}
				// Release all resources
				if ( fsOriginal != null )
				{
					fsOriginal.Close();
					if( blFileCreated )
					{
						fiInfo.Delete();
					}
					fsOriginal = null;
					fiInfo = null;
				}
				if( blFileExistsRestore == true )
				{
					m_fs = m_fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
				}
				// Create exception
				CCustomException e = CCustomExceptionHandler.CreateException( Convert.ToUInt32(CCustomException.HRESULT.cpem_CNC_AF), this.GetType().ToString(), "WriteFile", Environment.StackTrace.ToString(CultureInfo.InvariantCulture) );
				// Throw exception
				throw e;
			}
    
			// Release all resources
			if( blFileExistsRestore )
			{
				// The path matched the file already held, so m_fi still describes it and only the
				// write stream needs closing.
				if ( fsOriginal != null )
				{
					fsOriginal.Close();
					fsOriginal = null;
				}
			}
			else
			{			
				// A different file was written: the old read stream is closed, the write stream is
				// closed through m_fs, and m_fi switches to the new file.
				if ( m_fs != null )
				{
					m_fs.Close();
					m_fs = null;
				}
				m_fs = fsOriginal;
				if ( m_fs != null )
				{
					m_fs.Close();
					m_fs = null;
				}
				m_fi = fiInfo;
			}
			
			// Both branches end here, with m_fs open read-only on the file just written. Its
			// FileShare.Read keeps other writers out until the next WriteFile call.
			m_fs = m_fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read);
		}

		public void GetImageRef( string sTagName, ref string sImageInResource, ref string sImageInFile )
		{
			// Initialize return parameters
			sImageInResource = String.Empty;
			// Both outputs are cleared first, so the caller's earlier values are not passed into
			// GetImageName.
			sImageInFile = String.Empty;

			m_cfrFldRange.GetImageName( sTagName, ref sImageInResource, ref sImageInFile );
		}

		/// <summary>
		/// alTagName, alListID and alListLetID are read in parallel by index. The two ID lists need
		/// at least as many entries as alTagName, each convertible to an int. Each lookup adds one
		/// child to an UPDATES root, and an empty alTagName yields only the empty UPDATES element.
		/// </summary>
		public void GetComboBoxItem( ArrayList alTagName, ArrayList alListID, ArrayList alListLetID, ref string sFieldRanges )
		{
			try
			{
				// Create XmlDocument
				XmlDocument xdTemp = new XmlDocument();
				XmlDocument xdUpdates = new XmlDocument();
				LoadXmlString( ref xdUpdates,"<UPDATES></UPDATES>" );
				// Tag name
				for( int ii = 0; ii < alTagName.Count; ii++ )
				{
					m_xhCPXmlHandling.RetrieveComboxDisplayItem( (String)alTagName[ii], Convert.ToInt32(alListID[ii], NumberFormatInfo.InvariantInfo), Convert.ToInt32(alListLetID[ii], NumberFormatInfo.InvariantInfo), ref xdTemp );
					// xdTemp's root belongs to another document, so it must be deep-imported
					// before it can be appended. Because the import is a copy, xdTemp can be
					// refilled on the next pass.
					XmlNode xnode = xdUpdates.ImportNode( xdTemp.DocumentElement, true );
					xdUpdates.DocumentElement.AppendChild( xnode );
				}
				sFieldRanges = xdUpdates.OuterXml;
			}
			catch( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch( Exception e )
			{
				CCustomExceptionHandler.HandleE( e );
			}

		}
    
		/// <summary>
		/// Undo, Redo and EndUpdates only forward to the XML handler and add the shared exception
		/// mapping.
		/// </summary>
		public void Undo()
		{
			try
			{
				m_xhCPXmlHandling.Undo();
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				CCustomExceptionHandler.HandleE( e );
			}
		}

		public void Redo()
		{
			try
			{
				m_xhCPXmlHandling.Redo();
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				CCustomExceptionHandler.HandleE( e );
			}
		}

		public void EndUpdates()
		{
			try
			{
				m_xhCPXmlHandling.EndUpdates();
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				CCustomExceptionHandler.HandleE( e );
			}
		}


		/// <summary>
		/// Accepts only a TEMPLATEVERSION made of digits whose value is at most 2. For example "2"
		/// passes, while "3" and "1a" throw cpem_CCV_TV.
		/// </summary>
		private void CheckCPVersion( ref XmlDocument xdDoc )
		{
			if ( xdDoc.DocumentElement.Attributes["TEMPLATEVERSION"] != null )
			{		
                string version = xdDoc.DocumentElement.Attributes["TEMPLATEVERSION"].Value;
                for (int i = 0; i < version.Length; i++ )
                {
                    // The digit check runs before Convert.ToInt32, so text such as "1a" raises
                    // cpem_CCV_TV instead of a FormatException.
                    if (!Char.IsDigit(version[i]))
                    {
                        CCustomException e = CCustomExceptionHandler.CreateException((uint)CCustomException.HRESULT.cpem_CCV_TV,
                            this.GetType().ToString(), FTN_CHECKCPVERSION, Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
                        throw e;
                    }
                }
				// Templates newer than version 2 are rejected. An empty or missing TEMPLATEVERSION
				// attribute is rejected the same way.
				if ( version.Length == 0 || Convert.ToInt32(version) > Convert.ToInt32( "2" ) )
				{
					CCustomException e = CCustomExceptionHandler.CreateException( (uint)CCustomException.HRESULT.cpem_CCV_TV,
                        this.GetType().ToString(), FTN_CHECKCPVERSION, Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
					throw e;
				}
			}
			else
			{
				CCustomException e = CCustomExceptionHandler.CreateException( (uint)CCustomException.HRESULT.cpem_CCV_TV,
                    this.GetType().ToString(), FTN_CHECKCPVERSION, Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
				throw e;
			}
		}

        /// <summary>
        /// Calculate User NV TPL definition to SectionData.
        /// User tone procedure length is 9 bytes.
        /// </summary>
        /// <param name="userTPLName">"RWS_USERTPL1" "RWS_USERTPL2" "RWS_USERTPL3"</param>
        /// <param name="sectionData">HexFile's memory data</param>
        /// <param name="baseAddress">Sectiondata's base address</param>
        /// <param name="listID">List ID of "RWS_USER TPL1" etc node</param>
		#region CalculateUserTPL method
		private void CalculateUserTPL( string userTPLName, ref Byte[] sectionData, int baseAddress, XmlElement guiCP, int listID )
		{
			int offsetTPLStart = 0;
			XmlNode ndTPLPath;

			// Only these three names are accepted. Any other name throws before sectionData is
			// touched.
			if ( userTPLName == "RWS_USERTPL1")
				ndTPLPath = m_xdUnpackPackDoc.SelectSingleNode( "//RWS_USERTPL1" );
			else if ( userTPLName == "RWS_USERTPL2")
				ndTPLPath = m_xdUnpackPackDoc.SelectSingleNode( "//RWS_USERTPL2" );
			else if ( userTPLName == "RWS_USERTPL3")
				ndTPLPath = m_xdUnpackPackDoc.SelectSingleNode( "//RWS_USERTPL3" );
			else
			{
				CCustomException e = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.cpem_CreX_UndxN),
					this.GetType().ToString(),"CBeaconApp",Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
				throw e;
			}


			// Read TPL information from mdf file
			offsetTPLStart = Convert.ToInt32(ndTPLPath["OFFSET"].InnerText,CultureInfo.InvariantCulture);

			byte Mask;
			// The same mask is applied by PackByte to all nine bytes written below.
			m_cdcDataConvert.CvtHexstringToByte( ndTPLPath["MASK"].InnerText, out Mask );

			// Read tone frequency specified by GUI
			XmlNode xnListNode;
			m_xhCPXmlHandling.GetPtrToSpecificNode(userTPLName,listID,-1,out xnListNode);
			// Worked example for a target of 1000: SamplingTimingCounter = 1843200/1000 + 0.5 =
			// 1843 (0x0733) and StatusUpdateCounter = 921.6 + 0.5 = 922 (0x039A). LowLimitCounter
			// = 921600/985 - 922 truncates to 13, CenterLimitCounter = 922 - 921600/1015 truncates
			// to 14, and SevenPercentFreq = 70.
			double dbTargetFrequency = Convert.ToDouble(xnListNode.InnerText,CultureInfo.InvariantCulture);

			// Calculate SamplingTimingCounter val(2byte).
			double targetSamplingTimingCounter = ((2*921600)/dbTargetFrequency);
			// Rounded val
			ushort SamplingTimingCounter = (ushort)(targetSamplingTimingCounter+0.5);


			// Calculate StatusUpdateCounter val(2byte)
			double statusUpdateCounter = (921600.0/dbTargetFrequency);
			// Rounded val
			ushort StatusUpdateCounter = (ushort)(statusUpdateCounter+0.5);


			// Calculate LowLimitCounter val(1byte)
			// -12cent is good for all frequency
			byte LowLimitCounter = (byte)((921600/(dbTargetFrequency*0.985))-StatusUpdateCounter);

			// Calculate CenterLimitCounter val(1byte)
			// 12cent is good for all frequency
			byte CenterLimitCounter = (byte)(StatusUpdateCounter-(921600/(dbTargetFrequency*1.015)));

			// Calculate 7% frequency of target
			byte SevenPercentFreq = (byte)((dbTargetFrequency*0.07)+0.5);




			// Calculate HighFilterControlPatern val(1byte)
			byte dwHighFilterControlPatern = 0x00;
			bool freqInRange = false;
			// Ranges are inclusive at both ends, and the first matching entry in
			// m_userTPLToneFilter wins, so where ranges overlap the list order decides.
			for (int iTableIndex = 0; iTableIndex < m_userTPLToneFilter.Count; iTableIndex++)
			{
				UserTPLToneFilter tplFilter = (UserTPLToneFilter)m_userTPLToneFilter[iTableIndex];
				if (dbTargetFrequency >= tplFilter.minFreq &&
					dbTargetFrequency <= tplFilter.maxFreq)
				{
					freqInRange = true;
                    dwHighFilterControlPatern = tplFilter.filterValue; 		
					break;
				}
			}

			// This check comes before any PackByte call, so a frequency outside every range leaves
			// sectionData unchanged.
			if( freqInRange == false) //Track not found
			{
				CCustomException e = CCustomExceptionHandler.CreateException(Convert.ToUInt32(CCustomException.HRESULT.cpem_CreX_UndxN),
					this.GetType().ToString(),"CBeaconApp",Environment.StackTrace.ToString(CultureInfo.InvariantCulture));
				throw e;
			}

			// Calculate LowFilterControlPatern
			byte dwLowFilterControlPatern = dwHighFilterControlPatern;
            
			// Make TPL ctrl byte array
			PackByte( Mask, (byte)(SamplingTimingCounter%0x100)	,ref sectionData[baseAddress+offsetTPLStart+0] );
			// Together with the line above, the 16-bit counters are stored low byte first. Byte 2
			// and byte 8 both get the filter pattern, bytes 3 and 4 hold StatusUpdateCounter, and
			// bytes 5 to 7 hold the two limits and the seven-percent value. For 1000 the first
			// bytes are 0x33, 0x07.
			PackByte( Mask, (byte)(SamplingTimingCounter/0x100)	,ref sectionData[baseAddress+offsetTPLStart+1] );
			PackByte( Mask, dwHighFilterControlPatern			,ref sectionData[baseAddress+offsetTPLStart+2] );
			PackByte( Mask, (byte)(StatusUpdateCounter%0x100)	,ref sectionData[baseAddress+offsetTPLStart+3] );
			PackByte( Mask, (byte)(StatusUpdateCounter/0x100) ,ref sectionData[baseAddress+offsetTPLStart+4] );
			PackByte( Mask, LowLimitCounter						,ref sectionData[baseAddress+offsetTPLStart+5] );
			PackByte( Mask, CenterLimitCounter					,ref sectionData[baseAddress+offsetTPLStart+6] );
			PackByte( Mask, SevenPercentFreq					,ref sectionData[baseAddress+offsetTPLStart+7] );
			PackByte( Mask, dwLowFilterControlPatern			,ref sectionData[baseAddress+offsetTPLStart+8] );
		}
		#endregion

		public void BeginTransaction()
		{
			try
			{
				m_xhCPXmlHandling.BeginTransaction();
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				// BeginTransaction and CommitTransaction report non-custom failures under the same
				// code, cpem_BT_UA.
				CCustomExceptionHandler.HandleE( e, Convert.ToUInt32(CCustomException.HRESULT.cpem_BT_UA) );
			}
		}

		public void CommitTransaction()
		{
			try
			{
				m_xhCPXmlHandling.CommitTransaction();
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				CCustomExceptionHandler.HandleE( e, Convert.ToUInt32(CCustomException.HRESULT.cpem_BT_UA) );
			}
		}

		public void GetMDFFdEnabled(String strTagName, String strValueRange, out Boolean bEnabled)
		{
			// bEnabled is false unless the tag exists in the device's MDF data and CompareFdValue
			// finds the value within strValueRange.
			bEnabled = false;
			bool bExist = false;
			string value = "";
			try
			{
				m_cdiDeviceInfo.GetMDFFdValue(strTagName, out value,out bExist);
				if(bExist)
				{
					bEnabled = m_xpXmlProcess.CompareFdValue(strValueRange,value);
				}
			}
			catch ( CCustomException e )
			{
				// Can not create exception, throw originally
				throw e;
			}
			catch ( Exception e )
			{
				CCustomExceptionHandler.HandleE( e, (Convert.ToUInt32(CCustomException.HRESULT.cpem_GMDFFdE_U)) );
			}
		}

		#endregion Methods
	}
}

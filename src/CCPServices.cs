/*
 * Acts as the IDatabase service between callers and a radio or archive codeplug. It queries the
 * radio through string commands sent to IRadioCodeplugController.IoControl, records what it learns
 * in one shared CDeviceInfo, and hands codeplug reading, writing, archive and item editing to a
 * CBeaconApp. A read runs ReadDevice, then the radio queries, then CBeaconApp.ReadCodeplug, then
 * ResetDevice. A write or clone runs WriteDevice, then the CanWriteDevice checks, then
 * GetUpdateInfo, then CBeaconApp.WriteCodeplug, then ResetDevice, and the update state is cleared
 * afterwards. Most editing methods first read a valid-password flag from CDeviceInfo and throw
 * ERR_INVALID_PASSWORD when it is false. Most public methods rethrow CCustomException unchanged
 * and pass any other exception to CCustomExceptionHandler.HandleE with a method-specific error
 * code.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using custom_exception;
using constants;
using CommunicationController;

namespace cpservices
{
	/// <summary>
	/// Summary description for CCPServices.
	/// </summary>
	public class CCPServices: IDatabase
	{
		/// <summary>
		/// Undo and redo depth reported by GetUndoRedoLevel; both are one step.
		/// </summary>
		const ushort UNDOLEVEL				= 1;
		const ushort REDOLEVEL				= 1;
		const string ZERO					= "0";
		const string NINE					= "9";
		const int	DEFLISTID				= 0;
		const string TRUE					= "True";
		const int CPVERSLENGTH				= 4;
		/// <summary>
		/// Length of the slice GetUpdateInfo takes from each codeplug version string, starting at
		/// index 1.
		/// </summary>
		const int CPMAJVERSLENGTH			= 2;
		const int CPMINVERSLENGTH			= 2;
		/// <summary>
		/// Command strings sent through IRadioCodeplugController.IoControl; each private Get helper
		/// below passes one and receives the radio's answer back in the same ref string.
		/// </summary>
		private const string	SZ_QUERY_RADIO_UUID				=	"QUERYRADIOUUID";
		private const string	SZ_QUERY_RADIO_SERIALNUMBER		=	"QUERYRADIOSERIALNUMBER";
		private const string	SZ_QUERY_REPEATER_SERIALNUMBER	=	"QUERYREPEATERSERIALNUMBER";
		private const string	SZ_QUERY_RADIO_MODELNUMBER		=	"QUERYRADIOMODELNUMBER";
		private const string	SZ_QUERY_RADIO_CODEPLUGVERSION	=	"QUERYRADIOCODEPLUGVERSION";
		private const string	SZ_QUERY_RADIO_FIRMWAREVERSION	=	"QUERYRADIOFIRMWAREVERSION";
		private const string	SZ_QUERY_RADIO_LOWBATTERY		=	"QUERYRADIOBATTERYSTATUS";
		private const string	SZ_QUERY_RADIO_REGION			=	"QUERYRADIOREGION";
		private const string	SZ_QUERY_RADIO_SOFTWAREMODE		=	"QUERYRADIOSOFTWAREMODE";
		/// <summary>
		/// Sent by ResetDevice, which runs after a codeplug read as well as after a write.
		/// </summary>
		private const string	SZ_QUERY_RADIO_RESET		    =	"QUERYRADIORESET";

		/// <summary>
		/// Method names recorded in the custom exceptions this class creates, alongside the class
		/// name and the stack trace text.
		/// </summary>
		const string FTN_READDEVICE			= "ReadDevice";
		const string FTN_WRITEDEVICE		= "WriteDevice";
		const string FTN_CLONEDEVICE		= "CloneDevice";
		const string FTN_READARCHIVE		= "ReadArchive";
		const string FTN_WRITEARCHIVE		= "WriteArchive";
		const string FTN_ADD				= "Add";
		const string FTN_DELETE				= "Delete";
		const string FTN_RETRIEVEITEM		= "RetrieveItem";
		const string FTN_MODIFYITEM			= "ModifyItem";
		const string FTN_GETDOCUMENT		= "GetDocument";
		const string FTN_RECOVERCP			= "RecoverCP";
		const string FTN_ADDLANGPACKREQUEST			= "AddLangPackRequest";
		const string FTN_DELLANGPACKREQUEST			= "DelLangPackRequest";

		/// <summary>
		/// Shared device state: region, codeplug version, model, firmware, the valid-password flag,
		/// and the pending update type and archive version all live here. Later calls read what
		/// earlier calls set.
		/// </summary>
		CDeviceInfo			m_cdiDeviceInfo		= null;
		CXMLProcess			m_xpXmlProcess		= null;
		XmlDocument			m_xdTypeIDDoc		= null;
		XmlDocument			m_xdPackUnpackDoc	= null;

		/// <summary>
		/// Performs the codeplug and document work; it is given m_cdiDeviceInfo by reference when
		/// it is built.
		/// </summary>
		CBeaconApp			m_beaconApp			= null;

		/// <summary>
		/// Constructor 
		/// </summary>
		public CCPServices(ref string sInstallPath)
		{
			try
			{
				// CDeviceInfo has to exist first, because CBeaconApp takes it as a constructor
				// argument.
				m_cdiDeviceInfo		= new CDeviceInfo(ref sInstallPath);
				m_xpXmlProcess		= new CXMLProcess();

				m_beaconApp = new CBeaconApp(ref m_cdiDeviceInfo, ref sInstallPath);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Non-custom failures during construction are reported as
				// ERR_SERVICCE_INSTANCE_CREATE_FAILED; custom ones pass through unchanged above.
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_SERVICCE_INSTANCE_CREATE_FAILED);
			}
		}

		#region IDatabase Overriden functions
		/// <summary>
		/// Entry function into CPServices
		/// </summary>
		public void ReadDevice(IRadioCodeplugController Communication, ref string RetrievedXML, ref bool AutoCorrectionReq, CCPTags.SetProgressBar pfSetProgressBar)
		{
			try
			{
				string sRadioCPVer = string.Empty;
				string sRadioModelNum = string.Empty;
				string sRadioFWVer = string.Empty;
				string sRadioRegion = string.Empty; 

				// The region comes back as a numeral and is mapped to a name before it is stored;
				// values outside "0" to "3" are stored unchanged.
				GetRadioRegionID(Communication, ref sRadioRegion);
				RegionID2String(ref sRadioRegion);
				m_cdiDeviceInfo.SetRegion(sRadioRegion);

				// The radio's queried codeplug version becomes the stored version, and
				// GetUpdateInfo later compares whatever is stored with a fresh query.
				GetAndValidateRadioCPVer(Communication, out sRadioCPVer);
				m_cdiDeviceInfo.SetCPVer(sRadioCPVer);

				GetRadioModelNum(Communication, ref sRadioModelNum);
				m_cdiDeviceInfo.SetModel(sRadioModelNum);

				GetRadioFWVer(Communication, ref sRadioFWVer); 
				m_cdiDeviceInfo.SetFirmwareVer(sRadioFWVer);

				// Beacon2 Read Radio included from here
				if(pfSetProgressBar != null)
				{
					// The callback is optional; it is told the static-data read stage before the
					// codeplug itself is read.
					pfSetProgressBar((int)CCPTags.ProgressID.PROGRESSID_READSTATICDATA);
				}

				// All four radio properties are stored before this call, so device info is
				// complete while the codeplug is read. If ReadCodeplug throws, the reset below is
				// skipped.
				m_beaconApp.ReadCodeplug(ref Communication, ref RetrievedXML, ref AutoCorrectionReq, pfSetProgressBar);
				// On this read path too, a reset failure is reported as
				// ERR_RESET_DEVICE_FAILED_AFTER_WRITE. After the reset, the AutoCorrectionReq
				// value set by ReadCodeplug is overwritten with CCPTags.AutoCorrect.
				ResetDevice(Communication);

				// Hard coded at the momemnt, if required it can be made calculated value
				AutoCorrectionReq = CCPTags.AutoCorrect;

			}//try close
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Non-custom failures anywhere in the read, including the radio queries, are
				// reported as ERR_READDEVICE_CPSERVICE.
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_READDEVICE_CPSERVICE);
			}
		}//end of read device
		/// <summary>
		/// Retvieves the Radio Type
		/// </summary>
		/// <param name="sModelNum"></param>
		/// <param name="sRadioType"></param>
		public void GetRadioType(string sModelNum, ref string sRadioType)
		{
			try
			{
				string sCPVer = string.Empty;
				string sRadioFWVer = string.Empty;

				// An unknown model is rejected before any lookup, and the exception records
				// WriteDevice as its source.
				if(!m_cdiDeviceInfo.ValidateModel(sModelNum))
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_MODEL, this.GetType().ToString(),  FTN_WRITEDEVICE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}	


				// The radio class is looked up with the model name that modelinfo gives sModelNum.
				m_cdiDeviceInfo.GetModelFreq(sModelNum, out string sModel, out string sFreqType);
				m_cdiDeviceInfo.GetRadioClass(sModel, out sRadioType);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Shares the error code of ReadDevice.
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_READDEVICE_CPSERVICE);
			}
		}

		/// <summary>
		/// Shared by plain writes and clones. The clone flag changes which serial-number outcome
		/// CanWriteDevice rejects, and it is also passed on to WriteCodeplug.
		/// </summary>
		public void WriteDevice(IRadioCodeplugController Communication, CCPTags.SetProgressBar pfSetProgressBar, bool clone)
		{
			string sRadioCPVer	= string.Empty;
			string sCPVer		= string.Empty;
			
			try
			{
				// Check if valid read
				if(!CanWriteDevice(Communication, clone, false))
				{
					// CanWriteDevice is called with bNag2025Warn false. Its failed checks throw,
					// and those exceptions reach the catch below, so this return runs only if it
					// yields false.
					return;
				}
				
				// Save the CPVer before doing update
				m_cdiDeviceInfo.GetCPVer(out sCPVer);

				// GetUpdateInfo stores the chosen type and the stored version in m_cdiDeviceInfo
				// through SetUpdTypeArchVer. The finally block clears both with
				// ResetUpdTypeArchVer.
				ushort UpdateType	= 0;
				// Compare the version the device, XML and Radio. Take corrective actions where required.
				GetUpdateInfo(Communication, ref UpdateType);

				// this must be done after the full update. 
				// Full update overrides radioCPVersion to "0.0" so that all static data gets written,
				// but want to show actual number to user when file:saveAs.  Updating radioCP to the actual
				// number after every write is necessary to correctly determine the next update type.
				GetAndValidateRadioCPVer(Communication, out sRadioCPVer);
				// While WriteCodeplug runs, the stored version is the radio's. For example, with
				// "A" stored and "B" on the radio, the stored version is "B" during the write, and
				// the finally block sets "A" back.
				m_cdiDeviceInfo.SetCPVer(sRadioCPVer);

                if (pfSetProgressBar != null)
                {
                    // Progress moves to the static-data write stage before the codeplug write
                    // starts.
                    pfSetProgressBar((int)CCPTags.ProgressID.PROGRESSID_WRITESTATICDATA);
                }
                
				// Beacon2 Write codeplug
				m_beaconApp.WriteCodeplug(ref Communication, pfSetProgressBar, clone);
				// The reset is sent only after WriteCodeplug returns; if WriteCodeplug throws, no
				// reset is sent.
				ResetDevice(Communication);

                if (pfSetProgressBar != null)
                {
                    // Reports the static-data read stage once the write and the reset have
                    // finished.
                    pfSetProgressBar((int)CCPTags.ProgressID.PROGRESSID_READSTATICDATA);
                }
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Non-custom failures are reported as ERR_WRITEDEVICE_CPSERVICE.
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_WRITEDEVICE_CPSERVICE);
			}
			finally
			{	//clear out writeUpdateType and writeArchiveVer at end of every write
				// Runs whether the write succeeded, threw or returned early, so the update type
				// and archive version from GetUpdateInfo do not carry into the next write.
				m_cdiDeviceInfo.ResetUpdTypeArchVer();

				// An empty saved version means GetCPVer was not reached or returned nothing; in
				// that case the stored version is left as it is.
				if(sCPVer != string.Empty)
				{
					m_cdiDeviceInfo.SetCPVer(sCPVer);
				}
			}
		}//end of write device

		/// <summary>
		/// Asks the radio to reset with the reset query; the string answer is discarded.
		/// </summary>
		public void ResetDevice(IRadioCodeplugController communication)
		{
			try
			{
				string strResult = string.Empty;
				communication.IoControl(SZ_QUERY_RADIO_RESET, ref strResult);
			}
			catch (CCustomException ce)
			{
				// A custom failure is replaced by ERR_RESET_DEVICE_FAILED_AFTER_WRITE, with the
				// original error ID put as text in front of the stack trace argument. For example,
				// ID 42 gives "42" followed by the trace.
				uint nErrorCode = ce.ErrorID;

				CCustomException except = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_RESET_DEVICE_FAILED_AFTER_WRITE, 
					this.GetType().ToString(), FTN_WRITEDEVICE, 
					(nErrorCode).ToString() + Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));

				throw except;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_RESET_DEVICE_FAILED_AFTER_WRITE);
			}

		}

		/// <summary>
		/// Takes the same path as WriteDevice with clone set, so CanWriteDevice requires a radio
		/// whose serial number differs from the document's.
		/// </summary>
		public void CloneDevice(IRadioCodeplugController Communication, CCPTags.SetProgressBar pfSetProgressBar)
		{
			WriteDevice(Communication, pfSetProgressBar, true);
		}//end of clone codeplug

		/// <summary>
		/// Unlike the editing methods, opening an archive does not check the password flag.
		/// </summary>
		public void ReadArchive(string PathAndFileName)
		{
			try
			{
				m_beaconApp.OpenArchive(PathAndFileName);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_READARCHIVE_CPSERVICE);
			}
		}//end of read archive

		/// <summary>
		/// Saving is allowed only while m_cdiDeviceInfo reports a valid password. Otherwise
		/// ERR_INVALID_PASSWORD is thrown and rethrown unchanged by the custom catch.
		/// </summary>
		public void WriteArchive(string PathAndFileName)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.SaveArchive(PathAndFileName);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(),  FTN_WRITEARCHIVE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_WRITEARCHIVE_CPSERVICE);
			}
		}//end of write archive

		/// <summary>
		/// Uses the same password gate as WriteArchive; addedID is filled by m_beaconApp.Add only
		/// when the gate passes.
		/// </summary>
		public void Add(string typeName, ArrayList ListID, ref ArrayList addedID)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.Add(typeName, ListID, ref addedID);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_ADD, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_ADD_FUNCTION_CPSERVICE);
			}
			
		}//end of add

		/// <summary>
		/// ListID and ListLetID are passed to m_beaconApp.Delete as given, behind the password
		/// gate.
		/// </summary>
		public void Delete(string typeName, ArrayList ListID, ArrayList ListLetID)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.Delete(typeName, ListID, ListLetID);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_DELETE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_DELETE_FUNCTION_CPSERVICE);
			}
			
		}//end of delete

		/// <summary>
		/// XMLbuffer receives the retrieved items; it is left as given when the password check
		/// fails.
		/// </summary>
		public void RetrieveItem(ArrayList TagName, ArrayList ListID, ArrayList ListLetID, ref string XMLbuffer)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
                {
                    m_beaconApp.RetrieveItem(TagName, ListID, ListLetID, ref XMLbuffer);
                }
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_RETRIEVEITEM, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_RETRIEVEITEM_FUNCTION_CPSERVICE);
			}
			
		}//end of retrieve item

		/// <summary>
		/// XMLbuffer carries the change into m_beaconApp.ModifyItem and, being passed by ref,
		/// returns whatever it writes back.
		/// </summary>
		public void ModifyItem(ref string XMLbuffer)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
                    m_beaconApp.ModifyItem(ref XMLbuffer);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_MODIFYITEM, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_MODIFYITEM_FUNCTION_CPSERVICE);
			}

		}//end of modify item

		/// <summary>
		/// Returns the whole document from m_beaconApp.GetEntireDocument in XMLbuffer, behind the
		/// same password gate.
		/// </summary>
		public void GetDocument(ref string XMLbuffer)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.GetEntireDocument(ref XMLbuffer);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_GETDOCUMENT, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETDOCUMENT_FUNCTION_CPSERVICE);
			}
		}

		public void RecoverCP(string sCPDoc)
		{
			bool ValidPassword = false;
			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.RecoverCP(sCPDoc);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_RECOVERCP, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Non-custom failures go to HandleE without a method-specific error code, unlike
				// the other methods here.
				CCustomExceptionHandler.HandleE(e);
			}
		}

		/// <summary>
		/// For the radio target, the answer comes from the radio over Communication and the
		/// password flag is left alone. For any other TargetDevice, the answer comes from the
		/// archive, and the flag is set to true when no password is needed, so the gated methods
		/// then pass their check.
		/// </summary>
		public void IsPasswordRequired(IRadioCodeplugController Communication, ushort TargetDevice, ref bool PasswordRequired)
		{
			string sRadioModelNum	= string.Empty;
			string sRadioCPVer		= string.Empty;
			string sCPVer			= string.Empty;
			string sModel			= string.Empty;

			try
			{
				if(TargetDevice == (int)constants.CCPTags.TargetedDevice.RADIO)
				{
					PasswordRequired = m_beaconApp.IsRadioPasswordRequired(ref Communication);
				}
				else
				{
					PasswordRequired = m_beaconApp.IsArchivePasswordRequired();

        			// When a password is required the flag becomes false, which blocks every gated
        			// method until the flag is set true again.
        			m_cdiDeviceInfo.SetValidPassword(!PasswordRequired);
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_PASSWORD_FUNCTION_CPSERVICE);
			}
			
		}//end of is password required
		/// <summary>
		/// Returns the verdict of m_beaconApp in ValidPassword; this method does not itself change
		/// the flag that the gated methods check.
		/// </summary>
		public void ValidatePassword(string Password, ushort TargetDevice, ref bool ValidPassword)
		{
			try
			{
				ValidPassword = m_beaconApp.ValidatePassword(Password);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_INVALID_PASSWORD);
			}
		}//end of validate password

		/// <summary>
		/// With CurrentChoiceOnly false, full value ranges come from GetRanges; with it true, the
		/// combo box item comes from GetComboBoxItem. Both write into XMLbuffer.
		/// </summary>
		public void RetrieveRange(ArrayList TagName, ArrayList ListID, ArrayList ListLetID, bool CurrentChoiceOnly, ref string XMLbuffer)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					if(!CurrentChoiceOnly)
					{
						m_beaconApp.GetRanges(TagName, ListID, ListLetID, ref XMLbuffer);
					}
					else
					{
						m_beaconApp.GetComboBoxItem(TagName, ListID, ListLetID, ref XMLbuffer);
					}
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "RetrieveRange", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_RETRIEVERANGE_FUNCTION_CPSERVICE);
			}

		}

		public void GetAvail(string sTagName, string sType, out bool blAvail)
		{
			bool ValidPassword = false;
			// blAvail is set first, so the out value is defined even when the general catch lets
			// the method return after HandleE.
			blAvail = false;
			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.ValidateAvail(sTagName, sType, out blAvail);
				}
				else
				{
					blAvail = false;
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "GetAvail", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETAVAIL_FUNCTION_CPSERVICE);
			}
		}//end of get avail

		/// <summary>
		/// Not password-gated; bValid starts false for the same reason as blAvail in GetAvail.
		/// </summary>
		public void GetTreeNodeAvail(string strTnTag, out bool bValid)
		{
			bValid = false;
			try
			{
				m_beaconApp.ValidateTreeNodeAvail(strTnTag, out bValid);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETAVAIL_FUNCTION_CPSERVICE);
			}
		}

		/// <summary>
		/// Not password-gated; its error code comes from CCustomException.HRESULT rather than from
		/// customErrors.
		/// </summary>
		public void GetMDFFdEnabled(string strTagName, string strValueRange, out bool blEnabled)
		{
			blEnabled = false;
			try
			{	
				m_beaconApp.GetMDFFdEnabled(strTagName, strValueRange, out blEnabled);
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)CCustomException.HRESULT.cpem_GMDFFdE_U);
			}
		}

		/// <summary>
		/// Source and destination list and list-let ids are passed unchanged to m_beaconApp.Move,
		/// behind the password gate.
		/// </summary>
		public void	Move(string typeName, ushort SourceListID, ushort DestinationListID, ushort SourceListLetID, ushort DestinationListLetID)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.Move(typeName, SourceListID, DestinationListID, SourceListLetID, DestinationListLetID);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_MODIFYITEM, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_MOVE_FUNCTION_CPSERVICE);
			}
		}

		/// <summary>
		/// addedID and XMLBuffer come back from m_beaconApp.PasteItem; pasteOnSameArchive and isCut
		/// are passed through unchanged.
		/// </summary>
		public void PasteItem(ref int addedID, ref string XMLBuffer, string typeName, bool pasteOnSameArchive, bool isCut)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.PasteItem(ref addedID, ref XMLBuffer, typeName, pasteOnSameArchive, isCut);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "PasteItem", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_PASTEITEM_FUNCTION_CPSERVICE);
			}
		}


		/// <summary>
		/// Always reports one level of undo and one of redo from the class constants; no device or
		/// document state is read.
		/// </summary>
		public void GetUndoRedoLevel(ref ushort Undo, ref ushort Redo)
		{
            Undo = UNDOLEVEL;
            Redo = REDOLEVEL;
		}

		/// <summary>
		/// The answers come from m_cdiDeviceInfo, not from the document, so they reflect what was
		/// last stored there, for example by ReadDevice.
		/// </summary>
		public void GetProductInfo(ref string ProductName, ref string Model)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_cdiDeviceInfo.GetProductName(ref ProductName);
					m_cdiDeviceInfo.GetModel(out Model);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "GetProductInfo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETPRODUCTINFO_FUNCTION_CPSERVICE);
			}
		}//end of Get Product Info

		/// <summary>
		/// Image references for TagName come from m_beaconApp.GetImageRef, in resource form and in
		/// file form.
		/// </summary>
		public void GetImageInfo(string TagName, ref string ImageInResource, ref string ImageInFile)
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.GetImageRef(TagName, ref ImageInResource, ref ImageInFile);
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "GetImageInfo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETIMAGEINFO_FUNCTION_CPSERVICE);
			}
		}//end of Get Image Info

		/// <summary>
		/// Public, so callers can ask for the update type directly; WriteDevice also calls it
		/// before every write.
		/// </summary>
		public void GetUpdateInfo(IRadioCodeplugController Communication, ref ushort UpdateType)
		{
			string RadioCPVer = string.Empty;

			try
			{
				// The radio's version is queried fresh on each call and then compared with the
				// version currently stored in m_cdiDeviceInfo.
				GetAndValidateRadioCPVer(Communication, out RadioCPVer);
				//Validate on the RadioVer. 
				string XMLCPVer		= string.Empty;
				string TargetVer	= string.Empty;

				m_cdiDeviceInfo.GetCPVer(out XMLCPVer);

				// Both slices start at index 1 and are two characters long, so a version string
				// shorter than three characters throws and ends in the general catch. For example,
				// radio "03" against stored "05" gives FULL, equal slices give NONE, and radio
				// "07" gives PARTIAL. The comparison uses string.CompareTo, not numbers.
				string XMLCPMinVer	= XMLCPVer.Substring(1, CPMAJVERSLENGTH);
				string RadioCPMinVer= RadioCPVer.Substring(1, CPMAJVERSLENGTH);

				if(RadioCPMinVer.CompareTo(XMLCPMinVer) == 0)
				{	//if they ARE the same, full update recommended but not needed
					UpdateType = (ushort)constants.CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_NONE;
				}
				else if(RadioCPMinVer.CompareTo(XMLCPMinVer) < 0)
				{	//if radiovers less then xml vers, need full
					UpdateType = (ushort)constants.CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_FULL;
				}
				else
				{	//if radiovers greater then xml vers, partial update
					UpdateType = (ushort)constants.CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_PARTIAL;
				}

				// Stores the chosen type together with the stored version; the finally block in
				// WriteDevice clears them with ResetUpdTypeArchVer.
				m_cdiDeviceInfo.SetUpdTypeArchVer((short)UpdateType, XMLCPVer);
				
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_GETARCHIVEINFO_FUNCTION_CPSERVICE);
			}
		}//end of get update info

		/// <summary>
		/// Compares the radio's software mode with the document's MD_SOFTWAREMODE field, read with
		/// arguments 0 and -1; any nonzero CompareTo result counts as a mismatch.
		/// </summary>
		private bool SoftwareModeCompare(string radioSWMode)
		{
			string sSWMode = string.Empty;

			try
			{
				m_beaconApp.GetSingleFieldValue("MD_SOFTWAREMODE", 0, -1, ref sSWMode);

				if (radioSWMode.CompareTo(sSWMode) != 0)
				{
					return false;
				}

				return true;
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_SERIALNUM_COMPARE_FUNCTION_CPSERVICE);
				// Reached only if HandleE returns, in which case the failure is treated as a
				// mismatch.
				return false;
			}
		}

		/// <summary>
		/// True when the radio's serial number matches the document's MD_SERIALNUM field;
		/// CanWriteDevice uses this to tell the document's own radio from another one.
		/// </summary>
		private bool SerialNumCompare(string sRadioSerialNum)
		{
			string sXMLSerialNum = string.Empty;

			try
			{
				m_beaconApp.GetSingleFieldValue("MD_SERIALNUM", 0, -1, ref sXMLSerialNum);

				// A null radio serial number throws here and, through the general catch, yields
				// false if HandleE returns.
				if(sRadioSerialNum.CompareTo(sXMLSerialNum) != 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_SERIALNUM_COMPARE_FUNCTION_CPSERVICE);
				return false;
			}
		}

		/// <summary>
		/// The same check against MD_MODELNUM; CanWriteDevice rejects a write when the radio's
		/// model differs from the document's.
		/// </summary>
		private bool ModelCompare(string sRadioModelNum)
		{
			string sXMLModelNum = string.Empty;

			try
			{
				m_beaconApp.GetSingleFieldValue("MD_MODELNUM", 0, -1, ref sXMLModelNum);
				if(sRadioModelNum.CompareTo(sXMLModelNum) != 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}//end of try
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_MODEL_COMPARE_FUNCTION_CPSERVICE);
				return false;
			}
		}//end of model compare

		/// <summary>
		/// Each helper sends one query and leaves the radio's answer in the ref string. None of
		/// them catches, so failures go to the calling method's handlers.
		/// </summary>
		private void GetRadioUUID(IRadioCodeplugController Communication, ref string sRadioUUID)
		{
			Communication.IoControl(SZ_QUERY_RADIO_UUID, ref sRadioUUID);
		}

		private void GetRadioSerialNum(IRadioCodeplugController Communication, ref string sRadioSerialNum)
		{
			Communication.IoControl(SZ_QUERY_RADIO_SERIALNUMBER, ref sRadioSerialNum);
		}

		private void GetRadioSoftwareMode(IRadioCodeplugController Communication, ref string radioSWMode)
		{
			Communication.IoControl(SZ_QUERY_RADIO_SOFTWAREMODE, ref radioSWMode);
		}

		private void GetRadioModelNum(IRadioCodeplugController Communication, ref string sRadioModelNum)
		{
			Communication.IoControl(SZ_QUERY_RADIO_MODELNUMBER, ref sRadioModelNum);
		}

		private void GetRadioRegionID(IRadioCodeplugController Communication, ref string region)
		{
			Communication.IoControl(SZ_QUERY_RADIO_REGION, ref region);
		}

		/// <summary>
		/// The value is cleared before the query, as out requires, and the answer is returned as
		/// received. CanWriteDevice is the caller that checks it with ValidateCPVer.
		/// </summary>
		private void GetAndValidateRadioCPVer(IRadioCodeplugController Communication, out string sRadioCPVer)
		{
			sRadioCPVer = string.Empty;
			Communication.IoControl(SZ_QUERY_RADIO_CODEPLUGVERSION, ref sRadioCPVer);
		}

		private void GetRadioFWVer(IRadioCodeplugController Communication, ref string sRadioFWVer)
		{
			Communication.IoControl(SZ_QUERY_RADIO_FIRMWAREVERSION, ref sRadioFWVer);
		}//end of get Radio Firmware version

		/// <summary>
		/// Returns the battery status text; CanWriteDevice treats only the exact answer "1" as low.
		/// </summary>
		private void IsRadioBatteryLevelLow(IRadioCodeplugController Communication, ref string sRadioBatteryLevelLow)
		{
			Communication.IoControl(SZ_QUERY_RADIO_LOWBATTERY, ref sRadioBatteryLevelLow);
		}//end of batterylevelIsLow
		
		/// <summary>
		/// Closes m_beaconApp with no password check and no exception wrapping.
		/// </summary>
		public void Close()
		{
			m_beaconApp.Close();
		}
	/// <summary>
	/// Undo, Redo, EndUpdates and the two transaction calls below all apply the same password gate
	/// before forwarding to m_beaconApp.
	/// </summary>
	public void Undo()
	{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.Undo();
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "Undo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_UNDO_FUNCTION_CPSERVICE);
			}
		}

		public void Redo()
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.Redo();
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "Redo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_REDO_FUNCTION_CPSERVICE);
			}
		}
		/// <summary>
		/// Uses the same error code as Redo, and records the name Redo in its exception.
		/// </summary>
		public void EndUpdates()
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.EndUpdates();
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), "Redo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_REDO_FUNCTION_CPSERVICE);
			}
		}
		/// <summary>
		/// Failures here and in CommitTransaction are reported with the Add method's name and error
		/// code.
		/// </summary>
		public void BeginTransaction()
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.BeginTransaction();
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_ADD, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_ADD_FUNCTION_CPSERVICE);
			}		
		}
		public void CommitTransaction()
		{
			bool ValidPassword = false;

			try
			{
				m_cdiDeviceInfo.GetValidPassword(out ValidPassword);
				if(ValidPassword != false)
				{
					m_beaconApp.CommitTransaction();
				}
				else
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_PASSWORD, 
						this.GetType().ToString(), FTN_ADD, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_ADD_FUNCTION_CPSERVICE);
			}		
		}

		#endregion

		/// <summary>
		/// Change numerals to a string equivalent of the region
		/// </summary>
		/// <param name="sRadioRegion"></param>
		private void RegionID2String(ref string sRadioRegion)
		{
			// Only "0" to "3" are renamed, so "2" becomes "NAG". Any other answer, including an
			// empty one, stays as it came, and ValidateRegion in CanWriteDevice then judges it.
			switch (sRadioRegion)
			{
				case "0":
					sRadioRegion = "APAC";
					break;
				case "1":
					sRadioRegion = "LACR";
					break;
				case "2":
					sRadioRegion = "NAG";
					break;
				case "3":
					sRadioRegion = "EMEA";
					break; 
			}
		}

		/// <summary>
		/// The two-argument form forwards with bNag2025Warn true; WriteDevice calls the
		/// three-argument form with false.
		/// </summary>
		public bool CanWriteDevice(IRadioCodeplugController Communication, bool clone)
		{
			return CanWriteDevice(Communication, clone, true);
		}

		/// <summary>
		/// Is updating radio possible?
		/// </summary>
		/// <param name="Communication">Communication Interface.</param>
		/// <returns>true if allowed</returns>
		public bool CanWriteDevice(IRadioCodeplugController Communication, bool clone, bool bNag2025Warn)
		{
			// The checks run in a fixed order and the first failure throws: region, model
			// validity, model match with the document, serial-number rule, codeplug version, then
			// battery. Every failure is a thrown CCustomException; the only return in this method
			// returns true.
			string sRadioRegion	= string.Empty, model;
			string sFreqType, sModelNum;
			string sRadioModelNum = string.Empty, sRadioSerialNum= string.Empty;
			string sRadioBatteryLevelLow = string.Empty ;
			
			try
			{
				// The region is queried fresh and mapped to a name; here it is checked but not
				// stored, unlike in ReadDevice.
				GetRadioRegionID(Communication, ref sRadioRegion);
				RegionID2String(ref sRadioRegion);

				if(!m_cdiDeviceInfo.ValidateRegion(sRadioRegion))
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_REGION_INVALID , this.GetType().ToString(),  FTN_WRITEDEVICE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}

				m_cdiDeviceInfo.GetFreqType(out sFreqType);

				m_cdiDeviceInfo.GetModelNum(out sModelNum);
				m_cdiDeviceInfo.GetModel(out model);
				

				//Validate the clone/write action through model number.
				GetRadioModelNum(Communication, ref sRadioModelNum);

				// The queried model number must first be accepted by CDeviceInfo before it is
				// compared with the document.
				if(!m_cdiDeviceInfo.ValidateModel(sRadioModelNum))
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_MODEL, this.GetType().ToString(),  FTN_WRITEDEVICE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}	

				// A valid model that differs from the document's MD_MODELNUM is reported as
				// ERR_MODIFIED_MODEL_NUMBER.
				if(!ModelCompare(sRadioModelNum))
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_MODIFIED_MODEL_NUMBER, this.GetType().ToString(),  FTN_WRITEDEVICE, Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}

				//Validate the the clone/write action through serial number
				GetRadioSerialNum(Communication, ref sRadioSerialNum);
				bool bIsCurrentRadio = SerialNumCompare(sRadioSerialNum);

				// A write needs the same radio and a clone needs a different one. A clone with a
				// matching serial has bIsCurrentRadio true and gives ERR_CANNOT_WRITE_SAME_RADIO;
				// a plain write with a different serial has it false and gives
				// ERR_CANNOT_CLONE_SAME_RADIO.
				if((clone && bIsCurrentRadio == true) ||
					(!clone && bIsCurrentRadio == false))
				{
					CCustomException ce = CCustomExceptionHandler.CreateException(
						(bIsCurrentRadio == true ? (uint)customErrors.ERR_CANNOT_WRITE_SAME_RADIO : (uint)customErrors.ERR_CANNOT_CLONE_SAME_RADIO), 
						this.GetType().ToString(),  FTN_WRITEDEVICE, 
						Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}

				//Validate the the write action through codeplug version
				string sRadioCPVer2 = string.Empty;
				// A separate version query; ValidateCPVer decides whether the radio's version is
				// acceptable, and the exception records SetCPVer as its source.
				GetAndValidateRadioCPVer(Communication, out sRadioCPVer2);
				bool bValidCPVer = m_cdiDeviceInfo.ValidateCPVer(sRadioCPVer2);
				if(!bValidCPVer)
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_INVALID_CPVER , this.GetType().ToString(),  "SetCPVer", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}

				IsRadioBatteryLevelLow(Communication, ref sRadioBatteryLevelLow);
				// Only the exact answer "1" blocks the write; any other text, including an empty
				// answer, passes.
				if(sRadioBatteryLevelLow == "1")
				{
					CCustomException ce = CCustomExceptionHandler.CreateException((uint)customErrors.ERR_BATTERY_LEVEL_LOW, this.GetType().ToString(),  "GetUpdateInfo", Environment.StackTrace.ToString(NumberFormatInfo.InvariantInfo));
					throw ce;
				}
				

			}
			catch(CCustomException ce)
			{
				throw ce;
			}
			catch (System.Exception e)
			{
				// Non-custom failures, such as a failed radio query, are reported as
				// ERR_WRITEDEVICE_CPSERVICE.
				CCustomExceptionHandler.HandleE(e, (uint)customErrors.ERR_WRITEDEVICE_CPSERVICE);
			}
			return true;
		}
    }
}

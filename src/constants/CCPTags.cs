using System;
using System.Collections;

namespace constants
{
	/// <summary>
	/// Tags, enums and shared state of the codeplug services.
	/// </summary>
	public class CCPTags
	{
		/// <summary>
		/// Progress callback of the caller; it receives a ProgressID or a ChnlProgress value.
		/// </summary>
		public delegate void SetProgressBar(int iProgress);

		public enum ProgressID
		{
			PROGRESSID_READSTATICDATA = 0,
			PROGRESSID_WRITESTATICDATA = 1
		}

		/// <summary>
		/// Steps of a write; they go to the same callback as ProgressID, so their values differ.
		/// </summary>
		public enum ChnlProgress
		{
			PACK = 10,
			WRITE = 11
		}

		public enum TargetedDevice
		{
			RADIO = 0
		}

		/// <summary>
		/// Stored as a short that must lie in 0..2.
		/// </summary>
		public enum CP_UPDATETYPE
		{
			CP_UPDATETYPE_NONE = 0,
			CP_UPDATETYPE_FULL = 1,
			CP_UPDATETYPE_PARTIAL = 2
		}

		/// <summary>
		/// Set when a value read from the codeplug had to be corrected.
		/// </summary>
		public static bool AutoCorrect;

		/// <summary>
		/// Maps a digit or special character to the element name of its choice in a range.
		/// </summary>
		public static Hashtable m_hsTagIDs = new Hashtable();

		public static void LoadHashtable()
		{
			for (int i = 0; i <= 9; i++)
			{
				m_hsTagIDs[i.ToString(System.Globalization.NumberFormatInfo.InvariantInfo)] = "ID_" + i.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
			}
			m_hsTagIDs[CPRangeXML.SPACE] = "SPACE";
			m_hsTagIDs[CPRangeXML.QUOTE] = "QUOTE";
			m_hsTagIDs[CPRangeXML.DBLQUOTE] = "DBLQUOTE";
			m_hsTagIDs[CPRangeXML.Q_MARK] = "Q_MARK";
			m_hsTagIDs[CPRangeXML.COLON] = "COLON";
			m_hsTagIDs[CPRangeXML.DASH] = "DASH";
			m_hsTagIDs[CPRangeXML.PLUS] = "PLUS";
			m_hsTagIDs[CPRangeXML.COMA] = "COMA";
			m_hsTagIDs[CPRangeXML.DOT] = "DOT";
			m_hsTagIDs[CPRangeXML.SL] = "SL";
			m_hsTagIDs[CPRangeXML.OPEN_BRKT] = "OPEN_BRKT";
			m_hsTagIDs[CPRangeXML.CLOSING_BRKT] = "CLOSING_BRKT";
			m_hsTagIDs[CPRangeXML.EXCLAMATION] = "EXCLAMATION";
			m_hsTagIDs[CPRangeXML.ASTERISK] = "ASTERISK";
			m_hsTagIDs[CPRangeXML.HASH] = "HASH";
			m_hsTagIDs[CPRangeXML.AT] = "AT";
			m_hsTagIDs[CPRangeXML.LPOINTER] = "LPOINTER";
			m_hsTagIDs[CPRangeXML.RPOINTER] = "RPOINTER";
			m_hsTagIDs[CPRangeXML.UNDERSCORE] = "UNDERSCORE";
			m_hsTagIDs[CPRangeXML.BACKSLASH] = "BACKSLASH";
		}
	}
}

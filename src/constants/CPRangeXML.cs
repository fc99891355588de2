/*
 * Names of the elements, attributes and values read from the range, availability and parameter
 * definition files, kept as constants so every reader of those files uses the same spelling. The
 * character constants also serve as keys of CCPTags.m_hsTagIDs, which LoadHashtable fills with the
 * name of each character's choice element.
 */
namespace constants
{
	/// <summary>
	/// Element, attribute and value names of rangevalidation.lmx.
	/// </summary>
	public class CPRangeXML
	{
		public const string TMP_VERSION = "TEMPLATEVERSION";
		public const string CUR_VERSION = "2";
		public const string RANGE_DEFAULT = "RANGE_DEFAULT";
		public const string REGION = "REGION";
		public const string MODEL = "MODEL";
		public const string CPVER = "CPVER";
		public const string BAND = "BAND";
		/// <summary>
		/// Aliases CPValidateAvailXML.MDF, so that both definition files always use the same MDF
		/// spelling.
		/// </summary>
		public const string MDF = CPValidateAvailXML.MDF;
		public const string RANGE = "RANGE";
		public const string DEFAULT = "DEFAULT";
		/// <summary>
		/// This is lowercase "type", while CPValidateAvailXML.TYPE is "TYPE"; XML names are
		/// case-sensitive, so the two constants are not interchangeable.
		/// </summary>
		public const string TYPE = "type";
		public const string FIXED = "fixed";
		public const string VALUE = "value";
		public const string CHOICE = "choice";
		/// <summary>
		/// Min, Max and StepSize are the element names that RetrieveRange returns in the tests, for
		/// example
		/// &lt;Min&gt;0&lt;/Min&gt;&lt;Max&gt;300&lt;/Max&gt;&lt;StepSize&gt;10&lt;/StepSize&gt;
		/// for RWS_TOT.
		/// </summary>
		public const string MIN = "Min";
		public const string MAX = "Max";
		public const string STEPSIZE = "StepSize";
		public const string OFFSET = "OFFSET";
		public const string LENGTH = "LENGTH";
		public const string TRUE = "true";
		public const string IMAGE_INFO = "IMAGE_INFO";
		public const string IMAGE = "IMAGE";
		public const string FILENAME = "FILENAME";

		// The characters of a multi-choice value that are mapped through CCPTags.m_hsTagIDs.
		public const string SPACE = " ";
		public const string QUOTE = "'";
		public const string DBLQUOTE = "\"";
		public const string Q_MARK = "?";
		public const string COLON = ":";
		public const string DASH = "-";
		public const string PLUS = "+";
		public const string COMA = ",";
		public const string DOT = ".";
		public const string SL = "/";
		public const string OPEN_BRKT = "(";
		public const string CLOSING_BRKT = ")";
		public const string EXCLAMATION = "!";
		public const string ASTERISK = "*";
		public const string HASH = "#";
		public const string AT = "@";
		public const string LPOINTER = "<";
		public const string RPOINTER = ">";
		public const string UNDERSCORE = "_";
		public const string BACKSLASH = "\\";
	}

	/// <summary>
	/// Element, attribute and value names of validateavail.lmx and treenodesavail.lmx.
	/// </summary>
	public class CPValidateAvailXML
	{
		public const string MDF = "MDF";
		public const string RGN_ALL = "All";
		public const string TYPE = "TYPE";
		public const string ANALOG = "ANALOG";
		public const string DIGITAL = "DIGITAL";
		public const string NA = "NA";
		public const string NOT_EXIST = "NOT_EXIST";
		public const string FALSE = "FALSE";
	}

	/// <summary>
	/// Fields whose defaults are fixed, and those defaults.
	/// </summary>
	public class CPParameterXML
	{
		public const string RWS_SLSCANCH = "RWS_SLSCANCH";
		public const string RWS_PRIMECH = "RWS_PRIMECH";
		public const string CH_RXSIGSYS = "CH_RXSIGSYS";
		public const string CH_TXSIGSYS = "CH_TXSIGSYS";
		/// <summary>
		/// The default is the text "0", not a number, so it can be written directly as the inner
		/// text of an element.
		/// </summary>
		public const string DEFAULT_ZERO = "0";
		public const string SELECTED = "SELECTED";
		public const string NONE = "NONE";
	}
}

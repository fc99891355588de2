namespace CommunicationController
{
	/// <summary>
	/// The link to a radio on its programming cable. The caller of the codeplug services hands it
	/// in; errors of the link arrive as custom_exception.CCustomException.
	/// </summary>
	public interface IRadioCodeplugController
	{
		/// <summary>
		/// Sends a query such as QUERYRADIOMODELNUMBER; the radio's answer comes back in sReply.
		/// </summary>
		void IoControl(string sQuery, ref string sReply);

		/// <summary>
		/// Reads usLength bytes of the codeplug from ulOffset; the callee allocates abData.
		/// </summary>
		void ReadSection(uint ulOffset, ushort usLength, ref byte[] abData);

		/// <summary>
		/// Writes abData into the codeplug at ulOffset.
		/// </summary>
		void WriteSection(uint ulOffset, ref byte[] abData);
	}
}

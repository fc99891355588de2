namespace cpservices
{
	/// <summary>
	/// A single data record identified by its ISH type and ID.
	/// </summary>
	public struct CData
	{
		public ushort usISHType;		// ISH type
		public ushort usISHID;			// ID of the data
		public ushort usDataLength;		// Length of the data
		public byte[] abtData;			// Data
	};

	/// <summary>
	/// The type/ID pair that identifies a CData record without its payload.
	/// </summary>
	public struct CDataTypeID
	{
		public ushort usISHType;
		public ushort usISHID;
	};
};

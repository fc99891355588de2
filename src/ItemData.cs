namespace cpservices
{
	/// <summary>
	/// This structure describes the contents of Zone, Personality and channel to add  to the XML document
	/// </summary>
    public struct ItemData
    {
        /// <summary>
        /// One item to be added: its type ID, its list index, and its raw codeplug bytes.
        /// </summary>
        public string sTypeID;
        public int iListID;
        public byte[] bCPData;
    };
}

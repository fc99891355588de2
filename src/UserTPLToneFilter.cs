namespace cpservices
{
	/// <summary>
	/// One row of the TPL tone filter table: the filter code for tones from minFreq to maxFreq (Hz).
	/// </summary>
	public struct UserTPLToneFilter
	{
		public double minFreq;
		public double maxFreq;
		public byte filterValue;

		public UserTPLToneFilter(double minFreq, double maxFreq, byte filterValue)
		{
			this.minFreq = minFreq;
			this.maxFreq = maxFreq;
			this.filterValue = filterValue;
		}
	}
}

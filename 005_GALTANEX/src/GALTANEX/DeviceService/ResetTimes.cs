/*
 * Records when a series of resets began and how many it holds; the constructor counts the first
 * reset, and afterwards only Increase changes the count.
 */
using System;
namespace GALTANEX.DeviceService
{
	public class ResetTimes
	{
		private DateTime resetStartTime;

		private int resetCount;

		public ResetTimes()
		{
			ResetStartTime = DateTime.Now;
			// Starts at 1, not 0, because creating the object counts as the first reset.
			ResetCount = 1;
		}

		public void Increase()
		{
			ResetCount++;
		}

		public DateTime ResetStartTime
		{
			get
			{
				return resetStartTime;
			}
			private set
			{
				resetStartTime = value;
			}
		}

		public int ResetCount
		{
			get
			{
				return resetCount;
			}
			private set
			{
				resetCount = value;
			}
		}
	}
}

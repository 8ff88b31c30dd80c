/*
 * Defines the player progress record and its category for both client app types. It holds the
 * highest, last and current level, money, four counters ending in Level (area, max length, energy
 * amount, offline revenue), the best combo and energy-collect records, a star count and the total
 * travel distance as a float. ToString writes all twelve fields.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
	public class PlayerDataCategory : ACategory<PlayerData>
	{
	}
	
	[Serializable]
	public class PlayerData: IConfig
	{
		public long Id { get; set; }
		public int levelHighest;
		public int levelLast;
		public int levelThis;
		public int money;
		public int areaLevel;
		public int maxLengthLevel;
		public int enegyAmountLevel;
		public int offlineRevenueLevel;
		public int highestComboCount;
		public int highestEnegyCollect;
		public int starCount;
		public float totalTravelDis;


		/// <summary>
		/// The argument order must follow the segment order; swapping two arguments prints values
		/// under the wrong names without any error.
		/// </summary>
		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",levelHighest:{0}"
				 + " ,levelLast:{1}"
				 + " ,levelThis:{2}"
				 + " ,money:{3}"
				 + " ,areaLevel:{4}"
				 + " ,maxLengthLevel:{5}"
				 + " ,enegyAmountLevel:{6}"
				 + " ,offlineRevenueLevel:{7}"
				 + " ,highestComboCount:{8}"
				 + " ,highestEnegyCollect:{9}"
				 + " ,starCount:{10}"
				 + " ,totalTravelDis:{11}"
				 + " ",
						 levelHighest,    levelLast,    levelThis,    money,    areaLevel,    maxLengthLevel,    enegyAmountLevel,    offlineRevenueLevel,    highestComboCount,    highestEnegyCollect,    starCount,    totalTravelDis);
		}
	}
}

/*
 * Defines a serializable player-progress row holding level markers, money, upgrade levels, best
 * combo and energy records, star count and total travel distance. An empty category type over it
 * is tagged for the before-battle load group.
 */
using System;
using ETModel;

namespace ETHotfix.Common
{
	[ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
	public class PlayerDataCategory : ACategory<PlayerData>
	{
	}

	[Serializable]
	public class PlayerData : IConfig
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
		/// <summary>
		/// This is the only float field in the row; every other stat is an int.
		/// </summary>
		public float totalTravelDis;

		public override string ToString()
		{
			return $" ,levelHighest:{levelHighest} ,levelLast:{levelLast} ,levelThis:{levelThis} ,money:{money} ,areaLevel:{areaLevel} ,maxLengthLevel:{maxLengthLevel} ,enegyAmountLevel:{enegyAmountLevel} ,offlineRevenueLevel:{offlineRevenueLevel} ,highestComboCount:{highestComboCount} ,highestEnegyCollect:{highestEnegyCollect} ,starCount:{starCount} ,totalTravelDis:{totalTravelDis} ";
		}
	}
}

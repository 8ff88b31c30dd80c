/*
 * Defines a serializable config row of level-layout and level-cap numbers, plus an empty category
 * type whose attribute puts it in the before-battle load group.
 */
using System;
using ETModel;

namespace ETHotfix.Common
{
	[ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
	public class GameCommonConfigCategory : ACategory<GameCommonConfig>
	{
	}

	[Serializable]
	public class GameCommonConfig: IConfig
	{
		public long Id { get; set; }
		public float levelWidth;
		public float starStarDistance;
		public float starPropDistance;
		public int highestLevel;
		public int highestLevelLowRnd;

		public override string ToString()
		{
			// The output starts with a separator and leaves out Id.
			return $" ,levelWidth:{levelWidth} ,starStarDistance:{starStarDistance} ,starPropDistance:{starPropDistance} ,highestLevel:{highestLevel} ,highestLevelLowRnd:{highestLevelLowRnd} ";
		}
	}
}

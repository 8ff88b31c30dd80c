/*
 * Defines the per-level tuning row, keyed by Id. It covers physics, energy, distance bands,
 * fragment lists, weights and combo bonuses. An empty category type over it is tagged for the
 * before-battle load group. The row only holds data, and ToString is its only behavior.
 */
using System;
using ETModel;

namespace ETHotfix.Common
{
    /// <summary>
    /// The attribute casts the enum member to int, so the load group is passed as a plain integer.
    /// </summary>
    [ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
    public class LevelConfigCategory : ACategory<LevelConfig>
    {
    }

	[Serializable]
	public class LevelConfig: IConfig
	{
		public long Id { get; set; }
		public float distance;
		public float gravityScale;
		public float lowPushForceManitute;
		public float lowPushVelocityThreshold;
		public float initEnegyRatio;
		public float reduceEnegyAmountByTime;
		public float propEnegyRatio;
		public float mostDistance;
		public float midDistance;
		public float littleDistance;
		public int[] fragment_1;
		public int[] fragment_2;
		public int[] fragment_3;
		public int[] fragment_4;
		public int[] fragment_5;
		public int[] fragment_6;
		public int[] fragment_7;
		public int[] fragment_8;
		public int[] tutorialIndex;

		public int[] rarityWeightArr;

		public int[] edgeRatioArr;
		public float fireReduceEnegyRatio;

		public float[] rndDistanceRange;

		/// <summary>
		/// This is a single count, unlike the array-valued fields around it.
		/// </summary>
		public int starsCount;
		public int[] comboEnergyBonus;

		public float[] diedAreaFollowSpeed;

		public override string ToString()
		{
			// Array fields interpolate as their runtime type name, such as System.Int32[] or
			// System.Single[], not as their elements. The string also starts with a separator and
			// leaves out Id, so it shows scalars only.
			return $" ,distance:{distance} ,gravityScale:{gravityScale} ,lowPushForceManitute:{lowPushForceManitute} ,lowPushVelocityThreshold:{lowPushVelocityThreshold} ,initEnegyRatio:{initEnegyRatio} ,reduceEnegyAmountByTime:{reduceEnegyAmountByTime} ,propEnegyRatio:{propEnegyRatio} ,mostDistance:{mostDistance} ,midDistance:{midDistance} ,littleDistance:{littleDistance} ,fragment_1:{fragment_1} ,fragment_2:{fragment_2} ,fragment_3:{fragment_3} ,fragment_4:{fragment_4} ,fragment_5:{fragment_5} ,fragment_6:{fragment_6} ,fragment_7:{fragment_7} ,fragment_8:{fragment_8} ,tutorialIndex:{tutorialIndex} ,rarityWeightArr:{rarityWeightArr} ,edgeRatioArr:{edgeRatioArr} ,fireReduceEnegyRatio:{fireReduceEnegyRatio} ,rndDistanceRange:{rndDistanceRange} ,starsCount:{starsCount} ,comboEnergyBonus:{comboEnergyBonus} ,diedAreaFollowSpeed:{diedAreaFollowSpeed} ";
		}
	}
}

/*
 * Defines the per-level config record and its category, tagged for both client app types. Each
 * record, keyed by a long Id, holds physics numbers (gravity scale, push force and velocity
 * threshold), energy ratios and a drain amount, three distance bands, eight fragment id arrays,
 * index, weight and ratio arrays, a random distance range, a star count, combo bonuses and follow
 * speeds. ToString writes every field in declaration order.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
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
		/// <summary>
		/// The eight fragment arrays are separate fields rather than one indexed collection, so
		/// code that walks them must name each field in turn.
		/// </summary>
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
		public int starsCount;
		public int[] comboEnergyBonus;
		public float[] diedAreaFollowSpeed;


		/// <summary>
		/// Placeholders {0} to {25} must line up with the 26 arguments. A segment whose index has
		/// no matching argument makes string.Format throw FormatException, and an argument without
		/// a segment is silently dropped.
		/// </summary>
		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",distance:{0}"
				 + " ,gravityScale:{1}"
				 + " ,lowPushForceManitute:{2}"
				 + " ,lowPushVelocityThreshold:{3}"
				 + " ,initEnegyRatio:{4}"
				 + " ,reduceEnegyAmountByTime:{5}"
				 + " ,propEnegyRatio:{6}"
				 + " ,mostDistance:{7}"
				 + " ,midDistance:{8}"
				 + " ,littleDistance:{9}"
				 + " ,fragment_1:{10}"
				 + " ,fragment_2:{11}"
				 + " ,fragment_3:{12}"
				 + " ,fragment_4:{13}"
				 + " ,fragment_5:{14}"
				 + " ,fragment_6:{15}"
				 + " ,fragment_7:{16}"
				 + " ,fragment_8:{17}"
				 + " ,tutorialIndex:{18}"
				 + " ,rarityWeightArr:{19}"
				 + " ,edgeRatioArr:{20}"
				 + " ,fireReduceEnegyRatio:{21}"
				 + " ,rndDistanceRange:{22}"
				 + " ,starsCount:{23}"
				 + " ,comboEnergyBonus:{24}"
				 + " ,diedAreaFollowSpeed:{25}"
				 + " ",
						 distance,    gravityScale,    lowPushForceManitute,    lowPushVelocityThreshold,    initEnegyRatio,    reduceEnegyAmountByTime,    propEnegyRatio,    mostDistance,    midDistance,    littleDistance,    fragment_1,    fragment_2,    fragment_3,    fragment_4,    fragment_5,    fragment_6,    fragment_7,    fragment_8,    tutorialIndex,    rarityWeightArr,    edgeRatioArr,    fireReduceEnegyRatio,    rndDistanceRange,    starsCount,    comboEnergyBonus,    diedAreaFollowSpeed);
		}
	}
}

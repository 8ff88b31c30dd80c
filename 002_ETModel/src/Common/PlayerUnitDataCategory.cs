/*
 * Defines a unit record and its category for both client app types. It mixes limits (maximum
 * energy and strength, radius, combo caps, an energy threshold) with running values (current
 * energy, current and last strength, combo count, travel distance, cached energy, score, prop and
 * star counts), plus distance, gravity and firing parameters (initial speed, acceleration, a
 * second-distance threshold).
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
	public class PlayerUnitDataCategory : ACategory<PlayerUnitData>
	{
	}
	
	[Serializable]
	public class PlayerUnitData: IConfig
	{
		public long Id { get; set; }
		public float maxEnegy;
		public float maxStrength;
		public float radius;
		public int comboCount;
		public int maxComboCount;
		public int targetMaxComboCount;
		public int enegyCollect;
		/// <summary>
		/// curEnegy is a float while enegyCollect and addEnergyCache are ints; adding an int to a
		/// float converts implicitly, but going the other way needs an explicit cast that
		/// truncates.
		/// </summary>
		public float curEnegy;
		public float enegyThreshold;
		public float curStrength;
		public float lastStrength;
		public float distance;
		public float gravityScale;
		public float fireInitSpeed;
		public float fireAcceleration;
		public float fireSecondDistanceThreshold;
		public int bonusCount;
		public float travelDis;
		public float endPosYCoord;
		public int addEnergyCache;
		public int levelScore;
		public int propCount;
		public int starCount;


		/// <summary>
		/// Twenty-three placeholders, {0} to {22}, cover every field except Id. Adding a field
		/// means appending both a format segment and an argument at the same position.
		/// </summary>
		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",maxEnegy:{0}"
				 + " ,maxStrength:{1}"
				 + " ,radius:{2}"
				 + " ,comboCount:{3}"
				 + " ,maxComboCount:{4}"
				 + " ,targetMaxComboCount:{5}"
				 + " ,enegyCollect:{6}"
				 + " ,curEnegy:{7}"
				 + " ,enegyThreshold:{8}"
				 + " ,curStrength:{9}"
				 + " ,lastStrength:{10}"
				 + " ,distance:{11}"
				 + " ,gravityScale:{12}"
				 + " ,fireInitSpeed:{13}"
				 + " ,fireAcceleration:{14}"
				 + " ,fireSecondDistanceThreshold:{15}"
				 + " ,bonusCount:{16}"
				 + " ,travelDis:{17}"
				 + " ,endPosYCoord:{18}"
				 + " ,addEnergyCache:{19}"
				 + " ,levelScore:{20}"
				 + " ,propCount:{21}"
				 + " ,starCount:{22}"
				 + " ",
						 maxEnegy,    maxStrength,    radius,    comboCount,    maxComboCount,    targetMaxComboCount,    enegyCollect,    curEnegy,    enegyThreshold,    curStrength,    lastStrength,    distance,    gravityScale,    fireInitSpeed,    fireAcceleration,    fireSecondDistanceThreshold,    bonusCount,    travelDis,    endPosYCoord,    addEnergyCache,    levelScore,    propCount,    starCount);
		}
	}
}

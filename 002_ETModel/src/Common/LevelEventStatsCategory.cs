/*
 * Defines a per-level statistics record and its category for both client app types. It stores the
 * level, how the run ended as an EGameEnd value, start and end times, a time section, counts of
 * fires and hits, accuracy, the best combo and best quick combo, tries and stars collected.
 * ToString writes these twelve fields as name:value pairs.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
	public class LevelEventStatsCategory : ACategory<LevelEventStats>
	{
	}
	
	[Serializable]
	public class LevelEventStats: IConfig
	{
		public long Id { get; set; }
		public int level;
		/// <summary>
		/// An EGameEnd value prints by member name in ToString, and a new record defaults to the
		/// enum's first member, value 0.
		/// </summary>
		public EGameEnd eGameEnd;
		public float timeStart;
		public float timeEnd;
		public int timeSection;
		public int fireAmount;
		public int hitAmount;
		public int accuracy;
		public int highCombo;
		public int highQuickCombo;
		public int timesTried;
		public int starsCollect;


		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",level:{0}"
				 + " ,eGameEnd:{1}"
				 + " ,timeStart:{2}"
				 + " ,timeEnd:{3}"
				 + " ,timeSection:{4}"
				 + " ,fireAmount:{5}"
				 + " ,hitAmount:{6}"
				 + " ,accuracy:{7}"
				 + " ,highCombo:{8}"
				 + " ,highQuickCombo:{9}"
				 + " ,timesTried:{10}"
				 + " ,starsCollect:{11}"
				 + " ",
						 level,    eGameEnd,    timeStart,    timeEnd,    timeSection,    fireAmount,    hitAmount,    accuracy,    highCombo,    highQuickCombo,    timesTried,    starsCollect);
		}
	}
}

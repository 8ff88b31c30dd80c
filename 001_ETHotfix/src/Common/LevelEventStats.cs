/*
 * Defines a serializable row of per-level play statistics: end state, start and end time, shots,
 * hits, accuracy, combos, attempts and stars. An empty category type over it is tagged for the
 * before-battle load group.
 */
using System;
using ETModel;

namespace ETHotfix.Common
{
	[ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
	public class LevelEventStatsCategory : ACategory<LevelEventStats>
	{
	}

	[Serializable]
	public class LevelEventStats: IConfig
	{
		public long Id { get; set; }
		public int level;
		public EGameEnd eGameEnd;
		public float timeStart;
		public float timeEnd;
		public int timeSection;
		public int fireAmount;
		public int hitAmount;
		/// <summary>
		/// This is stored as an int, so any accuracy held here is a whole number.
		/// </summary>
		public int accuracy;
		public int highCombo;
		public int highQuickCombo;
		public int timesTried;
		public int starsCollect;

		public override string ToString()
		{
			return $" ,level:{level} ,eGameEnd:{eGameEnd} ,timeStart:{timeStart} ,timeEnd:{timeEnd} ,timeSection:{timeSection} ,fireAmount:{fireAmount} ,hitAmount:{hitAmount} ,accuracy:{accuracy} ,highCombo:{highCombo} ,highQuickCombo:{highQuickCombo} ,timesTried:{timesTried} ,starsCollect:{starsCollect} ";
		}
	}
}

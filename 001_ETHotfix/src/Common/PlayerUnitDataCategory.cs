/*
 * Registers a before-battle category over PlayerUnitData, a row type from ETModel.Common.
 */
using ETModel;
using ETModel.Common;

namespace ETHotfix.Common
{
	[ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
	public class PlayerUnitDataCategory : ACategory<PlayerUnitData>
	{
	}
}

/*
 * Defines a serializable row that ties a fragment type id to a prefab short path and to start and
 * end Y coordinates. An empty category type over it is tagged for the before-battle load group.
 */
using System;
using ETModel;

namespace ETHotfix.Common
{
	[ConfigAttribute((int)EConfigLoadType.Load_1_LoadBeforeBattle)]
	public class LevelFragmentConfigCategory : ACategory<LevelFragmentConfig>
	{
	}

	[Serializable]
	public class LevelFragmentConfig : IConfig
	{
		public long Id { get; set; }
		public int fragTypeId;
		public string prefabShortPath;
		public float YCoordStartPos;
		public float YCoordEndPos;

		public override string ToString()
		{
			return $" ,fragTypeId:{fragTypeId} ,prefabShortPath:{prefabShortPath} ,YCoordStartPos:{YCoordStartPos} ,YCoordEndPos:{YCoordEndPos} ";
		}
	}
}

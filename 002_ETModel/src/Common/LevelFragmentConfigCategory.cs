/*
 * Defines the level fragment record and its category for both client app types. Each record holds
 * a fragment type id, a short prefab path string, and start and end Y coordinates. ToString writes
 * those four fields.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
	public class LevelFragmentConfigCategory : ACategory<LevelFragmentConfig>
	{
	}
	
	[Serializable]
	public class LevelFragmentConfig: IConfig
	{
		public long Id { get; set; }
		public int fragTypeId;
		public string prefabShortPath;
		public float YCoordStartPos;
		public float YCoordEndPos;


		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",fragTypeId:{0}"
				 + " ,prefabShortPath:{1}"
				 + " ,YCoordStartPos:{2}"
				 + " ,YCoordEndPos:{3}"
				 + " ",
						 fragTypeId,    prefabShortPath,    YCoordStartPos,    YCoordEndPos);
		}
	}
}

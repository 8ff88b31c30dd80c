/*
 * Defines a weapon record, a struct holding a total combo score and a radius, in a category for
 * both client app types.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.ClientH | AppType.ClientM))]
	public class WeaponUnitDataCategory : ACategory<WeaponUnitData>
	{
	}
	
	[Serializable]
	public struct WeaponUnitData: IConfig
	{
		private long _Id;
        public long Id { get { return _Id; } set { _Id = value; } }
		public int totalComboScore;
		public float radius;


		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",totalComboScore:{0}"
				 + " ,radius:{1}"
				 + " ",
						 totalComboScore,    radius);
		}
	}
}

/*
 * Declares a category of GameCommonConfig records, keyed by a long Id and tagged with the two
 * client app-type flags. ToString writes the five level-wide numbers as name:value pairs.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	/// <summary>
	/// The argument is (1 &lt;&lt; 30) | (1 &lt;&lt; 31) = 0xC0000000, which as an int is
	/// -1073741824.
	/// </summary>
	[Config((int)(AppType.ClientH | AppType.ClientM))]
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
			// With levelWidth 10 and starStarDistance 2.5, the output begins " ,levelWidth:10
			// ,starStarDistance:2.5" and ends with a space; floats are formatted with the current
			// culture.
			return
             string.Format(
				 " " // ignore first
				 + ",levelWidth:{0}"
				 + " ,starStarDistance:{1}"
				 + " ,starPropDistance:{2}"
				 + " ,highestLevel:{3}"
				 + " ,highestLevelLowRnd:{4}"
				 + " ",
						 levelWidth,    starStarDistance,    starPropDistance,    highestLevel,    highestLevelLowRnd);
		}
	}
}

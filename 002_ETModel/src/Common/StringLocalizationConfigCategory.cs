/*
 * Defines a localisation record and its category. The category is tagged with AppType.None, value
 * 0, rather than the client flags. Each record holds a uint key id, a string key, and cn and en
 * texts.
 */
using System;
using LitJson;

namespace ETModel.Common
{
	[Config((int)(AppType.None))]
	public class StringLocalizationConfigCategory : ACategory<StringLocalizationConfig>
	{
	}
	
	[Serializable]
	public struct StringLocalizationConfig: IConfig
	{
		private long _Id;
        public long Id { get { return _Id; } set { _Id = value; } }
		public uint keyID;
		public string key;
		public string cn;
		public string en;


		public override string ToString()
		{
			return
             string.Format(
				 " " // ignore first
				 + ",keyID:{0}"
				 + " ,key:{1}"
				 + " ,cn:{2}"
				 + " ,en:{3}"
				 + " ",
						 keyID,    key,    cn,    en);
		}
	}
}

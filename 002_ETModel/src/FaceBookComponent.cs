using System.Collections.Generic;
using Facebook.Unity;

namespace ETModel
{
    /// <summary>
    /// Analytics: hands app events to the Facebook SDK. The parameters are written as (key, value)
    /// pairs and sent as the SDK's dictionary; a key given twice keeps its last value.
    /// </summary>
    public class FaceBookComponent : EtComponent
    {
        public void LogAppEvent(string name, float? valueToSum = null, params (string key, object value)[] parameters)
        {
            Dictionary<string, object> dict = null;
            if (parameters != null && parameters.Length > 0)
            {
                dict = new Dictionary<string, object>();
                foreach (var (key, value) in parameters)
                {
                    dict[key] = value;
                }
            }

            FB.LogAppEvent(name, valueToSum, dict);
        }
    }
}

// Stand-in for the Facebook SDK's FB (Facebook.Unity): app events go to an analytics service,
// stood in by writing each event to the log in one line: `[FB] name [valueToSum] {key=value, ...}`.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = "[FB] " + logEvent;
            if (valueToSum.HasValue)
            {
                line += " " + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            }
            if (parameters != null && parameters.Count > 0)
            {
                line += " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}";
            }
            Debug.Log(line);
        }
    }
}

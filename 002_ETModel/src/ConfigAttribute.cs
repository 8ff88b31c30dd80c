using System;

namespace ETModel
{
    /// <summary>
    /// Marks a config category. Type holds AppType flags saying which programs load it (the
    /// client loads those with ClientH or ClientM) or, in the hotfix part, an EConfigLoadType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute : Attribute
    {
        public int Type { get; }

        public ConfigAttribute(int type)
        {
            this.Type = type;
        }
    }
}

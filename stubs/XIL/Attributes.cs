// Stand-in for XIL's attributes (wxb): they mark hotfix code that XIL's injector, a build-time tool
// that is not part of this build, would patch into the game's methods. Here nothing reads them, so
// the hotfix replacement class stays unused, as when the injector has not run.
using System;

namespace wxb
{
    // The class whose methods the marked class replaces.
    [AttributeUsage(AttributeTargets.Class)]
    public class ReplaceTypeAttribute : Attribute
    {
        public ReplaceTypeAttribute(Type type)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AutoInitAndReleaseAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ReplaceFunctionAttribute : Attribute
    {
    }
}

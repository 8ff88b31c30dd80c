using System;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// The hotfix part (assembly ETHotfix). LoadHotfixAssembly loads it by name and registers it
    /// with the event system as DLLType.Hotfix; Update, LateUpdate and OnApplicationQuit are the
    /// hooks Init calls each frame and on quit, set by the hotfix part if it wants them.
    /// </summary>
    public sealed class Hotfix
    {
        public Action Update;

        public Action LateUpdate;

        public Action OnApplicationQuit;

        public async ETTask LoadHotfixAssembly()
        {
            Game.EventSystem.Add(DLLType.Hotfix, Assembly.Load("ETHotfix"));
        }
    }
}

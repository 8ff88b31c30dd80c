using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ETModel
{
    /// <summary>
    /// The config tables. Load finds every ACategory type of the registered assemblies whose
    /// [Config] flags include the client's (AppType.ClientH or ClientM; StringLocalizationConfig,
    /// marked AppType.None, and the hotfix part's tables are passed by) and reads its rows from
    /// the TextAsset "Assets/Res/Config/&lt;RowTypeName&gt;.txt" (AAPathDefine.configPath), e.g.
    /// Assets/Res/Config/LevelConfig.txt, one JSON row a line. The tables are then found by
    /// row type.
    /// </summary>
    public class ConfigComponent : EtComponent
    {
        private const int ClientFlags = (int)(AppType.ClientH | AppType.ClientM);

        private readonly Dictionary<Type, ACategory> allConfig = new Dictionary<Type, ACategory>();

        public async ETTask Load()
        {
            this.allConfig.Clear();

            // Every file is asked for first and then read as it comes, so the loads overlap.
            List<(ACategory category, string key, AsyncOperationHandle<TextAsset> handle)> loads =
                new List<(ACategory, string, AsyncOperationHandle<TextAsset>)>();
            foreach (Type type in GetCategoryTypes())
            {
                ACategory category = (ACategory)Activator.CreateInstance(type);
                string key = $"{AAPathDefine.configPath}/{category.ConfigType.Name}.txt";
                AsyncOperationHandle<TextAsset> handle = Game.AAComponent.LoadAsset<TextAsset>(key);
                loads.Add((category, key, handle));
            }

            foreach ((ACategory category, string key, AsyncOperationHandle<TextAsset> handle) in loads)
            {
                TextAsset textAsset = await handle.ToEtTask();
                if (textAsset == null)
                {
                    Log.Error($"config not found: {key}");
                }
                else
                {
                    category.Load(textAsset.text);
                }
                this.allConfig[category.ConfigType] = category;
                Game.AAComponent.Release(handle);
            }
        }

        private static List<Type> GetCategoryTypes()
        {
            List<Type> types = Game.EventSystem.GetTypes();
            List<Type> categoryTypes = new List<Type>();
            foreach (Type type in types)
            {
                if (type.IsAbstract || !typeof(ACategory).IsAssignableFrom(type))
                {
                    continue;
                }
                object[] attributes = type.GetCustomAttributes(typeof(ConfigAttribute), false);
                if (attributes.Length == 0)
                {
                    continue;
                }
                if ((((ConfigAttribute)attributes[0]).Type & ClientFlags) == 0)
                {
                    continue;
                }
                categoryTypes.Add(type);
            }
            return categoryTypes;
        }

        /// <summary>
        /// The rows of the table of row type T, in file order; none (and an error logged) when no
        /// such table was loaded.
        /// </summary>
        public IConfig[] GetAll<T>()
        {
            if (this.allConfig.TryGetValue(typeof(T), out ACategory category))
            {
                return category.GetAll();
            }
            Log.Error($"ConfigComponent has no {typeof(T).Name} table");
            return Array.Empty<IConfig>();
        }

        /// <summary>
        /// The first row of the table of row type T; default(T) when there is none.
        /// </summary>
        public T GetOne<T>()
        {
            if (this.allConfig.TryGetValue(typeof(T), out ACategory category))
            {
                IConfig one = category.GetOne();
                if (one != null)
                {
                    return (T)one;
                }
            }
            Log.Error($"ConfigComponent has no {typeof(T).Name} row");
            return default;
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            this.allConfig.Clear();
            base.Dispose();
        }
    }
}

/*
 * Starts one asynchronous load per preset when the component awakes, through the nested AwakeSys
 * that the event system runs, and files each material under its number as that load completes.
 * GetPropMat only reads the map, so it gives null until the material's load has finished. Dispose
 * gives every load handle back to Game.AAComponent and empties both collections.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace ETModel
{
    /// <summary>
    /// The prop material presets, loaded once from AAPathDefine.propMatPath as PropMat_1.mat to
    /// PropMat_3.mat. Props pick one by rarity: 1 common, 2 rare, 3 legendary.
    /// </summary>
    public class PropMatPresetComponent : EtComponent
    {
        public const int presetCount = 3;

        private readonly Dictionary<int, Material> mats = new Dictionary<int, Material>();
        private readonly List<AsyncOperationHandle<Material>> handles = new List<AsyncOperationHandle<Material>>();

        public void Awake()
        {
            for (var i = 1; i <= presetCount; i++)
            {
                // The copy gives each callback its own preset number (1, 2, 3). A for loop has one
                // variable shared by all its lambdas, so reading i after the loop would give 4 in
                // every callback.
                var index = i;
                var handle = Game.AAComponent.LoadAsset<Material>($"{AAPathDefine.propMatPath}/PropMat_{index}.mat");
                // The handle is kept whether or not its load succeeds, so Dispose releases each
                // one, failed ones included.
                handles.Add(handle);
                handle.Completed += x =>
                {
                    if (x.Result == null)
                    {
                        Log.Error($"PropMatPresetComponent: no material for preset {index}");
                        return;
                    }
                    mats[index] = x.Result;
                };
            }
        }

        public override void Dispose()
        {
            foreach (var handle in handles)
            {
                // The ?. skips the release when Game.AAComponent is null at disposal.
                Game.AAComponent?.Release(handle);
            }
            handles.Clear();
            mats.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Null for an unknown preset, or one not loaded yet.
        /// </summary>
        public Material GetPropMat(int index)
        {
            if (mats.TryGetValue(index, out var mat))
            {
                return mat;
            }

            Log.Error($"PropMatPresetComponent: preset {index} not loaded");
            return null;
        }

        [ObjectSystem]
        private class AwakeSys : AwakeSystem<PropMatPresetComponent>
        {
            public override void Awake(PropMatPresetComponent self)
            {
                self.Awake();
            }
        }
    }
}

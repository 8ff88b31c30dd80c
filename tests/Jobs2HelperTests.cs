// Job 22 of NOTES.md: the helpers and pools as public calls, in a booted game.
using System.Collections.Generic;
using System.Linq;
using ETModel;
using ETModel.Pool;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UniRx.Async;
using Xunit;

namespace Tests
{
    public class Jobs2HelperTests : GameFixture
    {
        class Panel
        {
            [InjectUnity] public Text title;

            public string Say(int n) => title.text + n;
        }

        [Fact]
        public void Job22_helpers_pools_token_source_unitask_and_addressables()
        {
            Assert.Equal(("2,24 K", "1,2M", "999"), (MathfHelper.KMFormart2Vriant(2248.27f), MathfHelper.KMFormart1(1250000), MathfHelper.KMFormart0(999)));
            Assert.Equal(-2, MathfHelper.Root(-8, 3), 4);
            Assert.Equal(new Color(2, 1, 4, 0.5f), new Color(0.5f, 0.25f, 1, 0.5f).GetHdr(2));
            Assert.Equal(1, ColorHelper.RandomPureColor(0.2f, 0.8f, 3).a);
            Assert.Equal(7, new[] { 3, 0, 7 }.WeightRandom(x => x == 7 ? 1 : 0));
            Assert.Equal(new[] { "a" }, ConvertHelper.ConvertArray<string, object>(new object[] { "a" }));
            var comparer = new EnumComparer<EWindowLayer>();
            Assert.True(comparer.Equals(EWindowLayer.Pop, EWindowLayer.Pop));
            Assert.Equal(4, comparer.GetHashCode(EWindowLayer.Pop));

            // Injection by field name, then an instance method as a delegate.
            var go = new GameObject("panel");
            new GameObject("title").AddComponent<Text>().transform.SetParent(go.transform);
            var panel = new Panel();
            InjectHelper.Inject(panel, go.transform);
            panel.title.text = "n";
            var say = InstanceMethodBuildHelper<int, string>.CreateInstanceMethod(panel, typeof(Panel).GetMethod("Say"));
            Assert.Equal("n3", say(3));

            // Pools of both parts hand back cleared objects.
            var sb = StringBuilderPool.Allocate().Append("x");
            StringBuilderPool.Free(sb);
            Assert.Same(sb, ETHotfix.Pool.StringBuilderPool.Allocate());
            Assert.Equal(0, sb.Length);
            Assert.Equal("y", ETHotfix.Pool.StringBuilderPool.ReturnAndFree(sb.Append("y")));
            List<int> list;
            using (var pooled = SharedPools.Default<List<int>>().GetPooledObject())
            {
                list = pooled.Object;
                list.Add(1);
            }
            Assert.Same(list, SharedPools.Default<List<int>>().AllocateAndClear());
            Assert.Empty(list);

            // A token source cancels when its owner lets it go.
            ETCancellationTokenSource source = Game.Scene.CreateCancelTokenSouce();
            var token = source.Token;
            source.Dispose();
            Assert.True(token.IsCancellationRequested);

            // Addressables through AAComponent, awaited as UniTask and ETTask.
            AAComponent aa = Game.AAComponent;
            var clip = aa.LoadAsset<AudioClip>("GetStars");
            var star = aa.InstantiateDontDestroy("Item_Star");
            var all = UnitaskEx.WhenAll(new AsyncOperationHandle[] { clip, star });
            GameObject made = null;
            async ETVoid Await() => made = await aa.Instantiate("StarBg").ToEtTask();
            Await().Coroutine();
            Run("wait 5");
            Assert.True(all.GetAwaiter().IsCompleted);
            Assert.NotNull(clip.Result);
            Assert.True(made);
            aa.LoadScene("Scene_Map");
            Run("wait 5");
            Assert.False(made);
            Assert.True(star.Result);   // kept across scene loads
            Assert.True(aa.ReleaseInstance(star.Result));
            Run("wait 1");
            Assert.False(star.Result);
        }
    }
}

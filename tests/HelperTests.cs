// The helpers, pools and loading calls that the rule tests leave out, called as the game calls
// them, in a booted game.
using ETModel;
using ETModel.Pool;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using Xunit;

namespace Tests
{
    public class HelperTests : GameFixture
    {
        [Fact]
        public void Colours_conversions_shared_builders_and_loads_through_AAComponent_work_in_the_game()
        {
            Assert.Equal(new Color(2, 1, 4, 0.5f), new Color(0.5f, 0.25f, 1, 0.5f).GetHdr(2));
            Assert.Equal(1, ColorHelper.RandomPureColor(0.2f, 0.8f, 3).a);
            Assert.Equal(new[] { "a" }, ConvertHelper.ConvertArray<string, object>(new object[] { "a" }));

            // The two parts share one builder pool, which hands builders back cleared.
            var sb = StringBuilderPool.Allocate().Append("x");
            StringBuilderPool.Free(sb);
            Assert.Same(sb, ETHotfix.Pool.StringBuilderPool.Allocate());
            Assert.Equal(0, sb.Length);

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

// The pools of both parts: the clearing and trimming at 512 that
// SharedPoolExtensions (ETModel.Pool and ETHotfix.Pool) pair with each pooled type.
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using ETModel.Pool;
using Xunit;
using HotfixPool = ETHotfix.Pool.SharedPoolExtensions;

namespace Tests
{
    /// <summary>
    /// Builds its own pools and uses no `GameFixture`, so these tests run without booting the game.
    /// Only the static `StringBuilderPool`s are shared state.
    /// </summary>
    public class PoolRulesTests
    {
        [Fact]
        public void Model_pool_clears_on_free_and_caps_builders_and_lists_at_512()
        {
            // Each pool here is new, so `Allocate` gives back either the object just freed or one
            // made by the factory.
            var builders = new ObjectPool<StringBuilder>(() => new StringBuilder(), 1);
            // 3000 characters in a 4096-capacity builder. After `ClearAndFree` it is empty and its
            // capacity drops to 512.
            StringBuilder sb = new StringBuilder(4096).Append('x', 3000);
            builders.ClearAndFree(sb);
            Assert.Same(sb, builders.AllocateAndClear());
            Assert.Equal((0, 512), (sb.Length, sb.Capacity));

            var lists = new ObjectPool<List<int>>(() => new List<int>(), 1);
            // 2048 zeros give count and capacity 2048. Clearing leaves count 0, with capacity cut
            // to 512.
            List<int> big = new List<int>(new int[2048]);
            lists.ClearAndFree(big);
            Assert.Equal((0, 512), (big.Count, big.Capacity));
            // Capacity 100 is under 512, so this list is only emptied and keeps capacity 100.
            List<int> small = new List<int>(100) { 1 };
            // `big` is dropped from the pool before `small` is freed into it.
            lists.ForgetTrackedObject(big);
            lists.ClearAndFree(small);
            Assert.Equal((0, 100), (small.Count, small.Capacity));

            // A builder freed without clearing still comes back empty.
            builders.Free(new StringBuilder("left over"));
            Assert.Equal(0, builders.AllocateAndClear().Length);

            // ReturnAndFree gives the text and puts the builder back, emptied.
            StringBuilder shared = StringBuilderPool.Allocate().Append("abc");
            Assert.Equal("abc", StringBuilderPool.ReturnAndFree(shared));
            // The model pool's `ReturnAndFree` puts the builder back, so the next `Allocate` hands
            // out the same one.
            Assert.Same(shared, StringBuilderPool.Allocate());
            Assert.Equal(0, shared.Length);

            var watches = new ObjectPool<Stopwatch>(() => new Stopwatch(), 1);
            Stopwatch watch = Stopwatch.StartNew();
            // Freeing a running stopwatch stops it.
            watches.ClearAndFree(watch);
            Assert.False(watch.IsRunning);
        }

        [Fact]
        public void Model_pool_trims_sets_over_512_and_drops_maps_over_512()
        {
            var sets = new ObjectPool<HashSet<int>>(() => new HashSet<int>(), 1);
            HashSet<int> full = new HashSet<int>(), edge = new HashSet<int>();
            // 600 entries are above the 512 limit. `edge` has exactly 512.
            for (int i = 0; i < 600; i++) full.Add(i);
            for (int i = 0; i < 512; i++) edge.Add(i);
            sets.ClearAndFree(full);
            Assert.Equal(0, full.Count);
            // `EnsureCapacity(0)` returns the current capacity without growing it. The 600-entry
            // set was trimmed below 512, while the 512-entry set keeps its size.
            Assert.True(full.EnsureCapacity(0) < 512);
            sets.ClearAndFree(edge);
            Assert.True(edge.EnsureCapacity(0) >= 512);

            var maps = new ObjectPool<Dictionary<int, int>>(() => new Dictionary<int, int>(), 1);
            Dictionary<int, int> huge = new Dictionary<int, int>(), ok = new Dictionary<int, int>();
            // 513 entries are one over the limit. The map is neither cleared nor pooled, so
            // `Allocate` makes a new one.
            for (int i = 0; i < 513; i++) huge[i] = i;
            ok[1] = 1;
            maps.ClearAndFree(huge);
            Assert.Equal(513, huge.Count); // left for the collector
            Assert.NotSame(huge, maps.Allocate());
            maps.ClearAndFree(ok);
            Assert.Same(ok, maps.Allocate());
            Assert.Empty(ok);

            // PooledObject hands out a cleared object and gives it back once.
            var stacks = new ObjectPool<Stack<int>>(() => new Stack<int>(), 1);
            Stack<int> used;
            // Disposing the lease clears the stack and returns it to the pool.
            using (PooledObject<Stack<int>> lease = stacks.GetPooledObject())
            {
                used = lease.Object;
                used.Push(1);
            }
            Assert.Empty(used);
            Assert.Same(used, stacks.Allocate());
        }

        [Fact]
        public void Hotfix_pool_trims_queues_and_stacks_over_512_and_forgets_big_maps()
        {
            var queues = new ObjectPool<Queue<int>>(() => new Queue<int>(), 1);
            // 1000 items, trimmed below 512. The same queue is handed back by the hotfix
            // `AllocateAndClear`.
            Queue<int> queue = new Queue<int>(new int[1000]);
            HotfixPool.ClearAndFree(queues, queue);
            Assert.Equal(0, queue.Count);
            Assert.True(queue.EnsureCapacity(0) < 512);
            Assert.Same(queue, HotfixPool.AllocateAndClear(queues));

            var stacks = new ObjectPool<Stack<int>>(() => new Stack<int>(), 1);
            // Exactly 512 is not over the limit, so the stack keeps its capacity.
            Stack<int> stack = new Stack<int>(new int[512]);
            HotfixPool.ClearAndFree(stacks, stack);
            Assert.True(stack.EnsureCapacity(0) >= 512);

            var maps = new ObjectPool<Dictionary<int, int>>(() => new Dictionary<int, int>(), 1);
            Dictionary<int, int> huge = new Dictionary<int, int>();
            for (int i = 0; i < 513; i++) huge[i] = i;
            // `huge` is put in the pool first. Then `ClearAndFree` of the over-512 map removes it
            // again, so `Allocate` makes a new map.
            maps.Free(huge);
            HotfixPool.ClearAndFree(maps, huge);
            Assert.Equal(513, huge.Count);
            Assert.NotSame(huge, maps.Allocate());

            var lists = new ObjectPool<List<int>>(() => new List<int>(), 1);
            // 700 items, cut to capacity 512 and emptied.
            List<int> list = new List<int>(new int[700]);
            HotfixPool.ClearAndFree(lists, list);
            Assert.Equal((0, 512), (list.Count, list.Capacity));
        }

        [Fact]
        public void Hotfix_StringBuilderPool_hands_out_empty_builders_and_ReturnAndFree_keeps_it_out()
        {
            StringBuilder sb = ETHotfix.Pool.StringBuilderPool.Allocate().Append("abc");
            Assert.Equal("abc", ETHotfix.Pool.StringBuilderPool.ReturnAndFree(sb));
            // Unlike the model pool, the hotfix `ReturnAndFree` does not hand the same builder out
            // next.
            Assert.NotSame(sb, ETHotfix.Pool.StringBuilderPool.Allocate());

            // 2000 characters. A plain `Free` empties the builder and trims its capacity to 512.
            StringBuilder used = new StringBuilder().Append('y', 2000);
            ETHotfix.Pool.StringBuilderPool.Free(used);
            Assert.Equal((0, 512), (used.Length, used.Capacity));
        }
    }
}

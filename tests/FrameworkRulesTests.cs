// Rules of the framework parts the game rests on, in a reset world that is not booted: the delegate
// bus, the cooldown counters, UnitComponent, the ETTask builders, injection and the helpers.
using System;
using System.Reflection;
using System.Threading;
using ETModel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test adds the component it checks to Game.Scene itself and drives it by hand: timers
    /// through Tick, tasks through completion sources. Every step therefore happens at a point the
    /// test chooses.
    /// </summary>
    public class FrameworkRulesTests : GameFixture
    {
        public FrameworkRulesTests() : base(false)
        {
        }

        public override void Dispose()
        {
            Game.Close();
            base.Dispose();
        }

        /// <summary>The game's log while action runs.</summary>
        static string CaptureLog(Action action)
        {
            // The text is read inside the using block, before the capture is disposed. If action
            // throws, the capture is still disposed and the exception reaches the test.
            using (LogCapture log = new LogCapture())
            {
                action();
                return log.ToString();
            }
        }

        // ---- DelegateComponent ----

        [Fact]
        public void Delegate_bus_routes_by_payload_type_extra_key_and_target()
        {
            DelegateComponent bus = Game.Scene.AddComponent<DelegateComponent>();
            int plain = 0, keyed = 0, targeted = 0, other = 0;
            // Subscriber 1 holds three entries: no key, key "hit", and "hit" for target 7. It may
            // hold both "hit" entries because the target is part of the map key.
            bus.Sub<int>(1, v => plain += v);
            bus.Sub<int>(1, v => keyed += v, "hit");
            bus.Sub<int>(1, v => targeted += v, "hit", 7);
            bus.Sub<int>(2, v => other += v, "hit");

            // The map key joins the payload's type name to the key string, as "System.String_k"
            // below shows, so a long payload looks under "System.Int64_hit".
            bus.Fire(5L, "hit");          // another payload type: nobody
            Assert.Equal((0, 0, 0, 0), (plain, keyed, targeted, other));
            bus.Fire(1, "hit");           // every subscriber of the key, not the targeted slot
            Assert.Equal((0, 1, 0, 1), (plain, keyed, targeted, other));
            bus.Fire(10, "hit", 7);       // only the target's slot
            Assert.Equal((0, 1, 10, 1), (plain, keyed, targeted, other));
            // The null key reaches the subscription made without a key, and -3 counts as slot 0,
            // so only plain gets the 100.
            bus.Fire(100, null, -3);      // a target of zero or below is slot 0
            Assert.Equal((100, 1, 10, 1), (plain, keyed, targeted, other));

            // One callback per subscriber and key.
            Assert.Throws<ArgumentException>(() => bus.Sub<int>(1, v => { }, "hit"));

            // Parameterless keys are used as given, in a map of their own.
            int actions = 0;
            // The exact string Fire builds for an int "hit" still lands in the separate action
            // map. FireAction reaches only actions, and the next Fire reaches keyed but not
            // actions.
            bus.SubAcion(3, () => actions++, "System.Int32_hit");
            bus.FireAction("System.Int32_hit");
            Assert.Equal((1, 1, 1), (actions, keyed, other));
            bus.Fire(1000, "hit");
            Assert.Equal((1, 1001), (actions, keyed));
        }

        [Fact]
        public void Delegate_unsubscribing_removes_only_that_subscriber_from_both_maps()
        {
            DelegateComponent bus = Game.Scene.AddComponent<DelegateComponent>();
            int a = 0, b = 0, aAction = 0, bAction = 0;
            bus.Sub<string>(1, s => a++, "k");
            bus.Sub<string>(2, s => b++, "k");
            bus.SubAcion(1, () => aAction++, "go", 4);
            bus.SubAcion(2, () => bAction++, "go", 4);

            // A null callback is enough to remove subscriber 2 from "k". Subscriber 1 on the same
            // key is untouched: a becomes 1 and b stays 0.
            bus.UnSub<string>(2, null, "k");
            bus.Fire("x", "k");
            Assert.Equal((1, 0), (a, b));

            // UnSubAll drops subscriber 1 from the payload map, the action map and keysDict at
            // once. Only subscriber 2's action on "go" slot 4 still fires.
            bus.UnSubAll(1);
            bus.Fire("x", "k");
            bus.FireAction("go", 4);
            Assert.Equal((1, 0, 0, 1), (a, b, aAction, bAction));
            Assert.False(bus.keysDict.ContainsKey(1));
            // A key left with no subscriber is dropped, so it can be joined again.
            Assert.False(bus.eveDict.ContainsKey(("System.String_k", 0)));
            bus.Sub<string>(1, s => a++, "k");
            bus.Fire("x", "k");
            Assert.Equal(2, a);
        }

        // ---- CooldownCounterComponent ----

        static void Tick(CooldownCounterComponent counters, float seconds)
        {
            // Counts seconds as frames at 60 a second, rounded: 0.25 s is 15 frames, 0.55 s is 33,
            // and 1/60 s is one frame.
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--)
            {
                Engine.Frame();
                counters.Update();
            }
        }

        [Fact]
        public void Manual_timer_fires_only_when_expired_counts_repeats_and_is_removed_a_frame_later()
        {
            CooldownCounterComponent counters = Game.Scene.AddComponent<CooldownCounterComponent>();
            int fired = 0;
            // Id 1, a 0.5 s interval, one repeat, key "shot". A manual timer counts down on Update
            // but fires only when TryFire is called after it has run out.
            var group = counters.Add<int>(1, 0.5f, v => fired += v, 1, "shot");
            // The same key keeps the first entry; another payload type is another entry.
            Assert.Same(group, counters.Add<int>(1, 9f, v => fired += 100, 1, "shot"));
            Assert.NotSame(group, counters.Add<string>(1, 9f, s => { }, 1, "shot"));

            Tick(counters, 0.25f);
            Assert.False(counters.TryFire(1, 1, "shot"));
            Assert.Equal(0, fired);
            Tick(counters, 0.3f);
            // 18 more frames make 0.55 s, so the timer has expired and the action gets the payload
            // 1. The counter goes back to the full 0.5 s and the single repeat is spent.
            Assert.True(counters.TryFire(1, 1, "shot"));
            Assert.Equal(1, fired);
            Assert.Equal((0.5f, 0), (group.timeCounter, group.repeatCount));

            Tick(counters, 2f);
            Assert.Equal(0f, group.timeCounter); // never below 0
            Assert.True(counters.TryFire(1, 1, "shot")); // no repeats left: queued, not fired
            Assert.Equal(1, fired);
            // A queued entry stays readable until the next Update. One frame later the group is
            // gone and TryFire reports false.
            Assert.NotNull(counters.GetGroup(1, 0, "shot"));
            Tick(counters, 1 / 60f);
            Assert.Null(counters.GetGroup(1, 0, "shot"));
            Assert.False(counters.TryFire(1, 1, "shot"));

            // Remove waits for the next Update too; a negative count fires each time.
            counters.Add<int>(2, 0.1f, v => fired += v, -1);
            Tick(counters, 0.2f);
            // Id 2 has no key and a count of -1, and after 0.2 s it has expired. Remove only
            // queues it, so the next TryFire still fires with 10, taking fired from 1 to 11. After
            // the following Ticks the entry is gone and fired stays 11.
            counters.Remove<int>(2);
            Assert.True(counters.TryFire(2, 10));
            Tick(counters, 0.2f);
            Assert.True(counters.TryFire(2, 10) == false && fired == 11);
        }

        [Fact]
        public void Auto_timer_fires_its_repeat_count_then_goes_and_retries_a_throwing_action()
        {
            CooldownCounterComponent counters = Game.Scene.AddComponent<CooldownCounterComponent>();
            int twice = 0, forever = 0, throwing = 0;
            // Three auto timers on id 1, each every 0.5 s and told apart by key: two runs, endless
            // runs, and one run whose first call throws.
            counters.AddAuto(1, 0.5f, () => twice++, 2, "twice");
            counters.AddAuto(1, 0.5f, () => forever++, -1, "forever");
            counters.AddAuto(1, 0.5f, () =>
            {
                if (++throwing == 1) throw new InvalidOperationException("first try");
            }, 1, "throws");

            // 33 frames bring all three due at 0.5 s. The exception from the third timer is
            // written to the log rather than escaping Tick.
            string log = CaptureLog(() => Tick(counters, 0.55f));
            Assert.Contains("first try", log);
            Assert.Equal((1, 1, 2), (twice, forever, throwing)); // retried on the next frame
            Tick(counters, 2.4f); // 2.95 s in all: every 0.5 s
            Assert.Equal(2, twice);
            // The endless timer came due at 0.5, 1.0, 1.5, 2.0 and 2.5 s, so it ran five times;
            // twice stopped at its count of 2.
            Assert.Equal(5, forever);
            // The failed first call did not spend the single run. The retry counted as that run,
            // and the timer was removed after it.
            Assert.Equal(2, throwing);
            Assert.Null(counters.GetGroup(1, "twice"));
            Assert.Null(counters.GetGroup(1, "throws"));

            // RemoveAuto only queues the removal, so the group is still there until an Update.
            // forever stays 5 although another 0.5 s step would have come due within the next
            // second.
            counters.RemoveAuto(1, "forever");
            Assert.NotNull(counters.GetGroup(1, "forever"));
            Tick(counters, 1f);
            Assert.Null(counters.GetGroup(1, "forever"));
            Assert.Equal(5, forever);
        }

        // ---- UnitComponent ----

        class Probe : EtEntity
        {
        }

        class SubProbe : Probe
        {
        }

        [Fact]
        public void UnitComponent_holds_one_entity_per_type_and_disposes_what_it_removes()
        {
            UnitComponent units = Game.Scene.AddComponent<UnitComponent>();
            Probe probe = ComponentFactory.CreateWithParent<Probe>(units);
            // AddEntity stores the probe under Probe and moves its GameObject under the
            // component's GameObject.
            units.AddEntity(probe);
            Assert.Same(units.GameObject.transform, probe.GameObject.transform.parent);
            Assert.Same(probe, units.GetEntity<Probe>());
            // A second entity for the same type argument is refused with ArgumentException rather
            // than swapped in.
            Assert.Throws<ArgumentException>(() => units.AddEntity(ComponentFactory.CreateWithParent<Probe>(units)));

            // Keyed by the static type argument.
            Probe asBase = ComponentFactory.CreateWithParent<SubProbe>(units);
            units.AddEntity<EtEntity>(asBase);
            Assert.Null(units.GetEntity<SubProbe>());
            Assert.True(units.GetEntity<EtEntity>(out EtEntity found) && found == asBase);

            // RemoveEntity disposes the entity it takes out. Disposing the component then disposes
            // what it still holds, here the SubProbe.
            units.RemoveEntity<Probe>();
            Assert.True(probe.IsDisposed);
            Assert.False(units.GetEntity<Probe>(out _));
            units.Dispose();
            Assert.True(asBase.IsDisposed);
        }

        // ---- ETTask builders ----

        static async ETTask SyncVoid()
        {
        }

        static async ETTask<int> SyncInt() => 5;

        static async ETTask<int> Sum(ETTaskCompletionSource<int> a, ETTaskCompletionSource<int> b)
        {
            int x = await a.Task;
            int y = await b.Task;
            return x + y;
        }

        /// <summary>
        /// Throws e once wait completes. With an already completed wait, the throw happens during
        /// the call itself.
        /// </summary>
        static async ETTask<int> ThrowAfter(ETTask wait, Exception e)
        {
            await wait;
            throw e;
        }

        /// <summary>
        /// Reads the task's private source field by reflection. It is only used on tasks that
        /// suspended: a task finished at once equals default(ETTask), as the next test shows.
        /// </summary>
        static AwaiterStatus StatusOf(ETTask task) =>
            ((ETTaskCompletionSource)typeof(ETTask).GetField("source", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task)).Status;

        [Fact]
        public void ETTask_methods_finishing_at_once_complete_without_a_source_and_suspended_ones_resume()
        {
            // A method with no await yields default(ETTask), so no completion source is made when
            // nothing suspends.
            Assert.Equal(default(ETTask), SyncVoid());
            ETTask<int> five = SyncInt();
            Assert.True(five.IsCompleted);
            Assert.Equal(5, five.GetAwaiter().GetResult());

            var a = new ETTaskCompletionSource<int>();
            var b = new ETTaskCompletionSource<int>();
            ETTask<int> sum = Sum(a, b);
            int seen = 0;
            async ETVoid Watch() => seen = await sum;
            // Coroutine starts Watch without awaiting it. Watch suspends on sum, and sum waits on
            // a.
            Watch().Coroutine();
            a.SetResult(2);
            Assert.False(sum.IsCompleted);
            b.SetResult(3);
            Assert.True(sum.IsCompleted);
            // Setting b runs the continuations inside SetResult: Sum returns 2 + 3 and Watch
            // receives 5 before control comes back to the test.
            Assert.Equal(5, seen);
        }

        [Fact]
        public void ETTask_exceptions_reach_the_awaiter_and_fire_and_forget_ones_are_logged()
        {
            // Thrown before any await: a completed, faulted task with the original exception.
            ETTask<int> early = ThrowAfter(default, new InvalidOperationException("early"));
            // Awaiting default(ETTask) does not suspend, so the throw happens during the call.
            // GetResult rethrows that same exception with its message intact.
            Assert.True(early.IsCompleted);
            Assert.Equal("early", Assert.Throws<InvalidOperationException>(() => early.GetAwaiter().GetResult()).Message);

            var gate = new ETTaskCompletionSource();
            Exception caught = null;
            async ETTask Outer()
            {
                // The exception raised after the await resumes comes out of Outer's await and is
                // caught there, so Outer itself completes normally.
                try { await ThrowAfter(gate.Task, new FormatException("late")); }
                catch (FormatException e) { caught = e; }
            }
            ETTask outer = Outer();
            gate.SetResult();
            Assert.True(outer.IsCompleted && caught?.Message == "late");

            // gate is already set, so Forgotten runs to its throw inside the Coroutine call. The
            // exception is written to the log instead of being thrown to the caller.
            async ETVoid Forgotten() { await gate.Task; throw new InvalidOperationException("void fault"); }
            Assert.Contains("void fault", CaptureLog(() => Forgotten().Coroutine()));
            var late = new ETTaskCompletionSource();
            string log = CaptureLog(() =>
            {
                // This fault comes later, when SetResult resumes ThrowAfter, and Coroutine on the
                // ETTask<int> logs it at that point.
                ThrowAfter(late.Task, new ArgumentException("coroutine fault")).Coroutine();
                late.SetResult();
            });
            Assert.Contains("coroutine fault", log);
        }

        [Fact]
        public void ETTask_cancellation_gives_a_canceled_task_not_a_faulted_one()
        {
            ETCancellationTokenSource cts = Game.Scene.CreateCancelTokenSouce();
            CancellationToken token = cts.Token;
            var gate = new ETTaskCompletionSource();
            async ETTask WaitThenCheck()
            {
                await gate.Task;
                token.ThrowIfCancellationRequested();
            }
            ETTask task = WaitThenCheck();
            cts.Dispose(); // disposing the source cancels what waits on its token
            gate.SetResult();
            Assert.Equal(AwaiterStatus.Canceled, StatusOf(task));
            Assert.Throws<OperationCanceledException>(() => task.GetAwaiter().GetResult());

            var other = new ETTaskCompletionSource();
            // Any other exception after an await leaves the task Faulted, in contrast to the
            // cancelled case above.
            async ETTask Fail() { await other.Task; throw new InvalidOperationException(); }
            ETTask faulted = Fail();
            other.SetResult();
            Assert.Equal(AwaiterStatus.Faulted, StatusOf(faulted));
        }

        // ---- InjectHelper ----

        class View
        {
            /// <summary>
            /// Three members carry the mark: a private field, a property, and a field with no
            /// matching object. mPlain has a match but no mark.
            /// </summary>
            [InjectUnity] private Text mTitle;
            [InjectUnity] public Button mButton { get; set; }
            [InjectUnity] public Image mMissing;
            public Text mPlain;
            public Text Title => mTitle;
        }

        [Fact]
        public void Inject_binds_marked_members_by_name_and_type_anywhere_below_the_parent()
        {
            GameObject root = new GameObject("root");
            GameObject decoy = new GameObject("mTitle"); // right name, no Text
            decoy.transform.SetParent(root.transform);
            // Hiding the panel shows that the search also covers inactive objects. mButton sits
            // deeper still, under mTitle itself.
            GameObject hidden = new GameObject("panel");
            hidden.transform.SetParent(root.transform);
            hidden.SetActive(false);
            GameObject title = new GameObject("mTitle");
            title.transform.SetParent(hidden.transform);
            Text text = title.AddComponent<Text>();
            GameObject button = new GameObject("mButton");
            button.transform.SetParent(title.transform);
            Button btn = button.AddComponent<Button>();
            GameObject plain = new GameObject("mPlain");
            plain.transform.SetParent(root.transform);
            plain.AddComponent<Text>();

            View view = new View();
            string log = CaptureLog(() => InjectHelper.Inject(view, root.transform));
            // The decoy named mTitle has no Text, so the one under the inactive panel is bound
            // instead.
            Assert.Same(text, view.Title);
            Assert.Same(btn, view.mButton);
            // Unmarked members are left alone. A marked member with no match stays null, and its
            // name is written to the log.
            Assert.Null(view.mPlain);
            Assert.Null(view.mMissing);
            Assert.Contains("mMissing", log);
        }

        // ---- helpers ----

        [Fact]
        public void EnumComparer_compares_by_value_and_hashes_to_the_value()
        {
            var comparer = new EnumComparer<EWindowLayer>();
            // Top is 3 and Pop is 4, so equality and hashing follow the underlying value, and the
            // dictionary built on the comparer finds Pop under (EWindowLayer)4.
            Assert.True(comparer.Equals(EWindowLayer.Top, (EWindowLayer)3));
            Assert.False(comparer.Equals(EWindowLayer.Top, EWindowLayer.Pop));
            Assert.Equal(3, comparer.GetHashCode(EWindowLayer.Top));
            var map = new System.Collections.Generic.Dictionary<EWindowLayer, string>(comparer) { [EWindowLayer.Pop] = "pop" };
            Assert.Equal("pop", map[(EWindowLayer)4]);
        }

        [Fact]
        public void InstanceMethodBuildHelper_binds_closed_and_open_delegates_and_rejects_bad_input()
        {
            MethodInfo contains = typeof(string).GetMethod("Contains", new[] { typeof(string) });
            // The closed form binds "hello" as the instance, so bound(x) is "hello".Contains(x).
            // The open form takes the instance as its first argument, so open("world", "orl") is
            // true.
            Func<string, bool> bound = InstanceMethodBuildHelper<string, bool>.CreateInstanceMethod("hello", contains);
            Assert.True(bound("ell"));
            Assert.False(bound("xyz"));
            Func<string, string, bool> open = InstanceMethodBuildHelper<string, bool>.CreateMethod<string>(contains);
            Assert.True(open("world", "orl"));
            Assert.False(open("hello", "orl"));

            Assert.Throws<ArgumentNullException>(() => InstanceMethodBuildHelper<string, bool>.CreateInstanceMethod<string>(null, contains));
            Assert.Throws<ArgumentNullException>(() => InstanceMethodBuildHelper<string, bool>.CreateInstanceMethod("x", null));
            Assert.Throws<ArgumentNullException>(() => InstanceMethodBuildHelper<string, bool>.CreateMethod<string>(null));
            // Contains takes a string, not the helper's int, so binding it as an int-to-bool
            // delegate is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => InstanceMethodBuildHelper<int, bool>.CreateInstanceMethod("x", contains));
        }

        [Theory]
        [InlineData("2V", 1234567f, "1,23 M")]
        [InlineData("2V", 1234f, "1,23 K")]
        [InlineData("2V", 1000f, "1000")]
        [InlineData("2", 1000001f, "1M")]
        [InlineData("2", 1234f, "1,23K")]
        [InlineData("1", 1250000f, "1,2M")]
        [InlineData("1", 1299f, "1,2K")]
        [InlineData("0", 1999999f, "1M")]
        [InlineData("0", 1999f, "1K")]
        [InlineData("0", 999.5f, "999,5")]
        public void KM_formats_truncate_past_strict_bounds_with_a_decimal_comma(string format, float value, string expected)
        {
            // Digits are cut, not rounded: 1299 in the one-decimal form gives "1,2K", and 1999999
            // in the zero-decimal form gives "1M". In the 2V form 1000 stays "1000", and only 2V
            // puts a space before the unit. 1000001 in the two-decimal form drops its zeros to
            // "1M".
            string text = format switch
            {
                "2V" => MathfHelper.KMFormart2Vriant(value),
                "2" => MathfHelper.KMFormart2(value),
                "1" => MathfHelper.KMFormart1(value),
                _ => MathfHelper.KMFormart0(value),
            };
            Assert.Equal(expected, text);
        }

        [Fact]
        public void Root_keeps_the_sign_of_a_negative_base()
        {
            // The cube root of -8 is -2, so the sign of the base survives. The last argument is
            // the number of decimal places compared.
            Assert.Equal(-2f, MathfHelper.Root(-8, 3), 4);
            Assert.Equal(2f, MathfHelper.Root(16, 4), 4);
        }

        [Fact]
        public void WeightRandom_picks_in_proportion_and_never_a_weight_at_or_below_zero()
        {
            int[] items = { 1, 3, -5 };
            int first = 0;
            for (int i = 0; i < 4000; i++)
            {
                // Weights are 1, 3 and -5. The -5 is never drawn, and 1 should come up about 1000
                // times in 4000.
                int pick = items.WeightRandom(x => x);
                Assert.NotEqual(-5, pick);
                if (pick == 1) first++;
            }
            Assert.InRange(first, 850, 1150); // one time in four
            // add shifts every weight before the floor at 0: weights 0, 2, 0.
            for (int i = 0; i < 50; i++)
            {
                Assert.Equal(3, items.WeightRandom(x => x, -1));
            }
            // With every weight at 0 nothing can be drawn, and the result is null.
            Assert.Null(new[] { "a", "b" }.WeightRandom(x => 0));
        }
    }
}

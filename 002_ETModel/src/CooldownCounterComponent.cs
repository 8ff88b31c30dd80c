/*
 * Runs two kinds of countdown timers, each keyed by a string and an id and advanced once per frame
 * through the Update system. Manual timers in actionDict only count down in Update, and they fire
 * their Action<T> when TryFire is called after the count reaches zero. Auto timers in
 * autoActionDict fire their plain Action from Update itself. After firing, both kinds reset to
 * their interval and repeat either forever (negative repeatCount) or a fixed number of times.
 * Removal is never immediate: it is queued in toRemove and applied at the start of the next
 * Update, so neither dictionary shrinks until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace ETModel
{
    // 倒计时组件

    public class CooldownCounterComponent : EtComponent
    {
        /// <summary>
        /// Passes the system's per-frame Update call straight on to the component's own Update.
        /// </summary>
        [ObjectSystem]
        public class UpdateSys : UpdateSystem<CooldownCounterComponent>
        {
            public override void Update(CooldownCounterComponent self)
            {
                self.Update();
            }
        }

        /// <summary>
        /// State of one timer. defaultTime is the interval restored after each fire, and
        /// timeCounter is the time left. action holds an Action&lt;T&gt; for manual timers or an
        /// Action for auto ones. repeatCount is the number of fires left, with any negative value
        /// meaning unlimited.
        /// </summary>
        public class TimeDelegateGroup
        {
            public float defaultTime;

            public float timeCounter;

            public Delegate action;

            public int repeatCount;
        }

        /// <summary>
        /// Manual timers, keyed by (type name + "_" + extraKey, id); Add, TryFire,
        /// GetGroup&lt;T&gt; and Remove&lt;T&gt; all build the key the same way.
        /// </summary>
        public Dictionary<(string extraKey, long id), TimeDelegateGroup> actionDict = new Dictionary<(string extraKey, long id), TimeDelegateGroup>();

        //自动计时[draw call等频发性操作],不需要手动触发
        public Dictionary<(string extraKey, long id), TimeDelegateGroup> autoActionDict = new Dictionary<(string extraKey, long id), TimeDelegateGroup>();

        /// <summary>
        /// Pending removals, where the int picks the dictionary: 0 for autoActionDict and 1 for
        /// actionDict.
        /// </summary>
        public Queue<((string, long), int)> toRemove = new Queue<((string, long), int)>();

        public override void Dispose()
        {
            // Drops every timer of both kinds.
            actionDict.Clear();
            autoActionDict.Clear();
            base.Dispose();
        }
        //自动计时[draw call等频发性操作],不需要手动触发
        public void Update()
        {
            //0==autoActionDict
            while (toRemove.Count > 0)
            {
                var it = toRemove.Dequeue();
                // A key that is already gone is ignored, since Dictionary.Remove then just returns
                // false.
                switch(it.Item2)
                {
                    case 0:
                        autoActionDict.Remove(it.Item1); break;
                    case 1:
                        actionDict.Remove(it.Item1); break;
                }

            }
            // Manual timers only count down here, floored at zero; they never fire from Update.
            foreach (var it in actionDict.Values)
            {
                it.timeCounter = Mathf.Max(0f,it.timeCounter - Time.deltaTime);
            }

            // A copy, so an action may add or remove timers while they are run.
            foreach (var it in autoActionDict.ToArray())
            {
                var group = it.Value;
                group.timeCounter = Mathf.Max(0f, group.timeCounter - Time.deltaTime);
                // Worked example: with time 1 and repeatCount 2, the timer fires near 1s (count
                // becomes 1) and near 2s (count becomes 0). Near 3s the zero branch queues it, and
                // the next Update removes it, so it fires exactly twice. A repeatCount of 0 never
                // fires at all.
                if (group.timeCounter <= 0)
                {
                    if (group.repeatCount < 0)
                    {
                        try
                        {
                            ((Action)group.action).Invoke();
                            // The counter is reset only after the action returns. If the action
                            // throws, the counter stays at zero and the action runs again on the
                            // next Update.
                            group.timeCounter = group.defaultTime;
                        }
                        catch (Exception e)
                        { Log.Error(e.Message); }
                    }
                    else if (group.repeatCount > 0)
                    {
                        try
                        {
                            ((Action)group.action).Invoke();
                            // The remaining count drops only when the action returns without
                            // throwing.
                            group.repeatCount--;
                            group.timeCounter = group.defaultTime;
                        }
                        catch (Exception e)
                        { Log.Error(e.Message); }
                    }
                    else
                        toRemove.Enqueue((it.Key,0));
                }
                    


            }

        }

        /// <summary>
        /// 入列计时
        /// </summary>
        /// <typeparam name="T">有重复则无法插入</typeparam>
        /// <param name="targetID">目标标识[targetID,extraKey]可以确定唯一信息]</param>
        /// <param name="time">间隔时间</param>
        /// <param name="action">实现action<T> 会在计时完成后触发</param>
        /// <param name="repeatCount">固定重复触发次数[-1无限][触发时+=1设计]允许0为取一次，负数禁止清理为一次性</param>
        /// <param name="extraKey">拓展标识</param>
        /// <returns>目标组</returns>
        public TimeDelegateGroup Add<T>(long id, float time, Action<T> action, int repeatCount, string extraKey = null)
        {
            // The type name prefixes the key, so the same id and extraKey under a different T is a
            // separate timer. For example, T = int with extraKey "hit" gives "System.Int32_hit",
            // and a null extraKey gives "System.Int32_".
            extraKey = typeof(T).ToString() + "_" + extraKey;

            // The existing group is returned unchanged, and the new time and action are ignored.
            // An entry waiting for removal is replaced, and its removal dropped.
            if (actionDict.TryGetValue((extraKey, id), out var timeEvent))
            {
                if (!toRemove.Contains(((extraKey, id), 1)))
                {
                    Log.Error("已经存在相同的action<T>了： " + extraKey);
                    return timeEvent;
                }
                // Without this, the next Update would delete the timer created just below.
                toRemove = new Queue<((string, long), int)>(toRemove.Where(x => x != ((extraKey, id), 1)));
            }
            // The first fire needs a full interval, because timeCounter starts at time.
            var timeDelegateGroup = new TimeDelegateGroup()
            {
                action = action,
                timeCounter = time,
                defaultTime = time,
                repeatCount = repeatCount,
            };
            actionDict[(extraKey, id)] = timeDelegateGroup;
            return timeDelegateGroup;
        }

        /// <summary>
        /// 人工触发播报
        /// </summary>
        /// <typeparam name="T">目标类型[第一层保险]</typeparam>
        /// <param name="id">目标ID</param>
        /// <param name="t">传递的参数</param>
        /// <param name="extraKey">额外标记[ID+extraKey确定唯一性]</param>
        /// <returns>如果计数器未结束或者没有找到则返回false或触发</returns>
        public bool TryFire<T>(long id, T t, string extraKey = null)
        {
            extraKey = typeof(T).ToString() + "_" + extraKey;
            if (actionDict.TryGetValue((extraKey, id), out var timeEvent))
            {
                // A zero repeatCount fires nothing and only queues removal, yet true is still
                // returned. So true means the countdown had finished, not that the action ran.
                if (timeEvent.timeCounter <= 0)
                {
                    if (timeEvent.repeatCount < 0)
                    {
                        // If the stored delegate is not an Action<T> for this T, the as cast gives
                        // null and nothing is invoked, but the counter is still reset.
                        try
                        {
                            (timeEvent.action as Action<T>)?.Invoke(t);
                            timeEvent.timeCounter = timeEvent.defaultTime;
                        }
                        catch (Exception e)
                        { Log.Error(e.Message); }
                    }
                    else if (timeEvent.repeatCount > 0)
                    {
                        try
                        {
                            (timeEvent.action as Action<T>)?.Invoke(t);
                            timeEvent.repeatCount--;
                            timeEvent.timeCounter = timeEvent.defaultTime;
                        }
                        catch (Exception e)
                        { Log.Error(e.Message); }
                    }
                    else
                    {
                        toRemove.Enqueue(((extraKey, id), 1));
                    }
                    return true;
                }
                // The timer is still counting down.
                return false;
            }

            Log.Error("没有action<T>： " + extraKey);
            return false;
        }

        /// <summary>
        /// The argument t only selects T for the key; its value is ignored.
        /// </summary>
        public TimeDelegateGroup GetGroup<T>(long id, T t, string extraKey = null)
        {
            extraKey = typeof(T).ToString() + "_" + extraKey;
            if (actionDict.TryGetValue((extraKey, id), out var timeEvent))
            {
                return timeEvent;
            }

            return null;
        }
        /// <summary>
        /// Queues the timer for removal at the next Update, so TryFire still works on it until
        /// then. An unknown key does nothing.
        /// </summary>
        public void Remove<T>(long id, string extraKey = null)
        {
            extraKey = typeof(T).ToString() + "_" + extraKey;
            if (actionDict.TryGetValue((extraKey, id), out var timeEvent))
            {
                Log.Error("已经存在相同的action<T>了： " + extraKey);
                toRemove.Enqueue(((extraKey, id), 1));
            }
        }

        #region 自动触发功能

        /// <summary>
        /// 自动计时器
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time"></param>
        /// <param name="action"></param>
        /// <param name="repeatCount"></param>
        /// <param name="extraKey"></param>
        /// <returns></returns>
        public TimeDelegateGroup AddAuto(long id, float time, Action action, int repeatCount, string extraKey)
        {
            // Auto timer keys use extraKey as given, with no type prefix. They live in their own
            // dictionary, so they never clash with manual timers.
            var key = (extraKey, id);
            if (autoActionDict.TryGetValue(key, out var timeEvent))
            {
                if (!toRemove.Contains((key, 0)))
                {
                    Log.Error("已经存在相同的action<T>了： " + extraKey);
                    return timeEvent;
                }
                // As in Add, the pending removal is dropped so the new timer survives the next
                // Update.
                toRemove = new Queue<((string, long), int)>(toRemove.Where(x => x != (key, 0)));
            }
            var timeDelegateGroup = new TimeDelegateGroup()
            {
                action = action,
                timeCounter = time,
                defaultTime = time,
                repeatCount = repeatCount,
            };
            autoActionDict[key] = timeDelegateGroup;
            return timeDelegateGroup;
        }
        /// <summary>
        /// 移除自动计时器
        /// </summary>
        /// <param name="id"></param>
        /// <param name="extraKey"></param>
        public void RemoveAuto(long id, string extraKey)
        {
            var key = (extraKey, id);
            if (autoActionDict.TryGetValue(key, out var timeEvent))
            {
                // The removal is applied at the start of the next Update, before any timer is
                // ticked.
                toRemove.Enqueue((key, 0));
            }
        }
        /// <summary>
        /// Looks up auto timers only; manual timers are found through GetGroup&lt;T&gt;.
        /// </summary>
        public TimeDelegateGroup GetGroup(long id, string extraKey = null)
        {
            var key = (extraKey, id);
            if (autoActionDict.TryGetValue(key, out var timeEvent))
            {
                return timeEvent;
            }

            return null;
        }
        #endregion

    }

}

/*
 * Event hub that lets components, identified by a long id, subscribe callbacks to keys and later
 * fire them. Typed callbacks (Sub, UnSub, Fire) live in eveDict under a key built from the payload
 * type's name plus an optional extra key. Parameterless callbacks (SubAcion, UnSubAction,
 * FireAction) live in actionEveDict under the raw key. Both maps are keyed by (key, targerId) and
 * hold one callback per subscriber id. keysDict records every key each subscriber joined, so
 * UnSubAll can drop all its entries without being told which keys it used, and every removal path
 * deletes inner collections once they become empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace ETModel
{
    public class DelegateComponent : EtComponent
    {
        /// <summary>
        /// Typed subscriptions: (type-prefixed key, targerId) maps to subscriber id, which maps to
        /// an Action&lt;T&gt; stored as Delegate, so callbacks of different T share one map.
        /// </summary>
        public readonly Dictionary<(string, long), Dictionary<long, Delegate>> eveDict = new Dictionary<(string, long), Dictionary<long, Delegate>>();
        /// <summary>
        /// Parameterless subscriptions, keyed the same way except that the key is used unchanged.
        /// </summary>
        public readonly Dictionary<(string, long), Dictionary<long, Action>> actionEveDict = new Dictionary<(string, long), Dictionary<long, Action>>();
        /// <summary>
        /// Reverse index from subscriber id to every (key, targerId) it holds in either map; the
        /// pair does not record which map it came from, so UnSubAll checks both.
        /// </summary>
        public readonly Dictionary<long, HashSet<(string, long)>> keysDict = new Dictionary<long, HashSet<(string, long)>>();

        /// <summary>
        /// Drops every subscription at once without invoking any callback.
        /// </summary>
        public override void Dispose()
        {
            eveDict.Clear();
            actionEveDict.Clear();
            keysDict.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Registers action for compId; because the inner map uses Dictionary.Add, subscribing the
        /// same compId twice to the same key and target throws ArgumentException, so a component
        /// holds at most one callback per key.
        /// </summary>
        public void Sub<T>(long compId, Action<T> action, string extraKey = null, long targerId = 0)
        {
            // The prefix is the type's full name: Sub<int>(id, a, "hp") gives "System.Int32_hp",
            // and a null extraKey gives "System.Int32_"; Fire and UnSub must use the same T and
            // extraKey to reach this entry.
            extraKey = typeof(T) + "_" + extraKey;

            // Any targerId of zero or below collapses to 0, the untargeted channel, so -1 and 0
            // address the same subscribers.
            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (eveDict.TryGetValue((extraKey, targerId), out var dictionary))
            {
                dictionary.Add(compId, action);
            }
            else
            {
                dictionary = new Dictionary<long, Delegate> {{compId, action}};
                eveDict.Add((extraKey, targerId), dictionary);
            }

            // Records the key for UnSubAll; the HashSet ignores a repeat of the same pair.
            if (keysDict.TryGetValue(compId, out var set))
            {
                set.Add((extraKey, targerId));
            }
            else
            {
                set = new HashSet<(string, long)> {(extraKey, targerId)};
                keysDict.Add(compId, set);
            }
        }

        /// <summary>
        /// The entry is found by compId alone; the action argument is not consulted.
        /// </summary>
        public void UnSub<T>(long compId, Action<T> action, string extraKey = null,
            long targerId = 0)
        {
            extraKey = typeof(T) + "_" + extraKey;

            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (eveDict.TryGetValue((extraKey, targerId), out var dict))
            {
                dict.Remove(compId);
                // Emptied inner maps are dropped, so a later Fire finds no entry at all rather
                // than an empty one.
                if (dict.Count == 0)
                {
                    eveDict.Remove((extraKey, targerId));
                }
            }
            else
            {
                // A missing key is only logged; the reverse index below is still updated.
                Log.DebugRed("不存在delegate： " + extraKey);
            }

            if (keysDict.TryGetValue(compId, out var set))
            {
                set.Remove((extraKey, targerId));
                if (set.Count == 0)
                {
                    keysDict.Remove(compId);
                }
            }
        }

        /// <summary>
        /// Removes compId from every key recorded for it, in both callback maps, then forgets the
        /// subscriber; an unknown compId does nothing.
        /// </summary>
        public void UnSubAll(long compId)
        {
            if (keysDict.TryGetValue(compId, out var set))
            {
                foreach (var key in set)
                {
                    if (eveDict.TryGetValue(key, out var dict))
                    {
                        dict.Remove(compId);
                        if (dict.Count == 0)
                        {
                            eveDict.Remove(key);
                        }
                    }

                    if (actionEveDict.TryGetValue(key, out var actionDict))
                    {
                        actionDict.Remove(compId);
                        if (actionDict.Count == 0)
                        {
                            actionEveDict.Remove(key);
                        }
                    }
                }

                // The set is cleared only after the loop, since changing a HashSet inside its own
                // foreach would throw.
                set.Clear();
                keysDict.Remove(compId);
            }
        }

        /// <summary>
        /// Invokes each callback registered for this T, extraKey and targerId with obj; with no
        /// subscribers it silently does nothing. Handlers must not Sub or UnSub the same key during
        /// the call, because changing a Dictionary while its Values are enumerated throws
        /// InvalidOperationException.
        /// </summary>
        public void Fire<T>(T obj, string extraKey = null, long targerId = 0)
        {
            extraKey = typeof(T) + "_" + extraKey;

            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (eveDict.TryGetValue((extraKey, targerId), out var dict))
            {
                // Call order follows the dictionary's enumeration order, which is not guaranteed
                // to be subscription order.
                foreach (var action in dict.Values)
                {
                    (action as Action<T>)?.Invoke(obj);
                }
            }
        }

        /// <summary>
        ///  无参回调
        /// </summary>
        public void SubAcion(long compId, Action action, string key, long targerId = 0)
        {
            // Same clamp as Sub: all non-positive targets share channel 0.
            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (actionEveDict.TryGetValue((key, targerId), out var dictionary))
            {
                // A second subscription by the same compId to this key throws, as in Sub.
                dictionary.Add(compId, action);
            }
            else
            {
                dictionary = new Dictionary<long, Action> {{compId, action}};
                actionEveDict.Add((key, targerId), dictionary);
            }

            if (keysDict.TryGetValue(compId, out var set))
            {
                set.Add((key, targerId));
            }
            else
            {
                set = new HashSet<(string, long)> {(key, targerId)};
                keysDict.Add(compId, set);
            }
        }

        public void UnSubAction(long compId, Action action, string key,
            long targerId = 0)
        {
            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (actionEveDict.TryGetValue((key, targerId), out var dict))
            {
                dict.Remove(compId);
                if (dict.Count == 0)
                {
                    actionEveDict.Remove((key, targerId));
                }
            }
            else
            {
                Log.DebugRed("不存在delegate： " + key);
            }

            if (keysDict.TryGetValue(compId, out var set))
            {
                set.Remove((key, targerId));
                if (set.Count == 0)
                {
                    keysDict.Remove(compId);
                }
            }
        }

        public void FireAction(string key, long targerId = 0)
        {
            if (targerId <= 0)
            {
                targerId = 0;
            }

            if (actionEveDict.TryGetValue((key, targerId), out var dict))
            {
                foreach (var action in dict.Values)
                {
                    // A null stored by SubAcion is skipped rather than invoked.
                    action?.Invoke();
                }
            }
            else
            {
                // Unlike Fire, a key with no subscribers is logged here.
                Log.DebugRed("不存在delegate： " + key);
            }
        }
    }
}

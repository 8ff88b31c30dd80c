/*
 * Registers a disposable on the scene root GameObject through UniRx AddTo, so it is disposed when
 * that object is destroyed, and returns it for chaining.
 */
using System;
using UniRx;
using UnityEngine;

namespace ETModel
{
    public static class DisposableExtensions
    {
        public static T AddToScene<T>(this T disposable) where T : IDisposable
        {
            return disposable.AddTo(Game.Scene.GameObject);
        }
    }
}

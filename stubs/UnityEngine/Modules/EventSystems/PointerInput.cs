// Stand-in for Unity's input module and event execution (UnityEngine.EventSystems): the host and
// the tests press, release and click an object through PointerInput. As in Unity, each event goes
// to the handlers on the object or on its nearest parent that has an enabled one; the release
// also clicks when it happens over the object that took the press.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        // The press waiting for its release, as the input module keeps it between frames.
        private static PointerEventData _pending;

        static PointerInput()
        {
            Engine.OnReset += () => _pending = null;
        }

        // Press on go, then release on it: Unity's click. Returns true if any handler ran.
        public static bool Click(GameObject go)
        {
            bool down = Down(go);
            bool up = Up(go);
            return down || up;
        }

        public static bool Down(GameObject go)
        {
            return go != null && Down(go, ScreenPosition(go));
        }

        // Sends OnPointerDown to go's nearest down handler. The object that takes the press is
        // that handler's, or else the nearest click handler's (as Unity's input module picks it).
        public static bool Down(GameObject go, Vector2 position)
        {
            _pending = null;
            if (!CanReceive(go))
            {
                return false;
            }
            var data = new PointerEventData
            {
                position = position,
                pressPosition = position,
                pointerEnter = go,
                eligibleForClick = true,
            };
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(go, data, (h, d) => h.OnPointerDown(d));
            bool delivered = pressed != null;
            if (pressed == null)
            {
                pressed = GetEventHandler<IPointerClickHandler>(go);
            }
            data.pointerPress = pressed;
            _pending = data;
            return delivered;
        }

        public static bool Up(GameObject go)
        {
            return go != null && Up(go, ScreenPosition(go));
        }

        // Sends OnPointerUp to go's nearest up handler, then OnPointerClick when go's nearest
        // click handler is the object that took the pending press.
        public static bool Up(GameObject go, Vector2 position)
        {
            PointerEventData data = _pending;
            _pending = null;
            if (!CanReceive(go))
            {
                return false;
            }
            if (data == null)
            {
                data = new PointerEventData { pressPosition = position };
            }
            data.position = position;
            data.pointerEnter = go;
            bool delivered = ExecuteHierarchy<IPointerUpHandler>(go, data, (h, d) => h.OnPointerUp(d)) != null;
            GameObject clickTarget = GetEventHandler<IPointerClickHandler>(go);
            if (data.eligibleForClick && clickTarget != null && clickTarget == data.pointerPress)
            {
                data.clickCount++;
                delivered |= Execute<IPointerClickHandler>(clickTarget, data, (h, d) => h.OnPointerClick(d));
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            return delivered;
        }

        // A UI object is reached only through an enabled GraphicRaycaster on its nearest enabled
        // canvas, and only if it has a graphic that takes raycasts (when it has graphics at all).
        // Objects outside any canvas receive the event directly.
        private static bool CanReceive(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            Graphic[] graphics = go.GetComponents<Graphic>();
            if (graphics.Length > 0)
            {
                bool any = false;
                foreach (Graphic g in graphics)
                {
                    any |= g.enabled && g.raycastTarget;
                }
                if (!any)
                {
                    return false;
                }
            }
            Canvas canvas = Canvas.NearestEnabled(go.transform);
            if (canvas == null)
            {
                return true;
            }
            GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
            return raycaster != null && raycaster.enabled;
        }

        private static Vector2 ScreenPosition(GameObject go)
        {
            return go.transform.position;
        }

        private static bool ShouldReceive(Component c)
        {
            var behaviour = c as Behaviour;
            return behaviour == null || (behaviour.enabled && behaviour.gameObject.activeInHierarchy);
        }

        private static bool HasHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T && ShouldReceive(c))
                {
                    return true;
                }
            }
            return false;
        }

        // The object itself or its nearest parent with an enabled handler of type T.
        private static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (HasHandler<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // Calls every enabled handler of type T on go. A handler that throws is logged and the
        // others still run, as Unity's event execution does.
        private static bool Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call)
            where T : class, IEventSystemHandler
        {
            var handlers = new List<T>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && ShouldReceive(c))
                {
                    handlers.Add(handler);
                }
            }
            foreach (T handler in handlers)
            {
                try
                {
                    call(handler, data);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call)
            where T : class, IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(go);
            if (target != null)
            {
                Execute(target, data, call);
            }
            return target;
        }
    }
}

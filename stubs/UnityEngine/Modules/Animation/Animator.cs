// Stand-in for Unity's Animator (UnityEngine): plays named states kept as data (no curves).
// Play(state) runs that state's clock in scaled time times `speed` and, as the clock passes each
// animation event of the state, sends the event's function to the animator's object through
// SendMessage with the parameter its receiver takes. Enabling the animator plays defaultState.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // One animation event of a state: at `time` seconds into the state, `functionName` is sent.
    [Serializable]
    public class AnimationEventData
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
    }

    // A state as data: its name, its length in seconds and its events.
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public float length;
        public List<AnimationEventData> events = new List<AnimationEventData>();
    }

    public class Animator : Behaviour
    {
        private static readonly ActiveSet<Animator> Playing = new ActiveSet<Animator>();

        public string defaultState;

        public List<AnimatorState> states = new List<AnimatorState>();

        [NonSerialized]
        private AnimatorState _current;

        [NonSerialized]
        private float _time;

        // Events of the current state by time, and how many of them have been sent.
        [NonSerialized]
        private List<AnimationEventData> _events;

        [NonSerialized]
        private int _sent;

        // Raised by each Play, so events of a state that was replaced stop being sent.
        [NonSerialized]
        private int _generation;

        // Frame steps summed in floats fall a hair short of round times; an event this close to
        // the clock counts as reached.
        private const float TimeTolerance = 1e-4f;

        static Animator()
        {
            Engine.OnUpdate += AdvanceAll;
        }

        public float speed { get; set; } = 1;

        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(defaultState))
            {
                Play(defaultState, -1, 0);
            }
        }

        private void OnDisable()
        {
            _current = null;
            Playing.Remove(this);
        }

        // Starts the state at normalizedTime (0 to 1 of its length). Without normalizedTime a
        // state that is already playing goes on where it is, as in Unity.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            AnimatorState state = states?.Find(s => s.name == stateName);
            if (state == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found: {stateName}");
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (state == _current)
                {
                    return;
                }
                normalizedTime = 0;
            }
            _current = state;
            _generation++;
            _time = Mathf.Clamp01(normalizedTime) * state.length;
            _events = new List<AnimationEventData>(state.events ?? new List<AnimationEventData>());
            _events.Sort((a, b) => a.time.CompareTo(b.time));
            _sent = 0;
            while (_sent < _events.Count && _events[_sent].time < _time - TimeTolerance)
            {
                _sent++;
            }
            Playing.Add(this);
        }

        private static void AdvanceAll()
        {
            foreach (Animator animator in Playing.Live())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Advance(Time.deltaTime * animator.speed);
                }
            }
        }

        // Moves the clock on and sends the events it reaches; the state holds at its end.
        private void Advance(float dt)
        {
            if (_current == null)
            {
                Playing.Remove(this);
                return;
            }
            _time = Mathf.Min(_time + dt, _current.length);
            int generation = _generation;
            while (_sent < _events.Count && _events[_sent].time <= _time + TimeTolerance)
            {
                AnimationEventData e = _events[_sent++];
                Fire(e);
                if (generation != _generation || this == null || !isActiveAndEnabled)
                {
                    return;
                }
            }
            if (_time >= _current.length && _sent >= _events.Count)
            {
                Playing.Remove(this);
            }
        }

        // The argument is the event's parameter of the type the receiving method takes (none for
        // a method without parameters), as Unity passes animation event parameters.
        private void Fire(AnimationEventData e)
        {
            MethodInfo receiver = FindReceiver(e.functionName);
            if (receiver == null)
            {
                Debug.LogError($"'{name}' AnimationEvent '{e.functionName}' has no receiver!");
                return;
            }
            ParameterInfo[] parameters = receiver.GetParameters();
            if (parameters.Length == 0)
            {
                gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
                return;
            }
            Type type = parameters[0].ParameterType;
            object argument = type == typeof(string) ? e.stringParameter
                : type == typeof(float) ? e.floatParameter
                : type == typeof(int) ? (object)e.intParameter
                : null;
            gameObject.SendMessage(e.functionName, argument, SendMessageOptions.DontRequireReceiver);
        }

        private MethodInfo FindReceiver(string functionName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                for (Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name == functionName && method.GetParameters().Length <= 1)
                        {
                            return method;
                        }
                    }
                }
            }
            return null;
        }
    }
}

// Stand-in for UniTask's PlayerLoopTiming (UniRx.Async): the point of the frame where a wait is
// checked. The stand-in's player loop has three hooks: the timings up to Update run on
// Engine.OnUpdate, FixedUpdate on Engine.OnFixedUpdate, the late ones on Engine.OnLateUpdate.
namespace UniRx.Async
{
    public enum PlayerLoopTiming
    {
        FixedUpdate = 2,
        Update = 4,
        PreLateUpdate = 5,
        PostLateUpdate = 6
    }
}

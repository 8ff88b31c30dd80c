/*
 * Gathers the string names of events as constants, so code that raises an event and code that
 * handles it can share one spelling. The names fall into groups: app and input events, game flow
 * from start to win, energy and weapon changes, combo tracking, and messaging, scene and loading
 * events. MaxModelEvent closes the list.
 */
namespace ETModel
{
    /// <summary>
    /// These are plain strings, so two constants with the same value would name the same event.
    /// Each value matches its field name except OnValueChange, whose value is "OnChange".
    /// </summary>
    public class EventIdType
    {
        //框架基金交与客户端
        public const string OnValueChange = "OnChange";
        public const string OnInputPointerDown = "OnInputPointerDown";
        public const string OnAppQuit = "OnAppQuit";
        public const string OnRemoteSettings = "OnRemoteSettings";//remote finish
        public const string OnRndLevelColor = "OnRndLevelColor";

        public const string OnGameStart = "OnGameStart";
        public const string OnGotoMenu = "OnGotoMenu";
        public const string OnBeforeGameEnd = "OnBeforeGameEnd";
        public const string OnBeforeWinOrLose = "OnBeforeWinOrLose";
        public const string OnGameWin = "OnGameWin";

        public const string OnEnegyChange = "OnEnegyChange";
        public const string OnWeaponChange = "OnWeaponChange";
        public const string OnFireWeapon = "OnFireWeapon";

        public const string OnQuickCombo = "OnQuickCombo";
        public const string OnMaxComboChange = "OnMaxComboChange";
        public const string OnSetTargetComboCount = "OnSetTargetComboCount";
        public const string OnFarHit = "OnFarHit";


        /// <summary>
        /// 收到消息
        /// </summary>
        public const string SessionRecvMessage = "SessionRecvMessage";

        public const string NumbericChange = "NumbericChange";

        /// <summary>
        /// //执行struct反序列化时触发(AMHandler和PM3一共2处)
        /// </summary>
        public const string MessageDeserializeFinish = "MessageDeserializeFinish";
        public const string SceneChange = "SceneChange";
        public const string FrameUpdate = "FrameUpdate";
        public const string LoadingBegin = "LoadingBegin";
        public const string LoadingFinish = "LoadingFinish";
        public const string TestHotfixSubscribMonoEvent = "TestHotfixSubscribMonoEvent";

        // 最大计数
        public const string MaxModelEvent = "MaxModelEvent";


    }
}

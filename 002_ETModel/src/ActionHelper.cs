using System;
using UnityEngine.UI;

namespace ETModel
{
    public static class ActionHelper
    {
        /// <summary>
        /// Subscribes action to a button's click (also written <c>button.onClick.Add(action)</c>).
        /// </summary>
        public static void Add(this Button.ButtonClickedEvent buttonClickedEvent, Action action)
        {
            buttonClickedEvent.AddListener(() => action());
        }
    }
}

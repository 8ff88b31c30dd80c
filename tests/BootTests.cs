/*
 * Boots the game with the system language set to Chinese and checks the world it builds. The game
 * reports itself initialised and Scene_Map is active. The process stands at the main menu. The
 * player, unit and camera entities and the start panel exist, and the panel's texts are the
 * Chinese ones.
 */
using System;
using ETModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Init builds the world and opens the main menu, in the system's language.
    public class BootTests : GameFixture
    {
        /// <summary>
        /// The action passed to the fixture sets LANG for the boot, so the texts checked below come
        /// out in Chinese.
        /// </summary>
        public BootTests() : base(() => Environment.SetEnvironmentVariable("LANG", "zh_CN.UTF-8"))
        {
        }

        [Fact]
        public void Boot_opens_the_main_menu_in_the_system_language()
        {
            Assert.True(Game.isInited);
            Assert.Contains("Model Init Completed", bootLog);
            Assert.Equal("Scene_Map", SceneManager.GetActiveScene().name);
            Assert.Equal(EGameProcess.MainMenu, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
            Assert.NotNull(Entity<PlayerEt>());
            Assert.NotNull(Entity<PlayerUnitEt>());
            Assert.NotNull(Entity<MainCameraEt>());
            Assert.NotNull(Game.UIComponent.Get<StartGamePanel>());
            Assert.Equal("点击开始", GameObject.Find("tapText").GetComponent<Text>().text);
            Assert.Equal("第1关", GameObject.Find("levelText").GetComponent<Text>().text);
        }
    }
}

using ETModel;
using Xunit;

namespace Tests
{
    public class BootTests : GameFixture
    {
        [Fact]
        public void Boot_opens_the_main_menu()
        {
            Assert.True(Game.isInited);
            Assert.Equal(EGameProcess.MainMenu, Game.Scene.GetComponent<GameProcessComponent>().gameProcess);
        }
    }
}

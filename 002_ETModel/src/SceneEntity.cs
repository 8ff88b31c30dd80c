namespace ETModel
{
    /// <summary>
    /// The root entity, Game.Scene: the game's long-lived components are added to it. Its
    /// GameObject is named "Scene".
    /// </summary>
    public sealed class SceneEntity : EtEntity
    {
        public SceneEntity()
        {
            this.GameObject.name = "Scene";
        }
    }
}

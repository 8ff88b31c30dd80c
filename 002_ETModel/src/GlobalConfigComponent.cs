namespace ETModel
{
    /// <summary>
    /// Added to the scene by Init; nothing calls it.
    /// </summary>
    public class GlobalConfigComponent : EtComponent
    {
    }
}

/*
 * A single key, ChannelError, value 0, used to name an environment entry.
 */
namespace ETModel
{
    public enum EnvKey
    {
        ChannelError,
    }
}

namespace ETModel
{
    /// <summary>
    /// A message of the network layer (none is sent in this game).
    /// </summary>
    public interface IMessage
    {
    }

    /// <summary>
    /// A message that expects a response.
    /// </summary>
    public interface IRequest : IMessage
    {
    }
}

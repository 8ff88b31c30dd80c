/*
 * Adds a settable long ActorId to both the message contract and the request contract, each through
 * its own interface.
 */
namespace ETModel
{
    public interface IActorMessage: IMessage
    {
        long ActorId { get; set; }
    }
	
    public interface IActorRequest: IRequest
    {
        long ActorId { get; set; }
    }
}

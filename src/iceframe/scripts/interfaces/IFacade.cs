/*
 * The facade's contract: register a mediator, remove one by name, and send a named notification
 * with an optional body.
 */
namespace IceEngine.Interfaces
{
    public interface IFacade
    {
        void RegisterMediator(IMediator mediator);
        IMediator RemoveMediator(string mediatorName);
        void SendNotification(string notificationName, object body = null);
    }
}

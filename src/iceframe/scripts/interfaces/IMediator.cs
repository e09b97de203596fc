/*
 * A mediator has a name, lists the notification names it wants, handles those notifications and is
 * told when it is registered.
 */
using System.Collections.Generic;

namespace IceEngine.Interfaces
{
    public interface IMediator
    {
        string MediatorName { get; }
        IList<string> ListNotificationInterests();
        void HandleNotification(INotification notification);
        void OnRegister();
    }
}

/*
 * Keeps one static list of mediators, registers and removes them by name, and sends each
 * notification to the mediators whose interest list holds its name. A mediator is registered by
 * first removing any with the same name, so names stay unique, then adding it and calling its
 * OnRegister, which can therefore already find it in the list. Sending walks a copy of the list,
 * so handlers may register or remove mediators while a notification is being delivered.
 */
using System.Collections.Generic;
using IceEngine.Interfaces;

namespace IceEngine.Patterns
{
    /// <summary>
    /// 中介者注册与消息分发；所有 Facade 共用同一组中介者
    /// </summary>
    public class Facade : IFacade
    {
        private static readonly List<IMediator> mediators = new List<IMediator>();

        private static Facade _instance;
        public static Facade Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Facade();
                }
                return _instance;
            }
        }

        protected Facade() { }

        public void RegisterMediator(IMediator mediator)
        {
            RemoveMediator(mediator.MediatorName);
            mediators.Add(mediator);
            mediator.OnRegister();
        }

        public IMediator RemoveMediator(string mediatorName)
        {
            IMediator mediator = mediators.Find(m => m.MediatorName == mediatorName);
            if (mediator != null)
            {
                mediators.Remove(mediator);
            }
            return mediator;
        }

        /// <summary>
        /// 发给关注该消息的中介者；处理中移除的中介者不再收到
        /// </summary>
        public void SendNotification(string notificationName, object body = null)
        {
            INotification notification = new Notification(notificationName, body);
            foreach (IMediator mediator in mediators.ToArray())
            {
                // A mediator registered during delivery is not in the copy and misses this
                // notification.
                if (mediators.Contains(mediator) && mediator.ListNotificationInterests().Contains(notificationName))
                {
                    mediator.HandleNotification(notification);
                }
            }
        }
    }
}

/*
 * A base mediator that has a name and does nothing: it lists no interests, so Facade sends it no
 * notifications, and its handler and OnRegister stay empty until a subclass overrides them.
 */
using System.Collections.Generic;
using IceEngine.Interfaces;

namespace IceEngine.Patterns
{
    public class Mediator : IMediator
    {
        public const string NAME = "Mediator";

        public Mediator(string mediatorName)
        {
            MediatorName = mediatorName;
        }

        public string MediatorName { get; private set; }

        public virtual IList<string> ListNotificationInterests()
        {
            return new List<string>();
        }

        public virtual void HandleNotification(INotification notification)
        {
        }

        public virtual void OnRegister()
        {
        }
    }
}

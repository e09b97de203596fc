/*
 * A named message with a payload, both read-only to receivers.
 */
namespace IceEngine.Interfaces
{
    public interface INotification
    {
        string Name { get; }
        object Body { get; }
    }
}

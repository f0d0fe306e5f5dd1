/// <summary>
/// Receives an event of a DefenseEventType with an untyped data object.
/// </summary>
public interface IEventHandler
{
    void OnEvent(DefenseEventType type, object data);
}

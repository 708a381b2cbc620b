namespace GameManagerTestAppCore.Events
{
    using Prism.Events;

    /// <summary>
    /// Event for displaying new status messages.
    /// </summary>
    public class StatusMessageEvent : PubSubEvent<string>
    {
    }
}

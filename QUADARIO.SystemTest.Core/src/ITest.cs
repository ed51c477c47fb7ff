/*
 * Adds a test ID and CanRun to IDisplayable; InterveneListener receives one value per event.
 */
namespace QUADARIO.SystemTest
{
    public interface ITest : IDisplayable
    {
        string TestId { get; }

        bool CanRun { get; }
    }

    public interface InterveneListener<T>
    {
        void ProcessInterveneDataEvent(T t);
    }
}

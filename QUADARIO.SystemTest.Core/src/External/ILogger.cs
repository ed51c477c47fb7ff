/*
 * Logging contract: four severity levels taking a format string with arguments, plus Enter and
 * Leave calls.
 */
namespace QUADARIO.SystemTest.External
{
    public interface ILogger
    {
        void Error(string format, params object[] args);
        void Warning(string format, params object[] args);
        void Information(string format, params object[] args);
        void Trace(string format, params object[] args);
        void Enter(string stackEntry);
        void Leave();
    }
}

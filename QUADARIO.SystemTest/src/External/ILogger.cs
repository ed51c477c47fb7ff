/*
 * Logging contract: formatted messages at four levels, plus Enter and Leave to mark entering and
 * leaving a context.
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

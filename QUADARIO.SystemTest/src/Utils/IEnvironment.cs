/*
 * Sets an environment variable at a given EnvironmentVariableTarget, reads one back, and checks
 * whether a named event exists.
 */
namespace QUADARIO.SystemTest.Utils
{
    public interface IEnvironment
    {
        void SetEnvironmentVariable(string variable, string value, System.EnvironmentVariableTarget target);
        string GetEnvironmentVariable(string variable);
        bool EventExists(string name);
    }
}

/*
 * Implements IEnvironment by passing environment variable reads and writes to System.Environment,
 * and by testing whether a named event exists.
 */
using System;

namespace QUADARIO.SystemTest.Utils
{
    public class EnvironmentWrapper : IEnvironment
    {
        public void SetEnvironmentVariable(string variable, string value, EnvironmentVariableTarget target)
        {
            Environment.SetEnvironmentVariable(variable, value, target);
        }
        
        public string GetEnvironmentVariable(string variable)
        {
            return Environment.GetEnvironmentVariable(variable);
        }

        public bool EventExists(string name)
        {
            try
            {
                // Opening works only if the named event exists; a missing event and one this
                // process may not open both count as absent, and other exceptions reach the
                // caller.
                System.Threading.EventWaitHandle.OpenExisting(name);
                return true;
            }
            catch (System.Threading.WaitHandleCannotBeOpenedException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}

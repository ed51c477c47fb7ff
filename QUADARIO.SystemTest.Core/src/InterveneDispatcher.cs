/*
 * Process-wide fan-out of a Test to registered listeners: Dispatch calls each listener in
 * registration order on the caller's thread. The instance is created lazily without a lock, and
 * nothing removes a listener, so one registered twice is called twice.
 */
using System.Collections.Generic;

namespace QUADARIO.SystemTest
{
    public class InterveneDispatcher
    {
        private readonly List<InterveneListener<Test>> _listener = new List<InterveneListener<Test>>();
        private static InterveneDispatcher _instance;
        public static InterveneDispatcher Current
        {
            get
            {
                return _instance ?? (_instance = new InterveneDispatcher());

            }
        }

        public void RegisterHandler(InterveneListener<Test> item)
        {
            _listener.Add(item);
        }

        public void Dispatch(Test test)
        {
            foreach (var listner in _listener)
            {
                listner.ProcessInterveneDataEvent(test);
            }
        }
    }
}

/*
 * Contract shared by displayable items: title and group name, Run, Reset, a status check and an
 * Executed event.
 */
using System;

namespace QUADARIO.SystemTest
{
    public interface IDisplayable
    {
        string Title { get; set; }

        string GroupName { get; set; }

        void Run();

        void Reset();

        bool Is(TestStatus status);

        event EventHandler Executed;
    }
}

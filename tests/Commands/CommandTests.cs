using System;
using System.Reflection;
using System.Threading.Tasks;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.Commands
{
    /// <summary>
    /// The _execute jobs as the starter runs them: Parameters.Build, then the command executor in
    /// silent mode (the program's classes are internal: reached by name).
    /// </summary>
    public class CommandTests
    {
        private static readonly Assembly Dm = typeof(IEikonDM).Assembly;
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public CommandTests()
        {
            NewEikonDmCode.Initialize();
        }

        private static object Instance(string type)
        {
            return Dm.GetType(type).GetProperty("Instance", Any).GetValue(null);
        }

        private static IParameters Build(params string[] args)
        {
            var parameters = (IParameters)Instance("QUADARIO.EikonDM.Configuration.Parameters");
            parameters.Build(args);
            return parameters;
        }

        private static int Execute(string commands)
        {
            var executor = Instance("QUADARIO.EikonDM.Command.CommandExecutor");
            return (int)executor.GetType().GetMethod("ExecuteCommandString").Invoke(executor, new[] { commands, Instance("QUADARIO.EikonDM.EikonDM") });
        }

        [Fact]
        public void HelpSwitch_RunsTheHelpCommand()
        {
            try
            {
                var parameters = Build("_silentMode=1", "/returncodes");

                Assert.Equal("HELP", parameters.GetValue("_execute"));
                Assert.Equal(0, Execute(parameters.GetValue("_execute")));
            }
            finally
            {
                QUADARIO.EikonDM.EikonDM.Instance.IsHelpPage = false;
                QUADARIO.EikonDM.EikonDM.Instance.IsReturnCodePage = false;
            }
        }

        [Fact]
        public void UnknownExecuteName_RunsNothing()
        {
            Build("_silentMode=1", "_execute=NOSUCHJOB");

            Assert.Equal(0, Execute("NOSUCHJOB,,HELP"));
        }

        [Fact]
        public void CommandTask_SendsTheReturnCodeOnThePipe()
        {
            Build("_silentMode=1", "_execute=HELP");
            string message = null;
            var server = Task.Run(() => Pipe.ReadData(@"\\.\pipe\EikonDM", ref message));
            var task = Activator.CreateInstance(Dm.GetType("QUADARIO.EikonDM.Controller.Task.EikonDMCommandTask"), true);

            Assert.Equal(0, (int)task.GetType().GetMethod("Execute").Invoke(task, null));
            Assert.True(server.Wait(10000));
            Assert.Equal("ReturnCode : 0", message);
        }
    }
}

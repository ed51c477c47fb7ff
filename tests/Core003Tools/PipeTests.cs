using System.Threading;
using System.Threading.Tasks;
using QUADARIO.EikonDM.Communication;
using Xunit;

namespace EikonDM.Tests.Core003Tools
{
    public class PipeTests
    {
        [Fact]
        public void ReturnCodeMessage_ReachesThePipeReaderAndIsAnswered()
        {
            string pipe = @"\\.\pipe\Core003Tools" + Thread.CurrentThread.ManagedThreadId;
            string received = null;
            var reader = Task.Run(() => Pipe.ReadData(pipe, ref received));
            Thread.Sleep(500);

            string response = null;
            Assert.Equal(0, Pipe.SendData(pipe, "ReturnCode : 0", ref response));
            Assert.Equal(0, reader.Result);
            Assert.Equal("ReturnCode : 0", received);
            Assert.Equal("OK", response);
        }
    }
}

namespace QUADARIO.SystemTest.Advisor.Tests
{
    /// <summary>
    /// A check the user makes on the other computers: the prompt tells what to do and is shown as
    /// the result.
    /// </summary>
    public class MultiComputerTest : Test
    {
        public string Prompt { get; set; }

        protected override void GetValue()
        {
            Status = TestStatus.Info;
            Description = Prompt;
        }
    }
}

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// What one repair did.
    /// </summary>
    public class AutoFixResult : IAutoFixResult
    {
        public AutoFixStatus Status { get; set; }
    }
}

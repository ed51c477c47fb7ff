namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// How an auto-fixable test is shown in the auto-fix group.
    /// </summary>
    public class AutoFixableInfo : IAutoFixableInfo
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string GroupId { get; set; }
        public string TestId { get; set; }
        public string DefaultDesctiption { get; set; }
        public string DefaultRecommandation { get; set; }
        public string GroupName { get; set; }
    }
}

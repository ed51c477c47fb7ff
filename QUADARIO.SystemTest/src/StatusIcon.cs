namespace QUADARIO.SystemTest
{
	/// <summary>
	/// The URI of the icons related on each status code
	/// </summary>
    internal class StatusIcon
    {
        /// <summary>
        /// The help icon.
        /// </summary>
        public static string HelpIcon
		{
			// This is a bare file name, unlike the pack URIs below, so it resolves relative to
			// whatever uses it.
			get { return @"jm12_help_blue.png"; }
		}
        
        /// <summary>
        /// The default icon.
        /// </summary>
		public static string DefaultIcon
		{
			get { return @"/QUADARIO.SystemTest;component/Resources/QuestionMark.png"; }
		}

		/// <summary>
		/// Return the URI of the icon for a test output of the given status.
		/// </summary>
		/// <param name="status">
		/// Your favorite status.
		/// </param>
		/// <returns>
		/// The resource URI of the icon for this kind of test output.
		/// </returns>
		public static string ForTest(TestStatus status)
		{
			switch (status)
			{
				case TestStatus.Unknown:
					// Unknown and User share the default question-mark image.
					return @"/QUADARIO.SystemTest;component/Resources/QuestionMark.png";
				case TestStatus.Neutral:
					return @"/QUADARIO.SystemTest;component/Resources/Info.png";
				case TestStatus.Pass:
					return @"/QUADARIO.SystemTest;component/Resources/Tick.png";
				case TestStatus.Info:
					// Info maps to the warning image and Warning to the alert image, one step more
					// severe than their names suggest.
					return @"/QUADARIO.SystemTest;component/Resources/Warning.png";
				case TestStatus.Warning:
					return @"/QUADARIO.SystemTest;component/Resources/Alert.png";
				case TestStatus.Fail:
					return @"/QUADARIO.SystemTest;component/Resources/Error.png";
				case TestStatus.User:
					return @"/QUADARIO.SystemTest;component/Resources/QuestionMark.png";

			}
			// This is reached for any status value without a case, including undefined numeric
			// enum values.
			return DefaultIcon;
		}

		/// <summary>
		/// Return the URI of the icon for a group of test output of the given status.
		/// </summary>
		/// <param name="status">
		/// Your favorite status, gruop level.
		/// </param>
		/// <returns>
		/// The resource URI of the icon for this kind of group of test output.
		/// </returns>
		public static string ForGroup(TestStatus status)
		{
			// This is the same mapping as ForTest except that User has no case, so it falls
			// through to DefaultIcon, which gives the same question-mark image.
			switch (status)
			{
				case TestStatus.Unknown:
					return @"/QUADARIO.SystemTest;component/Resources/QuestionMark.png";
				case TestStatus.Neutral:
					return @"/QUADARIO.SystemTest;component/Resources/Info.png";
				case TestStatus.Pass:
					return @"/QUADARIO.SystemTest;component/Resources/Tick.png";
				case TestStatus.Info:
					return @"/QUADARIO.SystemTest;component/Resources/Warning.png";
				case TestStatus.Warning:
					return @"/QUADARIO.SystemTest;component/Resources/Alert.png";
				case TestStatus.Fail:
					return @"/QUADARIO.SystemTest;component/Resources/Error.png";
			}
			return DefaultIcon;
		}
	}
}

namespace QUADARIO.SystemTest.Utils
{
    public static class StringManipulator
    {
        /// <summary>
        /// "Access denied." gives "Access denied"; null or a text without a closing full stop is
        /// returned as it is.
        /// </summary>
        public static string RemoveSentenceFullstop(string sentence)
        {
            if (string.IsNullOrEmpty(sentence))
            {
                return sentence;
            }
            var trimmed = sentence.TrimEnd();
            return trimmed.EndsWith(".") ? trimmed.Substring(0, trimmed.Length - 1) : sentence;
        }
    }
}

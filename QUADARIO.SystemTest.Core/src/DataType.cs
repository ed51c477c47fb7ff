/*
 * Names the kinds of value a result can carry, from Default through Frequency.
 */
namespace QUADARIO.SystemTest
{
    public enum DataType
    {
        Default,

        BPS,

        MS,

        Bytes,

        /// <summary>
        /// Frequency.
        /// </summary>
        Frequency
    }
}

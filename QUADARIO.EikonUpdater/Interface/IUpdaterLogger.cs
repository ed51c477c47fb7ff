namespace QUADARIO.EikonUpdater.Interface
{
    /// <summary>
    /// Where the updater writes its messages; the caller passes its own logger in.
    /// </summary>
    public interface IUpdaterLogger
    {
        void Error(string format, params object[] args);
        void Warning(string format, params object[] args);
        void Information(string format, params object[] args);
        void Trace(string format, params object[] args);
    }
}

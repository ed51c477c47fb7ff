namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// The logger the program hands to the updater library (UpdaterLogger writes into the
    /// program's log).
    /// </summary>
    public interface IUpdaterLogger : QUADARIO.EikonUpdater.Interface.IUpdaterLogger
    {
    }
}

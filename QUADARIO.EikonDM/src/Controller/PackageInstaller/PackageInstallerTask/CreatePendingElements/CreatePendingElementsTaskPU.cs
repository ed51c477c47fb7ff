namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.CreatePendingElements
{
    /// <summary>
    /// Create pending elements task PU class
    /// </summary>
    internal class CreatePendingElementsTaskPU : CreatePendingElementsTask
    {
        /// <summary>
        /// Gets additional Parameters From Product Manager
        /// </summary>
        /// <returns></returns>
        protected override string GetAdditionalParametersForPM()
        {           
            // The PU variant passes only the default parameters, with no product-manager extras.
            return string.Empty;
        }        
    }
}

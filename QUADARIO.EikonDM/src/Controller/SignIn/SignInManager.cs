/*
 * Deletes the current user's cookie files that contain sign-in cookies. It lists every file under
 * the Cookies special folder, searching subfolders, reads each as text, and deletes those whose
 * content contains at least one listed sign-in domain and at least one listed cookie name.
 * Matching is plain case-sensitive substring search on the whole file text.
 */
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Controller.SignIn
{
    internal class SignInManager : ISignInManager
    {
        public void ClearAllLevelCurrentUserSignInCookies()
        {
            using (new BlocLog("SignInManager.ClearCurrentUserCookies()"))
            {
                var file = ObjectProvider.GetInstance<IFile>();
                var environment = ObjectProvider.GetInstance<IEnvironment>();
                var directory = ObjectProvider.GetInstance<IDirectory>();

                var signInDomains = new List<string>
                    {
                        "login.primary.example",
                        "login.test.example",
                        "login.test2.example",
                        "identity.primary.example",                        
                        "identity.staging.example",
                        "identity.qa.example"
                    };

                var cookieNames = new List<string>
                    {
                        "rtCredentials",
                        "iPlanetDirectoryPro"
                    };

                var cookieFiles = directory.GetFiles(environment.GetFolderPath(System.Environment.SpecialFolder.Cookies), "*.*", System.IO.SearchOption.AllDirectories);

                if (cookieFiles == null)
                {
                    return;
                }

                // Where is evaluated lazily, so each file is read during the foreach loop and
                // deleted right after it matches, not after all files are scanned.
                var cookiesFileToBeDeleted = cookieFiles.Where
                (
                    item =>
                    {
                        var content = file.ReadAllText(item);
                        return signInDomains.Any(content.Contains) && cookieNames.Any(content.Contains);
                    }
                );

                foreach (var cookieFile in cookiesFileToBeDeleted)
                {
                    file.Delete(cookieFile);
                }
            }
        }

        /// <summary>
        /// A plain settable flag that this class neither reads nor sets.
        /// </summary>
        public bool IsAlreadySignedOn { get; set; }
    }
}

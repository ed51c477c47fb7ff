/*
 * Extends the about-box package description with installed and failed flags, so a package can
 * carry its outcome. The copying constructor wraps an existing package, and the parameterless one
 * builds an empty instance.
 */
using System;
using System.Runtime.Serialization;
using AdminPortal.ModelsClient;


namespace QUADARIO.EikonDM.Model
{
    [DataContract]
    public class PackageInfoForAboutBoxWithResult : PackageInfoForAboutBox
    {
        public PackageInfoForAboutBoxWithResult()
        {

        }

        /// <summary>
        /// Copies nine fields from package one by one; a null package throws NullReferenceException
        /// on the first access.
        /// </summary>
        public PackageInfoForAboutBoxWithResult(PackageInfoForAboutBox package)
        {
            this.PackageName = package.PackageName;
            this.PackageType = package.PackageType;
            this.Description = package.Description;
            this.FileName = package.FileName;
            this.DiffFileName = package.DiffFileName;
            this.StringID = package.StringID;
            this.Url = package.Url;
            this.DiffUrl = package.DiffUrl;
            this.Version = package.Version;
        }

        /// <summary>
        /// Both flags are optional on read, so an absent key leaves them false.
        /// </summary>
        [DataMember(Name = "IsInstalled", IsRequired = false)]
        public bool IsInstalled { get; set; }

        [DataMember(Name = "IsFailed", IsRequired = false)]
        public bool IsFailed { get; set; }

    }


}

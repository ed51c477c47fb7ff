/*
 * Wraps a new-add-on package with installed and failed flags. The only constructor copies the
 * package's fields, so each instance starts from an existing package.
 */
using System.Runtime.Serialization;
using AdminPortal.ModelsClient;

namespace QUADARIO.EikonDM.Model
{
	[DataContract]
	public class PackageInfoForGetNewAddonsWithResult : PackageInfoForGetNewAddons
	{
		/// <summary>
		/// Copies nine base fields through base; a null package throws NullReferenceException.
		/// </summary>
		public PackageInfoForGetNewAddonsWithResult(PackageInfoForGetNewAddons package)
		{
			base.PackageName = package.PackageName;
			base.PackageType = package.PackageType;
			base.Description = package.Description;
			base.FileName = package.FileName;
			base.StringID = package.StringID;
			base.Url = package.Url;
			base.Version = package.Version;
			base.Checksum = package.Checksum;
			base.AdditionalUrl = package.AdditionalUrl;
		}

		/// <summary>
		/// Optional on read, so a missing key leaves the flag false.
		/// </summary>
		[DataMember(Name = "IsInstalled", IsRequired = false)]
		public bool IsInstalled { get; set; }

		[DataMember(Name = "IsFailed", IsRequired = false)]
		public bool IsFailed { get; set; }
	}
}

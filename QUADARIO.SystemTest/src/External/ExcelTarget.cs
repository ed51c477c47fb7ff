using System.Management;
using Microsoft.Win32;
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.External
{
	/// <summary>
	/// Unknown comes first, so it is the default value of an uninitialized ExcelTarget field.
	/// </summary>
	public enum ExcelTarget
	{
		Unknown,
		x86,
		x64,
		Noexcel,

		/// <summary>
		/// Other spellings callers use for the targets above; DeclaredName gives the first name.
		/// </summary>
		X86 = x86,
		X64 = x64,
		Excel32Only = x86,
		Excel64Only = x64
	}
}

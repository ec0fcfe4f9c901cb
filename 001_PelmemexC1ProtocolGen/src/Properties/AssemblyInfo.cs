using System.Reflection;
using System.Runtime.InteropServices;

// Application.ProductName, CompanyName and LocalUserAppDataPath come from these attributes.
[assembly: AssemblyTitle("C1 Script Builder")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("Pelmemex")]
[assembly: AssemblyProduct("C1 Script Builder")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]

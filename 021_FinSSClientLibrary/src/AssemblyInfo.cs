using System.Reflection;
using System.Runtime.CompilerServices;

// Information about this assembly is defined by the following attributes. 
// Change them to the values specific to your project.

[assembly: AssemblyTitle("FinSSClientLibrary")]
[assembly: AssemblyDescription("Support for FinSS Within Daltelix")]
#if !Dev
[assembly: AssemblyConfiguration("Discover")]
[assembly: AssemblyProduct("FinSSClientLibrary")]
[assembly: AssemblyCopyright("Copyright (c) 2000-2015 Brimerel Scientific. All Rights Reserved.")]
#endif
[assembly: AssemblyCompany("Brimerel Fisher Scientific, Inc.")]

#if Development
	[assembly: AssemblyConfiguration("Development")]
#elif Dev
	[assembly: AssemblyConfiguration("Dev")]
#elif DEBUG
	[assembly: AssemblyConfiguration("Debug")]
#elif Staging
	[assembly: AssemblyConfiguration("Staging")]
#elif Release
	[assembly: AssemblyConfiguration("Release")]
#endif
// The assembly version has the format "{Major}.{Minor}.{Build}.{Revision}".
// The form "{Major}.{Minor}.*" will automatically update the build and revision,
// and "{Major}.{Minor}.{Build}.*" will update just the revision.

[assembly: AssemblyVersion("3.1.322.0")]

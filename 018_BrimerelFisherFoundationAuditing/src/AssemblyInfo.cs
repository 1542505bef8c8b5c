using System.Resources;
[assembly: System.Reflection.AssemblyTitle("CFRDBResources")]
[assembly: System.Reflection.AssemblyDescription("")]
[assembly: System.Reflection.AssemblyConfiguration("")]

[assembly: System.Reflection.AssemblyCompany("Brimerel Fisher Scientific")]
[assembly: System.Reflection.AssemblyProduct("CFRDBResources")]
[assembly: System.Reflection.AssemblyCopyright("Copyright (c) Brimerel Fisher Scientific 2010-2011")]
[assembly: System.Reflection.AssemblyTrademark("")]
[assembly: System.Reflection.AssemblyCulture("")]

[assembly: System.Reflection.AssemblyVersion("3.1.322.0")]

[assembly: System.Runtime.InteropServices.Guid("fbfc56e2-b101-49fb-8e61-34dfc32cfbac")]

using System.Reflection;
using System.Runtime.CompilerServices;

// Common information for all assemblies
[assembly: AssemblyVersion("9.3.0.0")]
[assembly: AssemblyFileVersion("9.3.0.0")]
[assembly: AssemblyCompany("RenveFen, Inc.")]
[assembly: AssemblyCopyright("Copyright © 2015 RenveFen, Inc. All Rights Reserved.")]

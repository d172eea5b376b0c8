using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("UniTransform.NET")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Imaging GmbH")]
[assembly: AssemblyProduct("UniTransform.NET")]
[assembly: AssemblyCopyright("Copyright (c) Example Imaging GmbH 2011")]
[assembly: AssemblyTrademark("EXI")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is the id of the typelib if this project is exposed to COM
[assembly: Guid("a7bafcd9-20f6-4e75-8ec7-2ead05e7e2f7")]
[assembly: AllowPartiallyTrustedCallers]
[assembly: CLSCompliant(true)]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("2.1.2.0")]

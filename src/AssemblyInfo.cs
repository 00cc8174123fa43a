#region Using directives

using System.Reflection;
using System.Runtime.CompilerServices;

#endregion

#region Assembly Attributes

[assembly: AssemblyTitle( "PACNET" )]
[assembly: AssemblyDescription( "Programming in .NET on DA & IIoT Products" )]
[assembly: AssemblyCompany( "LANNOTRA Co. Ltd." )]
[assembly: AssemblyProduct( "PACNET" )]
[assembly: AssemblyCopyright( "Copyright © 2023" )]
[assembly: AssemblyTrademark( "LANNOTRA" )]
[assembly: AssemblyCulture( "" )]

[assembly: AssemblyVersion( "2.1.0.4" )]
[assembly: AssemblyFileVersion( "2.1.0.0" )]
[assembly: AssemblyInformationalVersion( "2.1.0.0" )]

#endregion

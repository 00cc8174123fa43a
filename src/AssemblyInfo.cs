#region Using directives

using System.Reflection;
using System.Runtime.CompilerServices;

#endregion

#region Assembly Attributes

[assembly: AssemblyTitle( "PACNET", Description = "Programming in .NET on DA & IIoT Products",
	Company = "LANNOTRA Co. Ltd.", Product = "PACNET", Copyright = "Copyright © 2023",
	Trademark = "LANNOTRA", Culture = "" )]

[assembly: AssemblyVersion( "2.1.0.4" )]
[assembly: AssemblyFileVersion( "2.1.0.0" )]
[assembly: AssemblyInformationalVersion( "2.1.0.0" )]

#endregion

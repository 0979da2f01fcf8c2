using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyCompany("Brimeto Inc.")]
[assembly: AssemblyProduct("Brimeto.Ssi.Driver.CarpoBased.SP80.Android")]
[assembly: AssemblyCopyright("Copyright (c) 2020, Brimeto Inc.")]
[assembly: AssemblyVersion("2020.3.28.21417")]
[assembly: AssemblyFileVersion("2020.3.28.21417")]

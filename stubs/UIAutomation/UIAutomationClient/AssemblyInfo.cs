// Stands in for the UIAutomationClient assembly of .NET Framework (absent under Mono).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

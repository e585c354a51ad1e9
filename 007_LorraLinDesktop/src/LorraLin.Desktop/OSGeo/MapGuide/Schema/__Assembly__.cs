using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
[ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
		internal const string AssemblyFileVersion = "31.0.1.3219";
		internal const string AssemblyConfiguration = "Release";
		internal const string AssemblyInformationalVersion = "31.0.1+0c93ea99f6";
		internal const string AssemblyTitle = "LorraLin.net48 (jdoe@WORKSTATION01)";
		internal const string AssemblyName = "LorraLin";
		internal const string RootNamespace = "LorraLin";
		internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(639240290210000000L, global::System.DateTimeKind.Utc);
		internal const string GitCommitId = "0c93ea99f617bd3c8e4f5f844f3ac3aab9312579";
		internal const string AssemblyVersion = "31.0.0.0";
		internal const bool IsPrerelease = false;
		internal const bool IsPublicRelease = false;
}

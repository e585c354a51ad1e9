namespace WaterBalance
{
    [System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.143.54359"), System.Diagnostics.DebuggerNonUserCode, System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true), System.Runtime.CompilerServices.CompilerGenerated]
    internal static class ThisAssembly
    {
        internal const string AssemblyVersion = "31.0.0.0";
        internal const string AssemblyConfiguration = "Release";
        internal const string AssemblyFileVersion = "31.0.1.63579";
        internal const string AssemblyInformationalVersion = "31.0.1+f85befdeae";
        internal const string AssemblyName = "WaterBalance";
        internal const string AssemblyTitle = "WaterBalance.net8.0-windows (builder@BUILDPC)";
        internal const bool IsPrerelease = false;
        internal const bool IsPublicRelease = false;
        internal const string GitCommitId = "f85befdeaeae4a2446417a46de2851124abfc0dd";
        internal static readonly System.DateTime GitCommitDate = new System.DateTime(639240290150000000L, System.DateTimeKind.Utc);
        internal const string RootNamespace = "WaterBalance";
    }
}

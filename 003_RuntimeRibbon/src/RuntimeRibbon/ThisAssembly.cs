[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
internal static class ThisAssembly
{
    internal const string AssemblyConfiguration = "Release";
    internal const string AssemblyFileVersion = "31.0.1.10695";
    internal const string AssemblyInformationalVersion = "31.0.1+29c72706dd";
    internal const string AssemblyName = "RuntimeRibbon";
    internal const string AssemblyTitle = "RuntimeRibbon.net8.0-windows (gelrevio@PCGELREVIO)";
    internal const string AssemblyVersion = "31.0.0.0";
    internal const string GitCommitId = "29c72706ddad04ff481575fdb90d05f893ac7964";
    internal const bool IsPrerelease = false;
    internal const bool IsPublicRelease = false;
    internal const string RootNamespace = "RuntimeRibbon";
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639240290130000000L, System.DateTimeKind.Utc);
}

using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
[ExcludeFromCodeCoverage]
internal static partial class ThisAssembly
{
    /// <summary>
    /// The Configuration of the the build that produced this assembly.
    /// This can be Debug, Release, or a custom build configuration value.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The version number for the assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "31.0.3.57704";

    /// <summary>
    /// The full semantic version of the assembly, including prerelease and build metadata.
    /// </summary>
    internal const string AssemblyInformationalVersion = "31.0.3+e168ebc1d3";

    /// <summary>
    /// The name of the assembly (without file extension).
    /// This is typically the project name.
    /// </summary>
    internal const string AssemblyName = "ZWStart";

    /// <summary>
    /// The "friendly name" of the assembly.
    /// This is typically a prettier form of the <see cref="AssemblyName"/> value.
    /// </summary>
    internal const string AssemblyTitle = "ZWStart.net48 (builder@BUILDHOST)";

    /// <summary>
    /// The digits only version number for the assembly, padded to 4 digits for each version component.
    /// This may not be unique over time. 
    /// </summary>
    internal const string AssemblyVersion = "31.0.0.0";

    /// <summary>
    /// The git commit ID from which this build was produced. May include a "+dirty" suffix to indicate uncommitted changes.
    /// </summary>
    internal const string GitCommitId = "e168ebc1d3ce299478cf2ba08f5fc97e36f8008a";

    /// <summary>
    /// The UTC date of the git commit from which this build was produced.
    /// </summary>
    internal static readonly System.DateTime GitCommitDate = new System.DateTime(639247277990000000L, DateTimeKind.Utc);

    /// <summary>
    /// <c>true</c> if this build is a prerelease; this is determined by whether the prerelease value is non-empty.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// <c>true</c> if this build is a public release; this is determined by whether the prerelease value is empty.
    /// </summary>
    internal const bool IsPublicRelease = false;

    /// <summary>
    /// The root namespace of the project.
    /// </summary>
    internal const string RootNamespace = "ZWStart";
}

namespace ObneRex;
using System;
/// <summary>
/// Provides programmatic access to property values in the project file, such as the
/// value of the &lt;Version&gt; element.
/// </summary>
/// <remarks>
/// This class is not intended to be directly consumed by application code.
/// Instead, application code should access the <see cref="System.Reflection.Assembly"/> for
/// a given type, e.g. <c>typeof(ThisAssembly).Assembly</c> and get custom attributes.
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
internal static class ThisAssembly {
    /// <summary>Gets the active build configuration (e.g. "Release" or "Debug").</summary>
    internal const global::System.String AssemblyConfiguration = "Release";
    /// <summary>Gets a four-part dotted version form like '3.7.0.0'. This is always a CLS-compliant form derived from the AssemblyName attribute.</summary>
    internal const global::System.String AssemblyFileVersion = "31.0.1.54487";
    /// <summary>Gets the full, unaltered version string, as specified in the AssemblyInformationalVersion attribute.</summary>
    internal const global::System.String AssemblyInformationalVersion = "31.0.1+d4d7e38308";
    /// <summary>Gets the simple name of the assembly ("AssemblyName" property of the project).</summary>
    internal const global::System.String AssemblyName = "ObneRex";
    /// <summary>Gets the title metadata for the assembly.</summary>
    internal const global::System.String AssemblyTitle = "ObneRex.net8.0-windows (builder@BUILDPC)";
    /// <summary>Gets a version string suitable for use as an AssemblyVersion attribute.</summary>
    internal const global::System.String AssemblyVersion = "31.0.0.0";
    /// <summary>Gets the full Git commit hash of the top commit at the time of build.</summary>
    internal const global::System.String GitCommitId = "d4d7e3830837978ed71d7495c99966bdfe457732";
    /// <summary>Gets the date of the top commit at the time of build.</summary>
    internal static readonly global::System.DateTime GitCommitDate = new(639240290230000000L, global::System.DateTimeKind.Utc);
    /// <summary>Gets a boolean value indicating whether the API represented by this assembly is prerelease.</summary>
    internal const global::System.Boolean IsPrerelease = false;
    /// <summary>Gets a boolean value indicating whether this main assembly is a public release as opposed to a pre-release or custom build.</summary>
    internal const global::System.Boolean IsPublicRelease = false;
    /// <summary>Gets the root namespace for all source files in this project.</summary>
    internal const global::System.String RootNamespace = "ObneRex";
}

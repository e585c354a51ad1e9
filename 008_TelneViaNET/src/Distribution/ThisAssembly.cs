using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace TelneVia
{
    /// <summary>
    /// Build metadata as constants. Being internal const, each value is inlined at its point of
    /// use, so a changed value only shows up after a rebuild.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.6.143.54359")]
    [ExcludeFromCodeCoverage]
    static class ThisAssembly
    {
        /// <summary>
        /// The version of the source code that was built.
        /// </summary>
        internal const string AssemblyInformationalVersion = "31.0.2+385968462d";
        internal const string AssemblyConfiguration = "Release";
        internal const string AssemblyTitle = "TelneVia.NET (jdoe@DEVPC01)";
        internal const string AssemblyName = "TelneVia.NET";

        /// <summary>
        /// The four-part version that should be used in Win32 native file version resources.
        /// </summary>
        internal const string AssemblyFileVersion = "31.0.2.14425";

        internal const string GitCommitId = "385968462d501e56b3a37d730b8598e4322926a6";

        /// <summary>The date of the HEAD git commit.</summary>
        internal static readonly DateTime GitCommitDate = new DateTime(639245508760000000L, DateTimeKind.Utc);

        /// <summary>The public key used for strong naming the assembly.</summary>
        internal const string PublicKey = "0024000004800000940000000602000000240000525341310004000001000100e5fa145bef9e9d0e60f353aee44b00f42529a8aa80571163469e8f788acfc348968f5152dc9497b42cc78a494a7c92e78b7fe8b5dccda80bea5d62878582101fd99e767cec9a3cf68192653cdde355362ac6a39ba5f55f552b9b3cd7d74b1de8e2ca2b0e16f035d59ed8d4fb0b58e9945226c05a134cede1f5bd88c5277b0faf";
        /// <summary>A 64-bit token computed from the hash of the public key.</summary>
        internal const string PublicKeyToken = "6324102f916bd319";

        /// <summary>
        /// Only major and minor are set here, while the file version carries all four parts, so the
        /// assembly identity stays the same across patch builds.
        /// </summary>
        internal const string AssemblyVersion = "31.0.0.0";
        internal const bool IsPublicRelease = false;
        internal const bool IsPrerelease = false;

        internal const string RootNamespace = "TelneVia";
    }
}

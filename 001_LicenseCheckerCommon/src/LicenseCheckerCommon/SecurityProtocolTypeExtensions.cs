/*
 * Exposes the TLS 1.2 and 1.3 members of SecurityProtocolType and SslProtocols as constants in
 * classes placed in the framework's own namespaces.
 */
namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls13 = SecurityProtocolType.Tls13;
    }
}

namespace System.Security.Authentication
{
	public static class SslProtocolsExtensions
	{
        public const SslProtocols Tls13 = SslProtocols.Tls13;
		public const SslProtocols Tls12 = SslProtocols.Tls12;
	}
}

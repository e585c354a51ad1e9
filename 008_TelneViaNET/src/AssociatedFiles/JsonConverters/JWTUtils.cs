/*
 * Builds RS256-signed JWTs from a PEM private key, claims, issuer, audience and expiry.
 * CreateToken turns the key into an RSA object through ImportFromPem, signs the token with it, and
 * returns the compact serialized token.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Security;

namespace TelneVia.JsonConverters
{

    public static class JWTUtils
    {
        public static string CreateToken(CreateJWTTokenModel p_model)
        {
            var signingCredentials = new SigningCredentials(new RsaSecurityKey(JWTUtils.ImportFromPem(p_model.rsaPrivateKey)), SecurityAlgorithms.RsaSha256)
            {
                // Signature providers are not cached, so each call builds a new one for this
                // freshly created key.
                CryptoProviderFactory = new CryptoProviderFactory() { CacheSignatureProviders = false }
            };

            // Local time becomes the not-before value; the expiration must be later, or the token
            // constructor throws.
            var now = DateTime.Now;


            var claims = new List<Claim>();

            if(p_model.claims != null)
            {
                foreach(var item in p_model.claims)
                {
                    // Each dictionary key becomes a claim type; a null dictionary yields a token
                    // with only issuer, audience and time claims.
                    claims.Add(new Claim(item.Key, item.Value));
                }
            }

            var securitytoken = new JwtSecurityToken(p_model.issuer, p_model.audience, claims, now, p_model.expiration, signingCredentials);
            var handler = new JwtSecurityTokenHandler();
            return handler.WriteToken(securitytoken);
        }

        public static RSA ImportFromPem(string pem)
        {
            // ReadObject must return an RsaPrivateCrtKeyParameters object for this PEM, otherwise
            // the cast throws.
            var rsaParams = DotNetUtilities.ToRSAParameters((Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters)(new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(pem))).ReadObject());
            var rsa = RSA.Create();
            rsa.ImportParameters(rsaParams);
            return rsa;
        }
    }

    public class CreateJWTTokenModel
    {
        public DateTime expiration { get; set; }

        public string rsaPrivateKey { get; set; }

        public string audience { get; set; }

        public string issuer { get; set; }

        public Dictionary<string, string> claims { get; set; }
    }

}

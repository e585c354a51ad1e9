/*
 * Validates candidate passwords against configurable rules and generates random passwords that
 * satisfy them. The constructor reads the minimum length and a four-character strength mask from
 * the "security" configuration, and both CheckPassword and GeneraPassword rely on those settings.
 * CheckPassword runs every rule against the current user and collects one message per failed rule
 * instead of stopping at the first. GeneraPassword takes one character from each enabled class,
 * fills up to the minimum length from the enabled classes, shuffles the result, and draws all
 * randomness from a Random subclass backed by RandomNumberGenerator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TelneVia
{
    public class PasswordCheckResult
    {
        /// <summary>
        /// Reports whether every rule passed; ResultStrings holds one message per failed rule.
        /// </summary>
        public bool IsValid;
        public List<string> ResultStrings;
        public PasswordCheckResult() { ResultStrings = new List<string>(); }
    }

    public class MDBPasswordUtility
    {
        /// <summary>
        /// Configurazione booleana se abilitare i numeri
        /// </summary>
        private bool m_numero;

        /// <summary>
        /// Configurazione booleana se abilitare i caratteri speciali
        /// </summary>
        private bool m_carattereSpeciale;
        /// <summary>
        /// Configurazione booleana se abilitare le maiuscole
        /// </summary>
        private bool m_maiuscola = true;
        
        /// <summary>
        /// Configurazione booleana se abilitare le minuscole
        /// </summary>
        private bool m_minuscola = true;
        
        /// <summary>
        /// Configurazione int della lunghezza minima della password
        /// </summary>
        private int m_lunghezzaMinima = 8;

        /// <summary>
        /// These pools are used only by the generator; the special-character check in CheckPassword
        /// accepts any character that is not a letter or digit.
        /// </summary>
        Dictionary<PasswordCharacterType, string> m_CharArray = new Dictionary<PasswordCharacterType, string>()
        {
            {PasswordCharacterType.LowerChar,"abcdefghijklmnopqrstuvwxyz"},
            {PasswordCharacterType.UpperChar,"ABCDEFGHIJKLMNOPQRSTUVWXYZ"},
            {PasswordCharacterType.Number,"0123456789"},
            {PasswordCharacterType.Symbol,"$%#@!*?;:^&_"},
        };
        
        MDBApplication m_mdbApplication;
        public MDBPasswordUtility(MDBApplication p_app)
        {
            m_mdbApplication = p_app;
            // When the setting has no value, the default minimum length of 8 stays in force.
            var lunghezza = m_mdbApplication.GetConfigValue("PasswordLength", "security");
            if (lunghezza.HasValue())
            {
                m_lunghezzaMinima=lunghezza.ToInt();
            }
            var complessitaPassword = m_mdbApplication.GetConfigValue("PasswordStrength", "security");
            // The mask must be exactly four characters, read in the order upper, lower, number,
            // special, where '1' enables a rule and any other character disables it; e.g. "1011"
            // disables only lowercase. Any other length keeps the defaults: upper and lower on,
            // number and special off.
            if (complessitaPassword.HasValue() && complessitaPassword.Length==4)
            {
                m_maiuscola       = complessitaPassword[0]=='1';
                m_minuscola       = complessitaPassword[1]=='1';
                m_numero          = complessitaPassword[2]=='1';
                m_carattereSpeciale = complessitaPassword[3]=='1';
            }
        }
        public PasswordCheckResult CheckPassword(string p_password)
        {
            PasswordCheckResult result = new PasswordCheckResult();
            // The result starts valid, and each failed check below adds its message and sets it
            // invalid, so all failures are reported together.
            result.IsValid = true;
            //check history
            List<string> lastPasswords = m_mdbApplication.CurrentUser.Password_history.HasValue()?m_mdbApplication.CurrentUser.Password_history.Split(", ").ToList():new List<string>();
            if (lastPasswords.Any())
            {
                // The candidate is compared in both plain and EncryptPassword form, against every
                // history entry and against the current stored password.
                if (lastPasswords.Contains(MDBUser.EncryptPassword(p_password))||lastPasswords.Contains(p_password)||
                    m_mdbApplication.CurrentUser.Password==p_password||m_mdbApplication.CurrentUser.Password==MDBUser.EncryptPassword(p_password))
                {
                    result.ResultStrings.Add($"deve essere diversa rispetto alle ultime 5 password");
                    result.IsValid = false;
                }
            }
            //check username
            var emailUser=m_mdbApplication.CurrentUser.EMail.HasValue()?m_mdbApplication.CurrentUser.EMail.Split("@")[0]:"";
            // Containment is case-insensitive; when the e-mail local part has a dot, its first two
            // pieces are checked as well, so for "abc.def@host" the password may contain none of
            // "abc.def", "abc" or "def".
            if (p_password.ContainsCaseInsensitive(m_mdbApplication.CurrentUser.Name) ||
                (m_mdbApplication.CurrentUser.FirstName.HasValue()?p_password.ContainsCaseInsensitive(m_mdbApplication.CurrentUser.FirstName):false)  ||
                (m_mdbApplication.CurrentUser.LastName.HasValue()?p_password.ContainsCaseInsensitive(m_mdbApplication.CurrentUser.LastName):false)||
                (emailUser!=""?p_password.ContainsCaseInsensitive(emailUser):false) ||
                (emailUser.Contains(".") && (p_password.ContainsCaseInsensitive(emailUser.Split(".")[0]) || p_password.ContainsCaseInsensitive(emailUser.Split(".")[1]) ) ))
            {
                result.ResultStrings.Add($"non deve contenere username, nome, cognome o email al suo interno");
                result.IsValid = false;
            }

            //check lunghezza
            if(p_password.Length<m_lunghezzaMinima )
            {
                result.ResultStrings.Add($"deve essere di almeno {m_lunghezzaMinima} caratteri");
                result.IsValid = false;
            }
            //check maiuscola
            if(m_maiuscola && !p_password.Any(char.IsUpper))
            {
               result.ResultStrings.Add($"deve contenere almeno un carattere maiuscolo");
                result.IsValid = false;
            }
            //check minuscola
            if (m_minuscola && !p_password.Any(char.IsLower))
            {
                result.ResultStrings.Add($"deve contenere almeno un carattere minuscolo");
                result.IsValid = false;
            }
            //check numero
            if (m_numero && !p_password.Any(char.IsNumber))
            {
                result.ResultStrings.Add($"deve contenere almeno un numero");
                result.IsValid = false;
            }
            
            //check carattere speciale
            if (m_carattereSpeciale==true && !p_password.Any(p=> !char.IsLetterOrDigit(p)))
            {
                result.ResultStrings.Add($"deve contenere almeno un carattere speciale");
                result.IsValid = false;
            }
            return result;
            
        }
        
        
        public string GeneraPassword()
        {
            // One position of the minimum length is used up for each enabled class, and the rest
            // is filled at random below.
            var lunghezza = m_lunghezzaMinima;
            StringBuilder sb=new StringBuilder();
            Random l_random = new SecureRandom();
            List<PasswordCharacterType> type = new List<PasswordCharacterType>();
            if (m_maiuscola)
            {
                sb.Append(GetRandomCharacter(PasswordCharacterType.UpperChar, l_random));
                lunghezza--;
                type.Add(PasswordCharacterType.UpperChar);
            }
            if (m_minuscola)
            {
                sb.Append(GetRandomCharacter(PasswordCharacterType.LowerChar, l_random));
                lunghezza--;
                type.Add(PasswordCharacterType.LowerChar);
            }
            if (m_numero)
            {
                sb.Append(GetRandomCharacter(PasswordCharacterType.Number, l_random));
                lunghezza--;
                type.Add(PasswordCharacterType.Number);
            }
            if (m_carattereSpeciale )
            {
                sb.Append(GetRandomCharacter(PasswordCharacterType.Symbol, l_random));
                lunghezza--;
                type.Add(PasswordCharacterType.Symbol);
            }
            // With length 8 and all four classes enabled, 4 guaranteed characters are followed by
            // 4 random ones; if more classes are enabled than the length allows, the count goes
            // negative, the loop is skipped, and the password is longer than the minimum.
            for (int i = 0; i <lunghezza; i++)
            {
                var index=l_random.Next(0, type.Count);
                sb.Append(GetRandomCharacter(type[index], l_random));
            }
            // Sorting on random keys shuffles the characters, so the guaranteed ones do not always
            // sit in the first positions.
            return new string(sb.ToString().OrderBy(p => l_random.Next()).ToArray());
        }

        private char GetRandomCharacter( PasswordCharacterType p_PasswordCharacterType,Random p_random)
        {
           char[] charsArray= m_CharArray[p_PasswordCharacterType].ToCharArray();
            // Next(length) returns an index from 0 to length - 1, so every character in the pool
            // can be chosen.
            var index = p_random.Next(charsArray.Length);
           return charsArray[index];
        }

        /// <summary>
        /// Generatore casuale basato su un generatore crittografico.
        /// </summary>
        private sealed class SecureRandom : Random
        {
            private readonly RandomNumberGenerator m_Rng = RandomNumberGenerator.Create();

            protected override double Sample()
            {
                byte[] buffer = new byte[8];
                m_Rng.GetBytes(buffer);
                // The top 53 bits of 8 random bytes, divided by 2^53, give a double in [0, 1), the
                // full precision of a double mantissa.
                return (BitConverter.ToUInt64(buffer, 0) >> 11) / (double)(1UL << 53);
            }

            public override int Next()
            {
                // Because Sample is below 1, the result is in [0, int.MaxValue).
                return (int)(Sample() * int.MaxValue);
            }

            public override int Next(int maxValue)
            {
                return Next(0, maxValue);
            }

            public override int Next(int minValue, int maxValue)
            {
                if (minValue > maxValue)
                {
                    throw new ArgumentOutOfRangeException(nameof(minValue));
                }
                // The range is computed in long so that it cannot overflow an int; e.g. Next(0,
                // 26) with a sample of 0.5 gives 13, and equal bounds return minValue.
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }
        }
    }
}

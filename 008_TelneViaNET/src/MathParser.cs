/*
 * Evaluates an infix arithmetic string to a double by recursive descent. The constructor rewrites
 * unary minus signs into parenthesized groups such as "(-3)", tokenizes the rewritten string again
 * with the same regex, and reads the first token. Expr then descends through Term, Power and
 * Factor, which all read one shared token enumerator through Curr and advance it with Next.
 * Operators, functions and named values are all resolved through one static, case-insensitive
 * _symbols table keyed by name plus "(arity)". SetVar also writes to that table, so its values are
 * seen by every later parse. Errors are written to standard error, and a failed lookup or missing
 * operand yields positive infinity.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections;
using System.Globalization;

namespace TelneVia
{
    public class MathParser
    {
        /// <summary>
        /// The degree-based trig entries in _symbols multiply their argument by this value, and the
        /// inverse trig entries divide by it, so sin(90) gives 1 and asin(1) gives 90.
        /// </summary>
        private const double DEG_RAD = 0.017453292519943295; // Math.PI / 180;

        public MathParser(string s) {
            _errout = Console.Error;
            // Blank input is reported through Error and then rejected with an exception before any
            // tokenizing.
            if (String.IsNullOrWhiteSpace(s)) {
                string msg = "The input string is invalid (null or empty).";
                Error(msg);
                throw new ArgumentException(msg);
            }

            // A "-" at the start of the input or right after one of these tokens is treated as
            // unary; ")" is absent, so in "(2)-3" the minus stays binary.
            var ops = new string[] { "+", "-", "*", "/", "^", "%", "!", "(" };
            // Group 1 holds an operator, a number, a word or any other single non-space character.
            // Surrounding whitespace belongs to the match, so Index and Length include it.
            string pattern = @"\s*((?:[\-\+\*\/\%\!\(\)]|(?:\d+(?:\.\d+)?)|\w+)|(?:\S))\s*";
            var toks = Regex.Matches(s, pattern, RegexOptions.Compiled);
            // Counts the characters already inserted, which shifts every later match index taken
            // from the original string.
            int adj = 0;
            for (int i = 0; i < toks.Count; i++) {
                var t = toks[i];
                if (t.Groups[1].Value == "-") {
                    if (i == 0) {
                        s = "(" + s;
                        // i jumps to the operand's last token, so the scan resumes after the
                        // wrapped operand. The ")" offset adds 1 for the "(" just prepended,
                        // turning "-3+4" into "(-3)+4".
                        t = toks[i = OperandEnd(toks, i + 1)];
                        s = s.Insert(t.Index + adj + (t.Length + 1), ")");
                        adj += 2;
                    }
                    else {
                        t = toks[i - 1];
                        if (ops.Contains(toks[i - 1].Groups[1].Value)) {
                            t = toks[i];
                            // Example "2*-3": "(" goes in at index 2, giving "2*(-3", adj becomes
                            // 1, and ")" lands at 3+1+1=5, giving "2*(-3)".
                            s = s.Insert(t.Index + adj, "(");
                            adj += 1;
                            t = toks[i = OperandEnd(toks, i + 1)];
                            s = s.Insert(t.Index + adj + t.Length, ")");
                            adj += 1;
                        }
                    }
                }
            }
            // Tokenizing the rewritten string again makes match indexes line up with the inserted
            // parentheses.
            _tokens = Regex.Matches(s, pattern, RegexOptions.Compiled).Cast<Match>().GetEnumerator();
            Next();
        }

        // index of the last token of the operand starting at i: a number, a name with its argument list, or a (...) group
        private static int OperandEnd(MatchCollection toks, int i) {
            // For a name followed by "(", the index moves to the "(" so the depth count spans the
            // whole argument list. A number or bare name is matched at depth 0 and returned at
            // once.
            if (char.IsLetter(toks[i].Groups[1].Value[0]) && i + 1 < toks.Count && toks[i + 1].Groups[1].Value == "(")
                i++;
            for (int depth = 0; i < toks.Count; i++) {
                string v = toks[i].Groups[1].Value;
                if (v == "(") depth++;
                else if (v == ")") depth--;
                if (depth == 0) return i;
            }
            return toks.Count - 1;
        }
        
        bool _valid = true;
        private double Eval(string name, List<double> args) {
            // A null args list means a bare name such as "pi". Otherwise the key carries the
            // argument count, so sin(30) looks up "sin(1)".
            string nm = args == null ? name : String.Format("{0}({1})", name, args.Count);
            if (_symbols.TryGetValue(nm, out var f))
                return f(args);
            Error("Symbol not found: {0}", name);
            return Double.PositiveInfinity;
        }
        private double Eval(string name, params double[] args) {
            return Eval(name, new List<double>(args));
        }
        public static void SetVar(string name, double val) {
            // in theory, should be checking for reserved words (e.g. 'pi')
            // but we're not error-safe here, so don't bother
            if (_symbols.ContainsKey(name)) {
                _symbols[name] = (a => val);
            }
            else _symbols.Add(name, (a => val));
        }
        public static double Evaluate(string s) {
            return new MathParser(s).Expr();
        }
        
        /// <summary>
        /// Once MoveNext returns false, _valid stays false, and from then on Curr is null and Pos
        /// is 0, which is how end of input appears to the parser.
        /// </summary>
        bool Next()
        {
            if (_valid)
                return _valid = _tokens.MoveNext();
            return false;
        }
        string Curr {
            get { return !_valid? null : _tokens.Current.Groups[1].Value; }
        }
        int Pos {
            get { return !_valid? 0 : _tokens.Current.Index; }
        }
        private void Error (string msg, params object[] args)
        {
            _errout.Write("error: " + msg, args);
            _errout.WriteLine(" (at {0}: '{1}')", Pos, Curr ?? "");
        }

        // expression builder
        double Expr ()
        {
            var ops = new string[] { "+", "-" };
            var ret = Term();
            string op;
            // Requiring Next() to succeed stops the loop at a trailing operator without reading a
            // missing operand.
            while (ops.Contains (op = Curr) && Next())
                ret = Eval(op, ret, Term());
            // Postfix "!" is handled only here, after the additive loop, so it applies to the
            // value accumulated so far in this Expr.
            if (Curr == "!") {
                while (Curr == "!") {
                    ret = Eval("!", ret);
                    Next();
                }
            }
            return ret;
        }
        double Term ()
        {
            var ops = new string[] { "*", "/", "%" };
            var ret = Power();
            string op;
            while (ops.Contains(op = Curr) && Next())
                ret = Eval(op, ret, Power());
            return ret;
        }
        double Power ()
        {
            var ret = Factor();
            // Recursing on Power makes "^" right-associative: 2^3^2 gives 2^9 = 512.
            if (Curr == "^" && Next())
                ret = Eval("^", ret, Power());
            return ret;
        }
        double Factor ()
        {
            // End of input maps to '\0', and a leading "-" not wrapped by the constructor lands
            // here too, so both reach the error below.
            char c = Curr == null ? '\0' : Curr[0];
            if (char.IsDigit (c))
                return Number();
            if (char.IsLower (c) || char.IsUpper (c))
                return Name();
            if (c == '(')
                return NestedExpr();
            Error ("name, number or (...) expected");
            return Double.PositiveInfinity;
        }
        double Number ()
        {
            var d = Double.Parse (Curr, CultureInfo.InvariantCulture);
            Next();
            return d;
        }
        double Name ()
        {
            var name = Curr;
            List<double> args = null;
            if (Next() && Curr == "(")
                args = ArgList();
            return Eval(name, args);
        }
        List<double> ArgList ()
        {
            List<double> ret = new List<double>();
            if (Curr != "(")
                Error("'(' expected");
            // An empty "()" leaves the list empty, so the lookup key ends in "(0)".
            if (Next() && Curr != ")")
            {
                ret.Add (Expr());
                while (Curr == "," && Next())
                    ret.Add (Expr());
            }
            if (Curr != ")")
                Error ("')' expected");
            Next();
            return ret;
        }
        double NestedExpr ()
        {
            if (Curr != "(")
                Error("'(' expected");
            if (!Next())
                Error("unexpected EOF");
            // A leading "-" negates the expression that follows it inside the parentheses, which
            // is how the constructor's "(-x)" wraps get evaluated.
            var val = Curr == "-" && Next() ? -Expr() : Expr();
            if (Curr != ")")
                Error ("')' expected");
            Next();
            return val;
        }
        
        // delegates for built-in operations
        static Dictionary<string,Func<List<double>,double>> _symbols =
            new Dictionary<string, Func<List<double>, double>>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "+(2)", a => a[0] + a[1] },
            { "-(2)", a => a[0] - a[1] },
            { "*(2)", a => a[0] * a[1] },
            { "/(2)", a => a[0] / a[1] },
            { "%(2)", a => a[0] % a[1] },
            { "^(2)", a => Math.Pow(a[0], a[1]) },
            { "!(1)", a => { double d = a[0]; int n = (int)d; if (d == 0) return 1; while (--n > 0) d *= n; return d; } },
            { "-(1)", a => -a[0] },
            { "(1)", a => a[0] },

            { "pi", a => Math.PI },
            { "sin(1)", a => Math.Sin(DEG_RAD * a[0]) },
            { "cos(1)", a => Math.Cos(DEG_RAD * a[0]) },
            { "tan(1)", a => Math.Tan(DEG_RAD * a[0]) },
            { "asin(1)", a => Math.Asin(a[0]) / DEG_RAD },
            { "acos(1)", a => Math.Acos(a[0]) / DEG_RAD },
            { "atan(1)", a => Math.Atan(a[0]) / DEG_RAD },
            { "sinh(1)", a => Math.Sinh(a[0]) },
            { "cosh(1)", a => Math.Cosh(a[0]) },
            { "tanh(1)", a => Math.Tanh(a[0]) },
            { "exp(1)", a => Math.Exp(a[0]) },
            { "ln(1)", a => Math.Log(a[0]) },
            { "log(1)", a => Math.Log10(a[0]) },
            { "sqrt(1)", a => Math.Sqrt(a[0]) },
            { "fabs(1)", a => Math.Abs(a[0]) },
        };
        
        /// <summary>
        /// Enumerates matches of the rewritten input and is advanced only through Next.
        /// </summary>
        IEnumerator<Match> _tokens;
        TextWriter _errout;
    }
}

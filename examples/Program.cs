using System;
using System.Linq;

// Runs the example of one library, chosen by the first argument (001, 002, 006, 007, 008, 010):
// mono examples/bin/Debug/net48/Examples.exe 001 [args…]
static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        Type t = args.Length == 0 ? null : Type.GetType("Example" + args[0]);
        if (t == null)
        {
            Console.WriteLine("usage: Examples.exe <001|002|006|007|008|010> [args…]");
            return 1;
        }
        t.GetMethod("Run").Invoke(null, new object[] { args.Skip(1).ToArray() });
        return 0;
    }
}

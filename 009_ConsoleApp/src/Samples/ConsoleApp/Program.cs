/*
 * Checks for at least three command-line arguments, copies any beyond the third into an array, and
 * prints what Startup.InvokeNoTask returns for them.
 */
using System;

namespace MelviNixConsole.VS110 {
    class Program {
        static void Main(string[] args) {
            if (args.Length < 3) {
                Console.WriteLine("Invalid number of arguments");
                return;
            }

            MelviNix.Startup s = new MelviNix.Startup();

            // For example, five arguments give two custom parameters, while exactly three give an
            // empty array.
            int customParameterCount = args.Length - 3;
            String[] customParameters = new String[customParameterCount];
            for (int a = 0; a < customParameterCount; a++) {
                customParameters[a] = args[3 + a];
            }

            // Int32.Parse throws if the first argument is not an integer.
            Console.WriteLine(s.InvokeNoTask(Int32.Parse(args[0]), args[1], args[2], customParameters));
        }
    }
}

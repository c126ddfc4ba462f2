/*
 * Checks for at least three arguments (usage and exit code 2 otherwise), starts the converter,
 * prints its percentage every 100 ms until it reports complete, then exits 1 if it abended and 0
 * if not.
 */
using System;
using System.Threading;
using chameleon;

// Converts a binary spectrum-analyser log to delimited text: <input> <output> <selectionKey> [delimiter]
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: SpectrumConvert <input> <output> <selectionKey> [delimiter]");
            return 2;
        }
        // Only the first character of a fourth argument is used as the delimiter, comma if it is
        // absent; a non-numeric selection key makes int.Parse throw before anything starts.
        var converter = new conversion(args.Length > 3 ? args[3][0] : ',', int.Parse(args[2]));
        converter.Start(args[0], args[1]);
        while (!converter.Complete())
        {
            Console.WriteLine(converter.GetPercentComplete() + "%");
            Thread.Sleep(100);
        }
        Console.WriteLine((converter.Abend() ? "failed at " : "complete: ") + converter.GetPercentComplete() + "%");
        return converter.Abend() ? 1 : 0;
    }
}

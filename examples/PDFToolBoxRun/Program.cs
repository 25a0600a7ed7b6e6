using System;
using System.IO;
using System.Linq;
using Beldevo.DocGenWrapper;

// Plays the library's caller: PDFToolBoxRun METHOD JOB.xml [ARG]
// calls PDFToolBox.METHOD with the text of JOB.xml (and ARG, for the overloads that take a second string),
// and prints what it returns.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: PDFToolBoxRun PDF_Method job.xml [second argument]");
            return 2;
        }
        object[] callArgs = new object[] { File.ReadAllText(args[1]) }.Concat(args.Skip(2)).ToArray();
        // The method is picked by name and argument count only; all arguments are strings, so of
        // two overloads with the same count the first one found is called.
        var method = typeof(PDFToolBox).GetMethods().FirstOrDefault(m => m.Name == args[0] && m.GetParameters().Length == callArgs.Length);
        if (method == null)
        {
            Console.Error.WriteLine("usage: PDFToolBoxRun PDF_Method job.xml [second argument]");
            return 2;
        }
        Console.WriteLine(method.Invoke(null, callArgs));
        return 0;
    }
}

/*
 * Prints a sample anonymous object as indented JSON twice: once with the default settings, and
 * once with a two-space indent and unquoted names. If a first argument is given, it also writes
 * the JSON to that file path.
 */
using System;
using Newtonsoft.Json.Format;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var sample = new
            {
                Name = "sample",
                Owner = new { Id = 7, Active = true },
                Tags = new[] { "a", "b" },
                Payload = "{\"x\":1,\"y\":[2,3]}"
            };

            Console.WriteLine(sample.ToFormatJsonStr());
            Console.WriteLine(sample.ToFormatJsonStr(2, false));

            if (args.Length > 0)
            {
                sample.ToFormatJson(args[0]);
                Console.WriteLine("Written to " + args[0]);
            }
        }
    }
}

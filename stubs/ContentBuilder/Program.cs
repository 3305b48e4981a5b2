// Stand-in for the XNA content build task (see README.md): builds the items of a list file into .xnb files,
// in the current directory (what relative references in content resolve against), skipping items whose
// recorded inputs are all older than their output.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.Content.Pipeline;

namespace ContentBuilder
{
    internal static class Program
    {
        /// <summary>
        /// List lines: "plugin|assembly" (loaded, and an input of every item), "input|file" (an input of every item)
        /// and "item|source|processor|output". Each output gets "output.d", the files its build read.
        /// </summary>
        private static int Main(string[] args)
        {
            string[][] lines = File.ReadAllLines(args[0]).Select(l => l.Split('|')).ToArray();
            string[] plugins = lines.Where(l => l[0] == "plugin").Select(l => Path.GetFullPath(l[1])).ToArray();
            string[] inputs = lines.Where(l => l[0] == "input").Select(l => Path.GetFullPath(l[1]))
                .Concat(plugins).Concat(new[] { typeof(ContentItem).Assembly.Location }).ToArray();
            PipelineBuild build = new PipelineBuild(Directory.GetCurrentDirectory(), plugins.Select(Assembly.LoadFrom));
            int failures = 0;
            foreach (string[] item in lines.Where(l => l[0] == "item"))
            {
                string source = item[1], processor = item[2], output = item[3];
                if (UpToDate(output))
                    continue;

                try
                {
                    build.Dependencies.Clear();
                    build.Write(build.Build(source, processor), output);
                    File.WriteAllLines(output + ".d", build.Dependencies.Concat(inputs));
                    Console.WriteLine("{0} -> {1}", source, output);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("{0} : error XNB0001: {1} ({2})", source, e.GetBaseException().Message, e.GetBaseException().GetType().Name);
                    failures++;
                }
            }
            return failures == 0 ? 0 : 1;
        }

        private static bool UpToDate(string output)
        {
            return File.Exists(output) && File.Exists(output + ".d")
                && File.ReadAllLines(output + ".d").All(d => File.Exists(d) && File.GetLastWriteTimeUtc(d) <= File.GetLastWriteTimeUtc(output));
        }
    }
}

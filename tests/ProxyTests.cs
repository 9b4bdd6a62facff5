using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the example host with mono as a separate process in its own temp folder, so that the
    /// subassembly's static constructor runs afresh and finds the template beside the executable.
    /// </summary>
    public class ProxyTests : IDisposable
    {
        const string Proxy = "2c3d2a05024d4def979ebfeddc6dfa1c_Proxy.dll";
        const string Template = "ProxyDllTemplate.tpl";

        // The example's build output for the same configuration as this test assembly.
        static readonly string ExampleOutput = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory,
            "../../../../example/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name, "net48"));

        /// Copies the example's build output, less any proxy left there by an earlier start.
        static string NewHostFolder()
        {
            string folder = Directory.CreateTempSubdirectory("subassembly").FullName;
            foreach (string file in Directory.GetFiles(ExampleOutput))
                if (!file.EndsWith(Proxy))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            return folder;
        }

        // xunit makes a new instance for each test, so each test runs in a folder of its own.
        readonly string folder = NewHostFolder();

        public void Dispose() => Directory.Delete(folder, true);

        (int ExitCode, string Output) RunHost()
        {
            var start = new ProcessStartInfo("mono", Path.Combine(folder, "example.exe"))
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = folder,
            };
            using Process host = Process.Start(start)!;
            var errors = host.StandardError.ReadToEndAsync();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return (host.ExitCode, output + errors.Result);
        }

        [Fact]
        public void BuildsProxyAndForwardsEachCall()
        {
            var (exitCode, output) = RunHost();

            Assert.True(exitCode == 0, output);
            Assert.True(File.Exists(Path.Combine(folder, Proxy)));
            foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                Assert.Contains(method + ": PLATAFORMA_VARIA_CATEGORIA_SOLO_2018 2c3d2a05024d4def979ebfeddc6dfa1c 13.5.131.0", output);
        }

        [Fact]
        public void RebuildsProxyOnlyWhenTemplateIsWrittenLater()
        {
            string proxy = Path.Combine(folder, Proxy), template = Path.Combine(folder, Template);
            RunHost();
            File.WriteAllText(template, File.ReadAllText(template).Replace(": %", " changed: %"));
            var written = new DateTime(2020, 1, 1);
            File.SetLastWriteTime(proxy, written);
            File.SetLastWriteTime(template, written);

            Assert.Contains("Draw: ", RunHost().Output);

            File.SetLastWriteTime(template, written.AddMinutes(1));
            Assert.Contains("Draw changed: ", RunHost().Output);
        }

        [Fact]
        public void ProxyWithoutTemplateLoadsNoMethods()
        {
            RunHost();
            File.Delete(Path.Combine(folder, Template));

            var (exitCode, output) = RunHost();

            Assert.NotEqual(0, exitCode);
            Assert.Contains("NullReferenceException", output);
        }

        [Fact]
        public void TemplateThatDoesNotCompileFailsTypeInitialization()
        {
            File.WriteAllText(Path.Combine(folder, Template), "not C#");

            var (exitCode, output) = RunHost();

            Assert.NotEqual(0, exitCode);
            Assert.Contains("TypeInitializationException", output);
            Assert.Contains("Failed to compile assembly from source!", output);
        }
    }
}

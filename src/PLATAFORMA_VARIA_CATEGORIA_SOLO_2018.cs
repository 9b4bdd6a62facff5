using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace Subassembly
{
    internal class PLATAFORMA_VARIA_CATEGORIA_SOLO_2018
    {
        /// <summary>
        /// These are shared by all instances. They are filled only by InitializeMethods.
        /// </summary>
        static object _subassemblyProxy = null;
        static MethodInfo _DrawMethod = null;
        static MethodInfo _GetLogicalNamesMethod = null;
        static MethodInfo _GetInputParametersMethod = null;
        static MethodInfo _GetOutputParametersMethod = null;

	    /// <summary>
	    /// This runs once per AppDomain, before first use. It ensures the proxy DLL exists and is
	    /// current, then loads it.
	    /// </summary>
	    static PLATAFORMA_VARIA_CATEGORIA_SOLO_2018()
        {
            //External Assemblies used by the Subassembly 
            string[] assembliesReferenced = new string[]
                {
                    "System.Windows.Forms.dll",
                    "Microsoft.CSharp.dll",
                    "System.dll"
                };

            //Get current directory of assembly DLL
            string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //Proxy dll file name
            string proxyAssemblyDLL = Path.Combine(currentDir, "2c3d2a05024d4def979ebfeddc6dfa1c_Proxy.dll");

            //Make sure we have the latest proxy dll
            //If the .Tpl file is newer, we need to rewrite the proxy dll
            string exepath = Path.GetDirectoryName(Application.ExecutablePath);
            // The template is looked up beside the host executable, not beside this DLL.
            string templatefile = Path.Combine(exepath, "ProxyDllTemplate.tpl");

            bool needToRecompile = false;
            // A missing proxy forces a rebuild. If the proxy exists but the template does not, the
            // constructor returns here and no proxy methods are loaded.
            if(!File.Exists(proxyAssemblyDLL))
                needToRecompile = true;
            else if(File.Exists(templatefile))
            {
                DateTime proxyFileTime = File.GetLastWriteTime(proxyAssemblyDLL);
                DateTime templateFileTime = File.GetLastWriteTime(templatefile);
                // Rebuild only when the template was written strictly later than the proxy; equal
                // timestamps keep the existing DLL.
                if(proxyFileTime < templateFileTime)
                    needToRecompile = true;
            }
            else
                return;

            if (needToRecompile)
            {
                //Read in code file txt
                string codeTemplate = File.ReadAllText(templatefile);
    
                // These placeholders tie the generated class name to the lookup string used in
                // InitializeMethods. Changing one without the other makes GetType fail.
                string sourceCodes = codeTemplate.Replace("%SubassemblyClassName_Proxy%", "PLATAFORMA_VARIA_CATEGORIA_SOLO_2018");
                sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "2c3d2a05024d4def979ebfeddc6dfa1c");
                sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.5.131.0");
                // The old proxy is removed before compiling so the output path is free for the new
                // assembly.
                if (File.Exists(proxyAssemblyDLL))
                    File.Delete(proxyAssemblyDLL);

                CompileCodes(sourceCodes, assembliesReferenced, proxyAssemblyDLL);
            }

            InitializeMethods(proxyAssemblyDLL);
        }

        private static void InitializeMethods(string dllFile)
        {
            // Any load or reflection failure is swallowed, which leaves the proxy instance and the
            // method handles null.
            try
            {
                // Dynamically Load the appropriate dll assembly
                Assembly proxyAssembly = Assembly.LoadFrom(dllFile);

                // Dynamically Load the Subassembly Proxy Class
                Type classType = proxyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.PLATAFORMA_VARIA_CATEGORIA_SOLO_2018", true);

                //Make proxy Methods available 
                _DrawMethod = classType.GetMethod("Draw");

                _GetLogicalNamesMethod = classType.GetMethod("GetLogicalNames");

                _GetInputParametersMethod = classType.GetMethod("GetInputParameters");

                _GetOutputParametersMethod = classType.GetMethod("GetOutputParameters");

                // Create an instance of Subassembly Proxy Class
                _subassemblyProxy = Activator.CreateInstance(classType);
            }
            catch (Exception)
            {
            }
        }

        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            // Initialize compiler
            var compilerParams = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);

            // Produce a dll
            compilerParams.GenerateExecutable = false;

            using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                // Do the compilation
                System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(compilerParams, sourceCodes);

                // If there any compilation errors, throw an exception
                if (results.Errors.HasErrors)
                {
                    // This is thrown inside the static constructor, so callers see a
                    // TypeInitializationException, and the type stays unusable for the rest of the
                    // AppDomain.
                    throw new System.ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
                }
            }
        }

        /// Call proxy methods
        public void Draw()
        {
            // Invoked with no arguments, and the return value is discarded.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}

// Plain stand-in for the host program's ProxyDllTemplate.tpl: a proxy whose four methods each print
// their name and the three values that the subassembly's static constructor substitutes.
using System;

namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    public class %SubassemblyClassName_Proxy%
    {
        public void Draw() { Print("Draw"); }

        public void GetLogicalNames() { Print("GetLogicalNames"); }

        public void GetInputParameters() { Print("GetInputParameters"); }

        public void GetOutputParameters() { Print("GetOutputParameters"); }

        static void Print(string method)
        {
            Console.WriteLine(method + ": %SubassemblyClassName_Proxy% %XamlFileName_Proxy% %Version_Proxy%");
        }
    }
}

using System;

namespace Example
{
    /// <summary>
    /// Does the host program's part: creates the subassembly by its name, as the host does, and calls
    /// its four public methods.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Type subassemblyType = Type.GetType("Subassembly.PLATAFORMA_VARIA_CATEGORIA_SOLO_2018, PLATAFORMA_VARIA_CATEGORIA_SOLO_2018", true);
            object subassembly = Activator.CreateInstance(subassemblyType);

            foreach (string method in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                subassemblyType.GetMethod(method).Invoke(subassembly, null);
        }
    }
}

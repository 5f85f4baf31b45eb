// Stand-in for the game's generated IL hook events: each manipulator edits a Mono.Cecil copy of the game,
// and Load runs that copy with the hooks in place; hooks added after it start from a fresh copy.
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Cecil;
using MonoMod.Cil;

namespace IL
{
    public static class Hooks
    {
        static AssemblyDefinition copy;

        internal static void Add(string type, string method, ILContext.Manipulator manipulator)
        {
            copy = copy ?? AssemblyDefinition.ReadAssembly(typeof(Hooks).Assembly.Location);
            manipulator(new ILContext(copy.MainModule.GetType(type).Methods.First(m => m.Name == method)));
        }

        public static Assembly Load()
        {
            MemoryStream stream = new MemoryStream();
            copy.Write(stream);
            copy = null;
            return Assembly.Load(stream.ToArray());
        }
    }
}

namespace IL.RoR2
{
    public static class CharacterBody
    {
        public static event ILContext.Manipulator RecalculateStats
        {
            add { Hooks.Add("RoR2.CharacterBody", "RecalculateStats", value); }
            remove { }
        }
    }

    public static class GlobalEventManager
    {
        public static event ILContext.Manipulator OnCrit
        {
            add { Hooks.Add("RoR2.GlobalEventManager", "OnCrit", value); }
            remove { }
        }
    }
}

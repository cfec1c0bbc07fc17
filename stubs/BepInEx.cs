// Stand-in for BepInEx, the mod loader (a host, not served): the plugin attribute and base class.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        /// <summary>
        /// Keeps only the name and drops the GUID and version, which BepInEx's own attribute also
        /// exposes as properties.
        /// </summary>
        public BepInPlugin(string guid, string name, string version) { Name = name; }
        public string Name { get; }
    }

    public sealed class PluginLog
    {
        private readonly string name;
        internal PluginLog(string name) { this.name = name; }
        public void LogInfo(object data) { Console.WriteLine("[Info   :" + name + "] " + data); }
        public void LogWarning(object data) { Console.WriteLine("[Warning:" + name + "] " + data); }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin() { Logger = new PluginLog(GetType().GetCustomAttribute<BepInPlugin>().Name); }
        protected PluginLog Logger { get; }
    }
}

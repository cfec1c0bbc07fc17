// Stand-in for the Unity engine and TextMeshPro (not rebuilt): the few members the plugin calls.
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour
    {
        public bool enabled = true;

        // Unity's SendMessage: calls the named method, private or not, as Unity calls Awake and OnDestroy.
        public void SendMessage(string methodName)
        {
            // Unknown names throw here; Unity logs an error.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public static class Time
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static float unscaledTime { get { return (float)Clock.Elapsed.TotalSeconds; } }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}

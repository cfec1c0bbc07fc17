// Stand-in for HarmonyX, the Harmony that BepInEx ships (not served): its UnpatchSelf, on Lib.Harmony.
namespace HarmonyLib
{
    public static class HarmonyX
    {
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}

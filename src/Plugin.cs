/*
 * Adds a current-to-next stat comparison to the crafting panel's recipe description whenever the
 * selected item can be upgraded. Awake checks the reflected accessors first and then applies the
 * Harmony patch to InventoryGui.UpdateRecipe. The prefix records the selected item and its quality
 * before the original method runs. The postfix runs afterwards and confirms the same item is still
 * selected at the same quality. It then builds tooltips for the current and next quality and lets
 * ComparisonText rewrite the matching stat lines. All of this shares static state: a Failed flag
 * that switches the preview off after the first error, and a half-second cache of the last
 * rewrite.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace SimpleUpgradePreview
{
    [BepInPlugin(Id, "Simple Item Upgrade Preview", "1.0.0")]
    public sealed class Plugin : BaseUnityPlugin
    {
        public const string Id = "local.che.simpleupgradepreview";
        private Harmony harmony;
        internal static Plugin Instance;
        /// <summary>
        /// Once set, both patch methods return at once and the game's own text stays as it is.
        /// </summary>
        internal static bool Failed;

#pragma warning disable IDE0051
        private void Awake()
        {
            Instance = this;
            try
            {
                PreviewPatch.ValidateApi();
                harmony = new Harmony(Id);
                harmony.PatchAll(typeof(Plugin).Assembly);
                Logger.LogInfo("Simple Item Upgrade Preview ready: current -> next stats in the Upgrade panel.");
            }
            catch (Exception error) { StopPreview(error); }
        }

        internal static void StopPreview(Exception error)
        {
            // Only the first error is logged and acted on, because every later call returns here.
            if (Failed) return;
            Failed = true;
            Instance.Logger.LogWarning("Upgrade preview disabled; normal crafting remains available. " + error);
        }

        private void OnDestroy()
        {
            // Removes only the patches made under this plugin's Id.
            if (harmony != null) harmony.UnpatchSelf();
            Instance = null;
        }
    }

    [HarmonyPatch(typeof(InventoryGui), nameof(InventoryGui.UpdateRecipe))]
    [SuppressMessage("Microsoft.Style", "IDE1006:Naming Styles", Justification = "Harmony prefix/postfix names are contractual.")]
    internal static class PreviewPatch
    {
        /// <summary>
        /// The field holds the current selection as a pair object, and the getters found in
        /// ValidateApi read its item and recipe. This must succeed before patching, which is why
        /// Awake calls ValidateApi ahead of PatchAll.
        /// </summary>
        private static readonly FieldInfo Selected = AccessTools.Field(typeof(InventoryGui), "m_selectedRecipe");
        private static MethodInfo getItem, getRecipe;
        /// <summary>
        /// Carried from Prefix to Postfix through Harmony's __state; a null Item means no preview
        /// for this call.
        /// </summary>
        internal struct Context { public ItemDrop.ItemData Item; public int Quality; }
        /// <summary>
        /// Localization keys for the stat labels that may be compared. They are turned into display
        /// text on each uncached postfix, so the labels follow the current language.
        /// </summary>
        private static readonly string[] Tokens = new[]
        {
            "$item_durability", "$item_armor", "$item_blockarmor", "$item_blockforce", "$item_parrybonus",
            "$item_parryadrenaline", "$item_knockback", "$inventory_damage", "$inventory_blunt", "$inventory_slash",
            "$inventory_pierce", "$inventory_fire", "$inventory_frost", "$inventory_lightning", "$inventory_poison",
            "$inventory_spirit"
        };
        private static ItemDrop.ItemData cachedItem;
        private static int cachedQuality;
        private static string cachedInput, cachedOutput;
        /// <summary>
        /// Unscaled time at which the cached output expires, so the cache also expires while the
        /// game is paused.
        /// </summary>
        private static float refreshAt;

        internal static void ValidateApi()
        {
            if (Selected == null) throw new MissingFieldException("InventoryGui.m_selectedRecipe");
            getItem = AccessTools.PropertyGetter(Selected.FieldType, "ItemData");
            getRecipe = AccessTools.PropertyGetter(Selected.FieldType, "Recipe");
            if (getItem == null || getRecipe == null) throw new MissingMemberException("RecipeDataPair accessors");
        }

        private static void Prefix(InventoryGui __instance, out Context __state)
        {
            __state = new Context();
            if (Plugin.Failed) return;
            try
            {
                object pair = Selected.GetValue(__instance);
                ItemDrop.ItemData item = getItem.Invoke(pair, null) as ItemDrop.ItemData;
                Recipe recipe = getRecipe.Invoke(pair, null) as Recipe;
                if (item == null || recipe == null || item.m_shared == null) return;
                Player player = Player.m_localPlayer;
                if (player == null) return;
                CraftingStation station = player.GetCurrentCraftingStation();
                // Skips items already at max quality unless the player stands at an upgrader
                // station; items below max quality go through whatever the station.
                if (item.m_quality >= item.m_shared.m_maxQuality && (station == null || !station.m_upgrader)) return;
                __state.Item = item; __state.Quality = item.m_quality;
            }
            catch (Exception error) { Plugin.StopPreview(error); }
        }

        /// <summary>
        /// Runs after the patch with that Harmony ID and at the lowest priority, so it sees the
        /// description after other postfixes have written it.
        /// </summary>
        [HarmonyAfter("randyknapp.mods.epicloot")]
        [HarmonyPriority(Priority.Last)]
        private static void Postfix(InventoryGui __instance, Context __state)
        {
            if (Plugin.Failed || __state.Item == null) return;
            try
            {
                // If the original method changed the quality, for example by completing an
                // upgrade, the recorded comparison no longer applies.
                if (__state.Item.m_quality != __state.Quality) return;
                object pair = Selected.GetValue(__instance);
                if (!ReferenceEquals(getItem.Invoke(pair, null), __state.Item)) return;
                TMPro.TMP_Text description = __instance.m_recipeDecription;
                if (description == null || !description.enabled) return;
                string input = description.text;
                // Reuse the comparison for up to 500 ms while the same item, quality
                // and text are shown.
                if (ReferenceEquals(cachedItem, __state.Item) && cachedQuality == __state.Quality && Time.unscaledTime < refreshAt
                    && (input == cachedInput || input == cachedOutput))
                {
                    description.text = cachedOutput;
                    return;
                }
                HashSet<string> labels = new HashSet<string>();
                // Rebuilt on every uncached call, so labels match what Localize returns at that
                // moment.
                foreach (string token in Tokens) labels.Add(Localization.instance.Localize(token));
                // Two tooltips for the same item, one at the current quality and one at quality +
                // 1; both are localized so their labels match the displayed text.
                string current = Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(__state.Item, __state.Quality, true,
                    Game.m_worldLevel, -1, false));
                string upgraded = Localization.instance.Localize(ItemDrop.ItemData.GetTooltip(__state.Item, __state.Quality + 1, true,
                    Game.m_worldLevel, -1, false));
                string output = ComparisonText.Apply(description.text, current, upgraded, labels);
                // The text before the rewrite is cached, so either the raw or the already
                // rewritten text counts as a cache hit on the next frame.
                cachedItem = __state.Item; cachedQuality = __state.Quality; cachedInput = description.text;
                cachedOutput = output; refreshAt = Time.unscaledTime + 0.5f;
                description.text = output;
            }
            catch (Exception error) { Plugin.StopPreview(error); }
        }
    }

    public static class ComparisonText
    {
        private static readonly Regex Tags = new Regex("<[^>]+>");
        /// <summary>
        /// Reads the leading number of a value, with an optional sign, decimal part and percent
        /// sign. For "28 (+4)" it matches "28", and for "+12,5%" it matches the whole string.
        /// </summary>
        private static readonly Regex Number = new Regex(@"^[+-]?\d+(?:[.,]\d+)?%?");

        private static Dictionary<string, string> ReadLines(string text, ISet<string> labels)
        {
            Dictionary<string, string> lines = new Dictionary<string, string>();
            foreach (string raw in text.Split('\n'))
            {
                string clean = Tags.Replace(raw, "").Trim();
                int split = clean.IndexOf(':');
                if (split < 0) continue;
                string label = clean.Substring(0, split).Trim();
                if (!labels.Contains(label)) continue;
                string value = clean.Substring(split + 1).Trim();
                // A label that appears twice is marked null, so Apply leaves that ambiguous label
                // unchanged.
                if (lines.ContainsKey(label)) lines[label] = null; else lines.Add(label, value);
            }
            return lines;
        }

        public static string Apply(string displayed, string current, string upgraded, ISet<string> labels)
        {
            // Returns the displayed text unchanged when any input is empty.
            if (string.IsNullOrEmpty(displayed) || string.IsNullOrEmpty(current) || string.IsNullOrEmpty(upgraded)) return displayed;
            Dictionary<string, string> before = ReadLines(current, labels), after = ReadLines(upgraded, labels),
                observed = ReadLines(displayed, labels);
            string[] lines = displayed.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string clean = Tags.Replace(lines[i], "").Trim();
                int split = clean.IndexOf(':');
                if (split < 0) continue;
                string label = clean.Substring(0, split).Trim(), beforeValue, afterValue, observedValue;
                // A line is rewritten only when its label appears exactly once in the current
                // tooltip, the upgraded tooltip and the displayed text.
                if (!before.TryGetValue(label, out beforeValue) || beforeValue == null || !after.TryGetValue(label, out afterValue)
                    || afterValue == null || !observed.TryGetValue(label, out observedValue) || observedValue == null) continue;
                Match beforeNumber = Number.Match(beforeValue), afterNumber = Number.Match(afterValue);
                // Lines whose values do not start with a number, or whose values do not change,
                // are left as they are.
                if (!beforeNumber.Success || !afterNumber.Success || beforeValue == afterValue) continue;
                // Text after the upgraded number is kept. With before "24" and after "28 (+4)" the
                // line becomes "Armor: 24 → 28 (+4)" with both numbers colored. The rebuilt line
                // drops any tags the original line had.
                string suffix = afterValue.Substring(afterNumber.Length);
                lines[i] = label + ": <color=#BBBBBB>" + beforeNumber.Value + "</color> → <color=#FFD966>" + afterNumber.Value
                    + "</color>" + suffix;
            }
            return string.Join("\n", lines);
        }
    }
}

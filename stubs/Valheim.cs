// Stand-in for Valheim, the game (a host, not rebuilt): only the members the plugin calls.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class InventoryGui : MonoBehaviour
{
    public struct RecipeDataPair
    {
        public RecipeDataPair(Recipe recipe, ItemDrop.ItemData itemData) { Recipe = recipe; ItemData = itemData; }
        public Recipe Recipe { get; }
        public ItemDrop.ItemData ItemData { get; }
    }

    public RecipeDataPair m_selectedRecipe;
    public TMP_Text m_recipeDecription = new TMP_Text();

    // The game's part in the Upgrade panel: the selected item's tooltip at the quality the upgrade reaches.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateRecipe(Player player, float dt)
    {
        ItemDrop.ItemData item = m_selectedRecipe.ItemData;
        if (item == null) return;
        string tooltip = ItemDrop.ItemData.GetTooltip(item, item.m_quality + 1, true, Game.m_worldLevel, -1, false);
        m_recipeDecription.text = Localization.instance == null ? tooltip : Localization.instance.Localize(tooltip);
    }
}

public class ItemDrop
{
    public class SharedData
    {
        public int m_maxQuality = 1;
        public float m_maxDurability, m_durabilityPerLevel, m_armor, m_armorPerLevel, m_blockPower, m_blockPowerPerLevel;
        public float m_slash, m_slashPerLevel, m_weight;
    }

    public class ItemData
    {
        public int m_quality = 1;
        public SharedData m_shared = new SharedData();

        /// <summary>
        /// Ignores crafting, worldLevel, stackOverride and useAlternative and writes only
        /// durability, armor or block armor, slash and weight lines, where the game's tooltip lists
        /// many more stats.
        /// </summary>
        public static string GetTooltip(ItemData item, int qualityLevel, bool crafting, int worldLevel, int stackOverride, bool useAlternative)
        {
            SharedData shared = item.m_shared;
            int levels = qualityLevel - 1;
            List<string> lines = new List<string> { Line("$item_durability", shared.m_maxDurability + shared.m_durabilityPerLevel * levels) };
            if (shared.m_armor > 0) lines.Add(Line("$item_armor", shared.m_armor + shared.m_armorPerLevel * levels));
            else if (shared.m_blockPower > 0) lines.Add(Line("$item_blockarmor", shared.m_blockPower + shared.m_blockPowerPerLevel * levels));
            if (shared.m_slash > 0) lines.Add(Line("$inventory_slash", shared.m_slash + shared.m_slashPerLevel * levels));
            lines.Add(Line("$item_weight", shared.m_weight));
            return string.Join("\n", lines);
        }

        private static string Line(string token, float value)
        {
            return token + ": <color=orange>" + value + "</color>";
        }
    }
}

public class Recipe
{
}

public class CraftingStation
{
    public bool m_upgrader;
}

public class Player
{
    public static Player m_localPlayer;
    public CraftingStation m_currentStation;
    public CraftingStation GetCurrentCraftingStation() { return m_currentStation; }
}

public static class Game
{
    public static int m_worldLevel;
}

public class Localization
{
    public static Localization instance = new Localization();
    private static readonly Regex Token = new Regex(@"\$\w+");
    private readonly Dictionary<string, string> words = new Dictionary<string, string>
    {
        { "$item_durability", "Durability" }, { "$item_armor", "Armor" }, { "$item_blockarmor", "Block armor" },
        { "$inventory_slash", "Slash" }, { "$item_weight", "Weight" }
    };

    /// <summary>
    /// Knows only the five tokens above and leaves any other $word as it is, where the game's
    /// Localization reads its words from language files.
    /// </summary>
    public string Localize(string text)
    {
        return Token.Replace(text, match => words.TryGetValue(match.Value, out string word) ? word : match.Value);
    }
}

// The start: does BepInEx's part (load and unload the plugin) and the game's (open the Upgrade panel).
using System;
using SimpleUpgradePreview;

// Awake here stands in for BepInEx loading the plugin; OnDestroy below stands in for unloading it.
Plugin plugin = new Plugin();
plugin.SendMessage("Awake");

Player.m_localPlayer = new Player { m_currentStation = new CraftingStation { m_upgrader = true } };
ItemDrop.ItemData sword = new ItemDrop.ItemData { m_quality = 1 };
sword.m_shared = new ItemDrop.SharedData
{
    m_maxQuality = 3, m_maxDurability = 200, m_durabilityPerLevel = 50, m_blockPower = 10, m_blockPowerPerLevel = 2,
    m_slash = 55, m_slashPerLevel = 6, m_weight = 1
};
InventoryGui gui = new InventoryGui { m_selectedRecipe = new InventoryGui.RecipeDataPair(new Recipe(), sword) };

// Quality 1 of 3 shows quality 2: durability 200+50=250, block 10+2=12, slash 55+6=61.
gui.UpdateRecipe(Player.m_localPlayer, 0.02f);
Console.WriteLine(gui.m_recipeDecription.text);

plugin.SendMessage("OnDestroy");
// After unload, the same frame shows the game's plain tooltip.
gui.UpdateRecipe(Player.m_localPlayer, 0.02f);
Console.WriteLine(gui.m_recipeDecription.text);

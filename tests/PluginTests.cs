/*
 * Runs the plugin against the stub game. Each test gets a fresh Plugin, resets the shared statics,
 * captures console output and calls Awake. It then runs UpdateRecipe frames on a selected item and
 * compares the tooltip with the game's plain text or the preview. Dispose calls OnDestroy so the
 * next test's Awake starts over.
 */
using System;
using System.IO;
using SimpleUpgradePreview;
using Xunit;

// One class: the tests share Harmony, Player.m_localPlayer and the plugin's statics, so they run one at a time.
public sealed class PluginTests : IDisposable
{
    /// <summary>
    /// The stub tooltip for Select(1, 3) at quality 2: durability 200 + 50 × 1 = 250, armor 10 + 2
    /// × 1 = 12, weight 5.
    /// </summary>
    private const string Plain = "Durability: <color=orange>250</color>\nArmor: <color=orange>12</color>\nWeight: <color=orange>5</color>";
    /// <summary>
    /// Durability and armor change between quality 1 and 2, so they show current → next; weight is
    /// the same at both and keeps the game's form.
    /// </summary>
    private const string Preview = "Durability: <color=#BBBBBB>200</color> → <color=#FFD966>250</color>\n"
        + "Armor: <color=#BBBBBB>10</color> → <color=#FFD966>12</color>\nWeight: <color=orange>5</color>";
    private readonly StringWriter log = new StringWriter();
    private readonly Plugin plugin = new Plugin();

    public PluginTests()
    {
        Console.SetOut(log);
        // Failed is static and outlives the previous test's plugin, so it is reset here.
        Plugin.Failed = false;
        Localization.instance = new Localization();
        Player.m_localPlayer = new Player { m_currentStation = new CraftingStation { m_upgrader = true } };
        plugin.SendMessage("Awake");
    }

    public void Dispose() { plugin.SendMessage("OnDestroy"); }

    private static InventoryGui Select(int quality, int maxQuality)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData { m_quality = quality };
        item.m_shared = new ItemDrop.SharedData
        {
            m_maxQuality = maxQuality, m_maxDurability = 200, m_durabilityPerLevel = 50, m_armor = 10, m_armorPerLevel = 2, m_weight = 5
        };
        return new InventoryGui { m_selectedRecipe = new InventoryGui.RecipeDataPair(new Recipe(), item) };
    }

    private static string Frame(InventoryGui gui)
    {
        gui.UpdateRecipe(Player.m_localPlayer, 0.02f);
        return gui.m_recipeDecription.text;
    }

    [Fact]
    public void LoadsAndPreviewsTheUpgrade()
    {
        Assert.Contains("Simple Item Upgrade Preview ready", log.ToString());
        Assert.Equal(Preview, Frame(Select(1, 3)));
    }

    [Fact]
    public void AnErrorWarnsOnceAndLeavesTheGameText()
    {
        InventoryGui gui = Select(1, 3);
        Localization.instance = null;
        Assert.DoesNotContain("→", Frame(gui));
        Localization.instance = new Localization();
        Assert.Equal(Plain, Frame(gui));
        // Splitting on the warning gives two parts only if it appears once: the later frame stayed
        // plain and did not warn again.
        Assert.Equal(2, log.ToString().Split("Upgrade preview disabled").Length);
    }

    [Fact]
    public void UnloadLeavesTheGameText()
    {
        plugin.SendMessage("OnDestroy");
        Assert.Equal(Plain, Frame(Select(1, 3)));
    }

    [Fact]
    public void TurnedAwayCasesKeepTheGameTextAndThePreviewOn()
    {
        InventoryGui disabled = Select(1, 3);
        disabled.m_recipeDecription.enabled = false;
        Assert.Equal(Plain, Frame(disabled));
        Player.m_localPlayer.m_currentStation = new CraftingStation();
        Assert.DoesNotContain("→", Frame(Select(3, 3)));
        Player player = Player.m_localPlayer;
        Player.m_localPlayer = null;
        Assert.Equal(Plain, Frame(Select(1, 3)));
        Player.m_localPlayer = player;
        Assert.Equal(Preview, Frame(Select(1, 3)));
    }

    [Fact]
    public void ReusesAFrameUntilTheQualityChanges()
    {
        InventoryGui gui = Select(1, 3);
        Assert.Equal(Frame(gui), Frame(gui));
        ItemDrop.ItemData item = gui.m_selectedRecipe.ItemData;
        // Quality 2 with smaller steps: the game shows the same text, but the current values differ.
        item.m_quality = 2; item.m_shared.m_durabilityPerLevel = 25; item.m_shared.m_armorPerLevel = 1;
        // At quality 2 the next level is 3, so the game shows 200 + 25 × 2 = 250 and 10 + 1 × 2 =
        // 12, the same as before. The current values are now 225 and 11, so a reused frame would
        // wrongly keep 200 and 10.
        Assert.Equal(Preview.Replace("200", "225").Replace(">10<", ">11<"), Frame(gui));
    }
}

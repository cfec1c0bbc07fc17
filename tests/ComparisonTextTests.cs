/*
 * Checks ComparisonText.Apply on plain strings. It takes the displayed text, the text at the
 * current and next quality, and the labels to compare. It must turn each changed labelled line
 * into old → new and return the displayed text unchanged when it cannot compare.
 */
using System.Collections.Generic;
using SimpleUpgradePreview;
using Xunit;

public class ComparisonTextTests
{
    private static readonly HashSet<string> Labels = new HashSet<string> { "Armor", "Durability" };

    [Fact]
    public void RewritesChangedLinesKeepingTheTextAfterTheNumber()
    {
        string displayed = "Iron sword\nDurability: <color=orange>250</color>\nArmor: <color=orange>12</color> (+2)";
        Assert.Equal("Iron sword\nDurability: <color=#BBBBBB>200</color> → <color=#FFD966>250</color>\n"
            + "Armor: <color=#BBBBBB>10</color> → <color=#FFD966>12</color> (+2)",
            ComparisonText.Apply(displayed, "Durability: 200\nArmor: 10 (+2)", "Durability: 250\nArmor: 12 (+2)", Labels));
    }

    [Fact]
    public void LeavesAloneWhatItCannotCompare()
    {
        // Armor shows twice in the displayed text, so which line to rewrite is unclear and nothing
        // changes.
        string twice = "Armor: 12\nArmor: 12";
        Assert.Equal(twice, ComparisonText.Apply(twice, "Armor: 10", "Armor: 12", Labels));
        Assert.Equal("Durability: 250", ComparisonText.Apply("Durability: 250", "Durability: 250", "Durability: 250", Labels));
        // Weight is not in Labels, so its change from 5 to 6 is not shown.
        Assert.Equal("Weight: 6", ComparisonText.Apply("Weight: 6", "Weight: 5", "Weight: 6", Labels));
        Assert.Null(ComparisonText.Apply(null, "Armor: 10", "Armor: 12", Labels));
        Assert.Equal("Armor: 12", ComparisonText.Apply("Armor: 12", "Armor: 10", null, Labels));
    }
}

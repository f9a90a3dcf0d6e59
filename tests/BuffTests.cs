/*
 * The buff screen is driven through Play's text lines (point, click, pause) after a seeded boot,
 * and its labels, the chosen buff and the player's values are read back. Separately, BuffableFloat
 * and BuffableInt assets are built by hand, with their named fields set through Assets.Set, and
 * the result of Get is checked against a worked sum.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// The buff screen, and the buffed values that follow the pick.
/// </summary>
public class BuffTests
{
    /// <summary>
    /// Builds a T with the given default and adds one NumericBuff per tuple to its applicableBuffs
    /// list. The default is passed as an int when T is BuffableInt and as a float otherwise, so 10
    /// becomes 10 or 10f.
    /// </summary>
    private static T Buffable<T>(float defaultValue, params (NumericBuff.NumericBuffType type, float value, bool active)[] buffs) where T : ScriptableObject
    {
        T buffable = ScriptableObject.CreateInstance<T>();
        Assets.Set(buffable, "defaultValue", typeof(T) == typeof(BuffableInt) ? (object)(int)defaultValue : defaultValue);
        foreach ((NumericBuff.NumericBuffType type, float value, bool active) in buffs)
        {
            NumericBuff buff = ScriptableObject.CreateInstance<NumericBuff>();
            Assets.Set(buff, "buffType", type);
            Assets.Set(buff, "value", value);
            buff.active = active;
            Assets.Get<System.Collections.Generic.List<NumericBuff>>(buffable, "applicableBuffs").Add(buff);
        }
        return buffable;
    }

    [Fact]
    public void PickedBuffRaisesThePlayersSpeedOrMaxHealth()
    {
        Program.Boot(61);
        var screen = Scenes.buffCanvas.GetComponent<BuffSelectionUI>();
        Button[] buttons = Scenes.buffCanvas.GetComponentsInChildren<Button>();
        // Maps each button to the one buff whose image is that button's sprite; Single throws if
        // none or several match, and Distinct then requires three different offers.
        Buff[] offered = buttons.Select(b => GameManager.instance.allBuffs.Single(buff => buff.image == b.image.sprite)).ToArray();
        Assert.Equal(3, offered.Distinct().Count());
        int applied = 0;
        // Counts calls to the second offer's OnApplyBuff, so the click below must apply it exactly
        // once.
        Assets.Get<UnityEvent>(offered[1], "OnApplyBuff").AddListener(() => applied++);

        Lines("point Buff2");
        Assert.Equal(offered[1].name, screen.buffName.text);
        Assert.Equal(offered[1].description, screen.buffDescription.text);
        // Pointing at nothing must empty both labels.
        Lines("point none");
        Assert.Equal("", screen.buffName.text + screen.buffDescription.text);

        Lines("click Buff2");
        Assert.False(Scenes.buffCanvas.activeSelf);
        Assert.True(offered[1].active);
        Assert.Equal(1, applied);
        // The speed is read first; Heal(100) then fills health, so a raised maximum shows in
        // Health. The speed must equal the player speed asset's buffed Get, and either speed or
        // health must end above 5.
        float speed = Assets.Get<float>(Scenes.player.GetComponent<PlayerMovement>(), "currentMovementSpeed");
        Scenes.player.GetComponent<EntityHealth>().Heal(100);
        Assert.Equal(Scenes.assets.playerSpeed.Get(), speed);
        Assert.True(speed > 5 || Health(Scenes.player) > 5);

        // Leaving to the main menu and starting again must set every buff back to inactive.
        Lines("pause", "click MainMenu", "wait 0.1", "click Play", "wait 0.1");
        Assert.DoesNotContain(GameManager.instance.allBuffs, buff => buff.active);
    }

    [Fact]
    public void AdditiveBuffsComeAfterMultipliersAndInactiveOnesAreSkipped()
    {
        var add = (NumericBuff.NumericBuffType.Additive, 5f, true);
        var twice = (NumericBuff.NumericBuffType.Multiplicative, 2f, true);
        var inactive = (NumericBuff.NumericBuffType.Multiplicative, 3f, false);
        // 10 doubled is 20, plus 5 is 25, and the inactive ×3 buff is skipped; the order in the
        // list does not matter.
        Assert.Equal(25f, Buffable<BuffableFloat>(10, add, twice, inactive).Get());
        // Listing the multiplier first and calling Get(10) gives the same 25.
        Assert.Equal(25f, Buffable<BuffableFloat>(10, twice, add).Get(10));
        // For the int buffable, 10 × 1.15 must come out as 11.
        Assert.Equal(11, Buffable<BuffableInt>(10, (NumericBuff.NumericBuffType.Multiplicative, 1.15f, true)).Get());
    }
}

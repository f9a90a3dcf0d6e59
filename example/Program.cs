using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It loads the GameScene, runs the frames, turns each line on
/// standard input into the player's input and prints a status line after it.
/// </summary>
public static class Program
{
    private const string Help = "input: move X Y | look DX DY | fire on|off | aim on|off | ability | pause | console | " +
        "type TEXT | click NAME | point NAME|none | wait SECONDS";

    private static EventTrigger pointed;

    public static void Main(string[] args)
    {
        Boot(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.WriteLine(Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string answer = Handle(line);
            if (answer != null)
            {
                Console.WriteLine(answer);
            }
            Console.WriteLine(Status());
        }
    }

    /// <summary>
    /// A fresh run: the GameScene loads in the first frame and its scripts start in the second,
    /// which generates level 1.
    /// </summary>
    public static void Boot(int seed)
    {
        FrameLoop.Reset();
        UnityEngine.Random.InitState(seed);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Dashing"), LayerMask.NameToLayer("Projectile"));
        Scenes.assets = new Assets();
        SceneManager.sceneLoaded += Scenes.OnSceneLoaded;
        SceneManager.LoadScene(GameManager.Scene.GameScene.ToString());
        FrameLoop.Step();
        FrameLoop.Step();
    }

    /// <summary>
    /// Acts on one input line, then runs a frame so that it takes effect. Returns a line to print,
    /// or null.
    /// </summary>
    public static string Handle(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "move":
            case "look":
                if (!TryVector(rest, out Vector2 value))
                {
                    return Help;
                }
                return Perform(words[0] == "move" ? "Move" : "Look", value);
            case "fire":
            case "aim":
                if (rest != "on" && rest != "off")
                {
                    return Help;
                }
                return Perform(words[0] == "fire" ? "Fire" : "Aim", rest == "on");
            case "ability":
            case "pause":
            case "console":
                return Perform(char.ToUpper(words[0][0]) + words[0].Substring(1), true);
            case "type":
                TMP_InputField field = UnityEngine.Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => f.isFocused);
                if (field == null)
                {
                    return "no input field is focused";
                }
                field.Submit(rest);
                break;
            case "click":
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == rest);
                if (button == null)
                {
                    return "no button " + rest;
                }
                button.onClick.Invoke();
                break;
            case "point":
                if (pointed != null)
                {
                    pointed.OnPointerExit(new BaseEventData());
                }
                pointed = UnityEngine.Object.FindObjectsOfType<EventTrigger>().FirstOrDefault(t => t.gameObject.name == rest);
                if (pointed != null)
                {
                    pointed.OnPointerEnter(new BaseEventData());
                }
                break;
            case "wait":
                if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                {
                    return Help;
                }
                FrameLoop.Run(seconds);
                return null;
            default:
                return Help;
        }
        FrameLoop.Step();
        return null;
    }

    private static bool TryVector(string text, out Vector2 value)
    {
        string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        value = Vector2.zero;
        if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) ||
            !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
        {
            return false;
        }
        value = new Vector2(x, y);
        return true;
    }

    private static string Perform(string action, object value)
    {
        PlayerInput input = UnityEngine.Object.FindObjectOfType<PlayerInput>();
        if (input == null)
        {
            return "no player in this scene";
        }
        input.Perform(action, value);
        FrameLoop.Step();
        return null;
    }

    /// <summary>
    /// The plain stand-in for the screen.
    /// </summary>
    public static string Status()
    {
        string status = "[status] scene " + SceneManager.GetActiveScene().name;
        if (Scenes.player == null || GameManager.instance == null)
        {
            return status + " | timeScale " + Time.timeScale;
        }
        MiscMapInformation map = Scenes.levelGenerator.miscMapInformation;
        return status +
            " | map level " + GameManager.instance.currentMapLevel +
            " | " + (Scenes.levelGenerator.levelDefinition?.name ?? "no level yet") +
            " | player " + Point(Scenes.player.transform.position) +
            " health " + Assets.Get<float>(Scenes.player.GetComponent<EntityHealth>(), "currentHealth") +
            " | ammo " + Scenes.player.GetComponent<PlayerInventory>().assaultAmmo +
            " | enemies " + map.enemyParent.transform.childCount +
            " | chests " + map.chestParent.transform.childCount +
            " | timeScale " + Time.timeScale +
            " | console " + (Scenes.consoleCanvas.activeSelf ? "open" : "closed") +
            " | pause menu " + (Scenes.pauseCanvas.activeSelf ? "open" : "closed") +
            " | buff screen " + (Scenes.buffCanvas.activeSelf ? "open" + Pointed() : "closed") +
            " | reticle " + Point(Scenes.reticle.transform.position) +
            " | aim line " + (Scenes.aimLine.GetPosition(0) != Scenes.aimLine.GetPosition(1) ? "to " + Point(Scenes.aimLine.GetPosition(1)) : "off") +
            " | loading screen " + (Scenes.loadingPanel.activeSelf ? "open" : "closed");
    }

    private static string Point(Vector3 position)
    {
        return "(" + position.x.ToString("F2", CultureInfo.InvariantCulture) + ", " + position.y.ToString("F2", CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>
    /// The buff name and description the buff screen shows, if any.
    /// </summary>
    private static string Pointed()
    {
        BuffSelectionUI buffs = Scenes.buffCanvas.GetComponent<BuffSelectionUI>();
        return buffs.buffName.text == "" ? "" : " (" + buffs.buffName.text + ": " + buffs.buffDescription.text + ")";
    }
}

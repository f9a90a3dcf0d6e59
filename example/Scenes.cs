using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// Builds each scene when it loads, as its scene file would hold it. Roots are built inactive and
/// switched on in order at the end, so Awake runs once the whole scene is there.
/// </summary>
public static class Scenes
{
    public static Assets assets;
    public static GameObject player;
    public static GameObject consoleCanvas;
    public static GameObject pauseCanvas;
    public static GameObject buffCanvas;
    public static GameObject reticle;
    public static LineRenderer aimLine;
    public static GameObject loadingPanel;
    public static LevelGenerator levelGenerator;
    private static readonly List<GameObject> roots = new List<GameObject>();

    public static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == GameManager.Scene.GameScene.ToString())
        {
            BuildGameScene();
        }
        else if (scene.name == GameManager.Scene.MainMenu.ToString())
        {
            BuildMainMenu();
        }
        foreach (GameObject root in roots)
        {
            root.SetActive(root != pauseCanvas);
        }
        roots.Clear();
    }

    private static GameObject Root(string name, string tag = "Untagged")
    {
        var root = new GameObject(name) { tag = tag };
        root.SetActive(false);
        roots.Add(root);
        return root;
    }

    private static Button Button(GameObject parent, string name)
    {
        GameObject buttonObject = Assets.Child(parent, name);
        buttonObject.AddComponent<Image>();
        return buttonObject.AddComponent<Button>();
    }

    private static void BuildGameScene()
    {
        var manager = Root("Header").AddComponent<GameManager>();
        manager.loadingTime = 2f;
        manager.allBuffs.AddRange(assets.buffs);
        Assets.Set(manager, "oneEnemyLeftSFX", assets.oneEnemyLeftSFX);

        GameObject grid = Root("Grid");
        var ground = Assets.Child(grid, "Ground").AddComponent<Tilemap>();
        GameObject walls = Assets.Child(grid, "Walls", "Wall");
        walls.layer = LayerMask.NameToLayer("Wall");
        var wallTilemap = walls.AddComponent<Tilemap>();
        walls.AddComponent<TilemapCollider2D>();
        var details = Assets.Child(grid, "Details").AddComponent<Tilemap>();
        GameObject enemies = Root("Enemies");
        GameObject chests = Root("Chests");
        var aStarPath = Root("A*").AddComponent<AstarPath>();

        reticle = Root("Reticle");
        GameObject crosshair = Assets.Child(reticle, "Crosshair");
        crosshair.AddComponent<SpriteRenderer>();
        GameObject cameraControls = Root("CameraControls");

        player = Root("Player", "Player");
        player.layer = LayerMask.NameToLayer("Entity");
        manager.Players = new List<GameObject> { player };
        player.AddComponent<PlayerCharacter>();
        player.AddComponent<PlayerInput>();
        player.AddComponent<PlayerInputController>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        player.AddComponent<EntityMovement>();
        var movement = player.AddComponent<PlayerMovement>();
        Assets.Set(movement, "baseMovementSpeed", assets.playerSpeed);
        Assets.Set(player.AddComponent<Dash>(), "dashSpeed", 15f);
        var health = player.AddComponent<EntityHealth>();
        Assets.Set(health, "currentHealth", 5f);
        Assets.Set(health, "maxHealth", assets.playerMaxHealth);
        Assets.Set(health, "iframesEnabled", true);
        Assets.Set(health, "iframeLength", 1f);
        var knockback = player.AddComponent<EntityKnockback>();
        Assets.Set(knockback, "knockbackInterval", 0.2f);
        Assets.Set(knockback, "canCollideWith", (LayerMask)LayerMask.GetMask("Wall"));
        var pause = player.AddComponent<PauseGame>();
        player.AddComponent<PlayerInventory>();
        var aiming = player.AddComponent<PlayerAimingAndShooting>();

        GameObject sprite = Assets.Child(player, "Sprite");
        GameObject weapon = Assets.Child(player, "Weapon");
        weapon.AddComponent<SpriteRenderer>();
        Assets.Set(weapon.AddComponent<WeaponInterface>(), "weaponDefinition", assets.playerWeapon);
        Assets.Set(aiming, "playerView", sprite.AddComponent<SpriteRenderer>());
        Assets.Set(aiming, "currentWeapon", weapon);
        Assets.Set(aiming, "_Reticle", reticle);
        aimLine = Assets.Child(player, "AimLine").AddComponent<LineRenderer>();
        Assets.Set(aiming, "_AimLineRenderer", aimLine);
        Assets.Set(aiming, "aimCollisionMask", (LayerMask)LayerMask.GetMask("Wall"));
        Assets.Set(aiming, "needToAim", true);

        GameObject mainCamera = Assets.Child(player, "Main Camera", "MainCamera");
        mainCamera.transform.localPosition = new Vector3(0, 0, -10);
        mainCamera.AddComponent<Camera>();
        var shake = mainCamera.AddComponent<CameraShake>();
        health.events.OnDamage.AddListener(() => shake.shakeDuration = 0.25f);

        GameObject console = Assets.Child(player, "Console");
        var consoleBehaviour = console.AddComponent<DeveloperConsoleBehaviour>();
        consoleCanvas = Assets.Child(console, "ConsoleUI");
        consoleCanvas.SetActive(false);
        var inputField = Assets.Child(consoleCanvas, "Input").AddComponent<TMP_InputField>();
        inputField.onSubmit.AddListener(consoleBehaviour.ProcessCommand);
        Assets.Set(consoleBehaviour, "prefix", "/");
        Assets.Set(consoleBehaviour, "uiCanvas", consoleCanvas);
        Assets.Set(consoleBehaviour, "inputField", inputField);
        Assets.Set(consoleBehaviour, "crosshair", crosshair);

        levelGenerator = Root("LevelGenerator").AddComponent<LevelGenerator>();
        levelGenerator.levelSet.AddRange(assets.levelSet);
        var tileInfo = Assets.Get<MapGenerationTileInfo>(levelGenerator, "mapTilesAndTileMaps");
        tileInfo.basicWallPrefab = assets.basicWall;
        tileInfo.oobWallPrefab = assets.oobWall;
        tileInfo.groundTileMap = ground;
        tileInfo.wallTileMap = wallTilemap;
        tileInfo.detailTileMap = details;
        MiscMapInformation mapInfo = levelGenerator.miscMapInformation;
        mapInfo.levelStart = Root("LevelStart");
        mapInfo.levelStart.AddComponent<MovePlayerOnAwake>();
        mapInfo.enemyParent = enemies;
        mapInfo.chestParent = chests;
        mapInfo.aStarPath = aStarPath;
        mapInfo.levelWidth = 64;
        mapInfo.levelHeight = 64;
        mapInfo.mapBorderSize = 8;

        GameObject loading = Root("LoadingScreen");
        loadingPanel = Assets.Child(loading, "LoadingPanel");
        loadingPanel.SetActive(false);
        Assets.Get<List<GameObject>>(loading.AddComponent<LoadingScreen>(), "children").Add(loadingPanel);

        pauseCanvas = Root("PauseCanvas");
        Button(pauseCanvas, "Retry").onClick.AddListener(pause.Retry);
        Button(pauseCanvas, "MainMenu").onClick.AddListener(pause.MainMenu);
        Assets.Set(pause, "pauseCanvas", pauseCanvas);
        Assets.Set(pause, "cameraControls", cameraControls);
        Assets.Set(pause, "crosshair", crosshair);

        buffCanvas = Root("BuffCanvas");
        var buffUI = buffCanvas.AddComponent<BuffSelectionUI>();
        buffUI.buffName = Assets.Child(buffCanvas, "BuffName").AddComponent<Text>();
        buffUI.buffDescription = Assets.Child(buffCanvas, "BuffDescription").AddComponent<Text>();
        buffUI.numBuffsToDisplay = 3;
        for (int i = 0; i < buffUI.numBuffsToDisplay; i++)
        {
            int index = i;
            Button button = Button(buffCanvas, "Buff" + (i + 1));
            button.onClick.AddListener(() => buffUI.ActivateBuff(index));
            button.onClick.AddListener(movement.ApplyDefaultMovementSpeed);
            button.onClick.AddListener(() => buffCanvas.SetActive(false));
            var pointer = button.gameObject.AddComponent<EventTrigger>();
            var enter = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            enter.callback.AddListener(_ => buffUI.MouseOverBuff(index));
            var exit = new EventTrigger.Entry { eventID = EventTriggerType.PointerExit };
            exit.callback.AddListener(_ => buffUI.MouseOffBuff());
            pointer.triggers.AddRange(new[] { enter, exit });
        }
    }

    private static void BuildMainMenu()
    {
        player = consoleCanvas = pauseCanvas = buffCanvas = null;
        levelGenerator = null;
        GameObject canvas = Root("Canvas");
        Button(canvas, "Play").onClick.AddListener(() => SceneManager.LoadScene(GameManager.Scene.GameScene.ToString()));
        var destroyHeaders = Root("DestroyAllHeaderObjects").AddComponent<DestroyAllHeaderObjects>();
        if (GameManager.instance != null)
        {
            Assets.Get<List<GameObject>>(destroyHeaders, "headerObjects").Add(GameManager.instance.gameObject);
        }
    }
}

// The host's part: the two scenes (and the two prefabs) that the Unity project holds, built in code
// as ../shared/SCENES.md describes, with blank materials and plain boxes. Widgets are named after
// the script fields that hold them.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Scenes
{
    public const string ShootingRange = "ShootingRange";

    /// <summary>
    /// ArmourBox puts every armour box on this layer, the vambraces included.
    /// </summary>
    public const int ArmourLayer = 3;

    // name, centre and size around the Knight's centre (the ground at y -1.25, charging along +z), horse piece, thickness
    static readonly (string name, Vector3 centre, Vector3 size, bool horse, float thickness)[] armour =
    {
        ("helmet", new Vector3(0, 1.05f, -0.2f), new Vector3(0.3f, 0.3f, 0.3f), false, 1.5f),
        ("shoulders", new Vector3(0, 0.82f, -0.2f), new Vector3(0.6f, 0.16f, 0.35f), false, 1.5f),
        ("chest", new Vector3(0, 0.6f, -0.2f), new Vector3(0.45f, 0.4f, 0.3f), false, 1.5f),
        ("arms", new Vector3(0, 0.55f, -0.05f), new Vector3(0.7f, 0.15f, 0.25f), false, 1.5f),
        ("gloves", new Vector3(0, 0.45f, 0.2f), new Vector3(0.7f, 0.1f, 0.12f), false, 1f),
        ("gear", new Vector3(0, 0.33f, -0.2f), new Vector3(0.45f, 0.14f, 0.3f), false, 1f),
        ("legs", new Vector3(0, 0.2f, -0.15f), new Vector3(0.8f, 0.2f, 0.4f), false, 1.5f),
        ("boots", new Vector3(0, -0.25f, -0.1f), new Vector3(0.9f, 0.3f, 0.2f), false, 1.5f),
        ("saddle", new Vector3(0, 0f, -0.2f), new Vector3(0.9f, 0.2f, 0.7f), true, 0f),
        ("stirups", new Vector3(0, -0.45f, -0.1f), new Vector3(1f, 0.08f, 0.12f), true, 0.5f),
        ("blanket", new Vector3(0, -0.2f, -0.3f), new Vector3(0.85f, 0.3f, 1.2f), true, 0.5f),
        ("horseBack", new Vector3(0, -0.3f, -0.7f), new Vector3(0.75f, 0.3f, 0.8f), true, 0f),
        ("horse", new Vector3(0, -0.6f, 0f), new Vector3(0.7f, 0.5f, 1.9f), true, 0f),
        ("horseChest", new Vector3(0, -0.5f, 0.9f), new Vector3(0.6f, 0.5f, 0.3f), true, 0f),
        ("neck", new Vector3(0, -0.05f, 1f), new Vector3(0.3f, 0.5f, 0.3f), true, 0f),
        ("mask", new Vector3(0, 0.25f, 1.2f), new Vector3(0.25f, 0.25f, 0.35f), true, 0.5f),
        ("harness", new Vector3(0, 0.1f, 1.05f), new Vector3(0.35f, 0.08f, 0.4f), true, 0.5f),
    };

    /// <summary>The main scene: built inactive, wired, then woken root by root.</summary>
    public static void BuildMain()
    {
        // A root made by Node starts inactive, so the AddComponent calls below wake nothing until
        // the final SetActive loop.
        GameObject camera = Node("Main Camera", null);
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, -30);

        // The tile and the archer stay out of the woken list at the end. They remain inactive and
        // are used only through the template fields that point at them.
        GameObject tile = Tile(null);
        GameObject archer = ArcherObject("Archer");

        GameObject field = Node("Field", null);
        Field3D field3D = field.AddComponent<Field3D>();
        field3D.tileTemplate = tile.GetComponent<Tile3D>();
        // This is GetComponent, not AddComponent: a CameraTrack must already be on Field, put
        // there by a RequireComponent of a component added above, which the stub's AddComponent
        // honours. Without it, track is null and the next line throws.
        CameraTrack track = field.GetComponent<CameraTrack>();
        track.cam = Node("Camera Rig", field.transform).transform;
        track.movespeed = 20f;
        // Formation is a child of Field, so it wakes with Field. The same component is also the
        // spawner's template and spawn point.
        Formation formation = Node("Formation", field.transform).AddComponent<Formation>();
        formation.archerTemplate = archer.GetComponent<Archer>();
        FormationSpawner spawner = field.AddComponent<FormationSpawner>();
        spawner.formationTemplate = formation;
        spawner.spawnTransform = formation.transform;
        field.AddComponent<LineRenderer>();

        // Only Main Menu is woken at the end. The other menus stay inactive until a script
        // activates them through the GameObject fields set below.
        MainMenu mainMenu = Menu<MainMenu>("Main Menu");
        KnightSettingsUI knightSettings = Menu<KnightSettingsUI>("Knight Settings");
        ArcherSettingsUI archerSettings = Menu<ArcherSettingsUI>("Archer Settings");
        ArcherPlacementUI archerPlacement = Menu<ArcherPlacementUI>("Archer Placement");
        ResultDisplay results = Menu<ResultDisplay>("Results");
        SettingsUI settings = Menu<SettingsUI>("Settings");
        // The placeholder is not made by Widgets, so it is added by hand as a child named
        // "Placeholder" under the settings' xInput.
        settings.xInput.placeholder = Widget<TMP_Text>("Placeholder", settings.xInput.transform);

        // The armour input fields become children of Knight Settings, so they are active only
        // while that menu is.
        GameObject knight = Knight(knightSettings.transform);

        GameObject manager = Node("Simulation Manager", null);
        SimulationManager simulation = manager.AddComponent<SimulationManager>();
        simulation.display = Widget<RawImage>("display", manager.transform);
        simulation.field3D = field3D;
        simulation.hitConfirmationTarget = knight.transform;
        simulation.DefaultUI = mainMenu.gameObject;

        mainMenu.fieldCam = track;
        mainMenu.knightSettings = knightSettings.gameObject;
        mainMenu.archerSettings = archerSettings.gameObject;
        mainMenu.archerPlacement = archerPlacement.gameObject;
        mainMenu.resultsMenu = results.gameObject;
        // The grid ranges from 1 to 5 in both directions. With the texts "2" and "3",
        // XYScroller.SetValues would place the bars at (2 - 1) / (5 - 1) = 0.25 and (3 - 1) / 4 =
        // 0.5.
        mainMenu.tileDimensions.minX = mainMenu.tileDimensions.minY = 1f;
        mainMenu.tileDimensions.maxX = mainMenu.tileDimensions.maxY = 5f;
        mainMenu.tileDimensions.xInput.text = "2";
        mainMenu.tileDimensions.yInput.text = "3";

        knightSettings.knight = knight.GetComponent<KnightHitMesh>();
        // These bindings use the same control paths that Host.Execute performs for "click" and
        // "scroll", so those commands reach these actions.
        knightSettings.clickAction = new InputAction("Click", "<Mouse>/leftButton");
        knightSettings.scrollAction = new InputAction("Scroll", "<Mouse>/scroll/y");
        knightSettings.mainMenu = mainMenu.gameObject;

        archerSettings.mainMenu = mainMenu.gameObject;
        archerSettings.archerSettingsMenu = archerSettings.gameObject;
        archerSettings.archerPlacementMenu = archerPlacement.gameObject;
        archerSettings.field = field3D;
        BowPropertySelector bow = archerSettings.bowProperties;
        // One toggle is made per valid weight, in the list's order, named "Draw " or "Arrow " plus
        // the value and placed under the bow selector.
        bow.drawWeightToggles = BowManager.validDrawWeights.Select(w => Widget<Toggle>("Draw " + w, bow.transform)).ToList();
        bow.arrowWeightToggles = BowManager.validProjectileMass.Select(m => Widget<Toggle>("Arrow " + m, bow.transform)).ToList();
        bow.confirmationButton = Widget<Button>("Confirm", bow.transform);

        archerPlacement.previousMenu = archerSettings.gameObject;
        archerPlacement.archerSpawner = spawner;
        // The placement offset ranges from 0.5 to 5 on both axes.
        archerPlacement.offsetScroller.minX = archerPlacement.offsetScroller.minY = 0.5f;
        archerPlacement.offsetScroller.maxX = archerPlacement.offsetScroller.maxY = 5f;

        results.mainMenu = mainMenu.gameObject;
        results.gradientColors = new[] { Color.blue, Color.green, Color.yellow, Color.red }.ToList();

        // Scripts wake in this order, root by root: camera, field, knight, manager, then the main
        // menu. The templates and the other menus are left asleep.
        foreach (GameObject root in new[] { camera, field, knight, manager, mainMenu.gameObject }) root.SetActive(true);
    }

    /// <summary>The scene "ShootingRange", loaded additively by SimulationManager.Awake, far from the field.</summary>
    public static void BuildShootingRange()
    {
        GameObject range = Node("Shooting Range", null);
        range.transform.position = new Vector3(1000, 0, 0);
        DemoField3D demo = range.AddComponent<DemoField3D>();
        // Unlike the main scene's template, this tile has a parent, so Node leaves it active and
        // it wakes with the range.
        demo.tileTemplate = Tile(range.transform).GetComponent<Tile3D>();
        demo.cameraHook = Node("Camera Hook", range.transform).transform;
        // This is local to the range, so the hook sits at world (1020, 15, -30).
        demo.cameraHook.localPosition = new Vector3(20, 15, -30);
        demo.archerDistance = 50;

        // The demo archer is a root of its own, not a child of the range. DemoArcher joins Archer
        // on the same object.
        GameObject archer = ArcherObject("Demo Archer");
        demo.archer = archer.AddComponent<DemoArcher>();
        demo.archer.coneMaterial = new Material();

        GameObject manager = Node("Shooting Range Manager", null);
        manager.AddComponent<ShootingRangeManager>().shootingRange = demo;

        foreach (GameObject root in new[] { manager, range, archer }) root.SetActive(true);
    }

    /// <summary>A new object: a root is made inactive, so that nothing wakes before it is wired.</summary>
    static GameObject Node(string name, Transform parent, bool rect = false)
    {
        // With rect set, the object gets a RectTransform instead of a Transform.
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // A child keeps its own active flag and sleeps or wakes with its parent. SetParent with
        // worldPositionStays false leaves it at the local origin with unit scale.
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Only Graphic types get a RectTransform. A TMP_InputField or a Toggle, which are Selectables,
    /// gets a plain Transform.
    /// </summary>
    static T Widget<T>(string name, Transform parent) where T : Component =>
        Node(name, parent, typeof(Graphic).IsAssignableFrom(typeof(T))).AddComponent<T>();

    /// <summary>A menu, with a child widget for each of its script's widget fields, named after the field.</summary>
    static T Menu<T>(string name) where T : Component
    {
        // The menu's root is inactive, so its script doesn't wake before Widgets has filled its
        // fields.
        T menu = Node(name, null, true).AddComponent<T>();
        Widgets(menu);
        return menu;
    }

    static void Widgets(Component owner)
    {
        // Only public instance fields of a Selectable, a Graphic or one of the four composite
        // types get a child. Fields of any other type are left for BuildMain to set.
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            if (!typeof(Selectable).IsAssignableFrom(t) && !typeof(Graphic).IsAssignableFrom(t)
                && t != typeof(InputScroller) && t != typeof(XYScroller) && t != typeof(PenaltyBox) && t != typeof(BowPropertySelector)) continue;
            Component widget = Node(f.Name, owner.transform, true).AddComponent(t);
            f.SetValue(owner, widget);
            // The recursion fills each widget's own fields. For example, MainMenu.tileDimensions,
            // an XYScroller, gets children xInput, yInput, xScrollbar and yScrollbar, reachable as
            // "Main Menu/tileDimensions/xInput".
            Widgets(widget);
        }
    }

    /// <summary>A field tile: base (with its collider), inset, and the knight's box under "Knight".</summary>
    static GameObject Tile(Transform parent)
    {
        GameObject tile = Node("Tile", parent);
        Tile3D tile3D = tile.AddComponent<Tile3D>();
        tile3D.tileBase = Box("Base", tile.transform, Vector3.zero, Vector3.one);
        // The Base box is rotated 90° about x below, so this collider, thin along local z, lies
        // flat as a 1 × 1 square.
        tile3D.tileBase.GetComponent<Collider>().size = new Vector3(1, 1, 0.01f);
        tile3D.tileInset = Node("Inset", tile.transform);
        tile3D.tileInset.AddComponent<MeshRenderer>().material = new Material();
        tile3D.tileBase.transform.localRotation = tile3D.tileInset.transform.localRotation = Quaternion.Euler(90, 0, 0);
        tile3D.knightContainer = Node("Knights", tile.transform);
        GameObject knight = Node("Knight", tile3D.knightContainer.transform);
        // The body box is 2.5 tall and centred 1.25 up, so it spans from the tile's surface to 2.5
        // above it.
        knight.transform.localPosition = new Vector3(0, 1.25f, 0);
        knight.AddComponent<CoarseCollider>().tile = tile3D;
        Box("Body", knight.transform, Vector3.zero, new Vector3(1, 2.5f, 2.5f));
        return tile;
    }

    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        GameObject box = Node(name, parent);
        box.transform.localPosition = position;
        box.transform.localScale = scale;
        // Each box gets its own Material, so ArmourBox can keep it as a piece's unhighlighted
        // material.
        box.AddComponent<MeshRenderer>().material = new Material();
        box.AddComponent<Collider>();
        return box;
    }

    static GameObject ArcherObject(string name)
    {
        GameObject go = Node(name, null);
        Archer archer = go.AddComponent<Archer>();
        // ArrowRenderer is fetched, not added, so adding Archer must already have put it on the
        // object. Otherwise arrows is null here.
        ArrowRenderer arrows = go.GetComponent<ArrowRenderer>();
        archer.indicator = Node("Indicator", go.transform).AddComponent<MeshRenderer>();
        archer.previewMaterial = new Material();
        archer.solidMaterial = new Material();
        arrows.shotRenderer = Node("Shot", go.transform).AddComponent<LineRenderer>();
        arrows.confirmationRenderer = Node("Confirmation", go.transform).AddComponent<LineRenderer>();
        return go;
    }

    /// <summary>The hit-confirmation model: one armour piece a KnightHitMesh field, each with its own input field.</summary>
    static GameObject Knight(Transform inputs)
    {
        GameObject knight = Node("Knight", null);
        knight.transform.position = new Vector3(-500, 50, -500);
        KnightHitMesh mesh = knight.AddComponent<KnightHitMesh>();
        // All pieces share this one white highlight material.
        Material highlight = new Material { color = Color.white };
        foreach (var (name, centre, size, horse, thickness) in armour)
        {
            ArmourPiece piece = ArmourBox(name, knight.transform, centre, size, highlight);
            piece.horse = horse;
            piece.thickness = thickness;
            piece.inputField = Widget<TMP_InputField>(name, inputs);
            // Each armour name must match a public KnightHitMesh field, or GetField gives null and
            // this throws. The loop must also finish first, because the vambraces below hang under
            // mesh.arms. That box's local (0, -0.5, 1) in the arms' scale (0.7, 0.15, 0.25) lands
            // at (0, 0.475, 0.2) around the knight's centre. The vambraces get no input field,
            // horse flag or thickness.
            typeof(KnightHitMesh).GetField(name).SetValue(mesh, piece);
        }
        // a child piece, which follows the arms (its box in the arms' scaled space)
        ArmourBox("vambraces", mesh.arms.transform, new Vector3(0, -0.5f, 1f), new Vector3(1f, 0.67f, 0.8f), highlight);
        return knight;
    }

    static ArmourPiece ArmourBox(string name, Transform parent, Vector3 centre, Vector3 size, Material highlight)
    {
        GameObject box = Box(name, parent, centre, size);
        box.layer = ArmourLayer;
        ArmourPiece piece = box.AddComponent<ArmourPiece>();
        piece.baseMaterial = box.GetComponent<MeshRenderer>().material;
        // The shared highlight goes in hightlightMaterial, and the box's own material is kept in
        // baseMaterial.
        piece.hightlightMaterial = highlight;
        return piece;
    }
}

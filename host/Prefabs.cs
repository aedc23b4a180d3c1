// The start: the prefabs and assets the scenes and src/ use (style, cells, pieces, waterfall, signs,
// purchase button, level environments), built in code.
using System.IO;
using UnityEngine;

/// <summary>
/// Exposes the built prefabs through static fields that are set only by Build, so nothing may read
/// them before Build has run.
/// </summary>
public static class Prefabs
{
    public static StyleScriptableObject Style;
    public static GameObject UnlockPurchaseButton, StepsSign, WaterSign, Cell, BorderCell;
    public static Waterfall Waterfall;
    /// <summary>
    /// The single water material shared by the waterfall's sheet, every piece's water strip and the
    /// decorative aqueducts; it is set in Build before any of those are made.
    /// </summary>
    static Material waterMat;

    /// <summary>
    /// The order here fixes each prefab's index in a cell's CellPrefabs array: index 0 is Corner
    /// and index 5 is TeeFixed, so index i holds (ShapeTypeEnum)(i + 1), because Empty takes value
    /// 0.
    /// </summary>
    static readonly ShapeTypeEnum[] pieceTypes =
    {
        ShapeTypeEnum.Corner, ShapeTypeEnum.Straight, ShapeTypeEnum.Tee,
        ShapeTypeEnum.CornerFixed, ShapeTypeEnum.StraightFixed, ShapeTypeEnum.TeeFixed
    };

    /// <summary>
    /// The order of steps matters. BuildCell reads Style.aqueductMaterial, waterMat and Waterfall,
    /// and Environment reads Style and waterMat, so Style, waterMat and Waterfall must come first.
    /// </summary>
    public static void Build()
    {
        // Every asset is made inside this Engine.Assets() scope, and the using block disposes the
        // scope even if a build step throws.
        using (Engine.Assets())
        {
            Style = BuildStyle();
            waterMat = Make.Material("water");
            Waterfall = BuildWaterfall();
            Cell = BuildCell("Cell", true);
            BorderCell = BuildCell("BorderCell", false);
            UnlockPurchaseButton = BuildPurchaseButton();
            StepsSign = Sign("StepsSign");
            WaterSign = Sign("WaterSign");
            // One environment per level of the data: "Levels_environments/level_C_L".
            foreach (string file in Directory.GetFiles(Engine.ResourcesFolder, "Level_*_*.json"))
            {
                // The file name without its extension loses its first letter and gains a lowercase
                // "l". For example, Level_2_5.json becomes "level_2_5" and is registered as
                // "Levels_environments/level_2_5".
                string name = "l" + Path.GetFileNameWithoutExtension(file).Substring(1);
                // Each matching file gets its own freshly built environment object rather than a
                // shared one.
                Resources.Register("Levels_environments/" + name, Environment(name));
            }
        }
    }

    static StyleScriptableObject BuildStyle()
    {
        var s = ScriptableObject.CreateInstance<StyleScriptableObject>();
        s.name = "Style";
        s.pressedScale = 0.9f;
        s.buttonNormal = Color.white;
        s.buttonPressed = new Color(1f, 1f, 1f, 0.6f);
        // Pressing runs 0 to 1 (to the pressed look at 0), releasing 1 to 2 (back to 1).
        s.buttonsCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0), new Keyframe(2, 1));
        s.button3DNormal = Color.white;
        s.button3DPressed = new Color(0.8f, 0.8f, 0.8f, 1f);
        s.button3DDisabled = new Color(1f, 1f, 1f, 0.4f);
        s.buttonsAnimDuration = 0.15f;
        s.deltaPress = 0.05f;
        // The pulse grows to 1.1 halfway through and returns to 1 at the end.
        s.buttonPulseCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.1f), new Keyframe(1, 1));
        s.levelsNormalSprites = Make.Sprites("level_normal_", 20);
        s.levelsPassedSprites = Make.Sprites("level_passed_", 20);
        s.levelsLockedSprites = Make.Sprites("level_locked_", 20);
        s.levelLines = Make.Sprites("level_line_", 2);
        s.lightAttenuationOpen = 0.95f;
        s.lightAttenuationLocked = 0.6f;
        s.chaptersMatTop = Make.Material("chapter_top");
        s.chaptersMatBottom = Make.Material("chapter_bottom");
        s.chaptersMatTopLocked = Make.Material("chapter_top_locked");
        s.chaptersMatBottomLocked = Make.Material("chapter_bottom_locked");
        // Only the unlocked top chapter material gets a half-transparent bottom colour.
        s.chaptersMatTop.SetColor("_ColorBottom", new Color(1f, 1f, 1f, 0.5f));
        // The stars overshoot to 1.2 at 0.7 of the animation and then settle back to 1.
        s.starsInCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.7f, 1.2f), new Keyframe(1, 1));
        s.singleStarAnimDuration = 0.3f;
        s.starsSprites = Make.Sprites("stars_", 3);
        s.rotationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        s.cameraAnimDuration = 1f;
        s.indicatorPulseCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1));
        s.indicatorPulseDuration = 0.3f;
        s.dialogDelay = 1f;
        s.hideCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        s.showCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        s.tutorialPulseCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.6f), new Keyframe(1, 1));
        s.aqueductMaterial = Make.Material("aqueduct");
        s.aqueductMaterial.SetFloat("_LightAttenuation", 0.95f);
        s.aqueductMaterial.SetFloat("_AO_Strength", 0.8f);
        // The aqueduct material and the two unlocked chapter materials are the ones listed for a
        // season change. The locked chapter materials are left out.
        s.seasonsMaterialsToChange = new[] { s.aqueductMaterial, s.chaptersMatTop, s.chaptersMatBottom };
        // Lift rises from 0 to 1 at the midpoint and falls back to 0, so an object ends where it
        // started.
        s.liftCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        s.AOAlphaCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0.4f), new Keyframe(1, 1));
        // The board prefab is a mesh object drawn with the aqueduct material.
        GameObject board = Make.Obj("Board");
        Make.MeshObj(board, s.aqueductMaterial);
        s.boardPrefab = board;
        return s;
    }

    static Waterfall BuildWaterfall()
    {
        GameObject root = Make.Obj("Waterfall");
        // The Waterfall component sits on the root, while its mesh and particles live on two
        // children.
        Waterfall w = root.AddComponent<Waterfall>();
        GameObject fall = Make.Obj("fall", root.transform);
        w.meshFilter = fall.AddComponent<MeshFilter>();
        w.meshFilter.sharedMesh = Shapes.FallMesh();
        MeshRenderer r = fall.AddComponent<MeshRenderer>();
        r.sharedMaterial = waterMat;
        // The sheet starts hidden, and FallMesh's vertex colours are also fully transparent.
        r.enabled = false;
        // The splash sits at (0, -1.5, 0.25), which is the bottom edge of FallMesh, where its last
        // vertex pair lies.
        w.particleSystem = Make.Obj("splash", root.transform, new Vector3(0, -1.5f, 0.25f)).AddComponent<ParticleSystem>();
        return w;
    }

    // A Cell (playable pieces) or BorderCell (inlet and outlet pipes, which never turn) with one
    // piece prefab per shape type.
    static GameObject BuildCell(string name, bool playable)
    {
        var pieces = new GameObject[pieceTypes.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            // Playable prefabs take the bare type name, for example "Corner", and border ones get
            // a prefix, for example "BorderCorner".
            string n = (playable ? "" : "Border") + pieceTypes[i];
            // Each call builds a new piece. With playable false, Shapes.Piece adds a BorderShape
            // and leaves out ShapeClick, the collider and the AO shadow.
            pieces[i] = Shapes.Piece(n, pieceTypes[i], playable, Style.aqueductMaterial, waterMat, Waterfall);
        }
        GameObject go = Make.Obj(name);
        if (playable)
        {
            // The same six-entry array, ordered as pieceTypes, goes to whichever cell component
            // the flag selects.
            go.AddComponent<Cell>().CellPrefabs = pieces;
        }
        else
        {
            go.AddComponent<BorderCell>().CellPrefabs = pieces;
        }
        return go;
    }

    static GameObject BuildPurchaseButton()
    {
        GameObject go = Make.Obj("UnlockPurchaseButton");
        go.AddComponent<SpriteRenderer>().sprite = Make.Sprite("unlock_button");
        go.AddComponent<BoxCollider>();
        go.AddComponent<AnimatableObject>();
        GameObject pressed = Make.Obj("pressed", go.transform);
        SpriteRenderer pr = pressed.AddComponent<SpriteRenderer>();
        pr.sprite = Make.Sprite("unlock_button_pressed");
        // The pressed sprite starts inactive under the normal sprite.
        pressed.SetActive(false);
        // "0", "$" and "No ads" are starting texts for the three labels.
        TextMesh price = Make.TextMesh("price", go.transform, "0");
        TextMesh currency = Make.TextMesh("currency", go.transform, "$");
        TextMesh noAds = Make.TextMesh("noAds", go.transform, "No ads");
        price.gameObject.AddComponent<AnimatableObject>();
        currency.gameObject.AddComponent<AnimatableObject>();
        noAds.gameObject.AddComponent<AnimatableObject>();
        UnlockPurchaseButton b = go.AddComponent<UnlockPurchaseButton>();
        // Passes the label meshes and the pressed renderer to the button under the names
        // priceMesh, currencyMesh, pressedRenderer and noAdsText.
        Make.Set(b, "priceMesh", price, "currencyMesh", currency, "pressedRenderer", pr, "noAdsText", noAds);
        return go;
    }

    static GameObject Sign(string name)
    {
        GameObject go = Make.Obj(name);
        // A sprite faces along z by default, so a 90-degree turn about x lays the sign flat on the
        // ground plane.
        go.transform.localEulerAngles = new Vector3(90, 0, 0);
        // The sprite is looked up under the same name as the object, for example "StepsSign".
        go.AddComponent<SpriteRenderer>().sprite = Make.Sprite(name);
        return go;
    }

    // A level's scenery: LevelEnvironmentScript (a mill animation played on a win), a hill with
    // AnimatedEnvironment, two decorative aqueducts (one full from the start, one filled on a
    // win), Christmas decorations and snow.
    static GameObject Environment(string name)
    {
        GameObject root = Make.Obj(name);
        // The mill at (-7, 0, 4) and the hill at (7, -0.5, 4) stand on opposite sides, behind the
        // board.
        GameObject mill = Make.Obj("Mill", root.transform, new Vector3(-7, 0, 4));
        Make.MeshObj(mill);
        Animation millAnim = Make.Anim(mill, "mill_turn", 2f);
        LevelEnvironmentScript les = root.AddComponent<LevelEnvironmentScript>();
        // The environment script receives the mill's animation as its only entry.
        Make.Set(les, "animations", new[] { millAnim });

        GameObject hill = Make.Obj("Hill", root.transform, new Vector3(7, -0.5f, 4));
        Make.MeshObj(hill);
        Make.Anim(hill, "hill_bloom", 1.5f);
        hill.AddComponent<AnimatedEnvironment>();

        // The two decorative aqueducts stand at x -9 and x 9, one on either side.
        DecorativeAqueduct(root.transform, "AqueductIn", new Vector3(-9, 0, 0), true);
        DecorativeAqueduct(root.transform, "AqueductOut", new Vector3(9, 0, 0), false);

        // A bridge drawn instanced by MeshDrawer (its "mesh" children are switched off).
        GameObject bridge = Make.Obj("Bridge", root.transform, new Vector3(0, 0, -5));
        // The two "mesh" halves sit 0.5 to either side of the bridge's centre.
        Make.MeshObj(Make.Obj("mesh", bridge.transform, new Vector3(-0.5f, 0, 0)), Style.aqueductMaterial);
        Make.MeshObj(Make.Obj("mesh", bridge.transform, new Vector3(0.5f, 0, 0)), Style.aqueductMaterial);
        Utilits.MeshDrawer drawer = bridge.AddComponent<Utilits.MeshDrawer>();
        drawer.meshes = new[] { Make.BlankMesh() };
        drawer.material = Style.aqueductMaterial;
        drawer.board = bridge.transform;
        bridge.AddComponent<Coomon.MaterialsHelper>().material = Style.aqueductMaterial;
        bridge.AddComponent<MeshRotationTool>();

        GameObject xmas = Make.Obj("Christmas", root.transform);
        Make.MeshObj(Make.Obj("Tree", xmas.transform, new Vector3(-6, 0, -4)));
        Make.MeshObj(Make.Obj("Garland", xmas.transform, new Vector3(6, 0, -4)));
        xmas.AddComponent<ChristmasEnvironment>();

        GameObject snow = Make.Obj("Snow", root.transform, new Vector3(0, 6, 0));
        // The snow particle system sits on the same object as its controller, 6 units above the
        // root.
        Make.Set(snow.AddComponent<SnowController>(), "snow", snow.AddComponent<ParticleSystem>());
        return root;
    }

    // A straight piece off the board with water: its water enters at its slot 2 end, which the
    // mesh animation also holds at index 0 (what WaterFilling.Fill and Drain start from).
    static void DecorativeAqueduct(Transform parent, string name, Vector3 pos, bool isIn)
    {
        GameObject piece = Shapes.Piece(name, ShapeTypeEnum.Straight, false, Style.aqueductMaterial, waterMat, Waterfall);
        // Passing false keeps the piece's local values, so the position and turn set next are
        // relative to the environment root.
        piece.transform.SetParent(parent, false);
        piece.transform.localPosition = pos;
        // A quarter turn about y maps the piece's W end (-x) to +z and its E end to -z, so the
        // straight runs along z.
        piece.transform.localEulerAngles = new Vector3(0, 90, 0);
        AbstractShape shape = piece.GetComponent<AbstractShape>();
        // A straight fills slots 2 (W end) and 1 (E end), leaving 0 and 3 empty. This line copies
        // the slot 2 connector into slot 0 too, so both slots refer to one connector, which keeps
        // its R180 type, and slot 3 stays empty.
        shape.RefWaterAnim.moduleConnectors[0] = shape.RefWaterAnim.moduleConnectors[2];
        Make.Set(piece.AddComponent<AqueductEnvironment>(), "isIn", isIn);
        // Child 0 is the "mesh" object, because Shapes.Piece creates it first.
        AqueductMaterialAdjuster adjuster = piece.transform.GetChild(0).gameObject.AddComponent<AqueductMaterialAdjuster>();
        Make.Set(adjuster, "bottomBleedColor", new Color(0.4f, 0.5f, 0.6f, 1f), "bottomBleed", new Vector3(0, 0.3f, 0));
    }
}

// The start: the Menu scene (chapters, level buttons, unlock row, menu buttons, scenery), as scenes.md lays it out.
using Buttons;
using Polybrush;
using UnityEngine;
using UnityStandardAssets.Water;

public static class MenuScene
{
    const float ChapterDistance = 25f;
    static GameObject spawnPrefab;

    // Assets the Menu uses besides Prefabs: made once per World.Start (inside Engine.Assets()).
    public static void BuildAssets()
    {
        using (Engine.Assets())
        {
            spawnPrefab = Make.Obj("Bird");
            Make.MeshObj(spawnPrefab);
            Make.Add<Watermill>(spawnPrefab, "rotationSpeed", new Vector3(0, 45, 0));
        }
    }

    public static void Build()
    {
        ChaptersScriptableObject data = LevelLoader.Instance != null ? LevelLoader.Instance.chaptersScriptableObj : Resources.Load<ChaptersScriptableObject>("Chapters");
        int count = data.Chapters.Count;
        StyleScriptableObject style = Prefabs.Style;

        // Chapters, their selector, indicators and Prev/Next.
        GameObject chaptersGo = Make.Obj("Chapters");
        Chapters chapters = Make.Add<Chapters>(chaptersGo, "lockedChaptersFrom", 2, "paywall", true);
        Transform scrollable = Make.Obj("Scrollable", chaptersGo.transform).transform;
        ChapterSelector selector = Make.Add<ChapterSelector>(chaptersGo, "easeCurve", Make.Ease(), "scrollable", scrollable,
            "stickingDist", ChapterDistance, "distanceBetweenChapters", ChapterDistance);
        chapters.chapterSelector = selector;
        for (int c = 0; c < count; c++)
        {
            BuildChapter(c, data.Chapters[c].levelsCount, scrollable, style);
        }

        GameObject indicatorsGo = Make.Obj("ChapterIndicators", chaptersGo.transform, new Vector3(0, 4, 2));
        Transform[] indicators = new Transform[count];
        for (int c = 0; c < count; c++)
        {
            GameObject ind = Make.Obj("Indicator " + c, indicatorsGo.transform, new Vector3(c * 1.2f, 0, 0));
            Make.TextMesh("normal", ind.transform, Roman(c + 1));
            Make.TextMesh("selected", ind.transform, Roman(c + 1));
            Make.Add<BoxCollider>(ind);
            Make.Add<ChapterIndicatorClick>(ind, "chapterNumber", c);
            indicators[c] = ind.transform;
        }
        Make.Add<ChapterIndicators>(indicatorsGo, "easeCurve", Make.Ease(), "indicators", indicators);

        foreach (ChangeChapterButton.ChangeChapterButtonType type in new[] { ChangeChapterButton.ChangeChapterButtonType.Prev, ChangeChapterButton.ChangeChapterButtonType.Next })
        {
            GameObject b = Make.SpriteButton(type.ToString(), chaptersGo.transform, new Vector3((int)type * 6f, 0, -2));
            Make.Add<ChangeChapterButton>(b, "buttonType", type, "chapterSelector", selector);
        }

        // Background gradient, a palette per chapter.
        GameObject bg = Make.Obj("Background", null, new Vector3(0, -5, 20));
        Make.MeshObj(bg);
        BackgroundGradient.GradientPalette[] palettes = new BackgroundGradient.GradientPalette[count];
        for (int c = 0; c < count; c++)
        {
            float k = (float)c / Mathf.Max(1, count - 1);
            palettes[c] = new BackgroundGradient.GradientPalette
            {
                colorTop = new Color(0.4f + 0.3f * k, 0.7f, 0.95f - 0.3f * k),
                colorMid = new Color(0.7f, 0.85f - 0.2f * k, 0.9f),
                colorBot = new Color(0.95f, 0.9f, 0.7f + 0.2f * k)
            };
        }
        Make.Add<BackgroundGradient>(bg, "chapterSelector", selector, "colors", palettes, "animate", true);

        // Menu buttons (built before the unlock row needs the no-ads button).
        GameObject menuButtons = Make.Obj("MenuButtons", null, new Vector3(0, -3, -4));
        GameObject cloud = Make.SpriteButton("CloudSaves", menuButtons.transform, new Vector3(-1.8f, 0, 0));
        Make.Add<CloudSavesButton>(cloud);
        GameObject sound = Make.SpriteButton("Sound", menuButtons.transform, new Vector3(-0.6f, 0, 0));
        Make.Add<MusicButton>(sound, "sprites", Make.Sprites("sound", 4));
        GameObject rate = Make.SpriteButton("Rate", menuButtons.transform, new Vector3(0.6f, 0, 0));
        Make.Add<RateButton>(rate);
        GameObject noAds = Make.SpriteButton("NoAds", menuButtons.transform, new Vector3(1.8f, 0, 0));
        noAds.GetComponent<SpriteRenderer>().enabled = false;
        noAds.GetComponent<Collider>().enabled = false;
        NoAdsButton noAdsButton = Make.Add<NoAdsButton>(noAds, "sprites", Make.Sprites("noAds", 4));
        Make.Add<AnimatableObject>(noAds);
        noAds.SetActive(false);
        Make.Add<MenuButtons>(menuButtons, "cloudSaves", cloud, "sound", sound, "rate", rate, "noAds", noAds);

        // The unlock row: shown by Chapters at the first locked chapter, or by the no-ads button.
        GameObject unlockGo = Make.Obj("UnlockButtons");
        GameObject panel = Make.Obj("Panel", unlockGo.transform, new Vector3(0, 0, 1));
        Make.Add<SpriteRenderer>(panel).sprite = Make.Sprite("unlockPanel");
        Make.Add<AnimatableObject>(panel);
        LocalizedTextMesh title = LocalizedLabel("Title", unlockGo.transform, new Vector3(0, 1.5f, 0), "UnlockTitle");
        LocalizedTextMesh description = LocalizedLabel("Description", unlockGo.transform, new Vector3(0, 0.8f, 0), "UnlockDescription");
        Transform payContainer = Make.Obj("PayButtons", unlockGo.transform, new Vector3(0, -0.5f, 0)).transform;
        UnlockButtons unlockButtons = Make.Add<UnlockButtons>(unlockGo, "buttonsCount", 4, "unlockForFree", true, "chaptersScript", chapters,
            "noAdsButton", noAdsButton, "payButtonPrefab", Prefabs.UnlockPurchaseButton.GetComponent<UnlockPurchaseButton>(),
            "payButtonContainer", payContainer, "unlockDescription", description, "title", title);
        unlockGo.SetActive(false);
        Make.Set(chapters, "unlockButtons", unlockGo);
        Make.Set(noAdsButton, "unlockButtons", unlockButtons);

        // The free-unlock target: three taps within three seconds.
        GameObject free = Make.Obj("FreeUnlock", null, new Vector3(-8, 3, 0));
        Make.Add<BoxCollider>(free);
        Make.Add<UnlockForFree>(free, "unlockButtons", unlockButtons);

        BuildScenery();
    }

    static void BuildChapter(int number, int levels, Transform scrollable, StyleScriptableObject style)
    {
        GameObject ch = Make.Obj("Chapter " + number, scrollable, new Vector3(number * ChapterDistance, 0, 0));
        Make.MeshObj(Make.Obj("top", ch.transform), style.chaptersMatTop);
        Make.MeshObj(Make.Obj("bottom", ch.transform, new Vector3(0, -1, 0)), style.chaptersMatBottom);
        Transform levelsT = Make.Obj("Levels", ch.transform, new Vector3(0, 0.5f, 0)).transform;
        Transform linesT = Make.Obj("Lines", ch.transform, new Vector3(0, 0.45f, 0)).transform;
        SpriteRenderer[] lines = new SpriteRenderer[levels];
        for (int l = 0; l < levels; l++)
        {
            Vector3 pos = new Vector3((l - (levels - 1) / 2f) * 2.5f, 0, (l % 2) * 1.5f);
            GameObject b = Make.SpriteButton("Level " + l, levelsT, pos);
            Make.Add<SpriteRenderer>(Make.Obj("stars", b.transform, new Vector3(0, 0, -0.6f)));
            Make.Add<MenuLevelButton>(b, "levelNumber", l, "chapterNumber", number);
            lines[l] = Make.Add<SpriteRenderer>(Make.Obj("Line " + l, linesT, pos - new Vector3(1.25f, 0, 0)));
        }
        Make.Add<Chapter>(ch, "chapterNumber", number, "lineRenderers", lines);
    }

    // A TextMesh label with its key; AnimatableObject lets the unlock row fade it.
    static LocalizedTextMesh LocalizedLabel(string name, Transform parent, Vector3 pos, string key)
    {
        TextMesh t = Make.TextMesh(name, parent);
        t.transform.localPosition = pos;
        if (parent != null) t.gameObject.AddComponent<AnimatableObject>();
        return Make.Add<LocalizedTextMesh>(t.gameObject, "localizedKey", key);
    }

    static void BuildScenery()
    {
        GameObject hint = Make.Obj("TutorialMenu", null, new Vector3(-2, 1, -1));
        Make.Add<SpriteRenderer>(hint).sprite = Make.Sprite("hand");
        Make.Add<TutorialMenu>(hint, "animation", Make.Anim(hint, "menu_hint", 2f));

        GameObject rateTitle = LocalizedLabel("RateGameTitle", null, new Vector3(0, 3, -1), "RateGame").gameObject;
        Make.Add<RateGameTitle>(rateTitle, "chapters", new[] { 1, 2 }, "animation", Make.Anim(rateTitle, "rate_title", 1.5f));

        Make.Add<LightShaftsController>(Make.Obj("LightShafts"));
        Make.Add<Light>(Make.Obj("Directional Light", null, new Vector3(0, 20, 0))).shadowStrength = 0.25f;

        GameObject mill = Make.Obj("Watermill", null, new Vector3(-9, 0, 3));
        Make.MeshObj(mill);
        Make.Add<Watermill>(mill, "rotationSpeed", new Vector3(0, 0, 30));

        GameObject sheep = Make.Obj("Sheep", null, new Vector3(7, 0.3f, 4));
        Make.MeshObj(sheep);
        Animator animator = Make.Add<Animator>(sheep);
        animator.AddClip("move", new AnimationClip { name = "sheep_walk", length = 1f });
        animator.AddClip("stop", new AnimationClip { name = "sheep_idle", length = 1f });
        Make.Add<SheepBehaviour>(sheep, "canWalk", true);

        GameObject xmas = Make.Obj("ChristmasDecorations");
        Make.MeshObj(Make.Obj("Tree", xmas.transform, new Vector3(4, 0.5f, 3)));
        Make.MeshObj(Make.Obj("Garland", xmas.transform, new Vector3(-4, 0.5f, 3)));
        Make.Add<ChristmasEnvironment>(xmas);

        GameObject snow = Make.Obj("Snow", null, new Vector3(0, 8, 0));
        Make.Add<SnowController>(snow, "snow", Make.Add<ParticleSystem>(snow));

        GameObject water = Make.Obj("Water", null, new Vector3(0, -1.5f, 0));
        Material waterMat = Make.Material("water");
        waterMat.SetVector("WaveSpeed", new Vector4(19, 9, -16, -7));
        waterMat.SetFloat("_WaveScale", 0.1f);
        Make.MeshObj(water, waterMat);
        Make.Add<WaterBasic>(water);
        Make.Add<Displace>(water);

        GameObject land = Make.Obj("Land");
        Material landMat = Make.Material("land");
        Make.Add<MeshFilter>(land);
        Make.Add<MeshRenderer>(land).sharedMaterial = landMat;
        for (int i = 0; i < 3; i++)
        {
            Make.MeshObj(Make.Obj("Rock " + i, land.transform, new Vector3(i * 3 - 3, -2, 8)), landMat);
        }
        Make.Add<MeshOptimizer>(land);

        Make.Add<PrefabSpawner>(Make.Obj("BirdSpawner", null, new Vector3(2, 6, 5)), "prefab", spawnPrefab);
        Make.Add<DeactivateInRelease>(Make.Obj("DebugLabel"));

        GameObject hills = Make.Obj("Hills", null, new Vector3(0, -2, 12));
        Make.MeshObj(hills);
        Make.Add<z_AdditionalVertexStreams>(hills, "m_AdditionalVertexStreamMesh", Make.BlankMesh());
    }

    static string Roman(int n)
    {
        string[] r = { "", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X" };
        return n < r.Length ? r[n] : n.ToString();
    }
}

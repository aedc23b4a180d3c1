// The start: the LevelScene's objects, in the order their Starts need (see scenes.md).
using System.Collections.Generic;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public static class LevelScene
{
    // Built while LevelScene is the scene new objects land in, so no Awake runs before the fields
    // are set (BoardBatching subscribes to its boardManager in Awake).
    public static void Build()
    {
        GameObject gmGo = Make.Obj("GameManager");
        GameManager gm = gmGo.AddComponent<GameManager>();

        GameObject boardGo = Make.Obj("Board");
        BoardManager board = boardGo.AddComponent<BoardManager>();
        board.cellPrefab = Prefabs.Cell;
        board.borderCellPrefab = Prefabs.BorderCell;
        boardGo.AddComponent<BoardBatching>().boardManager = board;
        gm.BoardScript = board;

        GameObject cmGo = Make.Obj("ConnectionManager");
        ConnectionManager cm = cmGo.AddComponent<ConnectionManager>();
        GameObject dustGo = Make.Obj("Dust", cmGo.transform, new Vector3(0, 0.1f, 0));
        ParticleSystem dustPs = dustGo.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule dustMain = dustPs.main;
        dustMain.startColor = new ParticleSystem.MinMaxGradient(new Color(0.6f, 0.5f, 0.35f, 1), new Color(0.6f, 0.5f, 0.35f, 1));
        cm.dust = dustGo.AddComponent<AfterRotateDust>();
        Make.Set(cm.dust, "ps", dustPs);

        GameObject gmmGo = Make.Obj("GameModeManager");
        GameModeManager gmm = gmmGo.AddComponent<GameModeManager>();
        Make.Set(gm, "_gameModeManager", gmm);

        // UI: the game over dialog, then the level's buttons and the commercial break.
        GameObject dialogGo = Make.Obj("GameOverDialog");
        dialogGo.AddComponent<RectTransform>();
        GameOverDialog dialog = dialogGo.AddComponent<GameOverDialog>();
        dialog.gameManager = gm;
        Animator animator = dialogGo.AddComponent<Animator>();
        animator.AddClip("show", new AnimationClip { name = "show", length = 0.5f, events = new[] { new AnimationEvent { time = 0.5f, functionName = "ShowAnimEnd" } } });
        animator.AddClip("hide", new AnimationClip { name = "hide", length = 0.5f });
        GameObject stars = Make.Obj("Stars", dialogGo.transform);
        stars.AddComponent<RectTransform>();
        AudioClipEnum[] starSounds = { AudioClipEnum.FirstStar, AudioClipEnum.SecondStar, AudioClipEnum.ThirdStar };
        for (int i = 0; i < 3; i++)
        {
            GameObject star = Make.Obj("Star" + (i + 1), stars.transform, new Vector3(-100 + 100 * i, 0, 0));
            star.AddComponent<RectTransform>();
            star.AddComponent<Image>().enabled = false;
            star.AddComponent<Star>().StarNumber = starSounds[i];
        }
        Text title = UIText("Title", dialogGo.transform, "");
        Text chapterAndLevel = UIText("ChapterAndLevel", dialogGo.transform, "");
        Make.Set(dialog, "starsBg", stars, "title", title, "chapterAndLevel", chapterAndLevel);
        // The buttons wait for the end of the show animation (ShowAnimEnd) to become interactable.
        Button restart = UIButton("Restart", dialogGo.transform, "Restart");
        Button cont = UIButton("Continue", dialogGo.transform, "Continue");
        Button back = UIButton("Back", dialogGo.transform, "Back");
        restart.onClick.AddListener(() => dialog.OnClickRestart(restart));
        cont.onClick.AddListener(() => dialog.OnClickContinue(cont));
        back.onClick.AddListener(() => dialog.OnClickBackButton(back));
        restart.interactable = cont.interactable = back.interactable = false;
        Make.Set(gm, "gameOverDialog", dialog);
        Make.Set(gmm, "gameOverDialog", dialog);

        GameObject ui = Make.Obj("UI");
        ui.AddComponent<RectTransform>();
        GameUI gameUI = ui.AddComponent<GameUI>();
        GameObject cbGo = Make.Obj("CommercialBreak", ui.transform);
        cbGo.AddComponent<RectTransform>();
        Animation cbAnim = Make.Anim(cbGo, "commercial_break", 1f);
        Text cbText = UIText("Text", cbGo.transform, "CommercialBreak");
        GameObject cbImage = Make.Obj("Image", cbGo.transform);
        cbImage.AddComponent<RectTransform>();
        CommercialBreak cb = cbGo.AddComponent<CommercialBreak>();
        Make.Set(cb, "text", cbText, "images", new[] { cbImage.AddComponent<Image>() });
        Make.Set(dialog, "commercialBreak", cb);

        Button backButton = UIButton("BackButton", ui.transform, "Back");
        backButton.gameObject.AddComponent<CanvasRenderer>();
        backButton.gameObject.AddComponent<BackButton>();
        backButton.onClick.AddListener(gm.OnClickBackButton);
        Button undo = UIButton("Undo", ui.transform, "Undo");
        undo.onClick.AddListener(cm.Undo);
        Button menu = UIButton("Menu", ui.transform, "Back");
        menu.onClick.AddListener(gameUI.OnClickBackToMesh);

        // The mode indicators, signs, tutorial and the mill's sound.
        GameObject stepsGo = Make.Obj("StepsIndicator");
        stepsGo.transform.localPosition = new Vector3(-3, 0, 3);
        GameObject stepsIcon = Make.Obj("Icon", stepsGo.transform);
        stepsIcon.AddComponent<SpriteRenderer>().sprite = Make.Sprite("steps_icon");
        StepsIndicator steps = stepsGo.AddComponent<StepsIndicator>();
        Make.Set(steps, "counter", Make.TextMesh("Counter", stepsIcon.transform, "0"), "animObject", stepsIcon.transform);

        GameObject waterGo = Make.Obj("WaterIndicator");
        waterGo.transform.localPosition = new Vector3(3, 0, 3);
        GameObject waterIcon = Make.Obj("Icon", waterGo.transform);
        waterIcon.AddComponent<SpriteRenderer>().sprite = Make.Sprite("water_icon");
        GameObject bar = Make.Obj("Bar", waterIcon.transform);
        Make.MeshObj(bar);
        WaterIndicator water = waterGo.AddComponent<WaterIndicator>();
        Make.Set(water, "waterIndicator", bar.transform, "animObject", waterIcon.transform);

        GameObject signs = Make.Obj("GameModeSigns");
        signs.transform.localPosition = new Vector3(0, 0, 3.5f);
        GameModeSigns gms = signs.AddComponent<GameModeSigns>();
        Make.Set(gms, "stepsSignPrefab", Prefabs.StepsSign, "waterSignPrefab", Prefabs.WaterSign);

        // Cells 6 and 10 (in list order) are the pieces the player turns first in both levels of
        // chapter 0; the first of them pulses.
        GameObject tutGo = Make.Obj("TutorialManager");
        Animation tutAnim = Make.Anim(tutGo, "hint", 1f);
        ParticleSystem tutPs = Make.Obj("TutorialParticles", tutGo.transform).AddComponent<ParticleSystem>();
        TutorialManager tut = tutGo.AddComponent<TutorialManager>();
        Make.Set(tut, "aqueductIndex", new List<int> { 6, 10 }, "tutorialPs", tutPs, "animation", tutAnim);

        GameObject mill = Make.Obj("WaterMill");
        mill.AddComponent<WaterMillSound>();
    }

    static Text UIText(string name, Transform parent, string key)
    {
        GameObject go = Make.Obj(name, parent);
        go.AddComponent<RectTransform>();
        Text t = go.AddComponent<Text>();
        if (key != "")
        {
            go.AddComponent<LocalizedText>().localizedKey = key;
        }
        return t;
    }

    // A UI button as ButtonUI reads it: RectTransform, Image, Button, child 0 the pressed Image,
    // then its label.
    static Button UIButton(string name, Transform parent, string labelKey)
    {
        GameObject go = Make.Obj(name, parent);
        go.AddComponent<RectTransform>();
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        GameObject pressed = Make.Obj("pressed", go.transform);
        pressed.AddComponent<RectTransform>();
        pressed.AddComponent<Image>().enabled = false;
        UIText("Label", go.transform, labelKey);
        go.AddComponent<ButtonUI>();
        return b;
    }
}

// The scene Unity would load: only the objects the scripts look up, find, tap or bind.
using System;
using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

namespace Host
{
    static class Scene
    {
        // Each scene's origin is its screen's top-left corner (HomeScene at 0,0, its centre at 320,-480).
        public static void Build()
        {
            var cam = Obj(null, "Main Camera", 320, -480, typeof(Camera), typeof(ScreenShotCamera));
            cam.tag = "MainCamera";
            Obj(null, "SubCamera", 320, -480, typeof(SubCameraController)).GetComponent<SubCameraController>().mainCamera = cam;
            Obj(null, "InputManager", 0, 0, typeof(SpriteRenderer), typeof(InputManager), typeof(TutorialController),
                typeof(TimeManager), typeof(DamageDisp), typeof(CaptureScreenShotManager), typeof(BackGroundManager), typeof(CoverManager));

            // outside GameRoot: shown while GameRoot's children are hidden
            var loadingScene = Obj(null, "LoadingScene", 4000, 0);
            var loading = Obj(loadingScene, "LoadingRoot", 0, 0);
            Obj(loading, "ShowDownloadZIP", 320, -600, typeof(Text));
            Obj(loading, "Annotation", 320, -800, typeof(Text));
            for (int i = 1; i <= 8; i++)
                Obj(loading, "load_gageheart" + i, 40 + 70 * i, -480, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Image/UI/load_gageheart");

            var root = Obj(null, "GameRoot", 0, 0);
            var home = Obj(root, "HomeScene", 0, 0);
            var footer = Obj(home, "Footer", 0, -910);
            Obj(footer, "bt_home", 80, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DispHomeButtonChange)).GetComponent<DispHomeButtonChange>().sprites =
                new[] { Resources.Load<Sprite>("Image/UI/bt_home_0"), Resources.Load<Sprite>("Image/UI/bt_home_1") };
            Obj(footer, "bt_shop", 240, 0, typeof(BoxCollider2D));
            Obj(footer, "bt_history", 400, 0, typeof(BoxCollider2D));
            Obj(footer, "bt_share", 560, 0, typeof(BoxCollider2D));
            Obj(home, "TouchProd", 320, -420, typeof(BoxCollider2D));
            Obj(home, "EffectGage", 560, -780, typeof(SpriteRenderer), typeof(BoxCollider2D));
            Chara(home, "BOSS", 480, -380);
            for (int i = 0; i < 15; i++) Chara(home, "Chara_" + i, 40 + 60 * (i / 3), -300 - 80 * (i % 3));
            Obj(home, "ProdCounter", 320, -60, typeof(TextMesh), typeof(ProdCounter));
            Obj(home, "SpeedCounter", 320, -100, typeof(TextMesh), typeof(SpeedCounter));
            var floor = Obj(home, "FloorCounter", 320, -150, typeof(FloorCounter));
            Obj(floor, "100", -30, 0, typeof(SpriteRenderer));
            Obj(floor, "10", 0, 0, typeof(SpriteRenderer));
            Obj(floor, "1", 30, 0, typeof(SpriteRenderer));
            Obj(home, "EnemyHPText", 480, -250, typeof(Text), typeof(EnemyHPText));
            Obj(home, "FriendHPText", 160, -650, typeof(Text), typeof(FriendHPText));
            Obj(Obj(home, "FightBoss", 80, -780, typeof(Image), typeof(Button), typeof(BoxCollider2D), typeof(FightBoss)), "fight_boss_text", 0, 0, typeof(Text));
            Obj(Obj(home, "ButtonSpeedUp", 200, -780, typeof(Button), typeof(BoxCollider2D), typeof(ButtonSpeedUp)), "Text", 0, 0, typeof(Text));
            Obj(home, "BGMSlider", 380, -780, typeof(Slider), typeof(BGMChanger));
            Obj(home, "ButtonNavi", 560, -60, typeof(Button), typeof(ButtonNavi));

            var story = Obj(root, "StoryModeScene", 1000, 0, typeof(StoryController), typeof(StoryManager));
            Obj(story, "bg_stage", 320, -480, typeof(SpriteRenderer));
            Obj(story, "Text", 320, -800, typeof(Text));
            Obj(story, "bg_story_mes", 320, -800, typeof(SpriteRenderer), typeof(BoxCollider2D));
            Obj(story, "bt_skip", 580, -60, typeof(BoxCollider2D));
            Obj(root, "ShopScene", 2000, 0);
            Obj(root, "HistoryScene", 3000, 0);

            // the debug overlays, kept only when is_debug is 1
            var debug = Obj(root, "Debug", 0, 0, typeof(DebugTool));
            Obj(debug, "Console", 20, -20, typeof(Text), typeof(Console));
            Obj(debug, "DebugTime", 20, -200, typeof(DebugTime));

            // last: its Awake hides its children until Init ends; then LoadingScene, whose Start comes after
            // GameRoot's (that reads the cached texts)
            root.AddComponent<GameRoot>();
            loadingScene.AddComponent<LoadingScene>();
        }

        // a battle place: NAME / Anim (Animator, CharaAnim) / Image (SpriteRenderer)
        static void Chara(GameObject parent, string name, float x, float y)
        {
            var anim = Obj(Obj(parent, name, x, y), "Anim", 0, 0, typeof(Animator));
            // the controller: entry and attacks go back to walk when their clip ends
            var t = anim.GetComponent<Animator>().transitions;
            t["Base.battle_mychara_entry"] = t["Base.battle_boss_attack_1"] = "Base.battle_mychara_walk";
            for (int i = 0; i < 15; i++) t["Base.battle_mychara_attack_" + i] = "Base.battle_mychara_walk";
            Obj(anim, "Image", 0, 0, typeof(SpriteRenderer));
            anim.AddComponent<CharaAnim>();
        }

        // NAME under parent at local x,y, with the components added in order
        static GameObject Obj(GameObject parent, string name, float x, float y, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, 0);
            foreach (var c in components) go.AddComponent(c);
            return go;
        }
    }
}

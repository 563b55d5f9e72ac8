// Stand-in for the player's scene files: the build list, and the first scene's objects as its scene file holds them
// (only what IntroSceneController reads). The other scenes are not built here.
using UnityEngine;

public static class Scenes
{
    public static readonly string[] BuildList = { "intro", "loading", "waitingRoom", "patient_1_proto", "patient_2_proto tongue", "patient_3", "freeMemory" };

    public static void Install()
    {
        EngineHost.BuildList.Clear();
        EngineHost.BuildList.AddRange(BuildList);
        EngineHost.SceneBuilder = Build;
    }

    public static void Build(string scene)
    {
        if (scene == "intro") BuildIntro();
    }

    /// The intro: a camera, the logo, the intro animation (two seconds of blank frames), and its music.
    public static IntroSceneController BuildIntro()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.transform.position = new Vector3(0, 0, -10);

        var logo = new GameObject("RentazaLogo");
        logo.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(512, 256), new Rect(0, 0, 512, 256), new Vector2(0.5f, 0.5f));

        var animation = new GameObject("IntroAnimation").AddComponent<AfterEffectAnimation>();
        animation.composition = new AECompositionTemplate { totalFrames = 48, frameDuration = 1f / 24f };

        var controllerObject = new GameObject("IntroSceneController");
        var music = controllerObject.AddComponent<AudioSource>();
        music.playOnAwake = false;
        music.clip = AudioClip.Create("intro_music", 44100 * 4, 1, 44100, false);

        var controller = controllerObject.AddComponent<IntroSceneController>();
        controller.afterEffectAnimation = animation;
        controller.audioSource = music;
        controller.rentazaLogo = logo;
        return controller;
    }
}

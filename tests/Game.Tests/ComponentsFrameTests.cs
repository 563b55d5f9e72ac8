/*
 * Tests for components that react to the frames of an AfterEffectAnimation, for components that
 * step through their own frame, sprite or texture lists, and for a hinge that sounds when its
 * rigid body swings. Each test creates its objects inside EngineHost.Build. It then advances
 * simulated time with EngineHost.Run, or one frame with EngineHost.Step, and checks the results.
 * Sound is checked through the lines in EngineHost.Printed, which Count searches by fragment. The
 * counts build up over a test, so later assertions include earlier plays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// Components driven by the frames of an After Effects animation or by their own frame lists.
public class ComponentsFrameTests : EngineTest
{
    /// <summary>
    /// A 0.1 s mono clip: 4410 samples at 44100 Hz, not streamed. It is internal so other test
    /// classes in the assembly can reuse it.
    /// </summary>
    internal static AudioClip Clip(string name) { return AudioClip.Create(name, 4410, 1, 44100, false); }

    /// <summary>
    /// Adds an AfterEffectAnimation with a bare composition of the given frame count at 0.1 s per
    /// frame, so Anim(go, 5) lasts 0.5 s.
    /// </summary>
    static AfterEffectAnimation Anim(GameObject go, int frames)
    {
        var anim = go.AddComponent<AfterEffectAnimation>();
        anim.composition = new AECompositionTemplate { totalFrames = frames, frameDuration = 0.1f };
        return anim;
    }

    /// <summary>
    /// Counts the printed lines that contain the fragment. A short fragment such as "play ding"
    /// also matches "play ding (one-shot)", so it counts plays of either kind.
    /// </summary>
    static int Count(string fragment) { return EngineHost.Printed.Count(l => l.Contains(fragment)); }

    [Fact]
    public void SoundAndOrderHooksFireOnTheirFrames()
    {
        // These locals are assigned inside the Build callback and read once it has returned.
        PlaySoundOnFrame sound = null; ChangeRenderOrderOnFrame order = null; SpriteRenderer body = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("anim");
            Anim(go, 5);
            sound = go.AddComponent<PlaySoundOnFrame>();
            sound.frames = new List<int> { 2, 4 };
            sound.sound = new List<AudioClip> { Clip("ding") };
            body = new GameObject("body").AddComponent<SpriteRenderer>();
            body.transform.SetParent(go.transform);
            body.sortingOrder = 1;
            order = go.AddComponent<ChangeRenderOrderOnFrame>();
            order.frames = new List<int> { 3 };
            order.targetName = "body";
            order.sortingOrderShift = 5;
        });
        // anim is never assigned in this test; PlaySoundOnFrame has picked up the animation on its
        // own object by the time Build returns.
        sound.anim.Play(false);
        // 0.25 s reaches frames 1 to 3. Frame 2 plays ding once, and frame 3 shifts the child
        // named "body" from order 1 to 1 + 5 = 6. Frame 4 is not reached yet.
        EngineHost.Run(0.25f);
        Assert.Equal(1, Count("play ding (one-shot)"));
        Assert.Equal(6, body.sortingOrder);
        // With sound effects off, the next 0.3 s passes frame 4 without a second play, so the
        // count stays at 1.
        UserSettings.sfxEnabled = false;
        EngineHost.Run(0.3f);
        Assert.Equal(1, Count("play ding"));
    }

    [Fact]
    public void SoundsOnFramesPlayEveryEntryListingTheFrameOnEveryAttachedAnimation()
    {
        PlaySoundsOnFrames sounds = null, shared = null; AfterEffectAnimation other = null;
        EngineHost.Build(() =>
        {
            var go = new GameObject("anim");
            // Three frames, so the 0.35 s run below covers frames 1, 2 and 3.
            Anim(go, 3);
            sounds = go.AddComponent<PlaySoundsOnFrames>();
            // Each entry is matched on its own: a lists frame 2, and b lists frames 2 and 3. Frame
            // 2 therefore plays both a and b, and frame 3 plays b again.
            sounds.soundFrameList = new List<SoundFrame>
            {
                new SoundFrame { frames = new List<int> { 2 }, sound = new List<AudioClip> { Clip("a") } },
                new SoundFrame { frames = new List<int> { 2, 3 }, sound = new List<AudioClip> { Clip("b") } },
            };
            other = Anim(new GameObject("other"), 2);
            shared = new GameObject("shared").AddComponent<PlaySoundsOnFrames>();
            // With this flag one component serves several animations, which are attached
            // afterwards through SetNewAnimation; its own object has no animation.
            shared.ControllingMultipleAEAnimations = true;
            shared.soundFrameList = new List<SoundFrame> { new SoundFrame { frames = new List<int> { 1 }, sound = new List<AudioClip> { Clip("c") } } };
        });
        shared.SetNewAnimation(sounds.anim);
        shared.SetNewAnimation(other);
        sounds.anim.Play(false);
        other.Play(false);
        EngineHost.Run(0.35f);
        Assert.Equal(1, Count("play a (one-shot)"));
        Assert.Equal(2, Count("play b (one-shot)"));
        // c sits on frame 1 of both attached animations, so it plays once per animation, 2 in all.
        // The leading "shared" in the line shows it played through the shared object.
        Assert.Equal(2, Count("shared play c (one-shot)"));
    }

    [Fact]
    public void SfxAndVoiceAtFramePlayOncePerEnableWhileVoiceOverIsOn()
    {
        PlaySFXAtFrame sfx = null; PlayVOAtFrame vo = null;
        EngineHost.Build(() =>
        {
            // The surroundings these players are run in: an audio manager with AudioLib, a
            // "Voiceovers2" child with its own source, a main camera, and a disabled
            // ExaminationController with its text.
            var audio = new GameObject("audio");
            audio.AddComponent<DoctorAudioManager>();
            audio.AddComponent<AudioLib>();
            var vo2 = new GameObject("Voiceovers2");
            vo2.AddComponent<AudioSource>();
            vo2.transform.SetParent(audio.transform);
            new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();
            var exam = new GameObject("exam").AddComponent<ExaminationController>();
            exam.wordWithBlanks = new GameObject("word").AddComponent<TMPro.TextMeshPro>();
            exam.enabled = false;
            var go = new GameObject("anim");
            Anim(go, 4);
            sfx = go.AddComponent<PlaySFXAtFrame>();
            // pop is a plain effect on frame 2. story, on frame 3, is marked as extended
            // storytelling voice-over.
            sfx.sfxToPlay = new[] { new FrameSFXInfo { frameNr = 2, audioClip = Clip("pop") },
                                    new FrameSFXInfo { frameNr = 3, audioClip = Clip("story"), isExtendedStorytellingVO = true } };
            vo = go.AddComponent<PlayVOAtFrame>();
            vo.sfxToPlay = new[] { new FrameSFXInfo { frameNr = 3, audioClip = Clip("hello") } };
        });
        // With extended storytelling off, story must stay silent while pop and hello still play.
        UserSettings.extendedStoryTellingVoiceOverEnabled = false;
        sfx.afterEffectAnimation.Play(true);
        // 0.8 s is twice the 0.4 s that the four frames take, yet pop and hello are each counted
        // once. Each plays only once until its component is enabled again.
        EngineHost.Run(0.8f);
        // The line's leading name shows the route: pop goes through the "audio" object and hello
        // through "Voiceovers2".
        Assert.Equal(1, Count("audio play pop (one-shot)"));
        Assert.Equal(1, Count("Voiceovers2 play hello (one-shot)"));
        Assert.Equal(0, Count("play story"));

        // Turning the object off and on re-arms the once-per-enable play of both components on it.
        sfx.gameObject.SetActive(false);
        sfx.gameObject.SetActive(true);
        // With voice-over off, neither pop nor hello plays, and the count for pop stays 1. That
        // round uses nothing up, so the next round with voice-over on plays both, bringing each
        // count to 2.
        UserSettings.voiceOverEnabled = false;
        sfx.afterEffectAnimation.Play(false);
        EngineHost.Run(0.5f);
        Assert.Equal(1, Count("play pop"));
        UserSettings.voiceOverEnabled = true;
        sfx.afterEffectAnimation.Play(false);
        EngineHost.Run(0.5f);
        Assert.Equal(2, Count("play pop"));
        Assert.Equal(2, Count("play hello"));
    }

    [Fact]
    public void SpriteFootageLoadsScalesBlendsAndHidesAtZeroAlpha()
    {
        // A 200x50 texture registered under the path the animation asks for: imagesFolder "anims/"
        // followed by the layer's sourceNoExt "hero".
        var texture = new Texture2D(200, 50) { name = "hero" };
        EngineHost.RegisterResource("anims/hero", Sprite.Create(texture, new Rect(0, 0, 200, 50), new Vector2(0.5f, 0.5f)));
        // Frame 1 keeps the default opacity and frame 2 has opacity 0. ADD blending is expected to
        // select the additive particle shader.
        var layer = new AELayerTemplate { name = "hero", sourceNoExt = "hero", width = 400, height = 300, blending = AELayerBlendingType.ADD };
        layer.frames.Add(new AEFrameTemplate { index = 1 });
        layer.frames.Add(new AEFrameTemplate { index = 2, opacity = 0f });
        AfterEffectAnimation anim = null;
        EngineHost.Build(() =>
        {
            anim = Anim(new GameObject("anim"), 2);
            anim.imagesFolder = "anims/";
            anim.composition.layers.Add(layer);
        });
        // After GoToAndStop(1) the layer's footage exists as a child and shows frame 1.
        anim.GoToAndStop(1);
        var footage = anim.GetComponentInChildren<AESpriteFootage>();
        var renderer = footage.plane.GetComponent<SpriteRenderer>();
        Assert.Equal("hero", renderer.sprite.name);
        Assert.Equal("Particles/Additive", renderer.material.shader.name);
        // The scale is the layer size divided by the sprite's world size. The 200x50 sprite is 2 x
        // 0.5 units at Sprite.Create's default 100 pixels per unit, so 400 / 2 = 200 and 300 / 0.5
        // = 600.
        Assert.Equal(new Vector3(200, 600, 1), footage.plane.localScale);
        Assert.True(renderer.enabled);
        // Frame 2's opacity 0 sets the colour's alpha to 0 and disables the renderer.
        anim.GoToAndStop(2);
        Assert.False(renderer.enabled);
        Assert.Equal(0f, footage.color.a);
    }

    /// <summary>
    /// Returns the index of the first active object in the list, or -1 when none is active.
    /// </summary>
    static int Shown(IList<GameObject> frames) { return frames.ToList().FindIndex(f => f.activeSelf); }

    [Fact]
    public void FrameAnimatorsStepThroughTheirFrames()
    {
        GOAnim go = null; USpriteAnim sprite = null; ObjectFrameAnimator objects = null; TextureSwapFromBonePosition swap = null;
        var sprites = new[] { Sprite.Create(new Texture2D(1, 1) { name = "s0" }, new Rect(0, 0, 1, 1), Vector2.zero), Sprite.Create(new Texture2D(1, 1) { name = "s1" }, new Rect(0, 0, 1, 1), Vector2.zero) };
        var textures = new List<Texture> { new Texture2D(1, 1) { name = "t0" }, new Texture2D(1, 1) { name = "t1" } };
        EngineHost.Build(() =>
        {
            go = new GameObject("go").AddComponent<GOAnim>();
            // Ping-pong over three frame objects runs 0, 1, 2 and back down, instead of wrapping
            // from 2 to 0.
            go.pingpong = true;
            go.sprites = new[] { new GameObject("f0"), new GameObject("f1"), new GameObject("f2") };
            sprite = new GameObject("sprite").AddComponent<USpriteAnim>();
            sprite.gameObject.AddComponent<SpriteRenderer>();
            sprite.sprites = sprites;
            objects = new GameObject("objects").AddComponent<ObjectFrameAnimator>();
            objects.frames = new List<GameObject> { new GameObject("o0"), new GameObject("o1") };
            objects.timePerFrame = 0.1f;
            swap = new GameObject("swap").AddComponent<TextureSwapFromBonePosition>();
            swap.rendererToChange = swap.gameObject.AddComponent<MeshRenderer>();
            swap.rendererToChange.material = new Material(Shader.Find("Unlit"));
            swap.bone = new GameObject("bone").transform;
            swap.textures = textures;
        });
        var seen = new List<int>(); var names = new List<string>();
        // Each pass steps one frame, records the shown frame and sprite name, then runs 0.1 s, so
        // the five samples are 0.1 s apart.
        for (int i = 0; i < 5; i++) { EngineHost.Step(); seen.Add(Shown(go.sprites)); names.Add(sprite.GetComponent<SpriteRenderer>().sprite.name); EngineHost.Run(0.1f); }
        Assert.Equal(new[] { 0, 1, 2, 1, 0 }, seen);
        Assert.Equal(new[] { "s0", "s1", "s0", "s1", "s0" }, names);
        // Nothing is shown before TurnOn. TurnOn shows index 1 at once, and 0.12 s later, past
        // timePerFrame 0.1, it has moved on to index 0 of the two frames.
        Assert.Equal(-1, Shown(objects.frames));
        objects.TurnOn();
        Assert.Equal(1, Shown(objects.frames));
        EngineHost.Run(0.12f);
        Assert.Equal(0, Shown(objects.frames));
        // After TurnOff every frame object ends inactive.
        objects.TurnOff();
        EngineHost.Run(0.5f);
        Assert.Equal(-1, Shown(objects.frames));

        // The bone's local z picks the texture: 1.9 selects t1 and -3 selects t0, each applied on
        // the next frame.
        swap.bone.localPosition = new Vector3(0, 0, 1.9f);
        EngineHost.Step();
        Assert.Equal("t1", swap.rendererToChange.material.mainTexture.name);
        swap.bone.localPosition = new Vector3(0, 0, -3f);
        EngineHost.Step();
        Assert.Equal("t0", swap.rendererToChange.material.mainTexture.name);
    }

    [Fact]
    public void HingeSoundsOncePerSwingPastItsSpeed()
    {
        HingeJointAudio hinge = null;
        EngineHost.Build(() =>
        {
            hinge = new GameObject("hinge").AddComponent<HingeJointAudio>();
            hinge.gameObject.AddComponent<Rigidbody>();
            hinge.hingeSound = new List<AudioClip> { Clip("creak") };
        });
        var body = hinge.GetComponent<Rigidbody>();
        // A spin of 7 around z, held for 0.5 s, creaks once rather than every frame, at volume
        // 0.55.
        body.angularVelocity = new Vector3(0, 0, 7);
        EngineHost.Run(0.5f);
        Assert.Equal(1, Count("creak"));
        Assert.Equal(0.55f, hinge.audioSource.volume, 3);
        // Dropping to zero for one frame ends the swing. The next spin of 4 then creaks again, so
        // 4 is already fast enough to count.
        body.angularVelocity = Vector3.zero;
        EngineHost.Step();
        body.angularVelocity = new Vector3(0, 0, 4);
        EngineHost.Step();
        Assert.Equal(2, Count("creak"));
    }
}

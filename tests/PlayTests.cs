/*
 * Each test runs inside one stage of the shared in-process scene. StartStage opens the stage and
 * lets one frame run. Spawn clones one of the scene's insect templates into the mosquito
 * container. The test then acts on the insect or monkey directly, through Slap, Bite or a
 * simulated tap, and steps frames before checking states. StopStage ends the stage and runs a
 * frame, so the next test starts a stage again on the same scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The insect and monkey rules that playing a stage rests on, in a stage running in-process.</summary>
public class PlayTests
{
    static SceneReferences StartStage(int stage)
    {
        SceneReferences scene = Scene.Get();
        scene.Settings.hasSeenMosquito[0] = true;
        scene.PrepareAndStartStage(0, stage, true);
        // One frame lets the objects of the newly started stage run their start-up before the test
        // acts on them.
        Player.Step();
        return scene;
    }

    static T Spawn<T>(SceneReferences scene, MosquitoType type, float x, float y) where T : InsectBase
    {
        // Instantiate returns the engine's Object, so the copy of the template's GameObject is
        // cast back before its insect component is fetched.
        T insect = ((GameObject)Object.Instantiate(scene.Mosquitos[(int)type].gameObject)).GetComponent<T>();
        insect.transform.parent = scene.MosquitoContainer.transform;
        insect.InitFlyBehaviourProvider();
        insect.gameObject.active = true;
        Player.Step();
        // The position is set after the start-up frame, so the insect holds exactly these
        // coordinates when the test slaps it, whatever that frame did.
        insect.Sprite.position = new Vector2(x, y);
        return insect;
    }

    static int Babies(SceneReferences scene)
    {
        // Counts only direct children of the container that carry a BabyMosquito component;
        // enumerating a Transform yields its children.
        return scene.MosquitoContainer.transform.Cast<Transform>().Count(t => t.GetComponent<BabyMosquito>() != null);
    }

    static void StopStage(SceneReferences scene)
    {
        scene.StopStage();
        Player.Step();
    }

    [Fact]
    public void AnArmoredMosquitoTakesTwoSlaps()
    {
        SceneReferences scene = StartStage(0);
        ArmoredMosquito armored = Spawn<ArmoredMosquito>(scene, MosquitoType.Armored, 0, 200);
        armored.Slap();
        Assert.True(armored.Disarmed);
        Assert.NotEqual(InsectState.Splat, armored.State);
        armored.Slap();
        Assert.Equal(InsectState.Splat, armored.State);
        StopStage(scene);
    }

    [Fact]
    public void AnExploderSplatsTheInsectsWithinItsRadiusOnly()
    {
        SceneReferences scene = StartStage(0);
        InsectBase far = Spawn<BasicMosquito>(scene, MosquitoType.Basic, 0, 450);
        InsectBase near = Spawn<BasicMosquito>(scene, MosquitoType.Basic, 250, 0);
        ExploderMosquito exploder = Spawn<ExploderMosquito>(scene, MosquitoType.Exploder, 0, 0);
        // Each Spawn steps a frame in which the insects already spawned could move, so both
        // positions are set again once all three exist.
        near.Sprite.position = new Vector2(250, 0);
        far.Sprite.position = new Vector2(0, 450);
        exploder.Slap();
        // The splats are checked only after half a second of frames. The near insect at 250 units
        // is splatted and the far one at 450 is not, which puts the exploder's reach somewhere
        // between the two.
        Scene.Run(0.5f);
        Assert.Equal(InsectState.Splat, exploder.State);
        Assert.Equal(InsectState.Splat, near.State);
        Assert.NotEqual(InsectState.Splat, far.State);
        StopStage(scene);
    }

    [Fact]
    public void APregnantMosquitoReleasesItsBabiesWhenSwatted()
    {
        SceneReferences scene = StartStage(0);
        PregnantMosquito pregnant = Spawn<PregnantMosquito>(scene, MosquitoType.Pregnant, 0, 0);
        // Counting before the slap keeps babies already in the container out of the expected
        // three.
        int before = Babies(scene);
        pregnant.Slap();
        Assert.Equal(before + 3, Babies(scene));
        StopStage(scene);
    }

    [Fact]
    public void SwattingAFriendLowersTheFriendlyBarAndSplatsItsIcon()
    {
        SceneReferences scene = StartStage(1);
        Butterfly butterfly = Spawn<Butterfly>(scene, MosquitoType.ButterFly, 0, 0);
        butterfly.Slap();
        // One swatted friend in stage 1 leaves the bar at 2. The icon at index 2 is splatted while
        // the one at index 1 still flies.
        Assert.Equal(2, scene.FriendlyBar.Value);
        Assert.Equal(InsectState.Splat, scene.FriendlyBar.Friendlies[2].State);
        Assert.Equal(InsectState.Flying, scene.FriendlyBar.Friendlies[1].State);
        StopStage(scene);
    }

    [Fact]
    public void ABittenMonkeyBelowTheSwatHealthSwats()
    {
        SceneReferences scene = StartStage(0);
        Monkey monkey = scene.getMonkey();
        monkey.Bite();
        bool swatted = false;
        // The loop runs up to 13 seconds of frames and stops at the first frame in Swat. Health is
        // pinned at 45 before every step, so nothing that happens over time can lift it.
        for (int i = 0; i < 13 / Player.FrameTime && !swatted; i++)
        {
            monkey.Health = 45;
            Player.Step();
            swatted = monkey.State == MonkeyState.Swat;
        }
        Assert.True(swatted);
        StopStage(scene);
    }

    [Fact]
    public void TappingTheMonkeyMovesItToTheNextMood()
    {
        SceneReferences scene = StartStage(0);
        Monkey monkey = scene.getMonkey();
        monkey.GetComponent<OTAnimatingSprite>().Stop();
        MonkeyState before = monkey.State;
        // The tap lands 250 world units below the monkey's origin, turned into screen coordinates.
        // The mood is checked without stepping a frame, so the tap must change the state at once.
        Vector3 point = Camera.main.WorldToScreenPoint(monkey.transform.position + new Vector3(0, -250, 0));
        FingerGestures.Tap(new Vector2(point.x, point.y));
        Assert.Equal(before.Next(), monkey.State);
        StopStage(scene);
    }
}

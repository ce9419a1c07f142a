/*
 * Exercises several small components: the button tap sound and squash, the two-image toggle, the
 * bounce and the camera-facing label, fall sounds on props, the vending machine's enter event, the
 * ads SDK scene hooks and the xRandom generator. Trigger fires one type of an object's
 * EventTrigger callbacks directly, with no real pointer. sfx reads the shared effects source,
 * whose clip, volume and pitch show what last played.
 */
using System.Linq;
using TapjoyUnity.Internal;
using TapjoyUnity.Internal.UnityCompat;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class WidgetTests : GameTest
{
    static AudioSource sfx { get { return SoundManager.Instance.sfxSource; } }

    static void Trigger(GameObject go, EventTriggerType type)
    {
        // The matching entries are copied with ToList, so a callback that edits the trigger list
        // cannot break the loop.
        foreach (EventTrigger.Entry e in go.GetComponent<EventTrigger>().triggers.Where(e => e.eventID == type).ToList())
            e.callback.Invoke(new PointerEventData(EventSystem.current));
    }

    [Fact]
    public void PressingAButtonPlaysTheTapAndSquashesIt()
    {
        GameObject play = Find("ButtonPlay");
        Trigger(play, EventTriggerType.PointerDown);
        Assert.Same(SoundManager.Instance.sfx_tapButton, sfx.clip);
        Frames(6);
        // Six frames into the squash the scale is partway up, and pointer up snaps it back to one.
        Assert.InRange(play.transform.localScale.x, 1.05f, 1.12f);
        Trigger(play, EventTriggerType.PointerUp);
        Assert.Equal(Vector3.one, play.transform.localScale);
    }

    [Fact]
    public void TheSquashGrowsOverAFifthOfASecondOfUnscaledTimeAndDisablingRestoresIt()
    {
        GameObject play = Find("ButtonPlay");
        // With the time scale at 0 the squash still grows to about 1.1 within 15 frames, evenly on
        // x and y, so it runs on unscaled time.
        Time.timeScale = 0f;
        play.GetComponent<ButtonSquash>().Squash();
        Frames(15);
        Assert.InRange(play.transform.localScale.x, 1.09f, 1.12f);
        Assert.Equal(play.transform.localScale.x, play.transform.localScale.y);

        play.GetComponent<ButtonSquash>().UnSquash();
        play.GetComponent<ButtonSquash>().Squash();
        Frames(3);
        // Disabling the object in the middle of a squash restores scale one.
        play.SetActive(false);
        Assert.Equal(Vector3.one, play.transform.localScale);
    }

    [Fact]
    public void AToggleShowsExactlyOneImage()
    {
        var go = new GameObject("toggle");
        UIToggle toggle = go.AddComponent<UIToggle>();
        toggle.ImageOn = new GameObject("on");
        toggle.ImageOff = new GameObject("off");
        toggle.isOn = true;
        Frames(1);
        Assert.True(toggle.ImageOn.activeSelf && !toggle.ImageOff.activeSelf);
        // isOn is applied after one frame, while SetOn switches the images at once.
        toggle.SetOn(false);
        Assert.True(!toggle.ImageOn.activeSelf && toggle.ImageOff.activeSelf);
    }

    [Fact]
    public void BounceScalesAboutItsStartScale()
    {
        var go = new GameObject("bouncer");
        go.transform.localScale = new Vector3(2f, 2f, 2f);
        go.AddComponent<Bounce>();
        Frames(10);
        // Bounce moves each axis by up to 0.1 around the starting scale, at angular speed 5 from
        // Time.time: x and z follow a sine and y a cosine.
        float w = Time.time * 5f;
        Vector3 expected = new Vector3(2f + 0.1f * Mathf.Sin(w), 2f + 0.1f * Mathf.Cos(w), 2f + 0.1f * Mathf.Sin(w));
        Assert.True((go.transform.localScale - expected).magnitude < 1e-4f);
    }

    [Fact]
    public void TheLabelFacesTheCameraInFrontOfItsParent()
    {
        Transform camera = game.mainCamera.transform;
        camera.rotation = Quaternion.Euler(20f, 30f, 0f);
        Transform label = Find("PlayerLabel").transform;
        label.parent.position = new Vector3(1f, 2f, 3f);
        Frames(1);
        // The label's forward is the camera's backward direction and its up is the camera's up,
        // and it sits half a unit along minus z from its parent.
        Assert.True((label.forward - camera.rotation * Vector3.back).magnitude < 1e-4f);
        Assert.True((label.up - camera.rotation * Vector3.up).magnitude < 1e-4f);
        Assert.True((label.position - new Vector3(1f, 2f, 2.5f)).magnitude < 1e-4f);
    }

    [Theory]
    [InlineData("BoardStandalone", 2f, null)]
    [InlineData("BoardStandalone", 4f, 0.5f)]
    [InlineData("BoardStandalone", 8f, 1f)]
    [InlineData("BoardStandalone", 40f, 1f)]
    [InlineData("CharacterStandalone", 2f, null)]
    [InlineData("CharacterStandalone", 10f, 0.5f)]
    [InlineData("CharacterStandalone", 20f, 1f)]
    public void AFallSoundsOverAHundredWithItsVolume(string prop, float impulse, float? volume)
    {
        // The clip is cleared first, so a null clip afterwards proves that no sound played.
        sfx.clip = null;
        Find(prop).SendMessage("OnCollisionEnter", new Collision { impulse = new Vector3(0f, impulse, 0f) });
        AudioClip fall = prop == "BoardStandalone" ? SoundManager.Instance.sfx_boardFall_contact : SoundManager.Instance.sfx_humanFall_contact;
        // An impulse of 2 plays nothing. Above that the volume rises with the impulse and is
        // capped at 1: it reaches 0.5 at 4 for the board and at 10 for the character. The pitch
        // varies by up to 5 per cent.
        Assert.Equal(volume.HasValue ? fall : null, sfx.clip);
        if (volume.HasValue)
        {
            Assert.Equal(volume.Value, sfx.volume, 4);
            Assert.InRange(sfx.pitch, 0.95f, 1.05f);
        }
    }

    [Fact]
    public void TheVendingMachinePassesTheEnterEventToTheVendingScreen()
    {
        game.gameUI.ChangeState(gameState.Vending);
        AudioSource loop = Get<UIVending>().vendingSfxLoop;
        // The loop starts between frame 55 and frame 65, when the machine's enter event reaches
        // the screen.
        Frames(55);
        Assert.False(loop.isPlaying);
        Frames(10);
        Assert.True(loop.isPlaying);
    }

    [Fact]
    public void TheAdsSdkSceneHooksAreInstalledOncePerProcess()
    {
        // StartGame runs again in the same process, yet the log holds each hook message only once
        // and no Android binding line.
        string log = MainMenuTests.Output(StartGame);
        Assert.Single(log.Split('\n'), l => l.StartsWith("Tapjoy scene loaded 'Main'"));
        Assert.Single(log.Split('\n'), l => l.StartsWith("Tapjoy active scene changed from '' (index -1, path '', invalid) to 'Main'"));
        Assert.DoesNotContain("ApiBindingAndroid installed", log);

        // The SDK's scene helpers report the single loaded Main scene, and its path matches
        // Unity's own active scene.
        Assert.Equal(1, UnityDependency.sceneCount());
        Assert.Equal("Main", UnityDependency.GetActiveScene().name);
        Assert.True(UnityDependency.GetSceneAt(0).isValid);
        Assert.Equal(UnityEngine.SceneManagement.SceneManager.GetActiveScene().path, UnityDependency.GetSceneAt(0).path);
    }

    [Fact]
    public void XRandomRepeatsItsSequenceFromTheLow15BitsOfTheSeed()
    {
        var random = new xRandom();
        // A new generator produces a fixed sequence.
        Assert.Equal(new[] { 346, 130, 10982, 1090, 11656 }, Enumerable.Range(0, 5).Select(i => random.getRandomInt()));
        // Adding 3 × 32768 changes only the bits above the low 15, so the seed acts as 12345.
        random.setSeed(12345 + 3 * 32768);
        Assert.Equal(new[] { 15301, 24996, 10921 }, Enumerable.Range(0, 3).Select(i => random.getRandomInt()));
        // Even with a negative seed, every value stays within 0 to 32767.
        random.setSeed(-1);
        Assert.All(Enumerable.Range(0, 10000).Select(i => random.getRandomInt()), v => Assert.InRange(v, 0, 32767));
    }
}

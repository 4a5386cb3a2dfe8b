// One test a job of shared/jobs.md, each played through the levels that example/ lays out and
// the commands that its host takes.
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through a scripted host. Each test starts the game on the title screen, clicks
/// into the level and sends commands such as click, hold, key and wait, then checks the log text
/// the host returns, the scene objects and the GUI listing from look. The helpers find the player
/// and sheep, count scene objects by name and turn a world position into a pixel to click. Tests
/// move objects by setting their transforms, and some step Engine frames by hand. Parallel test
/// runs are off for the assembly because every test drives the same static Host and Engine.
/// </summary>
public class GameTests
{
    static GameObject Player => GameObject.Find("Player");
    /// <summary>
    /// Splits the Sheep-tagged objects by SheepControl.wolf, so Sheep(false) gives plain sheep and
    /// Sheep(true) wolves, in the order FindGameObjectsWithTag returns them.
    /// </summary>
    static GameObject[] Sheep(bool wolf) =>
        GameObject.FindGameObjectsWithTag("Sheep").Where(s => s.GetComponent<SheepControl>().wolf == wolf).ToArray();
    /// <summary>
    /// Names must match exactly, so spawned copies are counted under their "(Clone)" names.
    /// </summary>
    static int Count(string name) => Engine.Scene.Count(g => g.name == name);

    /// <summary>
    /// The point 600,566 on the title screen loads level index 1, as the first test checks, and the
    /// one-second wait lets the level run before a test reads it.
    /// </summary>
    static void Level3()
    {
        Host.Start();
        Host.Do("click 600 566");
        Host.Do("wait 1");
    }

    static string Click(GameObject go)
    {
        var (x, y) = Host.Pixel(go.transform.position);
        return Host.Do($"click {x} {y}");
    }

    /// <summary>
    /// Keeps the y of place and offsets only x and z; Near(sheep, p, 2, 0) puts the sheep 2 units
    /// along x from p.
    /// </summary>
    static void Near(GameObject go, Vector3 place, float x, float z) => go.transform.position = place + new Vector3(x, 0, z);

    [Fact]
    public void TitleMenuPlaysLevel3OrQuits()
    {
        Host.Start();
        Assert.Contains("gui label TitleScreen [0,0 1280x720]", Host.Do("look"));
        Host.Do("click 600 566");
        Assert.Equal(1, Application.loadedLevel);
        Assert.NotNull(Player);

        Host.Start();
        Assert.Contains("Application quits", Host.Do("click 600 590"));
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void HoldingTheMouseTurnsAndPushesThePlayerAndTheCameraFollows()
    {
        Level3();
        var player = Player.transform;
        var camera = Camera.main.transform;
        Host.Do("hold 640 640 100");
        Assert.True(player.position.z < -9, player.position.ToString());
        Assert.True((player.rotation * new Vector3(1, 0, 0)).z < -0.9f);
        // The camera's z must lie between the player's z and -7, so it trails the player.
        Assert.InRange(camera.position.z, player.position.z, -7);
    }

    [Fact]
    public void ClickingASheepOrWolfNearThePlayerStrikesIt()
    {
        Level3();
        var sheep = Sheep(false)[0];
        Near(sheep, Player.transform.position, 6, 0);
        // At 6 units the click is out of reach, so there is no HitSheep line and the object still
        // exists; a destroyed Unity object converts to false.
        Assert.DoesNotContain("HitSheep", Click(sheep));
        Assert.True(sheep);

        Near(sheep, Player.transform.position, 2, 0);
        Assert.Contains("Player plays HitSheep", Click(sheep));
        Assert.False(sheep);
        Assert.Equal(1, Count("HitWolfEffect(Clone)"));

        // A click in a frame that runs no physics step still strikes at the next step.
        sheep = Sheep(false)[0];
        Near(sheep, Player.transform.position, -2, 0);
        var (x, y) = Host.Pixel(sheep.transform.position);
        // Engine.Mouse counts y from the bottom of the screen, so the pixel row is flipped.
        Engine.Mouse = new Vector3(x, Screen.height - y, 0);
        Engine.MouseHeld = true;
        // The press lands in a frame with no physics step, and the release comes in the next full
        // frame, yet the strike must still happen.
        Engine.Frame(0);
        Engine.MouseHeld = false;
        Engine.Frame();
        Assert.False(sheep);

        var wolf = Sheep(true)[0];
        Near(wolf, Player.transform.position, 0, 2);
        var log = Click(wolf);
        Assert.Contains("Player plays HitWolf", log);
        Assert.Contains("Music plays HappyMusik", log);
        Host.Do("wait 240");
        Assert.Empty(Sheep(true));
        Assert.Contains("Music plays SnedigMusik", Host.Do("wait 20"));
        // After the wolf is struck, none are left by 240 seconds, and 20 seconds later exactly one
        // wolf is back within 2 units of the origin.
        Assert.True(Sheep(true).Single().transform.position.magnitude < 2);
    }

    [Fact]
    public void EscapeGoesBackToTheMenu()
    {
        Level3();
        Host.Do("key escape");
        Assert.Equal(0, Application.loadedLevel);
        Assert.NotNull(GameObject.Find("Menu"));

        // A release in a frame that runs no physics step is not lost either.
        Level3();
        Engine.KeysHeld.Add("escape");
        Engine.Frame();
        Engine.KeysHeld.Remove("escape");
        // The release falls in a frame with no physics step, and the next full frame must still
        // act on it.
        Engine.Frame(0);
        Engine.Frame();
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void SheepNearThePlayerFlee()
    {
        Level3();
        var sheep = Sheep(false)[0];
        Near(sheep, Player.transform.position, 3, 0);
        Host.Do("wait 20");
        Assert.True((sheep.transform.position - Player.transform.position).magnitude > 3.5f);
    }

    [Fact]
    public void TheWolfRevealsItselfAndEatsTheFarthestSheep()
    {
        Level3();
        var log = Host.Do("wait 500");
        Assert.Contains("Sheep6 plays AttackingWolf", log);
        Assert.Contains("Sheep6 plays EatSheep", log);
        // The level has five plain sheep, and each EatSheep line removes one, so the count left is
        // 5 minus those lines.
        Assert.Equal(5 - log.Split('\n').Count(l => l == "Sheep6 plays EatSheep"), Sheep(false).Length);
    }

    [Fact]
    public void TwoSheepMeetingKissOnceEachIn15Seconds()
    {
        Level3();
        Host.Do("wait 500");
        var (a, b) = (Sheep(false)[0], Sheep(false)[1]);
        Near(a, b.transform.position, 0.5f, 0);
        Host.Do("wait 1");
        Assert.Equal(2, Count("KissEffect(Clone)"));

        Near(a, b.transform.position, 5, 0);
        Host.Do("wait 1");
        Near(a, b.transform.position, 0.5f, 0);
        Host.Do("wait 1");
        // Parting to 5 units and meeting again a second later adds no kiss effect.
        Assert.Equal(2, Count("KissEffect(Clone)"));
    }

    [Fact]
    public void TheEndZoneCollectsSheepUntilTheWinPanel()
    {
        Level3();
        var sheep = Sheep(false);
        for (int i = 0; i < 3; i++)
            Near(sheep[i], new Vector3(15, 0, 1), i * 2 % 4, i / 2 * 2);
        var log = Host.Do("wait 60");
        Assert.Equal(2, log.Split('\n').Count(l => l == "EndZone plays CollectSheep"));
        Assert.Contains("Music plays WinLevel", log);
        var look = Host.Do("look");
        Assert.Equal(3, look.Split('\n').Count(l => l.StartsWith("gui label SheepIcon")));
        Assert.Contains("gui button Play again [384,252 512x20]", look);

        // 640,262 lies inside the Play again rect, which spans x 384 to 896 and y 252 to 272.
        Host.Do("click 640 262");
        Host.Do("wait 1");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(5, Sheep(false).Length);
        Assert.DoesNotContain("Play again", Host.Do("look"));
    }

    [Fact]
    public void TooFewSheepLeftIsGameOverAndTheZoneKeepsNoWolf()
    {
        Level3();
        foreach (var sheep in Sheep(false).Take(3))
            Object.Destroy(sheep);
        var wolf = Sheep(true)[0];
        Near(wolf, new Vector3(16, 0, 2), 0, 0);
        Assert.Contains("Music plays GameOver", Host.Do("wait 60"));
        // The wolf left in the zone still exists after the game-over music plays.
        Assert.True(wolf);
        Assert.Contains("gui button Restart level [384,252 512x20]", Host.Do("look"));
        Host.Do("click 640 282");
        Assert.Equal(0, Application.loadedLevel);
    }

    [Fact]
    public void AnEffectGrowsHoldsFadesAndVanishes()
    {
        Level3();
        var sheep = Sheep(false)[0];
        Near(sheep, Player.transform.position, 2, 0);
        Click(sheep);
        var effect = GameObject.Find("HitWolfEffect(Clone)");
        Host.Do("wait 5");
        Assert.InRange(effect.transform.localScale.x, 0.21f, 0.5f);
        Host.Do("wait 35");
        // By 40 seconds the effect has grown to full scale.
        Assert.Equal(1, effect.transform.localScale.x, 3);
        Host.Do("wait 35");
        Assert.InRange(effect.GetComponentInChildren<Renderer>().material.color.a, 0.01f, 0.99f);
        // The effect fades on its own material while the prefab's alpha stays 1.
        Assert.Equal(1, Player.GetComponent<PlayerControl>().HitWolfEffect.GetComponentInChildren<Renderer>().material.color.a);
        Host.Do("wait 15");
        Assert.False(effect);
    }
}

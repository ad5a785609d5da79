/*
 * Plays the game through Game.Run, direct Engine.Frame calls and direct calls on the GUIManager,
 * then checks objects, positions, played clips and GUI text. The constructor clears PlayerPrefs,
 * seeds Random with 1 and opens the scene, so wave sizes and ball placement repeat from test to
 * test. The engine, Input, PlayerPrefs and HttpClient.DefaultProxy are static, which is why the
 * tests run one at a time. Server starts ScoreServer on a free port and sends all HttpClient
 * traffic through it as a proxy, so a request to any host reaches it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the "Game" scene as example/ builds it; the score host is pointed at a closed
// loopback port unless a test starts the score server stand-in.
public class GameTests {
    /// <summary>
    /// This is read anew on every use, so after a reload it gives the new scene's manager.
    /// </summary>
    static GUIManager Gui => GUIManager.instance;
    static List<GameObject> Balls => Gui.ballCreator.lBallsInLevel;

    public GameTests() {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        // Port 0 takes a free port, which is then closed again. Requests through that proxy fail
        // at once, and the score replies come back empty.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        listener.Stop();
        Game.Open();
    }

    static List<string> Played(GameObject thing) => thing.GetComponent<AudioSource>().played.Select(c => c.name).ToList();

    static async Task<WebApplication> Server() {
        WebApplication server = ScoreServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
        await server.StartAsync();
        // StartAsync has bound the port by now, so Urls gives the real address.
        HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
        return server;
    }

    [Fact]
    public void StartHidesTheMenuAndOpensWithThreeWaves() {
        Assert.Contains("clips: click x1\n", Game.Run("start"));
        Assert.False(Gui.mainMenu.activeSelf);
        Assert.True(Gui.shooter.enabled && Gui.ballCreator.enabled);
        // 21, 22 and 23 balls; the extra ones spawn nearer, below z 65.
        Assert.Equal(66, Balls.Count(b => b.transform.position.z >= 65));
    }

    [Fact]
    public void SoundOffPausesTheMusicAndSilencesOneShots() {
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        Game.Run("sound");
        Assert.True(music.paused);
        Assert.Contains("clips: \n", Game.Run("start"));
        Assert.Contains("clips: \n", Game.Run("run 2"));
        Game.Run("sound");
        Assert.False(music.paused);

        // Reopening without clearing PlayerPrefs shows that the saved sound setting is applied
        // when the scene starts.
        PlayerPrefs.SetInt("Sound", 0);
        Game.Open();
        Assert.True(Camera.main.GetComponent<AudioSource>().paused);
    }

    [Fact]
    public void AWaveComesEveryTimePerWaveAndTiltsTheFloor() {
        Game.Run("start");
        Transform floor = Game.Find("Floor").transform;
        // After the three opening waves the tilt is -0.03. The 110 frames that follow are 2.2 s at
        // 0.02 s each, and the test expects it to reach -0.04.
        Assert.Equal(-0.03f, floor.eulerAngles.x, 4);
        Game.Run("run 110");
        Assert.Equal(-0.04f, floor.eulerAngles.x, 4);
    }

    [Fact]
    public void WavesGrowFrom21To41ThenStartOverWithExtrasNearer() {
        Game.Run("start");
        // addBalls is private, so reflection calls it to bring waves on one after another without
        // waiting for the frames between them.
        MethodInfo addBalls = typeof(BallCreator).GetMethod("addBalls", BindingFlags.Instance | BindingFlags.NonPublic);
        List<int> sizes = new List<int>();
        int extras = 0;
        for (int wave = 0; wave < 20; wave++) {
            int before = Balls.Count;
            addBalls.Invoke(Gui.ballCreator, null);
            List<GameObject> added = Balls.Skip(before).ToList();
            sizes.Add(added.Count(b => b.transform.position.z >= 65));
            extras += added.Count(b => b.transform.position.z < 65);
        }
        // The three start waves had 21, 22 and 23 balls, so the next eighteen run 24 to 41 and
        // then sizes start over at 21 and 22.
        Assert.Equal(Enumerable.Range(24, 18).Concat(new[] { 21, 22 }), sizes);
        Assert.True(extras > 0);
    }

    [Fact]
    public void BallsRollAtThePlayerAndCountWhenTheyLeave() {
        Game.Run("start");
        Assert.Contains("clips: appear x", Game.Run("run 2"));
        float Speed(Ball.BallType type) => Balls.First(b => b.GetComponent<Ball>().currentType == type).GetComponent<Rigidbody>().velocity.z;
        Assert.True(Speed(Ball.BallType.Cannonball) < Speed(Ball.BallType.Multiplier) && Speed(Ball.BallType.Multiplier) < Speed(Ball.BallType.None) && Speed(Ball.BallType.None) < 0);
        GameObject ball = Game.Find("Ball");
        Assert.Contains("clips: bounce x1\n", Game.Run("hit Ball Floor"));

        int score = Gui.score;
        // At z -11 the ball is behind the player, and the next frame removes it from both lists
        // and adds one point.
        ball.transform.position = new Vector3(0, 5, -11);
        Game.Run("run 1");
        Assert.DoesNotContain(ball, Balls);
        Assert.DoesNotContain(ball, Engine.objects);
        Assert.Equal(score + 1, Gui.score);

        // With the creator off no new wave arrives, so any extra multipliers after 100 frames come
        // from balls already in play.
        Gui.ballCreator.enabled = false;
        int multipliers = Balls.Count(b => b.GetComponent<Ball>().currentType == Ball.BallType.Multiplier);
        Game.Run("run 100");
        Assert.True(Balls.Count(b => b.GetComponent<Ball>().currentType == Ball.BallType.Multiplier) > multipliers);
    }

    [Fact]
    public void LeftAndRightMoveThePlayer() {
        Game.Run("start");
        // Thirty frames left, then ten right, leave a net twenty frames to the left, which the
        // test expects to end at x -2.
        Game.Run("hold LeftArrow 30");
        Game.Run("hold D 10");
        Assert.Equal(-2f, Game.Find("Hero").transform.position.x, 3);
    }

    [Fact]
    public void AClickFiresABulletOncePerDelayAndShowsTheEffect() {
        Game.Run("start");
        // Twenty frames let 0.4 s pass before the first click.
        Game.Run("run 20");
        Game.Run("click 400 600");
        // The second click comes in the next command, within the shot delay, so only one bullet
        // exists.
        Game.Run("click 400 600");
        GameObject bullet = Game.Find("Bullet");
        Assert.Single(Engine.objects, o => o.name == "Bullet");
        Assert.Contains(bullet, Balls);
        Assert.True(bullet.GetComponent<Rigidbody>().velocity.z > 80);
        Assert.Equal(Camera.main.transform.position.z + 10, Game.Find("Click Effect").transform.position.z, 3);
    }

    [Fact]
    public void TheShotDelayStopsAt005() {
        Game.Run("start");
        Game.Run("run 20");
        Gui.currentLevel = 40;
        // Input and Engine.Frame are used directly because Game.Run would release the button after
        // each command. Over 30 held frames the test expects ten bullets.
        Input.mouseDown = true;
        for (int frame = 0; frame < 30; frame++)
            Engine.Frame();
        Assert.Equal(10, Engine.objects.Count(o => o.name == "Bullet"));
    }

    [Fact]
    public void AHundredBallsOutLevelUpAndBlastTheBalls() {
        Game.Run("start");
        GameObject ball = Balls[0];
        ball.transform.position = new Vector3(0, 1, 10);
        for (int i = 0; i < 100; i++)
            Gui.gainExperience();
        Assert.Equal("Level 2", Gui.txLevel.text);
        // The 100 experience points count as score, and reaching level 2 adds 150, the new
        // threshold that the slider's maximum also shows.
        Assert.Equal(100 + 150, Gui.score);
        Assert.Equal((0f, 150f), (Gui.slExperience.value, Gui.slExperience.maxValue));
        Assert.Equal(new[] { "levelup" }, Played(Game.Find("GUI")));
        Assert.True(Gui.levelUpEffect.activeSelf);
        Engine.Frame();
        Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
    }

    [Fact]
    public void ThresholdsRiseBy50AndGameOverStopsExperience() {
        Game.Run("start");
        for (int i = 0; i < 250; i++)
            Gui.gainExperience();
        Assert.Equal(3, Gui.currentLevel);
        // A threshold of 100 and then 150 uses up all 250 points, reaching level 3. The score is
        // 250 plus the bonuses of 150 and 200.
        Assert.Equal(250 + 150 + 200, Gui.score);
        Gui.playerDied();
        // Once the player has died, experience no longer adds to the score.
        Gui.gainExperience();
        Assert.Equal(600, Gui.score);
    }

    [Fact]
    public void BallsAndShotsDestroyWalls() {
        Game.Run("start");
        Game.Run("run 20");
        Game.Run("click 400 300");
        foreach (string other in new[] { "Bullet", "Ball" }) {
            GameObject wall = Game.Find("Wall");
            Game.Run("hit Wall " + other);
            Assert.DoesNotContain(wall, Engine.objects);
        }
        // Floor is neither a ball nor a bullet, so the wall survives the hit.
        Game.Run("hit Wall Floor");
        Assert.NotNull(Game.Find("Wall"));
    }

    [Fact]
    public void TheHeroIsHitDiesOnceAndDiesOutsideTheArea() {
        Game.Run("start");
        GameObject hero = Game.Find("Hero");
        Assert.Contains("hit x1", Game.Run("hit Hero Ball"));
        Game.Run("shield");
        // Even with the shield on, touching Death plays the die clip. A second touch plays
        // nothing, so death happens once.
        Assert.Contains("die x1", Game.Run("hit Hero Death"));
        Assert.DoesNotContain("die", Game.Run("hit Hero Death"));
        Assert.True(Gui.gameOver && hero.GetComponent<Hero>().shield.activeSelf);

        Game.Open();
        // At x -61 the hero is outside the play area, and the next frame ends the game without any
        // reported hit.
        Game.Find("Hero").transform.position = new Vector3(-61, 1, 0);
        Game.Run("run 1");
        Assert.True(Gui.gameOver);
    }

    [Fact]
    public void GameOverShowsTheScoreAndShakesTheCameraThenRests() {
        Game.Run("start");
        Gui.score = 12;
        Vector3 rest = Camera.main.transform.position;
        Game.Run("hit Hero Death");
        Assert.True(Gui.goGameOverDialogue.activeSelf);
        Assert.Equal("Score: 12", Gui.txFinalScore.text);
        Assert.NotEqual(rest, Camera.main.transform.position);
        // Thirty frames make 0.6 s, longer than the 0.5 s shakeDuration set in Build, so the
        // camera is back where it started.
        Game.Run("run 30");
        Assert.Equal(rest, Camera.main.transform.position);
    }

    [Fact]
    public async Task TheBoardShowsTheServersScoresBestFirst() {
        await using WebApplication server = await Server();
        foreach ((string name, string score) in new[] { ("Bob", "5"), ("Ann", "9") })
            await new HttpClient().PostAsync("http://scores.example/Games/LD46/bl_PostScore.php",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = name, ["score"] = score }));
        Game.Open();
        Assert.Equal("1) Ann - 9\n2) Bob - 5", Gui.txHighscoreBoard.text);
    }

    [Fact]
    public async Task RestartPostsTheScoreOnceAndReloadsWithTheName() {
        await using WebApplication server = await Server();
        Game.Open();
        Game.Run("name Ann");
        Gui.score = 7;
        GUIManager before = Gui;
        before.restart();
        // Both restarts fall in one frame and each plays a click. Only one reload follows, and the
        // board shows a single entry, so the score was posted once.
        before.restart();
        Assert.Equal(new[] { "click", "click" }, Played(Game.Find("GUI")));
        Game.Run("run 1");
        Assert.NotSame(before, Gui);
        Assert.Equal("Ann", Gui.txUserHighscore.text);
        Assert.Equal("1) Ann - 7", Gui.txHighscoreBoard.text);
    }

    [Fact]
    public async Task NoServerOrAnEmptyNameStillReloads() {
        // No server is listening, so the board reply is empty and the board text stays "".
        Assert.Equal("", Gui.txHighscoreBoard.text);
        GUIManager before = Gui;
        Game.Run("restart");
        Assert.NotSame(before, Gui);

        await using WebApplication server = await Server();
        before = Gui;
        Game.Run("restart");
        Assert.NotSame(before, Gui);
        // With the server up but an empty name, the reload still happens, and nothing is stored
        // for the board to show.
        Assert.Equal("", Gui.txHighscoreBoard.text);
    }
}

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Shared staging for the round tests: rounds started as a player would, and the player placed.</summary>
static class Arena
{
    /// <summary>A returning player past every difficulty step (no evade, no clearing) and signed in.</summary>
    public const string Veteran = "{\"BestSurviveTime\": 10.0, \"TutorialShowed\": 1, \"BestTailLength\": 200, \"Skin_Long Runner\": 1, \"SocialPlatformLoggedIn\": 1}";

    /// <summary>A round from the menu (start-longer offer closed), or from the first screen for a new player.</summary>
    public static Play Start(string prefs = Veteran)
    {
        var play = new Play(prefs);
        if (prefs == null)
        {
            play.Run("tap Canvas/First/playButton", "tap Canvas/Tutorial/CloseButton", "wait 1");
        }
        else
        {
            play.Run("tap Canvas/Menu/modeSelector/Classic/button", "tap Canvas/StartOffer/CloseButton", "wait 1");
        }
        Assert.True(play.Scene.Player.Alive);
        return play;
    }

    /// <summary>Places the player, who has not chosen a direction yet and so stands still, on a free spot.</summary>
    public static void Put(Play play, Vector2 at)
    {
        Assert.True(Free(at), "no free spot at " + at);
        play.Scene.Player.transform.localPosition = at;
    }

    public static bool Free(Vector2 at)
    {
        return Physics2D.OverlapCircle(at, 1.5f, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value) == null;
    }

    /// <summary>A free spot at the bot's side (either) at the given distance.</summary>
    public static Vector2 Beside(AICharacter bot, float distance)
    {
        Vector2 ahead = Heading(bot.UnitDirection);
        return new[] { new Vector2(ahead.y, -ahead.x), new Vector2(-ahead.y, ahead.x) }.Select(d => d * distance).FirstOrDefault(d => Free(bot.Position + d));
    }

    public static Vector2 Heading(UnitDirection d)
    {
        switch (d)
        {
            case UnitDirection.Up: return Vector2.up;
            case UnitDirection.Down: return Vector2.down;
            case UnitDirection.Left: return Vector2.left;
            default: return Vector2.right;
        }
    }

    /// <summary>Takes the pellets within 16 of a point off the field, then lays n in a line.</summary>
    public static Collectible[] Pellets(Vector2 at, Vector2 from, Vector2 step, int n = 10)
    {
        var near = new Collider2D[600];
        int count = Physics2D.OverlapCircleNonAlloc(at, 16, near, 1 << GameLayers.Collectible.Value);
        for (int i = 0; i < count; i++)
        {
            CollectiblePool.Instance.ReturnCollectible(near[i].GetComponent<Collectible>());
        }
        var pellets = new Collectible[n];
        for (int i = 0; i < pellets.Length; i++)
        {
            pellets[i] = CollectiblePool.Instance.GetCollectible();
            pellets[i].Initialize(at + from + step * i);
        }
        return pellets;
    }

    /// <summary>A living bot well inside the arena with no other snake's head or tail within r.</summary>
    public static AICharacter Lonely(Play play, float r = 14)
    {
        var hits = new Collider2D[30];
        return play.Scene.Game.aiCharacters.First(b =>
        {
            if (!b.Alive || Mathf.Abs(b.Position.x) > 40 || Mathf.Abs(b.Position.y) > 40) return false;
            int n = Physics2D.OverlapCircleNonAlloc(b.Position, r, hits, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value);
            for (int i = 0; i < n; i++)
            {
                var tail = hits[i].GetComponent<TailCollider>();
                if ((tail != null ? tail.Owner : hits[i].GetComponent<Character>()) != b) return false;
            }
            return true;
        });
    }
}

public class BotTests
{
    [Fact]
    public void BotsSteerToPelletsAndAwayFromDangerPauseOutOfViewGrowAndRespawn()
    {
        using (var play = Arena.Start())
        {
            var game = play.Scene.Game;
            // Interest: pellets off to one side, out of reach unless the bot turns to them.
            AICharacter bot = Arena.Lonely(play);
            Vector2 ahead = Arena.Heading(bot.UnitDirection), away = Arena.Beside(bot, 10);
            Arena.Put(play, bot.Position + away);
            Collectible[] pellets = Arena.Pellets(bot.Position, away * -.6f + ahead * 2, ahead);
            play.Run("wait 2");
            Assert.False(bot.isPause);
            Assert.InRange(pellets.Count(p => p.transform.position.x < -900), 4, 10);

            // Danger: the player's head stands in the bot's way, with pellets just past it.
            ahead = Arena.Heading(bot.UnitDirection);
            Arena.Put(play, bot.Position + ahead * 3);
            Arena.Pellets(bot.Position, ahead * 5, ahead);
            play.Run("wait 1.5");
            Assert.True(play.Scene.Player.Alive && bot.Alive, "the bot ran into the player");

            // A decision straight back against the bot's heading becomes one turn to the side, not that turn and
            // then the reversal.
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(Character).GetField("lastAddedDirection", flags).SetValue(bot, UnitDirection.Up);
            var queue = (List<UnitDirection>)typeof(Character).GetField("directions", flags).GetValue(bot);
            queue.Clear();
            typeof(AICharacter).GetMethod("ChooseDirectionFromVector2", flags).Invoke(bot, new object[] { new Vector2(.2f, -1) });
            Assert.Equal(new[] { UnitDirection.Right }, queue);

            // A dead bot comes back once a spot with no snake within its born radius turns up.
            game.DieProgress(bot);
            Assert.False(bot.Alive);
            for (int i = 0; i < 80 && !bot.Alive; i++)
            {
                play.Run("wait 0.5");
            }
            Assert.True(bot.Alive);

            // Out of view, with a long player in a corner and the camera at its widest: paused, never inside the
            // view, and still growing and laying their tails.
            Character me = play.Scene.Player;
            Arena.Put(play, new[] { 50, 46, 42 }.SelectMany(c => new[] { new Vector2(-c, -c), new Vector2(c, c), new Vector2(-c, c), new Vector2(c, -c) }).First(Arena.Free));
            game.SpawnCharacter(me.name, 0, me, me.transform.localPosition, 250, 0);
            play.Run("wait 2");
            var paused = game.aiCharacters.Where(b => b.Alive && b.isPause).Select(b => (b, b.TailLength, b.GetTailLength())).ToArray();
            Camera view = FollowingCamera.Instance.GetComponent<Camera>();
            float h = view.orthographicSize, w = h * Screen.width / Screen.height;
            Assert.InRange(h, 22.4f, 22.5f);
            // A paused bot's head moved into the view, about 35 from the player: the next check wakes it.
            Vector2 inward = new Vector2(-Mathf.Sign(me.Position.x), -Mathf.Sign(me.Position.y));
            paused[0].b.transform.localPosition = me.Position + new[] { 35f, 32f, 38f }.SelectMany(r => Enumerable.Range(1, 7).Select(a => new Vector2(r * Mathf.Cos(a * .1f), r * Mathf.Sin(a * .1f))))
                .Where(d => d.y < 20).Select(d => new Vector2(d.x * inward.x, d.y * inward.y)).First(d => Arena.Free(me.Position + d));
            for (int frame = 0; frame < 180; frame++)
            {
                play.Driver.Frame();
                Assert.DoesNotContain(game.aiCharacters, b => b.Alive && b.isPause && Mathf.Abs(b.Position.x - view.transform.position.x) < w && Mathf.Abs(b.Position.y - view.transform.position.y) < h);
            }
            // The bot moved into the view is left out: it woke, and may have died and come back shorter.
            var still = paused.Skip(1).Where(p => p.b.Alive && p.b.isPause).ToArray();
            Assert.NotEmpty(still);
            // A run is laid only where a straight way is free, which may take a few more seconds.
            for (int i = 0; i < 10 && !still.Any(p => p.b.GetTailLength() > p.Item3); i++)
            {
                play.Run("wait 0.5");
            }
            Assert.True(still.Any(p => p.b.TailLength > p.Item2) && still.Any(p => p.b.GetTailLength() > p.Item3), "paused bots neither grew nor laid tail");
        }

        // A new player: bots evade them for a while, and bots just out of view are cleared.
        using (var play = Arena.Start(null))
        {
            Assert.True(play.Scene.Game.IsEvade);
            // Ahead of a bot's head, away from its tail: the head alone within reach, past the view's half diagonal + 5.
            float edge = FollowingCamera.Instance.GetEdgeDistance();
            var (bot, spot) = play.Scene.Game.aiCharacters.Where(b => b.Alive)
                .Select(b => (b, far: b.edgeCollider.points.OrderBy(p => (p - b.Position).sqrMagnitude).Last() - b.Position))
                .Where(x => x.far.magnitude > 6)
                .Select(x => (x.b, x.b.Position - x.far.normalized * (edge + 6)))
                .First(x => Mathf.Abs(x.Item2.x) < 55 && Mathf.Abs(x.Item2.y) < 55 && Arena.Free(x.Item2));
            Arena.Put(play, spot);
            play.Run("wait 0.5");
            Assert.False(bot.Alive);
            Assert.Equal(0, play.Scene.Player.killCount);
        }
    }

    [Fact]
    public void DifficultyStepFollowsTheBestLength()
    {
        // best length -> evading at first; no step evades after 11 s
        // (a best below 40 is the new player's step, in BotsSteerToPelletsAndAwayFromDangerPauseOutOfViewGrowAndRespawn)
        foreach (var step in new[] { (99, true), (100, false) })
        {
            using (var play = Arena.Start(Arena.Veteran.Replace("200", step.Item1.ToString())))
            {
                Assert.Equal(step.Item2, play.Scene.Game.IsEvade);
                play.Run("wait 10");
                Assert.True(play.Scene.Player.Alive);
                Assert.False(play.Scene.Game.IsEvade);
            }
        }
    }

    [Fact]
    public void PausedBotsLayTheirGapInStraightRunsThatNeverReverseOrLeaveTheArena()
    {
        using (var play = Arena.Start())
        {
            AICharacter[] bots = play.Scene.Game.aiCharacters;
            int runs = 0;
            for (int frame = 0; frame < 180; frame++)
            {
                var before = bots.Select(b => (b.Alive && b.isPause, b.Position, b.LastAddedDirection, b.GetTailLength())).ToArray();
                play.Driver.Frame();
                for (int i = 0; i < bots.Length; i++)
                {
                    Vector2 run = bots[i].Position - before[i].Item2;
                    if (before[i].Item1 && bots[i].isPause && bots[i].Alive && run.magnitude > 1)
                    {
                        runs++;
                        Assert.True(Mathf.Abs(run.x) < 1e-3f || Mathf.Abs(run.y) < 1e-3f);
                        Assert.InRange(run.magnitude, 5 - 1e-3f, Mathf.Min(24, bots[i].TailLength - before[i].Item4) + 1e-3f);
                        Assert.NotEqual(-Arena.Heading(before[i].Item3), run.normalized);
                        Assert.True(Mathf.Abs(bots[i].Position.x) < 70 && Mathf.Abs(bots[i].Position.y) < 70);
                    }
                }
            }
            Assert.True(runs > 5);
        }
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

public class CollisionTests
{
    static string Swipe(Vector2 d)
    {
        return "swipe " + (d.x > .5f ? "right" : d.x < -.5f ? "left" : d.y > 0 ? "up" : "down");
    }

    /// <summary>Pellets within r of a point: the pool may take back far ones to lay new ones, so the field's count can stay.</summary>
    static int PelletsAround(Vector2 at, float r)
    {
        return CollectiblePool.Instance.GetComponentsInChildren<Collectible>().Count(c => Vector2.Distance(c.transform.position, at) < r);
    }

    /// <summary>
    /// Re-makes the still player at a bot's side, longer than the bot by the given amount, then
    /// puts its head on the bot's head, so the next physics step finds the two heads overlapping.
    /// </summary>
    static void HeadOn(Play play, AICharacter bot, int longer)
    {
        Character me = play.Scene.Player;
        Arena.Put(play, bot.Position + Arena.Beside(bot, 4));
        play.Driver.Frame();
        play.Scene.Game.SpawnCharacter(me.name, 0, me, me.Position, bot.TailLength + longer, me.killCount);
        me.transform.localPosition = bot.Position + Arena.Heading(bot.UnitDirection) * .5f;
    }

    [Fact]
    public void HeadIntoTailDiesForTheOwnersKillAndHeadToHeadTheLongerWins()
    {
        // The player runs head first into the middle of a long straight piece of a bot's tail.
        using (var play = Arena.Start())
        {
            var hits = new Collider2D[8];
            var spot = play.Scene.Game.aiCharacters.Where(c => c.Alive).Select(c => (c, line: c.edgeCollider.points))
                .SelectMany(x => Enumerable.Range(1, x.line.Length - 1).Select(i =>
            {
                Vector2 a = x.line[i - 1], b = x.line[i];
                return (x.c, mid: (a + b) / 2, across: new Vector2(b.y - a.y, a.x - b.x).normalized, length: Vector2.Distance(a, b));
            })).First(t => t.length >= 6 && Vector2.Distance(t.c.Position, t.mid) > 6
                && Physics2D.OverlapCircleNonAlloc(t.mid + t.across * 2.5f, 3.5f, hits, 1 << GameLayers.Tail.Value | 1 << GameLayers.Character.Value) == 1);
            int kills = spot.c.killCount;
            Arena.Put(play, spot.mid + spot.across * 2.5f);
            play.Run(Swipe(-spot.across), "wait 1");
            Assert.False(play.Scene.Player.Alive);
            Assert.True(spot.c.Alive);
            Assert.Equal(kills + 1, spot.c.killCount);
            Assert.Equal("You were killed by ", Notifier.instance.firstMessageText.text);
            Assert.Contains(spot.c.name, Notifier.instance.secondMessageText.text);
        }

        // Head to head with a shorter bot: the bot dies, the player gets the kill, and the bot's
        // tail turns into pellets.
        using (var play = Arena.Start())
        {
            AICharacter bot = Arena.Lonely(play);
            Vector2[] line = bot.edgeCollider.points;
            Vector2 at = bot.Position;
            float r = line.Max(p => Vector2.Distance(p, at)) + 1;
            int pellets = PelletsAround(at, r), drops = Enumerable.Range(1, line.Length - 1).Sum(i => Mathf.Max(1, (int)(Vector2.Distance(line[i - 1], line[i]) / 2)));
            HeadOn(play, bot, 10);
            play.Run("wait 0.3");
            Assert.False(bot.Alive);
            Assert.True(play.Scene.Player.Alive);
            Assert.Equal(1, play.Scene.Player.killCount);
            Assert.Equal("You smashed ", Notifier.instance.firstMessageText.text);
            Assert.Contains(bot.name, Notifier.instance.secondMessageText.text);
            Assert.True(PelletsAround(at, r) - pellets >= drops / 2, "no pellets dropped");
        }
    }

    [Fact]
    public void HeadToHeadOnEqualLengthKillsExactlyOneAndALongerBotSmashesThePlayer()
    {
        foreach (int longer in new[] { 0, -1 })
        {
            using (var play = Arena.Start())
            {
                Character me = play.Scene.Player;
                AICharacter bot = Arena.Lonely(play);
                Arena.Pellets(bot.Position, Vector2.zero, Vector2.zero, 0); // nothing to eat in between
                int kills = bot.killCount;
                HeadOn(play, bot, longer);
                play.Run("wait 0.3");
                Assert.NotEqual(me.Alive, bot.Alive);
                Assert.Equal(1, me.Alive ? me.killCount : bot.killCount - kills);
                if (longer < 0)
                {
                    Assert.False(me.Alive);
                    Assert.Equal("You were smashed by", Notifier.instance.firstMessageText.text);
                }
            }
        }
    }

    [Fact]
    public void ArenaEdgeWarnsThenCountsDownToDeathUnlessThePlayerComesBack()
    {
        using (var play = Arena.Start())
        {
            Character me = play.Scene.Player;
            var notifier = DangerzoneNotifier.Instance;
            float y = new[] { 10, -10, 20, -20, 30, -30, 0 }.First(v => new[] { 55, 65, 75 }.All(x => Arena.Free(new Vector2(x, v))));
            Arena.Put(play, new Vector2(65, y));
            Assert.Contains("WarningPopup/Label: Warning zone! Turn back", play.Run("wait 0.1", "look"));
            Assert.True(notifier.WarningIcon.activeSelf);
            Assert.False(notifier.Countdown.activeSelf);

            Arena.Put(play, new Vector2(75, y));
            play.Run("wait 1");
            Assert.True(notifier.Countdown.activeSelf);
            Assert.InRange(float.Parse(notifier.TimeCounter.text), 1.9f, 2.1f);

            // Back inside before the end: the message goes and the countdown stops.
            Arena.Put(play, new Vector2(55, y));
            play.Run("wait 3");
            Assert.True(me.Alive);
            Assert.False(notifier.WarningPopup.activeSelf);

            // The countdown lasts its 3 seconds.
            Arena.Put(play, new Vector2(75, y));
            play.Run("wait 2.95");
            Assert.True(me.Alive);
            Assert.Contains("Death Stats=Outside", play.Run("wait 0.1"));
            Assert.False(me.Alive);
        }
    }
}

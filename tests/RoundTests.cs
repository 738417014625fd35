using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RoundTests
{
    /// <summary>A returning player's round, started from the menu before any ad has loaded.</summary>
    static Play Round(int controller = 2)
    {
        var play = new Play("{\"BestSurviveTime\": 12.5, \"TutorialShowed\": 1, \"SelectedController\": " + controller + "}");
        play.Run("tap Canvas/Menu/modeSelector/Classic/button", "wait 0.1");
        if (!play.Scene.Player.Alive)
        {
            play.Dispose();
            Assert.Fail("no round started from the menu");
        }
        return play;
    }

    static float Speed(Play play)
    {
        return play.Scene.Player.GetComponent<Rigidbody2D>().velocity.magnitude;
    }

    static void Near(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.001f, expected + 0.025f);
    }

    static int InArea(Collectible[] pellets)
    {
        return pellets.Count(c => Mathf.Abs(c.transform.position.x) < 60 && Mathf.Abs(c.transform.position.y) < 60);
    }

    // Each controller steers (fixed left and right pads, dynamic pad, swipes, touch pad); the prompt stays
    // until the first direction.
    [Fact]
    public void SteeringByPadsSwipesAndTouchPad()
    {
        foreach (int controller in new[] { 2, 0, 1 })
        {
            using (var play = Round(controller))
            {
                var screen = play.Scene.Screens.gameScreen;
                var pad = controller == 2 ? screen.dpadLeft : controller == 0 ? screen.dpadRight : screen.dpadDynamic;
                Assert.True(pad.activeInHierarchy);
                string prompt = controller == 1 ? "SWIPE ANY DIRECTION\\nTO START" : "CHOOSE A DIRECTION\\nTO START";
                Assert.Contains(prompt, play.Run("wait 0.5", "look"));
                Assert.Equal(0f, Speed(play));

                Vector2 start = play.Scene.Player.Position;
                play.Run("dpad right", "wait 0.3");
                Assert.Equal(UnitDirection.Right, play.Scene.Player.UnitDirection);
                Assert.True(play.Scene.Player.Position.x > start.x + 1);
                Assert.DoesNotContain("TO START", play.Run("look"));
                if (controller == 2)
                {
                    // A second finger that crosses the pad without dragging leaves the first finger's hold alone.
                    var dpad = pad.GetComponentInChildren<JoystickDPad>();
                    var centre = (Vector2)typeof(JoystickDPad).GetField("centerPos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dpad);
                    var first = new PointerEventData(null) { pointerId = 0, position = centre };
                    dpad.OnPointerEnter(first);
                    first.dragging = true;
                    first.position = centre + Vector2.up * 150;
                    dpad.OnDrag(first);
                    var second = new PointerEventData(null) { pointerId = 1, position = centre };
                    dpad.OnPointerEnter(second);
                    dpad.OnPointerExit(second);
                    Assert.Equal(0, dpad.PointerId);
                    play.Run("wait 0.3");
                    Assert.Equal(UnitDirection.Up, play.Scene.Player.UnitDirection);
                }
                if (controller == 1)
                {
                    play.Run("swipe down", "wait 0.3");
                    Assert.Equal(UnitDirection.Down, play.Scene.Player.UnitDirection);
                    play.Run("touch -5 1", "wait 0.3");
                    Assert.Equal(UnitDirection.Left, play.Scene.Player.UnitDirection);
                }
            }
        }
    }

    // The snake moves, eats pellets and grows; the camera follows; boost speeds up a snake longer than
    // the start length while held; eaten pellets come back so the area keeps its minimum.
    [Fact]
    public void ARoundMovesEatsGrowsFollowsAndBoosts()
    {
        using (var play = Round())
        {
            var player = play.Scene.Player;
            Vector2 start = player.Position;
            play.Run("dpad up", "wait 3");
            int length = player.TailLength;
            Assert.True(player.Position.y > start.y + 10);
            Assert.True(length > 10, "no pellet eaten");
            Assert.Equal(length, player.Score);
            Assert.Equal(1 + length / 300f, player.transform.localScale.x, 3);
            Vector3 camera = FollowingCamera.Instance.transform.position;
            Assert.Equal(player.Position.x, camera.x, 3);
            Assert.Equal(player.Position.y, camera.y, 3);

            play.Run("wait 0.02");
            Assert.Equal(5 + 0.02f * length, Speed(play), 3);
            play.Run("boost on");
            length = player.TailLength;
            play.Run("wait 0.02");
            Assert.Equal(5 + 0.02f * length * 1.5f, Speed(play), 3);
            play.Run("boost off");
            length = player.TailLength;
            play.Run("wait 0.02");
            Assert.Equal(5 + 0.02f * length, Speed(play), 3);
            // A boost button that goes away while held lets go of the boost.
            play.Run("boost on");
            play.Scene.Boost.gameObject.SetActive(false);
            play.Run("wait 0.02");
            length = player.TailLength;
            play.Run("wait 0.02");
            Assert.Equal(5 + 0.02f * length, Speed(play), 3);

            Assert.True(InArea(CollectiblePool.Instance.GetComponentsInChildren<Collectible>()) >= 350);
        }
    }

    // Rule: a turn is never the reverse of the last one, and a queued turn waits until the head is one tail
    // width past the last corner.
    [Fact]
    public void TurnsNeverReverseAndWaitForOneWidth()
    {
        using (var play = Round())
        {
            var player = play.Scene.Player;
            foreach (string[] turn in new[] { new[] { "up", "down" }, new[] { "left", "right" }, new[] { "down", "up" }, new[] { "right", "left" } })
            {
                play.Run("dpad " + turn[0], "wait 0.3", "dpad " + turn[1], "wait 0.3");
                Assert.Equal(turn[0], player.UnitDirection.ToString().ToLowerInvariant());
                Assert.Equal(player.UnitDirection, player.LastAddedDirection);
            }

            float y = player.Position.y;
            play.Run("dpad up", "dpad left");
            Assert.Equal(UnitDirection.Up, player.UnitDirection);
            Assert.Equal(UnitDirection.Left, player.LastAddedDirection);
            play.Run("wait 0.5");
            Assert.Equal(UnitDirection.Left, player.UnitDirection);
            float width = player.tailRenderer.startWidth;
            Assert.InRange(player.Position.y - y, width, width + 0.2f);
        }
    }

    // Rule (Character.ManageTailLength): the tail grows from the spawn point up to the snake's length, then the
    // oldest end is cut back along its segment so the tail keeps its length through turns and growth.
    [Fact]
    public void TailIsTrimmedToItsLength()
    {
        using (var play = Round())
        {
            var player = play.Scene.Player;
            play.Run("dpad up", "wait 1");
            Assert.InRange(player.GetTailLength(), 4, 6);
            foreach (string step in new[] { "dpad right", "wait 1", "dpad up", "wait 1.5", "dpad left", "wait 2" })
            {
                play.Run(step);
                if (step.StartsWith("wait") && step != "wait 1")
                {
                    Assert.InRange(player.GetTailLength(), player.TailLength - 1, player.TailLength);
                    Vector2[] line = player.edgeCollider.points;
                    for (int i = 1; i < line.Length; i++)
                    {
                        Vector2 a = line[i - 1], b = line[i];
                        Assert.True(a.x == b.x || a.y == b.y, "tail segment not axis-aligned");
                    }
                    // Only the oldest segment is cut: without it the tail is shorter than its length.
                    Assert.True(Enumerable.Range(2, line.Length - 2).Sum(k => Vector2.Distance(line[k - 1], line[k])) < player.GetTailLength() - .01f);
                }
            }
        }
    }

    // Rule (CollectiblePool): eaten pellets are parked and reused, never new ones made; the area is refilled to
    // its minimum; with none parked, only pellets more than 50 from the camera are taken back.
    [Fact]
    public void PelletsAreRecycledAndTheAreaKeptAtItsMinimum()
    {
        using (var play = new Play())
        {
            play.Run("wait 1");
            var pool = CollectiblePool.Instance;
            Collectible[] pellets = pool.GetComponentsInChildren<Collectible>();
            Assert.Equal(600, pellets.Length);
            // refilled in batches of 20 while below 350 (bots may have eaten a few since the last batch)
            Assert.InRange(InArea(pellets), 345, 369);

            foreach (Collectible c in pellets.Where(c => Mathf.Abs(c.transform.position.x) < 60).Take(100).ToList())
            {
                pool.ReturnCollectible(c);
                Assert.Equal(new Vector3(-1000, -1000, 0), c.transform.position);
            }
            Assert.True(InArea(pellets) < 270);
            play.Run("wait 0.3");
            Assert.InRange(InArea(pellets), 345, 369);
            Assert.Equal(600, pool.GetComponentsInChildren<Collectible>().Length);

            Vector3 camera = FollowingCamera.Instance.transform.position;
            var before = pellets.ToDictionary(c => c, c => c.transform.position);
            int parked = before.Values.Count(p => p.x == -1000);
            var taken = new List<Collectible>();
            for (int i = 0; i <= parked; i++)
            {
                taken.Add(pool.GetCollectible());
            }
            Assert.Equal(parked + 1, taken.Distinct().Count());
            Assert.True(Vector2.Distance(before[taken[parked]], camera) > 50);
            foreach (Collectible c in pellets.Where(c => before[c].x != -1000 && Vector2.Distance(before[c], camera) <= 50))
            {
                Assert.Equal(before[c], c.transform.position);
            }
        }
    }

    // Rule: speed, tail width, head size and camera zoom grow in steps with the length (Values.json tuning), and
    // level off at the maximum; boost is refused at the start length.
    [Fact]
    public void SpeedWidthHeadSizeAndZoomGrowInSteps()
    {
        using (var play = Round())
        {
            var player = play.Scene.Player;
            // A second camera removes itself and leaves the zoom on the scene's camera.
            var second = new GameObject("Camera 2");
            second.AddComponent<Camera>();
            second.AddComponent<FollowingCamera>();
            play.Run("boost on", "dpad up", "wait 0.02");
            Assert.Equal(5.2f, Speed(play), 3);
            play.Run("boost off");

            // length, speed, head scale, tail width, camera size
            float[][] table =
            {
                new[] { 10, 5.2f, 1.0333f, 0.6333f, 12.5f }, new[] { 30, 5.6f, 1.1f, 0.7f, 14f }, new[] { 60, 6.2f, 1.2f, 0.8f, 15f },
                new[] { 100, 7.6667f, 1.3333f, 0.9333f, 17.5f }, new[] { 150, 8f, 1.5f, 1.1f, 20f }, new[] { 300, 9f, 2f, 1.6f, 22.5f },
            };
            foreach (float[] row in table)
            {
                play.Scene.Game.StartGame((int)row[0]);
                play.Run("wait 0.1", "dpad up");
                // a pellet eaten at the spawn point adds at most a step of one length
                Assert.InRange(player.TailLength, (int)row[0], (int)row[0] + 1);
                play.Run("wait 0.02");
                Near(row[1], Speed(play));
                Near(row[2], player.transform.localScale.x);
                Near(row[3], player.tailRenderer.startWidth);
                Assert.Equal(row[4], FollowingCamera.Instance.TargetSize);
            }
            play.Run("wait 1.5");
            Assert.Equal(22.5f, FollowingCamera.Instance._Camera.orthographicSize, 1);
        }
    }
}

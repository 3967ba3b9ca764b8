/*
 * Drives a shown Form1 through its repaint, Add Ball and Reset paths and checks the physics world
 * it keeps. Each test seeds the form's private random source, shows the form and calls Refresh to
 * advance frames, as Program's timer does. Buttons are found by their text and clicked. Balls are
 * told apart from platforms by membership in staticBodies. Each body's ObjectTag is read as a
 * Polygon whose Points, in panel coordinates, are checked for falling, overlap, shape and leaving
 * the panel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using JelloPhysics;
using Microsoft.Xna.Framework;
using WinFormDemo;
using Xunit;

namespace WinFormDemo.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// The seeded Random replaces the private rand field before the first repaint, so a given
        /// seed gives the same layout on every run. The string must match the field's name in
        /// Form1, or GetField returns null and SetValue throws.
        /// </summary>
        private static Form1 ShowForm(int seed)
        {
            Form1 form = new Form1();
            typeof(Form1).GetField("rand", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, new Random(seed));
            form.Show();
            return form;
        }

        private static void Press(Form1 form, string text)
        {
            // Single throws unless exactly one button has this text, which fails the test.
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        private static List<Body> Balls(Form1 form)
        {
            // A ball is any world body that is not in staticBodies.
            return form.world.Cast<Body>().Except(form.staticBodies).ToList();
        }

        private static List<CPoint> Points(Body body)
        {
            // The cast throws if a body's tag is not a Polygon.
            return ((Polygon)body.ObjectTag).Points;
        }

        // Platforms are convex: a point is deep inside when it lies farther than margin inside every edge.
        private static bool DeepInside(CPoint p, List<CPoint> quad, float margin)
        {
            // side holds the sign of the first edge's distance, and 0 means no edge has been seen
            // yet. Later edges must match it, so either winding works. For the square
            // (0,0),(10,0),(10,10),(0,10) with p (5,5) and margin 3, the first edge gives d =
            // (10·5 − 0)/10 = 5, so it passes and side becomes 1.
            int side = 0;
            for (int i = 0; i < quad.Count; i++)
            {
                CPoint a = quad[i];
                CPoint b = quad[(i + 1) % quad.Count];
                float dx = b.X - a.X;
                float dy = b.Y - a.Y;
                // Signed perpendicular distance from p to the line through a and b: the cross
                // product of the edge and a→p, divided by the edge length.
                float d = (dx * (p.Y - a.Y) - dy * (p.X - a.X)) / (float)Math.Sqrt(dx * dx + dy * dy);
                if (Math.Abs(d) < margin || (side != 0 && Math.Sign(d) != side))
                {
                    return false;
                }
                side = Math.Sign(d);
            }
            return true;
        }

        [Fact]
        public void FirstFrameLaysOutTenTaggedPlatforms()
        {
            using (Form1 form = ShowForm(1))
            {
                Control panel = form.Controls["LayoutRoot"];
                form.Refresh();

                Assert.Equal(10, form.staticBodies.Count);
                Assert.All(form.staticBodies, b => Assert.Equal(4, Points(b).Count));
                // The world keeps just the platforms that reach into the panel.
                List<Body> onPanel = form.staticBodies.Where(b => Points(b).Any(p => p.X >= 0 && p.X < panel.Width && p.Y >= 0 && p.Y < panel.Height)).ToList();
                Assert.NotEmpty(onPanel);
                // Assert.Equal on sequences compares in order. The world must therefore hold
                // exactly those platforms, in staticBodies' order, and nothing else.
                Assert.Equal(onPanel, form.world.Cast<Body>());

                // Each repaint draws a full-panel frame off-screen; frames must not pile up in memory.
                Process process = Process.GetCurrentProcess();
                long before = process.WorkingSet64;
                for (int i = 0; i < 100; i++)
                {
                    form.Refresh();
                    // Update makes the panel's pending paint run now, so each of the 100 passes
                    // really draws a frame.
                    panel.Update();
                }
                process.Refresh();
                // The working set may grow by at most 100 MiB (100L << 20 = 104,857,600 bytes).
                // The lower bound of long.MinValue lets it shrink freely.
                Assert.InRange(process.WorkingSet64 - before, long.MinValue, 100L << 20);
            }
        }

        [Fact]
        public void AddBallDropsABallThatFalls()
        {
            using (Form1 form = ShowForm(2))
            {
                form.Refresh();
                Press(form, "Add Ball");
                form.Refresh();

                // Platforms have 4 points, so the only 20-point polygon is the new ball.
                Polygon ball = form.ballList.Single(p => p.Points.Count == 20);
                List<CPoint> start = ball.Points;
                for (int i = 0; i < 5; i++)
                {
                    form.Refresh();
                }
                // Zip pairs points by index. Panel Y grows downward, so every point must end up
                // with a larger Y after five frames.
                Assert.All(ball.Points.Zip(start, (now, then) => now.Y - then.Y), moved => Assert.True(moved > 0));
            }
        }

        [Fact]
        public void BallsLandOnPlatformsWithoutSinkingThrough()
        {
            using (Form1 form = ShowForm(3))
            {
                for (int frame = 0; frame < 400; frame++)
                {
                    // Balls are added at frames 0, 40, 80, 120 and 160, and the last 200 frames
                    // let them settle.
                    if (frame % 40 == 0 && frame < 200)
                    {
                        Press(form, "Add Ball");
                    }
                    form.Refresh();
                    foreach (Body ball in Balls(form))
                    {
                        // Intersect keeps only the platforms that are still in the world.
                        foreach (Body platform in form.world.Cast<Body>().Intersect(form.staticBodies))
                        {
                            // A point may sink up to 3 units past a platform edge before the test
                            // fails.
                            Assert.DoesNotContain(Points(ball), p => DeepInside(p, Points(platform), 3f));
                        }
                    }
                }

                // Some balls rest on a platform, squashed a little but still round.
                Assert.NotEmpty(Balls(form));
                Assert.All(Balls(form), b =>
                {
                    List<CPoint> points = Points(b);
                    // Width over height of the ball's bounding box: 30 wide by 25 tall gives 1.2,
                    // which lies within 0.7–1.4.
                    float ratio = (points.Max(p => p.X) - points.Min(p => p.X)) / (points.Max(p => p.Y) - points.Min(p => p.Y));
                    Assert.InRange(ratio, 0.7f, 1.4f);
                });
            }
        }

        [Fact]
        public void ResetReplacesThePlatformsAndKeepsTheBalls()
        {
            using (Form1 form = ShowForm(4))
            {
                form.Refresh();
                Press(form, "Add Ball");
                form.Refresh();
                List<Body> oldPlatforms = form.staticBodies.ToList();
                Body ball = Balls(form).Single();

                // No Refresh follows, so the assertions see only what Reset itself leaves.
                Press(form, "Reset");

                Assert.Equal(10, form.staticBodies.Count);
                Assert.Empty(form.staticBodies.Intersect(oldPlatforms));
                // The set comparison ignores order. The world must hold the ten new platforms plus
                // the surviving ball, and nothing else.
                Assert.True(new HashSet<Body>(form.world.Cast<Body>()).SetEquals(form.staticBodies.Concat(new[] { ball })));
            }
        }

        [Fact]
        public void BodyThatLeavesThePanelIsDropped()
        {
            using (Form1 form = ShowForm(5))
            {
                form.Refresh();
                Press(form, "Add Ball");
                form.Refresh();
                Body ball = Balls(form).Single();
                Polygon polygon = (Polygon)ball.ObjectTag;

                foreach (PointMass p in ball)
                {
                    // Every point moves 100 units toward negative Y. The test expects this to put
                    // the ball outside the panel, so the next Refresh must drop it from both the
                    // world and ballList.
                    p.Position += new Vector2(0, -100);
                }
                form.Refresh();

                Assert.DoesNotContain(ball, form.world.Cast<Body>());
                Assert.DoesNotContain(polygon, form.ballList);
            }
        }

        [Fact]
        public void ZeroSizedPanelAdvancesNothing()
        {
            using (Form1 form = ShowForm(6))
            {
                form.Controls["LayoutRoot"].Size = Size.Empty;
                Press(form, "Add Ball");
                // These positions are read after Add Ball, so the new ball's points count too.
                // After one Refresh none may have moved, and no platforms may exist.
                List<float> before = form.world.Cast<Body>().SelectMany(b => b).Select(p => p.Position.Y).ToList();

                form.Refresh();

                Assert.Empty(form.staticBodies);
                Assert.Equal(before, form.world.Cast<Body>().SelectMany(b => b).Select(p => p.Position.Y));
            }
        }
    }
}

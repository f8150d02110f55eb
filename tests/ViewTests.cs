/*
 * Checks what the game draws and the rendering pieces it uses: the fighter's pixel, explosion
 * particles, the bloom pass, the shield unit and picking of the aim point against the stage.
 * Pixels are read through GameRun.Pixel at points that OnScreen maps from world positions, and
 * drawing or picking code is run directly inside InDraw, where a graphics device is at hand. Pick
 * and LiveParticles are local helpers; Count and PlaceEnemy come from PlayTests.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BloomPostprocess;
using Particles3DSample;
using Xunit;

namespace ShadowMapping.Tests
{
    public class ViewTests
    {
        [Fact]
        public void View_TheFighterIsDrawnWhereItStandsAndNotWhileHidden()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // The fighter is put at (300, -18, 300), and two Steps are taken before its pixel
                // is read.
                run.Set("model_pos", new Vector3(300, -18, 300));
                run.Step(2);
                Point fighter = run.OnScreen(run.Get<Vector3>("model_pos"));
                Assert.NotEqual(Color.Black, run.Pixel(fighter));

                run.Set("ziki_show", false);
                // This read follows the Set with no Step between them, and the pixel must already
                // be black.
                Assert.Equal(Color.Black, run.Pixel(fighter));
            }
        }

        [Fact]
        public void View_AHitExplodesInParticlesThatLiveOutTheirDuration()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                ParticleSystem explosion = run.Get<ParticleSystem>("explosionParticles");
                Assert.Equal(0, LiveParticles(explosion));
                int enemy = PlayTests.PlaceEnemy(run, 2, run.Get<Vector3>("model_pos") + new Vector3(0, -11, 300));
                // teki_shoot is turned off for the placed enemy before the trigger is held.
                run.Get<bool[]>("teki_shoot")[enemy] = false;
                run.Stick(Axis.RightTrigger, 1);
                // The trigger stays held until teki_life falls under 3, within 60 frames, and is
                // then released.
                run.StepUntil(() => run.Get<int[]>("teki_life")[enemy] < 3, 60, "The shot did not hit.");
                run.Stick(Axis.RightTrigger, 0);

                run.Step(5);
                Assert.True(LiveParticles(explosion) > 0);
                // The blast is looked for 60 units above the enemy, where the red channel must
                // exceed 60.
                Vector3 blast = run.Get<Vector3[]>("teki_pos")[enemy] + new Vector3(0, 60, 0);
                Color pixel = run.Pixel(run.OnScreen(blast));
                Assert.True(pixel.R > 60, "The explosion is not on the screen: " + pixel);

                // Once every shot and explosion flag has cleared, 61 more frames must leave no
                // live particle.
                run.StepUntil(() => PlayTests.Count(run.Get<bool[]>("tama_show")) + PlayTests.Count(run.Get<bool[]>("explosion_show")) == 0, 60, "The shots did not end.");
                run.Step(61);
                Assert.Equal(0, LiveParticles(explosion));
            }
        }

        [Fact]
        public void Bloom_BrightPartsGlowIntoTheirSurroundingsAndADarkSceneStaysAsItIs()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                // One Step is taken first so that the game's bloom component is ready to be
                // fetched.
                run.Step();
                BloomComponent bloom = run.Get<BloomComponent>("bloom");
                Color[] row = null;
                Color[] dark = null;
                run.InDraw(device =>
                {
                    SpriteBatch sprites = new SpriteBatch(device);
                    Texture2D white = new Texture2D(device, 1, 1);
                    white.SetData(new[] { Color.White });

                    bloom.BeginDraw();
                    device.Clear(Color.Black);
                    sprites.Begin();
                    // A 40 by 40 white square covers x 600 to 639 and y 340 to 379; the row read
                    // below is at y 360 starting at x 580.
                    sprites.Draw(white, new Rectangle(600, 340, 40, 40), Color.White);
                    sprites.End();
                    bloom.Draw(new GameTime());
                    row = new Color[80];
                    device.GetBackBufferData(new Rectangle(580, 360, 80, 1), row, 0, row.Length);

                    bloom.BeginDraw();
                    device.Clear(new Color(40, 40, 40));
                    bloom.Draw(new GameTime());
                    dark = new Color[64 * 36];
                    device.GetBackBufferData(new Rectangle(608, 342, 64, 36), dark, 0, dark.Length);
                });

                // row[40] is x 620 inside the square and must stay white; row[15] at x 595 and
                // row[65] at x 645 lie 5 pixels outside it on each side and must pick up glow.
                Assert.Equal(Color.White, row[40]);
                Assert.True(row[15].R > 0, "No glow beside the bright patch.");
                Assert.True(row[65].R > 0, "No glow beside the bright patch.");
                // A flat grey of 40 with nothing bright in it must come through bloom unchanged in
                // every pixel read.
                Assert.All(dark, pixel => Assert.Equal(new Color(40, 40, 40), pixel));
            }
        }

        [Fact]
        public void Shield_ACollectedUnitOrbitsAndDestroysAnEnemyShotThatReachesIt()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // sgu is set to 1, so after a Step only the first of the two units must show.
                run.Set("sgu", 1);
                run.Step();
                Assert.Equal(new[] { true, false }, run.Get<bool[]>("sgu_show"));
                Vector3 unit = run.Get<Vector3[]>("sgu_pos")[0];
                // The unit must lie 100 units from the world origin in X and Z, within 1.
                Assert.Equal(100, Vector2.Distance(new Vector2(unit.X, unit.Z), Vector2.Zero), 1);

                // An enemy shot is planted right on the unit with a tiny life; after one Step it
                // must be gone and hp must still be 3.
                run.Get<bool[]>("teki_tama_show")[0] = true;
                run.Get<Vector3[]>("teki_tama_pos")[0] = unit;
                run.Get<float[]>("teki_tama_life")[0] = 0.001f;
                run.Step();
                Assert.False(run.Get<bool[]>("teki_tama_show")[0]);
                Assert.Equal(3, run.Get<int>("hp"));
            }
        }

        [Fact]
        public void Picking_OverTheStageTheTargetLiesOnItsTriangleElsewhereOnTheGround()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                Matrix view;
                // Aiming at x 3 hits stage_tripic1; the target must keep X 3 and Z 0, lie on the
                // picked triangle's plane and sit at Y 10.
                Assert.Equal("stage_tripic1", Pick(run, 3, out view));
                Vector3 target = run.Get<Vector3>("syojun_vec3");
                VertexPositionColor[] triangle = run.Get<VertexPositionColor[]>("pickedTriangle");
                Assert.Equal(new Vector2(3, 0), new Vector2(target.X, target.Z));
                Plane plane = new Plane(triangle[0].Position, triangle[1].Position, triangle[2].Position);
                Assert.Equal(0, plane.DotCoordinate(target), 3);
                Assert.Equal(10, target.Y, 3);

                // At x 500 nothing is picked, and the target falls to Y -29.
                Assert.Null(Pick(run, 500, out view));
                Assert.Equal(new Vector3(500, -29, 0), run.Get<Vector3>("syojun_vec3"));
                // The reticle must equal the target projected with the frame's own projection and
                // the view returned by Pick.
                Vector3 screen = run.Game.GraphicsDevice.Viewport.Project(new Vector3(500, -29, 0), run.Get<Matrix>("projection"), view, Matrix.Identity);
                Assert.Equal(new Vector2(screen.X, screen.Y), run.Get<Vector2>("syojun_pos"));
            }
        }

        // Aims in a jump at (x, 0) from above and picks, all in one drawn frame, and ends the jump
        // there: while it lasts, the game's own updates move the aim, the camera and pick again.
        static string Pick(GameRun run, float x, out Matrix view)
        {
            string picked = null;
            Matrix camera = Matrix.Identity;
            run.InDraw(device =>
            {
                run.Set("jump_fg", 500f);
                run.Set("model_pos", new Vector3(0, 300, -160));
                run.Set("syojun_vec3_base", new Vector3(x, -100, 160));
                run.Call("UpdatePicking", new GameTime());
                picked = run.Get<string>("pickedModelName");
                // The view is read in the same frame as the pick so the caller's projection check
                // uses the camera the pick used.
                camera = run.Get<Matrix>("view");
                run.Set("jump_fg", 0f);
            });
            view = camera;
            return picked;
        }

        static int LiveParticles(ParticleSystem system)
        {
            // particleCount is a non-public field read by reflection, so renaming it in
            // ParticleSystem makes GetField return null and this line throw.
            return (int)typeof(ParticleSystem).GetField("particleCount", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(system);
        }
    }
}

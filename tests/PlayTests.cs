/*
 * Drives the running game through play scenarios and checks its state, reading and writing game
 * fields by their names through GameRun. Each test asks ChildProcess.RunElsewhere whether to go
 * on, opens a GameRun in a using block so it is disposed even when an assertion throws, brings the
 * game into play, sets sticks, triggers or buttons, advances frames with Step or StepUntil and
 * asserts on the fields. The tests rely on a stick value holding until it is set again, so each
 * phase puts the axes it no longer wants back to 0. Count and PlaceEnemy are shared helpers that
 * ViewTests also calls.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace ShadowMapping.Tests
{
    public class PlayTests
    {
        [Fact]
        public void Drive_SticksMoveTurnStrafeAndTiltTheFighter()
        {
            // When RunElsewhere answers true, this call returns without running the scenario; the
            // body below runs only when it answers false, and every test here opens the same way.
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // Position and camera direction are taken before any input as the baseline that
                // the first phase is measured against.
                Vector3 start = run.Get<Vector3>("model_pos");
                Vector3 forward = run.Get<Vector3>("cameraForward");

                run.Stick(Axis.LeftY, 1);
                run.Stick(Axis.RightY, 1);
                run.Step(30);
                Vector3 moved = run.Get<Vector3>("model_pos") - start;
                // The dot product with the starting forward counts only movement along that
                // direction, so sideways drift does not help; 30 frames must add up to more than
                // 100 units.
                Assert.True(Vector3.Dot(moved, forward) > 100, "Both sticks forward did not drive forward.");
                Assert.True(run.Get<float>("model_X_rot") > 0, "The fighter did not pitch forward.");
                // Exact equality: with both sticks pushed forward, the camera direction must not
                // change at all.
                Assert.Equal(forward, run.Get<Vector3>("cameraForward"));

                // LeftY goes back to 0 while RightY stays at 1, so only the right stick pushes;
                // cameraForward.X must then grow by more than 0.1 within 10 frames.
                run.Stick(Axis.LeftY, 0);
                run.Step(10);
                Assert.True(run.Get<Vector3>("cameraForward").X > forward.X + 0.1f, "The right stick alone did not turn right.");

                run.Stick(Axis.RightY, 0);
                // Both X axes at -1 are expected to move the fighter along positive cameraRight,
                // by over 50 units in 20 frames, and to leave model_Z_rot negative.
                run.Stick(Axis.LeftX, -1);
                run.Stick(Axis.RightX, -1);
                Vector3 before = run.Get<Vector3>("model_pos");
                // cameraRight is read before stepping so the strafe is measured against the
                // direction in force when the sticks were set.
                Vector3 right = run.Get<Vector3>("cameraRight");
                run.Step(20);
                Assert.True(Vector3.Dot(run.Get<Vector3>("model_pos") - before, right) > 50, "Both sticks sideways did not strafe.");
                Assert.True(run.Get<float>("model_Z_rot") < 0, "The fighter did not roll.");

                run.Stick(Axis.LeftX, 0);
                run.Stick(Axis.RightX, 0);
                // Right stick forward with left stick back: the position must stay exactly the
                // same while cameraForward changes, a turn in place.
                run.Stick(Axis.RightY, 1);
                run.Stick(Axis.LeftY, -1);
                before = run.Get<Vector3>("model_pos");
                forward = run.Get<Vector3>("cameraForward");
                run.Step(10);
                Assert.Equal(before, run.Get<Vector3>("model_pos"));
                Assert.NotEqual(forward, run.Get<Vector3>("cameraForward"));
            }
        }

        [Fact]
        public void Shoot_ATriggerFiresByPowerUpAndHitsCostLifeUntilTheKill()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // A type 5 enemy is put 300 units along +Z and 11 below the fighter, where the
                // shots of the presses below are expected to reach it.
                int slot = PlaceEnemy(run, 5, run.Get<Vector3>("model_pos") + new Vector3(0, -11, 300));
                int score = run.Get<int>("score");

                // The trigger is held for one Step and released, making a single press, so exactly
                // one tama_show flag may be set.
                run.Stick(Axis.RightTrigger, 1);
                run.Step();
                run.Stick(Axis.RightTrigger, 0);
                Assert.Equal(1, Count(run.Get<bool[]>("tama_show")));
                // One hit is expected to bring this enemy's teki_life to 1, show an hp marker and
                // add 50 to the score.
                run.StepUntil(() => run.Get<int[]>("teki_life")[slot] == 1, 60, "The shot did not hit.");
                Assert.Contains(true, run.Get<bool[]>("hp_show"));
                Assert.Equal(score + 50, run.Get<int>("score"));

                // Waits for every shot to end and for shoot_waittime to run down to 0, so the next
                // press can fire.
                run.StepUntil(() => Count(run.Get<bool[]>("tama_show")) == 0 && run.Get<float>("shoot_waittime") == 0, 60, "The shot did not end.");
                // With shot_powerup at 21, one press is expected to fire five shots at once.
                run.Set("shot_powerup", 21);
                run.Stick(Axis.RightTrigger, 1);
                run.Step();
                run.Stick(Axis.RightTrigger, 0);
                Assert.Equal(5, Count(run.Get<bool[]>("tama_show")));
                run.StepUntil(() => !run.Get<bool[]>("teki_show")[slot], 60, "The enemy was not destroyed.");
                Assert.Contains(true, run.Get<bool[]>("explosion_show"));
                // At least 600 above the start: 50 for the first hit, 50 for a later one and 500
                // on top; >= leaves room for further shots of the volley that hit.
                Assert.True(run.Get<int>("score") >= score + 50 + 50 + 500);
            }
        }

        [Fact]
        public void Jump_TheRightStickAimsAndTheAirShotRaisesAStormThatHurtsEnemiesAround()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // The fighter is put at (400, -18, 0) and one Step is taken before the jump input.
                run.Set("model_pos", new Vector3(400, -18, 0));
                run.Step();
                // LeftX at -1 with RightX at 1 for one frame is the input expected to start a
                // jump, seen as jump_fg above 0.
                run.Stick(Axis.LeftX, -1);
                run.Stick(Axis.RightX, 1);
                run.Step();
                run.Stick(Axis.LeftX, 0);
                run.Stick(Axis.RightX, 0);
                Assert.True(run.Get<float>("jump_fg") > 0, "The fighter did not jump.");
                run.Step(5);
                Vector3 target = run.Get<Vector3>("syojun_vec3");
                Vector2 reticle = run.Get<Vector2>("syojun_pos");
                // The target starts at Y -29, the height Pick in ViewTests also finds on open
                // ground away from the stage.
                Assert.Equal(-29, target.Y);

                // RightY held at 1 for five frames must move the target more than 30 units along
                // +Z and the reticle to a smaller screen Y, which is higher on the screen.
                run.Stick(Axis.RightY, 1);
                run.Step(5);
                run.Stick(Axis.RightY, 0);
                run.Step();
                Assert.True(run.Get<Vector3>("syojun_vec3").Z > target.Z + 30, "The right stick did not move the target.");
                Assert.True(run.Get<Vector2>("syojun_pos").Y < reticle.Y, "The reticle did not move up the screen.");

                target = run.Get<Vector3>("syojun_vec3");
                // One enemy sits on the target and a second 80 units along X from it, to check
                // that the storm reaches beyond the point of impact.
                int hit = PlaceEnemy(run, 2, target);
                int near = PlaceEnemy(run, 2, target + new Vector3(80, 0, 0));
                // The air shot is only fired once jump_fg has passed 100, which must happen within
                // 30 frames.
                run.StepUntil(() => run.Get<float>("jump_fg") > 100, 30, "The jump did not go on.");
                run.Stick(Axis.LeftTrigger, 1);
                run.Step();
                run.Stick(Axis.LeftTrigger, 0);
                // The air shot is found as the first slot whose tama_ground_type flag is set.
                int shot = Array.IndexOf(run.Get<bool[]>("tama_ground_type"), true);
                Assert.True(shot >= 0, "No air shot was fired.");
                Vector3 way = target - run.Get<Vector3[]>("tama_pos")[shot];
                way.Normalize();
                // A dot product above 0.99 between unit vectors means the shot heading is within
                // about 8 degrees of the line to the target.
                Assert.True(Vector3.Dot(way, run.Get<Vector3[]>("tama_muki")[shot]) > 0.99f, "The air shot does not fly at the target.");

                run.StepUntil(() => Array.IndexOf(run.Get<bool[]>("storm_show"), true) >= 0, 90, "The air shot raised no storm.");
                // Both enemies must end with teki_life under 3, the one beside the hit as well as
                // the one on it.
                run.StepUntil(() => run.Get<int[]>("teki_life")[near] < 3, 60, "The storm did not hurt the enemy beside the hit.");
                Assert.True(run.Get<int[]>("teki_life")[hit] < 3);
            }
        }

        [Fact]
        public void Items_PowerUpEnergyOneUpAndShieldsAreTakenAndUntakenOnesVanish()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // hp is lowered to 2 so that taking the energy item can be seen bringing it to 3.
                run.Set("hp", 2);
                int zanki = run.Get<int>("zanki");
                Vector3 here = run.Get<Vector3>("model_pos");
                // The slots are edited directly in the arrays Get returns, and the Step below is
                // expected to act on those edits.
                float[] show = run.Get<float[]>("powerup_show");
                int[] kind = run.Get<int[]>("powerup_syurui");
                Vector3[] position = run.Get<Vector3[]>("powerup_pos");
                for (int i = 0; i < 6; i++)
                {
                    // Six items at the fighter's own position with kinds 1, 3, 4, 5, 5 and 5; the
                    // asserts below expect shot_powerup 11, hp 3, one more zanki and sgu 2,
                    // although three of the items are kind 5.
                    show[i] = 0.001f;
                    kind[i] = new[] { 1, 3, 4, 5, 5, 5 }[i];
                    position[i] = here;
                }
                // Slot 6 lies 1000 units away and is never taken, but with show at 9990 it is
                // expected to drop to 0 after a single Step.
                show[6] = 9990;
                kind[6] = 0;
                position[6] = here + new Vector3(1000, 0, 0);
                run.Step();

                Assert.Equal(11, run.Get<int>("shot_powerup"));
                Assert.Equal(3, run.Get<int>("hp"));
                Assert.Equal(zanki + 1, run.Get<int>("zanki"));
                Assert.True(run.Get<float>("show_get1up") > 0);
                Assert.Equal(2, run.Get<int>("sgu"));
                Assert.Equal(0, show[6]);
                // sgu_show is checked one frame later, after sgu has become 2.
                run.Step();
                Assert.Equal(new[] { true, true }, run.Get<bool[]>("sgu_show"));
            }
        }

        [Fact]
        public void TargetArrows_ShowWhileRBIsHeldPointingFromEachTarget()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                // The right shoulder stays held for the Step, and yazirushi_open must be true
                // while it is.
                run.Button(Pad.RightShoulder, true);
                run.Step();
                Assert.True(run.Get<bool>("yazirushi_open"));
                bool[] teki_show = run.Get<bool[]>("teki_show");
                int[] teki_no = run.Get<int[]>("teki_no");
                int targets = 0;
                // Counts the visible slots with teki_no 2; the test expects 3 of them and one
                // arrow shown for each.
                for (int i = 0; i < teki_show.Length; i++)
                {
                    if (teki_show[i] && teki_no[i] == 2)
                    {
                        targets++;
                    }
                }
                Assert.Equal(3, targets);
                Assert.Equal(targets, Count(run.Get<bool[]>("yazirushi_show")));
                // Only the first arrow is checked: a negative Z is taken to mean it points from
                // the target toward the fighter.
                Assert.True(run.Get<Vector3[]>("yazirushi_pos")[0].Z < 0, "The arrow does not point from the target to the fighter.");
                run.Button(Pad.RightShoulder, false);
                run.Step();
                Assert.False(run.Get<bool>("yazirushi_open"));
            }
        }

        [Fact]
        public void Enemies_StagePlacesThemGatesSpawnMoreAndTheyMoveAndShoot()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToStage(3);
                // Stage 3 must start with 22 visible enemies, none placed at negative Z.
                Assert.Equal(22, Count(run.Get<bool[]>("teki_show")));
                // Clone keeps the start positions apart from the array the game goes on updating,
                // so the later comparison is against the real start.
                Vector3[] start = (Vector3[])run.Get<Vector3[]>("teki_pos").Clone();
                Assert.DoesNotContain(start, at => at.Z < 0);

                // The first free slot is recorded before the spawn so the newcomer can be found in
                // it.
                int spawned = Array.IndexOf(run.Get<bool[]>("teki_show"), false);
                // encount_timer is set to 5990 so that a spawn must come within 10 frames.
                run.Set("encount_timer", 5990f);
                run.StepUntil(() => Count(run.Get<bool[]>("teki_show")) == 23, 10, "No enemy came in at a gate.");
                Vector3 at = run.Get<Vector3[]>("teki_pos")[spawned];
                // The newcomer must be within 10 units of some gate; zero entries of gate_pos are
                // left out of the match.
                Assert.Contains(run.Get<Vector3[]>("gate_pos"), gate => gate != Vector3.Zero && Vector3.Distance(gate, at) < 10);

                run.Step(60);
                Vector3[] now = run.Get<Vector3[]>("teki_pos");
                // After 60 frames at least one of the 22 starting enemies must have left its start
                // position.
                Assert.Contains(System.Linq.Enumerable.Range(0, 22), i => now[i] != start[i]);

                // The fighter is put 300 units along -Z and 11 above the first enemy's start, and
                // some enemy shot must appear within 300 frames.
                run.Set("model_pos", start[0] + new Vector3(0, 11, -300));
                run.StepUntil(() => Array.IndexOf(run.Get<bool[]>("teki_tama_show"), true) >= 0, 300, "No enemy shot.");
            }
        }

        internal static int Count(bool[] flags)
        {
            // Number of set flags; an empty array gives 0.
            return Array.FindAll(flags, flag => flag).Length;
        }

        /// <summary>
        /// Puts an enemy of the type at the position, as the stage code does, and answers its slot.
        /// </summary>
        internal static int PlaceEnemy(GameRun run, int type, Vector3 position)
        {
            // The slot is read before the call, as the first free one that SetTekiPara is expected
            // to fill; with no free slot IndexOf gives -1.
            int slot = Array.IndexOf(run.Get<bool[]>("teki_show"), false);
            run.Call("SetTekiPara", type, position);
            return slot;
        }
    }
}

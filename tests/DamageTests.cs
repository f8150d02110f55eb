using Microsoft.Xna.Framework;
using Xunit;

namespace ShadowMapping.Tests
{
    public class DamageTests
    {
        [Fact]
        public void Damage_ShotsAndContactCostHpAMissSpendsALifeAndGameOverBReturnsToTheTitle()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                run.Set("zanki", 1);
                Vector3 here = run.Get<Vector3>("model_pos");

                EnemyShotAt(run, here);
                run.Step();
                Assert.Equal(2, run.Get<int>("hp"));

                run.StepUntil(() => run.Get<float>("dmgtime") == 0, 90, "The damage window did not end.");
                int enemy = PlayTests.PlaceEnemy(run, 5, here + new Vector3(10, 0, 10));
                run.Step();
                Assert.False(run.Get<bool[]>("teki_show")[enemy]);
                Assert.Equal(1, run.Get<int>("hp"));
                run.Step();
                Assert.Equal(3, run.Get<int>("bgm_no"));

                run.StepUntil(() => run.Get<float>("dmgtime") == 0, 90, "The damage window did not end.");
                EnemyShotAt(run, here);
                run.Step();
                Assert.Equal(0, run.Get<int>("hp"));
                Assert.False(run.Get<bool>("ziki_show"));
                run.StepUntil(() => run.Get<float>("miss") > 0, 90, "No miss followed.");
                run.StepUntil(() => run.Get<float>("miss") == 0, 300, "The miss did not end.");
                Assert.Equal(0, run.Get<int>("zanki"));
                Assert.Equal(3, run.Get<int>("hp"));
                Assert.True(run.Get<bool>("ziki_show"));

                run.Set("hp", 1);
                run.StepUntil(() => run.Get<float>("ready_screen") == 0, 300, "The ready view did not end.");
                EnemyShotAt(run, run.Get<Vector3>("model_pos"));
                run.StepUntil(() => run.Get<float>("gameover") > 2000, 600, "No game over.");
                run.Press(Pad.B);
                Assert.Equal(1, run.Get<int>("title_screen"));
                Assert.False(run.Get<bool>("main_screen"));
            }
        }

        [Fact]
        public void Retry_AfterTheTimeRunsOutKeepsTheStageAndStartsItAfresh()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToStage(2);
                run.Set("score", 12345);
                run.Set("timer", 0.01f);
                run.StepUntil(() => run.Get<float>("gameover") > 2000, 600, "Running out of time did not end the game.");
                run.Press(Pad.A);
                Assert.Equal(0, run.Get<float>("gameover"));
                Assert.Equal(2, run.Get<int>("stage"));
                Assert.True(run.Get<bool>("main_screen"));
                Assert.Equal(0, run.Get<int>("score"));
                Assert.Equal(3, run.Get<int>("hp"));
                Assert.Equal(4, run.Get<int>("zanki"));
                Assert.True(run.Get<float>("timer") > 299);
                run.Step(2);
                Assert.Equal(7, PlayTests.Count(run.Get<bool[]>("teki_show")));
            }
        }

        [Fact]
        public void Music_FollowsHpFromStageMusicToPinchAndBackAndStopsForAMiss()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                Assert.Equal("bgm_main", run.Music().Name);

                run.Set("hp", 1);
                run.Step();
                run.StepUntil(() => run.Get<bool>("bgmon"), 60, "The pinch music did not start.");
                Assert.Equal(3, run.Get<int>("bgm_no"));
                Assert.Equal("bgm_pinch", run.Music().Name);

                run.Set("hp", 2);
                run.Step();
                run.StepUntil(() => run.Get<bool>("bgmon"), 60, "The stage music did not come back.");
                Assert.Equal(1, run.Get<int>("bgm_no"));
                Assert.Equal("bgm_main", run.Music().Name);

                run.Set("hp", 0);
                run.Set("miss", 0.001f);
                run.Step();
                Assert.Equal(0, run.Get<int>("bgm_no"));
                Assert.True(run.Music().IsPaused);
            }
        }

        static void EnemyShotAt(GameRun run, Vector3 position)
        {
            run.Get<bool[]>("teki_tama_show")[0] = true;
            run.Get<Vector3[]>("teki_tama_pos")[0] = position;
            run.Get<Vector3[]>("teki_tama_muki")[0] = Vector3.Zero;
            run.Get<float[]>("teki_tama_life")[0] = 0.001f;
        }
    }
}

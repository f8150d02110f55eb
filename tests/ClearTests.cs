using Microsoft.Xna.Framework;
using Xunit;

namespace ShadowMapping.Tests
{
    public class ClearTests
    {
        [Fact]
        public void StageClear_TheLastTargetGivesTheBonusRecordsTheStageAndStartsTheNext()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                run.Set("comp_target1", 2);
                int enemy = PlayTests.PlaceEnemy(run, 2, run.Get<Vector3>("model_pos") + new Vector3(0, -11, 200));
                run.Get<int[]>("teki_life")[enemy] = 1;
                int score = run.Get<int>("score");
                run.Stick(Axis.RightTrigger, 1);
                run.StepUntil(() => run.Get<int>("clear_screen") == 1, 60, "The stage was not cleared.");
                run.Stick(Axis.RightTrigger, 0);

                Assert.Equal(score + 50 + 500 + 500 + 20000, run.Get<int>("score"));
                int time = 300 - (int)run.Get<float>("timer");
                Assert.Equal(time, run.Get<int>("view_cleartime"));
                Assert.Equal(time, run.Get<int[]>("besttime")[0]);
                Assert.Equal(run.Get<int>("view_stagescore"), run.Get<int[]>("bestscore")[0]);
                Assert.True(run.Get<int>("view_stagescore") >= 21050);

                run.StepUntil(() => run.Get<int>("clear_screen") == 2, 200, "The next stage was not set up.");
                Assert.Equal(2, run.Get<int>("stage"));
                run.StepUntil(() => run.Get<int>("clear_screen") == 0, 200, "The next stage did not start.");
                Assert.True(run.Get<float>("ready_screen") > 0);
                Assert.Equal(2, run.Get<int>("highstage"));
            }
        }

        [Fact]
        public void BestRecords_KeepTheHigherScoreAndTheShorterTime()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToPlay();
                run.Get<int[]>("bestscore")[0] = 999999;
                run.Get<int[]>("besttime")[0] = 250;
                run.Get<int[]>("bestscore")[1] = 10;
                run.Get<int[]>("besttime")[1] = 1;
                run.Set("comp_target1", 3);
                run.StepUntil(() => run.Get<int>("clear_screen") == 1, 5, "Stage 1 was not cleared.");
                Assert.Equal(999999, run.Get<int[]>("bestscore")[0]);
                Assert.True(run.Get<int[]>("besttime")[0] < 250);

                run.StepUntil(() => run.Get<int>("clear_screen") == 0, 400, "Stage 2 did not start.");
                run.Set("comp_target1", 3);
                run.StepUntil(() => run.Get<int>("clear_screen") == 1, 5, "Stage 2 was not cleared.");
                Assert.Equal(run.Get<int>("view_stagescore"), run.Get<int[]>("bestscore")[1]);
                Assert.Equal(1, run.Get<int[]>("besttime")[1]);
            }
        }

        [Fact]
        public void Trial_EndsAfterStageThreeAndReturnsToTheTitle()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToStage(3);
                run.Set("comp_target1", 8);
                run.StepUntil(() => run.Get<int>("clear_screen") == 1, 5, "Stage 3 was not cleared.");
                run.StepUntil(() => run.Get<bool>("ending_screen"), 200, "The trial did not end.");
                run.Step(2);
                Assert.Equal(1, run.Get<int>("title_screen"));
                Assert.False(run.Get<bool>("main_screen"));
                Assert.Equal(1, run.Get<int>("stage"));
            }
        }

        [Fact]
        public void FullVersion_GoesOnToStageFourAndEndsAfterStageEightOnTheEnding()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            GameRun.SetTrialMode(false);
            using (GameRun run = new GameRun())
            {
                run.ToStage(3);
                run.Set("comp_target1", 8);
                run.StepUntil(() => run.Get<int>("clear_screen") == 2, 200, "Stage 3 was not cleared.");
                Assert.Equal(4, run.Get<int>("stage"));
                run.StepUntil(() => run.Get<int>("clear_screen") == 0, 200, "Stage 4 did not start.");

                run.Set("stage", 8);
                run.Set("comp_target1", 10);
                run.StepUntil(() => run.Get<bool>("ending_screen"), 200, "Stage 8 did not end on the ending.");
                run.StepUntil(() => run.Get<float>("cleartime") > 5500, 200, "The ending did not go on.");
                Assert.True(run.Get<bool>("main_screen"));
                run.Press(Pad.A);
                Assert.Equal(1, run.Get<int>("title_screen"));
                Assert.False(run.Get<bool>("ending_screen"));
            }
        }
    }
}

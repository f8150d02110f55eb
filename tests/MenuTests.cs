using Xunit;

namespace ShadowMapping.Tests
{
    public class MenuTests
    {
        [Fact]
        public void HowToPlay_AGoesThroughFourPagesToTheTitleBGoesBack()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToTitle();
                run.Press(Pad.B);
                Assert.Equal(5, run.Get<int>("title_screen"));
                foreach (int page in new[] { 6, 5, 6, 7, 8, 7, 8, 1 })
                {
                    run.Settle();
                    run.Press(page > run.Get<int>("title_screen") || page == 1 ? Pad.A : Pad.B);
                    Assert.Equal(page, run.Get<int>("title_screen"));
                }
            }
        }

        [Fact]
        public void ModeSelect_StickMovesBetweenNewGameAndLoadAStartsStageOne()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToTitle();
                run.Press(Pad.Start);
                Assert.Equal(2, run.Get<int>("title_screen"));
                run.Settle();
                run.Tilt(Axis.LeftY, -1);
                Assert.Equal(1, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Tilt(Axis.LeftY, -1);
                Assert.Equal(0, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Tilt(Axis.LeftY, 1);
                Assert.Equal(1, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Press(Pad.A);
                Assert.Equal(4, run.Get<int>("title_screen"));
                run.Settle();
                run.Press(Pad.B);
                Assert.Equal(2, run.Get<int>("title_screen"));
                run.Settle();

                run.Press(Pad.A);
                run.StepUntil(() => run.Get<bool>("main_screen"), 60, "NEW GAME did not start play.");
                Assert.Equal(0, run.Get<int>("title_screen"));
                Assert.Equal(1, run.Get<int>("stage"));
                Assert.True(run.Get<float>("ready_screen") > 0);
                Assert.True(run.Get<float>("timer") > 299);
                run.StepUntil(() => run.Get<bool>("bgmon"), 60, "The stage music did not start.");
                Assert.Equal("bgm_main", run.Music().Name);
            }
        }

        [Fact]
        public void Records_ShowEachStageReachedAndStartTheChosenStage()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun("50000|2|31000|0|0|0|0|0|0|0|120|0|0|0|0|0|0|0"))
            {
                run.ToTitle();
                Assert.Equal(2, run.Get<int>("highstage"));
                run.ToRecords();
                run.Tilt(Axis.LeftY, -1);
                Assert.Equal(1, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Press(Pad.A);
                run.StepUntil(() => run.Get<bool>("main_screen"), 60, "The stage did not start.");
                Assert.Equal(2, run.Get<int>("stage"));
            }
        }

        [Fact]
        public void StageSelect_WrapsAtStageThreeInTrialAndAtTheLastStageReachedInFull()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToTitle();
                run.Set("highstage", 5);
                run.ToRecords();

                run.Tilt(Axis.LeftY, 1);
                Assert.Equal(2, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Tilt(Axis.LeftY, -1);
                Assert.Equal(0, run.Get<int>("select_titlemenu"));
                run.Settle();

                GameRun.SetTrialMode(false);
                run.Tilt(Axis.LeftY, 1);
                Assert.Equal(4, run.Get<int>("select_titlemenu"));
                run.Settle();
                run.Tilt(Axis.LeftY, -1);
                Assert.Equal(0, run.Get<int>("select_titlemenu"));
            }
        }
    }
}

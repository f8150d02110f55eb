/*
 * Follows the game from start-up through the logo, the loading of saved records and the title
 * menu, stepping frames and checking screen fields by name.
 */
using Xunit;

namespace ShadowMapping.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheMakerLogoForAboutThreeSecondsThenTheTitle()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                // The back buffer must be 1280 by 720 before any frame is stepped.
                Assert.Equal(1280, run.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, run.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // After 150 frames the logo must still be alive even though title_screen is
                // already 1.
                run.Step(150);
                Assert.True(run.Get<float>("maker_logo_life") > 0);
                Assert.Equal(1, run.Get<int>("title_screen"));
                // The logo must end within 60 more frames, with main_screen still false.
                run.StepUntil(() => run.Get<float>("maker_logo_life") == 0, 60, "The logo did not end.");
                Assert.False(run.Get<bool>("main_screen"));
            }
        }

        [Fact]
        public void RecordsLoad_FromTheSaveContainerAfterTheLogo()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            // The record string is split on "|": first high, then highstage, then eight bestscore
            // values and eight besttime values, as the asserts below read them back.
            using (GameRun run = new GameRun("91000|4|21000|22000|23000|24000|0|0|0|0|101|102|103|104|0|0|0|0"))
            {
                // The records are checked only after saveok turns true, which must happen within
                // 240 frames.
                run.StepUntil(() => run.Get<bool>("saveok"), 240, "The save device was not handed over.");
                Assert.Equal(91000, run.Get<int>("high"));
                Assert.Equal(4, run.Get<int>("highstage"));
                Assert.Equal(new[] { 21000, 22000, 23000, 24000, 0, 0, 0, 0 }, run.Get<int[]>("bestscore"));
                Assert.Equal(new[] { 101, 102, 103, 104, 0, 0, 0, 0 }, run.Get<int[]>("besttime"));
            }
        }

        [Fact]
        public void Title_AOpensModeSelectBOpensHowToPlayBackExits()
        {
            if (ChildProcess.RunElsewhere(this))
            {
                return;
            }
            using (GameRun run = new GameRun())
            {
                run.ToTitle();
                // A on the title must give title_screen 2 with the first menu entry selected;
                // Settle is called between presses.
                run.Press(Pad.A);
                Assert.Equal(2, run.Get<int>("title_screen"));
                Assert.Equal(0, run.Get<int>("select_titlemenu"));

                run.Settle();
                // B on the menu goes back to 1, B on the title goes to 5, and B there returns to
                // 1.
                run.Press(Pad.B);
                Assert.Equal(1, run.Get<int>("title_screen"));
                run.Settle();
                run.Press(Pad.B);
                Assert.Equal(5, run.Get<int>("title_screen"));
                run.Settle();
                run.Press(Pad.B);
                Assert.Equal(1, run.Get<int>("title_screen"));
                run.Settle();

                // Back stays held and the game must report Exited within 10 frames.
                run.Button(Pad.Back, true);
                run.StepUntil(() => run.Exited, 10, "Back did not exit the game.");
            }
        }
    }
}

/*
 * Reads gamepad input each frame to drive the title menus, pausing, saving, retry and ending
 * screens, and moves the tama slots and resolves their hits on teki. HandleInput reads all four
 * pads, keeps the one numbered by ActiveGP in gpState, and steps a screen state machine keyed on
 * title_screen, with wait and pausetime as shared lockouts. Its blocks are independent ifs run in
 * order, so a transition made early is seen by later blocks in the same call; setting wait nonzero
 * keeps those later blocks idle. UpdateTama walks parallel slot arrays for tama, teki, explosions,
 * storms, powerups and hp gauges, which must all keep matching lengths per family.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Game
    {
        #region Update and Render

        /// <summary>
        /// Handles gamepad input for the title menus, pausing and the game screens.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        private void HandleInput(GameTime gameTime)
        {
            // All four pads are read every frame because the title screens accept a press from any
            // pad, while play listens only to the chosen one.
            GamePadState activePadState1 = GamePad.GetState(PlayerIndex.One);
            GamePadState activePadState2 = GamePad.GetState(PlayerIndex.Two);
            GamePadState activePadState3 = GamePad.GetState(PlayerIndex.Three);
            GamePadState activePadState4 = GamePad.GetState(PlayerIndex.Four);

            // Pad one is the default, so while ActiveGP is 0 (no pad chosen yet) or outside 1 to
            // 4, gpState still follows pad one.
            gpState = GamePad.GetState(PlayerIndex.One);
            if (ActiveGP == 1) { gpState = activePadState1; }
            if (ActiveGP == 2) { gpState = activePadState2; }
            if (ActiveGP == 3) { gpState = activePadState3; }
            if (ActiveGP == 4) { gpState = activePadState4; }

            //ポーズ（パッドが認識しなくなった）--------------------------
            if (title_screen == 0)
            {
                // Pausing on disconnect applies only during play (title_screen 0) and only if not
                // already paused. The final else runs when the chosen pad is still connected or
                // ActiveGP is not 1 to 4; all four pads cannot be disconnected in the first case,
                // so in practice it covers an unchosen pad with every controller gone.
                if (ActiveGP == 1 && activePadState1.IsConnected == false)
                {
                    if (paused == false)
                    {
                        BeginPause(true);
                        // pausetime is set on each pause so that the Start toggles below, which
                        // require pausetime at or below 0, ignore Start until it has counted back
                        // down; without it one held press could pause and unpause in consecutive
                        // frames.
                        pausetime = 0.5f;
                    }
                }
                else if (ActiveGP == 2 && activePadState2.IsConnected == false)
                {
                    if (paused == false)
                    {
                        BeginPause(true);
                        pausetime = 0.5f;
                    }
                }
                else if (ActiveGP == 3 && activePadState3.IsConnected == false)
                {
                    if (paused == false)
                    {
                        BeginPause(true);
                        pausetime = 0.5f;
                    }
                }
                else if (ActiveGP == 4 && activePadState4.IsConnected == false)
                {
                    if (paused == false)
                    {
                        BeginPause(true);
                        pausetime = 0.5f;
                    }
                }
                else
                    if (activePadState1.IsConnected == false
                        && activePadState2.IsConnected == false
                        && activePadState3.IsConnected == false
                        && activePadState4.IsConnected == false
                        && paused == false)
                {
                    BeginPause(true);
                    pausetime = 0.5f;
                }
            }

            //ポーズ------------------------------------------------------
            if ((paused == false) && (pausetime <= 0.00f))
            {
                // Start pauses only during normal play: not on a title screen, not during game
                // over (gameover nonzero) and not on the ending screen.
                if (title_screen == 0)
                {
                    if (gameover == 0 && ending_screen == false)
                    {
                        if (gpState.Buttons.Start == ButtonState.Pressed)//WINDOWSのEscキー
                        {
                            BeginPause(true);
                            pausetime = 0.5f;
                        }
                    }
                }
            }
            else 
                if (paused == true && pausetime <= 0.00f && title_screen == 0)
                {
                    // gpState holds the chosen pad, and the extra connection test means a pause
                    // caused by a lost pad can only be ended from that same pad once it is
                    // reconnected.
                    if (gpState.Buttons.Start == ButtonState.Pressed)//WINDOWSのEscキー
                    {
                        if ((ActiveGP == 1 && activePadState1.IsConnected == true)//起動パッド
                            || (ActiveGP == 2 && activePadState2.IsConnected == true)
                            || (ActiveGP == 3 && activePadState3.IsConnected == true)
                            || (ActiveGP == 4 && activePadState4.IsConnected == true))
                        {
                            pausetime = 0.5f;
                            EndPause();
                        }
                    }
                }

            //タイトル１画面
            if (maker_logo_life == 0
                && title_screen == 1
                && wait == 0)
            {
                // ActiveGP is cleared every frame on this screen and then each pad pressing A or
                // Start overwrites it in turn, so the highest-numbered pressing pad wins; pads 1
                // and 3 pressing together give ActiveGP 3.
                ActiveGP = 0;
                if (activePadState1.Buttons.A == ButtonState.Pressed || activePadState1.Buttons.Start == ButtonState.Pressed)
                {
                    ActiveGP = 1;
                    gpState = activePadState1;
                }
                if (activePadState2.Buttons.A == ButtonState.Pressed || activePadState2.Buttons.Start == ButtonState.Pressed)
                {
                    ActiveGP = 2;
                    gpState = activePadState2;
                }
                if (activePadState3.Buttons.A == ButtonState.Pressed || activePadState3.Buttons.Start == ButtonState.Pressed)
                {
                    ActiveGP = 3;
                    gpState = activePadState3;
                }
                if (activePadState4.Buttons.A == ButtonState.Pressed || activePadState4.Buttons.Start == ButtonState.Pressed)
                {
                    ActiveGP = 4;
                    gpState = activePadState4;
                }

                // A choice moves to screen 2 with the menu cursor and scroll reset; wait is set so
                // screen 2's A handler below does not treat the same press as a menu selection.
                if (ActiveGP > 0)
                {
                    player.PauseBGM();
                    player.PlayBGM("bgm_select");
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    title_screen = 2;
                    wait = 0.001f;
                    select_titlemenu = 0;
                    title_menuscroll = 0;
                }
            }

            //タイトル２画面 モードセレクト
            if ((title_screen == 2)
                || (title_screen == 12))
            {
                // On screen 2, cursor 0 starts stage 1 by going to screen 33, and cursor 1 opens
                // the stage list on screen 4 with the cursor reset. On screen 12 an A press only
                // sets wait.
                if (gpState.Buttons.A == ButtonState.Pressed && wait == 0)
                {
                    if (title_screen == 2 && select_titlemenu == 0)
                    {
                        se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                        title_menuscroll = 0;
                        title_screen = 33;

                        // stage_hanyo is zeroed and StageSelect runs before SetTekiModel, matching
                        // every other stage start in this method; the same order is kept in each
                        // reset path below.
                        stage = 1;
                        stage_hanyo = 0;
                        StageSelect();
                        SetTekiModel(); 
                    }
                    else if (title_screen == 2 && select_titlemenu == 1)
                    {
                        se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                        title_screen = 4;
                        select_titlemenu = 0;
                    }

                    wait = 0.001f;
                }

                // Stick navigation needs a tilt beyond 0.2 either way. Up from 0 wraps to 1 and
                // down from 1 wraps to 0, so the cursor always stays within the two entries.
                if (title_screen == 2 && title_menuscroll == 0 && wait == 0)
                {
                    if (gpState.ThumbSticks.Left.Y > 0.2f && wait == 0)
                    {
                        se_select.Play(option_vol * .1f, 0.0f, 0.0f);
                        select_titlemenu--;
                        // Cursor moves set wait to 0.011, a larger value than the 0.001 used for
                        // screen changes, so holding the stick repeats moves only after wait is
                        // back to 0.
                        wait = 0.011f;
                        if (select_titlemenu <= -1)
                        {
                            select_titlemenu = 1;
                        }
                    }
                    if (gpState.ThumbSticks.Left.Y < -0.2f && wait == 0)
                    {
                        se_select.Play(option_vol * .1f, 0.0f, 0.0f);
                        select_titlemenu++;
                        wait = 0.011f;
                        if (select_titlemenu >= 2)
                        {
                            select_titlemenu = 0;
                        }
                    }
                }

                // B goes back from screen 2 to screen 1 and pauses the music without starting
                // another track.
                if (gpState.Buttons.B == ButtonState.Pressed && wait == 0 && title_screen == 2)
                {
                    player.PauseBGM();
               
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    title_screen = 1;
                    wait = 0.001f;
                }
            }

            //矢印ゲット画面 Rトリガー
            yazirushi_open = false;
            // yazirushi_open is cleared every frame just above, so it is true only in frames where
            // the right shoulder is held during live play: unpaused, on the main screen, no game
            // over, no ending, miss at 0 and hp at least 1.
            if (paused == false && main_screen == true
                && gameover == 0 && ending_screen == false
                && miss == 0 && hp >= 1)
            {
                if (gpState.Buttons.RightShoulder == ButtonState.Pressed)
                {
                    yazirushi_open = true;
                }
            }

            //ポーズ中 Yボタンでセーブしてタイトルへ
            if (paused == true && main_screen == true 
                && gameover == 0 && ending_screen == false)
            {
                // Y while paused in play writes the save (when saveok is set and the storage
                // device is connected) and then resets run state back to stage 1. The save step is
                // skipped entirely if either condition fails, but the reset still happens.
                if (gpState.Buttons.Y == ButtonState.Pressed)
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);

                    //セーブ
                    if (saveok && device.IsConnected)
                    {
                        // The async container open is waited on at once, so this call blocks the
                        // frame until the container is ready; the wait handle is closed after
                        // EndOpenContainer returns.
                        IAsyncResult result = device.BeginOpenContainer("DARK_STORM_BLAST_360_DAT", null, null);
                        result.AsyncWaitHandle.WaitOne();
                        StorageContainer container = device.EndOpenContainer(result);
                        result.AsyncWaitHandle.Close();

                        string filename = "savedata";
                        // The old file is deleted first because OpenOrCreate does not truncate;
                        // writing a shorter record over a longer one would otherwise leave stale
                        // bytes at the end.
                        if (container.FileExists(filename))
                            container.DeleteFile(filename);

                        Stream stream = container.OpenFile(filename, FileMode.OpenOrCreate);
                        BinaryWriter writer = new BinaryWriter(stream);
                        // BinaryWriter.Write(string) stores one length-prefixed string holding 18
                        // fields joined by '|': high, highstage, bestscore[0] to [7], then
                        // besttime[0] to [7]. Any reader must split on '|' in this order, and both
                        // arrays must hold at least eight entries.
                        writer.Write(high.ToString() + "|" + highstage.ToString() + "|" +
                            bestscore[0].ToString() + "|" + bestscore[1].ToString() + "|" +
                            bestscore[2].ToString() + "|" + bestscore[3].ToString() + "|" +
                            bestscore[4].ToString() + "|" + bestscore[5].ToString() + "|" + 
                            bestscore[6].ToString() + "|" + bestscore[7].ToString() + "|" +
                            besttime[0].ToString() + "|" + besttime[1].ToString() + "|" +
                            besttime[2].ToString() + "|" + besttime[3].ToString() + "|" +
                            besttime[4].ToString() + "|" + besttime[5].ToString() + "|" +
                            besttime[6].ToString() + "|" + besttime[7].ToString());
                        // The stream is closed before the container is disposed so the file is
                        // finished while its container is still open.
                        stream.Close();

                        container.Dispose();
                    }

                    // These resets clear the ready, clear, ending and game over screens along with
                    // target progress, then rebuild stage 1 and call HensuSyokika(1); paused is
                    // cleared last so the pause branches above do not see the old state next
                    // frame.
                    player.PauseBGM();
                    bgm_no = 0;
                    bgmon = false;
                    
                    ready_screen = 0;
                    ending_screen = false;
                    clear_screen = 0;
                    cleartime = 0;
                    gameover = 0;
                    encount_count = 0;
                    comp_target1 = 0;
                    comp_target2 = 0;

                    stage = 1;
                    stage_hanyo = 0;
                    StageSelect(); 
                    SetTekiModel();

                    HensuSyokika(1);
                    wait = 0.001f;
                    paused = false;
                }
            }

            // Screen 4 lists stages by cursor index; A starts stage select_titlemenu + 1, so index
            // 0 is stage 1, and hands off to screen 33 like the mode menu does.
            if (title_screen == 4 && wait == 0)
            {
                if (gpState.Buttons.A == ButtonState.Pressed && wait == 0)
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    stage = select_titlemenu + 1;
                    stage_hanyo = 0;
                    StageSelect();
                    SetTekiModel(); 
                    title_screen = 33;
                    
                    wait = 0.001f;
                }

                // B returns to the mode menu with the cursor on its first entry.
                if (gpState.Buttons.B == ButtonState.Pressed)
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    title_screen = 2;
                    wait = 0.001f;
                    select_titlemenu = 0;
                }

                if (gpState.ThumbSticks.Left.Y > 0.2f && wait == 0)
                {
                    se_select.Play(option_vol * .1f, 0.0f, 0.0f);
                    select_titlemenu--;
                    wait = 0.011f;
                    // Moving up past index 0 wraps to the last allowed stage: index 2 in trial
                    // mode once highstage exceeds 3, otherwise highstage - 1. With highstage 5
                    // outside trial mode, up from 0 lands on 4; in trial mode it lands on 2.
                    if (select_titlemenu <= -1)
                    {
                        if (Guide.IsTrialMode && highstage > 3)
                        {
                            select_titlemenu = 2;
                        }
                        else
                        {
                            select_titlemenu = highstage - 1;
                        }
                    }
                }
                if (gpState.ThumbSticks.Left.Y < -0.2f && wait == 0)
                {
                    se_select.Play(option_vol * .1f, 0.0f, 0.0f);
                    select_titlemenu++;
                    wait = 0.011f;
                    // Moving down wraps to 0 past the last allowed index. With highstage 5 outside
                    // trial mode, down from 4 makes 5, which is at least highstage, so it becomes
                    // 0. In trial mode with highstage 3 or more, down from 2 makes 3 and wraps at
                    // once.
                    if (Guide.IsTrialMode && select_titlemenu >= 3
                        && highstage >= 3)
                    {
                        select_titlemenu = 0;
                    }
                    else if (select_titlemenu >= highstage)
                    {
                        select_titlemenu = 0;
                    }
                }
            }

            // Screen 33 is a one-frame handoff into play, reached only after wait has returned to
            // 0: it opens the main screen, starts the ready countdown, sets timer to 300, leaves
            // the title screens and lowers the model back to Y 0.
            if (title_screen == 33 && wait == 0)
            {
                main_screen = true;
                ready_screen = 0.001f;
                titleupdown = false;
                title_screen = 0;
                wait = 0.001f;
                
                timer = 300;

                player.PauseBGM();
                // Only the track number and the bgmon flag change here; the track itself is not
                // started in this method.
                bgm_no = 1;
                bgmon = false;

                model_pos.Y = 0;
            }

            //タイトル５画面
            if (title_screen == 5 && wait == 0)
            {
                // Screens 5 to 8 accept A or B from any pad, since they are reachable before a pad
                // is chosen. A moves forward 5, 6, 7, 8 and back to 1; B steps back one screen,
                // and B on 5 returns to 1.
                if ((activePadState1.Buttons.A == ButtonState.Pressed)
                    || (activePadState2.Buttons.A == ButtonState.Pressed)
                    || (activePadState3.Buttons.A == ButtonState.Pressed)
                    || (activePadState4.Buttons.A == ButtonState.Pressed))
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    // pad_stick holds the picture for the current screen: the "pad_stick" texture
                    // on screen 6, the "howtoplay_items" texture on screen 8, and null after
                    // leaving 6 forward or 8 with A.
                    pad_stick = Content.Load<Texture2D>("pad_stick");
                    title_screen = 6;
                    wait = 0.001f;
                }

                if ((activePadState1.Buttons.B == ButtonState.Pressed)
                    || (activePadState2.Buttons.B == ButtonState.Pressed)
                    || (activePadState3.Buttons.B == ButtonState.Pressed)
                    || (activePadState4.Buttons.B == ButtonState.Pressed))
                {
                    player.PauseBGM();

                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    title_screen = 1;
                    wait = 0.001f;
                }
            }

            //タイトル６画面
            if (title_screen == 6 && wait == 0)
            {
                if ((activePadState1.Buttons.A == ButtonState.Pressed)
                    || (activePadState2.Buttons.A == ButtonState.Pressed)
                    || (activePadState3.Buttons.A == ButtonState.Pressed)
                    || (activePadState4.Buttons.A == ButtonState.Pressed))
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    pad_stick = null;
                    title_screen = 7;
                    wait = 0.001f;
                }

                if ((activePadState1.Buttons.B == ButtonState.Pressed)
                    || (activePadState2.Buttons.B == ButtonState.Pressed)
                    || (activePadState3.Buttons.B == ButtonState.Pressed)
                    || (activePadState4.Buttons.B == ButtonState.Pressed))
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    pad_stick = null;
                    title_screen = 5;
                    wait = 0.001f;
                }
            }

            //タイトル７画面
            if (title_screen == 7 && wait == 0)
            {
                if ((activePadState1.Buttons.A == ButtonState.Pressed)
                    || (activePadState2.Buttons.A == ButtonState.Pressed)
                    || (activePadState3.Buttons.A == ButtonState.Pressed)
                    || (activePadState4.Buttons.A == ButtonState.Pressed))
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    pad_stick = Content.Load<Texture2D>("howtoplay_items");
                    title_screen = 8;
                    wait = 0.001f;
                }

                if ((activePadState1.Buttons.B == ButtonState.Pressed)
                    || (activePadState2.Buttons.B == ButtonState.Pressed)
                    || (activePadState3.Buttons.B == ButtonState.Pressed)
                    || (activePadState4.Buttons.B == ButtonState.Pressed))
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    pad_stick = Content.Load<Texture2D>("pad_stick");
                    title_screen = 6;
                    wait = 0.001f;
                }
            }

            //タイトル８画面
            if (title_screen == 8 && wait == 0)
            {
                if ((activePadState1.Buttons.A == ButtonState.Pressed)
                    || (activePadState2.Buttons.A == ButtonState.Pressed)
                    || (activePadState3.Buttons.A == ButtonState.Pressed)
                    || (activePadState4.Buttons.A == ButtonState.Pressed))
                {
                    // A on the last screen finishes the sequence and returns to screen 1, stopping
                    // the music like the other returns to screen 1.
                    player.PauseBGM();
 
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    pad_stick = null;
                    title_screen = 1;
                    wait = 0.001f;
                }

                if ((activePadState1.Buttons.B == ButtonState.Pressed)
                    || (activePadState2.Buttons.B == ButtonState.Pressed)
                    || (activePadState3.Buttons.B == ButtonState.Pressed)
                    || (activePadState4.Buttons.B == ButtonState.Pressed))
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    title_screen = 7;
                    wait = 0.001f;
                }
            }

            // Once gameover passes 2000 the player can choose. B calls HensuSyokika(1), pauses
            // music and reloads the stage_floor1 and stage_box1 models. A retries the current
            // stage, rebuilding it with StageSelect and SetTekiModel, then calls HensuSyokika(2)
            // and restarts the ready countdown.
            if ((paused == false) && (main_screen == true) && (gameover > 2000))
            {
                if (gpState.Buttons.B == ButtonState.Pressed)
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);

                    gameover = 0;
                    HensuSyokika(1);

                    player.PauseBGM();
                    bgm_no = 0;
                    bgmon = false;

                    // These two Content.Load calls replace gridModel and boxModel with fixed
                    // assets, whatever stage was being played.
                    gridModel = Content.Load<Model>("stage_floor1");
                    boxModel = Content.Load<Model>("stage_box1");
                    
                    wait = 0.001f;
                }
                if (gpState.Buttons.A == ButtonState.Pressed)
                {
                    se_enter.Play(option_vol * .1f, 0.0f, 0.0f);
                    
                    encount_count = 0;
                    comp_target1 = 0;
                    comp_target2 = 0;
                    StageSelect();
                    SetTekiModel();
                    
                    clear_screen = 0;
                    cleartime = 0;
                    ending_screen = false;

                    gameover = 0;
                    HensuSyokika(2);
                    ready_screen = 0.001f;
                }
            }

            if (paused == false && clear_screen == 1
                    && ending_screen == true)
            {
                // The ending waits until cleartime passes 5500 and then for A, but when stage is
                // 0, or stage is 3 in trial mode, it proceeds at once without a button press.
                if (cleartime > 5500 || stage == 0
                    || (stage == 3 && Guide.IsTrialMode))
                {
                    if (gpState.Buttons.A == ButtonState.Pressed
                        || stage == 0
                        || (stage == 3 && Guide.IsTrialMode))
                    {
                        se_enter.Play(option_vol * .1f, 0.0f, 0.0f);

                        player.PauseBGM();
                        bgm_no = 0;
                        bgmon = false;

                        ending_screen = false;
                        clear_screen = 0;
                        cleartime = 0;
                        encount_count = 0;
                        comp_target1 = 0;
                        comp_target2 = 0;

                        // Leaving the ending resets to stage 1 through the same StageSelect,
                        // SetTekiModel and HensuSyokika(1) order as the pause-menu path.
                        stage = 1;
                        stage_hanyo = 0;
                        StageSelect();
                        SetTekiModel();

                        HensuSyokika(1);
                        wait = 0.001f;
                    }
                }
            }

            //タイトル１画面 戻るで終了、Bで遊び方画面
            if (maker_logo_life == 0 && title_screen == 1)
            {
                // This block runs after the screen 1 A handler, so if A already moved to screen 2
                // this frame it is skipped; B from any pad opens screen 5 only while wait is 0.
                if (activePadState1.Buttons.B == ButtonState.Pressed
                    || activePadState2.Buttons.B == ButtonState.Pressed
                    || activePadState3.Buttons.B == ButtonState.Pressed
                    || activePadState4.Buttons.B == ButtonState.Pressed)
                {
                    if (wait == 0)
                    {
                        player.PauseBGM();
                        player.PlayBGM("bgm_select");
                        se_enter.Play(option_vol * .1f, 0.0f, 0.0f);

                        title_screen = 5;
                        wait = 0.001f;
                        select_titlemenu = 0;
                        title_menuscroll = 0;
                    }
                }


                // Back from any pad on screen 1 calls Exit without checking wait.
                if (activePadState1.Buttons.Back == ButtonState.Pressed
                    || activePadState2.Buttons.Back == ButtonState.Pressed
                    || activePadState3.Buttons.Back == ButtonState.Pressed
                    || activePadState4.Buttons.Back == ButtonState.Pressed)
                {
                    se_cansel.Play(option_vol * .1f, 0.0f, 0.0f);
                    Exit();
                }
            }
        }
                
        #endregion

        #region Update and Render

        /// <summary>
        /// Updates the state of the bullet.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        private void UpdateTama(GameTime gameTime)
        {
            // Nothing moves while paused, so tama slots freeze in place and keep their life
            // values.
            if (paused == false)
            {
                // elapsedTime is in milliseconds, so tama_muki is a per-millisecond displacement;
                // a direction of length 0.5 over a 16 ms frame moves a slot 8 units.
                float elapsedTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                for (int tama = 0; tama < tama_show.Length; tama++)
                {
                    if (tama_show[tama] == true)
                    {
                        tama_pos[tama] += tama_muki[tama] * elapsedTime * 1f;
                        tama_life[tama] += elapsedTime;

                        // Count() is the LINQ extension over teki_show. The loop keeps going after
                        // a hit, so one tama can strike several teki in the same frame while it is
                        // still within range of each.
                        for (int teki = 0; teki < teki_show.Count(); teki++)
                        {
                            // Only shown teki with life above 0 are tested, so a teki cleared to
                            // life 0 earlier in this frame cannot be hit again.
                            if (teki_show[teki] == true
                                && teki_life[teki] > 0)
                            {
                                // Determine how far this enemy is (center point) away
                                // from the bullet, and if we have a hit.
                                float dist = Vector3.Distance(tama_pos[tama], teki_pos[teki]);

                                // A hit is a center-to-center distance under 60 units, measured in
                                // all three axes.
                                if (dist < 60f)
                                {
                                    se_hit.Play(option_vol *.1f, 0.0f, 0.0f);

                                    // See if there are any explosions available in the pool.
                                    bool found = false;
                                    // Every hit effect below runs inside the search for a free
                                    // explosion slot, and found limits it to the first free one.
                                    // If all explosion slots are in use, the hit sound plays but
                                    // no damage, score or spawn takes place.
                                    for (int i = 0; i < explosion_show.Length; i++)
                                    {
                                        // If we find an available explosion ...
                                        if (found == false
                                            && explosion_show[i] == false)
                                        {
                                            found = true;

                                            // ... enable it, and position it at the collision site.
                                            explosion_show[i] = true;
                                            explosion_pos[i] = teki_pos[teki];
                                            // The explosion starts 60 units above the teki's
                                            // position, and its life starts at 0.01 rather than 0.
                                            explosion_pos[i].Y += 60;
                                            explosion_life[i] = 0.01f;

                                            // Slots flagged in tama_ground_type spawn a storm at
                                            // the tama's own position in the first free storm
                                            // slot, and score nothing for the hit; other slots add
                                            // 50 to score and stagescore. With no free storm slot
                                            // nothing is spawned.
                                            if (tama_ground_type[tama] == true)
                                            {
                                                int storm_flag = 0;
                                                for (int g = 0; g < storm_show.Length; g++)
                                                    if (storm_flag == 0 && storm_show[g] == false)
                                                    {
                                                        storm_flag = 1;
                                                        storm_pos[g] = tama_pos[tama];
                                                        storm_size[g] = 0;
                                                        storm_life[g] = 0.001f;
                                                        storm_show[g] = true;
                                                    }
                                            }
                                            else
                                            {
                                                score += 50;
                                                stagescore += 50;
                                            }

                                            // Setting tama_life to 9999 makes the expiry check
                                            // below retire the slot this frame whenever
                                            // tama_lifemax is under 9999.
                                            tama_life[tama] = 9999f;

                                            teki_life[teki] -= 1;
                                            // teki_damage is restarted at 0.001 on every hit,
                                            // fatal or not.
                                            teki_damage[teki] = 0.001f;
                                            if (teki_life[teki] < 1)
                                            {
                                                se_destruction.Play(option_vol * .1f, 0.0f, 0.0f);
                                                // A kill adds 500 to both score and stagescore, on
                                                // top of the target bonuses below.
                                                score += 500;
                                                stagescore += 500;
                                                
                                                // The drop roll is 0 to 6 and is adjusted in order.
                                                // A 3 becomes 5 when hp equals hpmax; a 5 is then
                                                // re-rolled to 0 to 2 when sgu is 2; a 6 becomes 5
                                                // when shot_powerup is at least 20 and sgu is under
                                                // 2. For example, rolling 3 at full hp with sgu at 2
                                                // becomes 5 and is then re-rolled.
                                                int atari = random.Next(7);
                                                if (atari == 3
                                                    && hp == hpmax)
                                                {
                                                    atari = 5;
                                                }
                                                if (atari == 5
                                                    && sgu == 2)
                                                {
                                                    atari = random.Next(3);
                                                }
                                                if (atari == 6
                                                    && shot_powerup >= 20
                                                    && sgu < 2)
                                                {
                                                    atari = 5;
                                                }
                                                
                                                // Values 4 and 6 drop nothing. Every other value is
                                                // placed in the first powerup slot whose
                                                // powerup_show is 0, with powerup_syurui holding the
                                                // value; if no slot is free the drop is lost.
                                                switch (atari)
                                                {
                                                    case 4:
                                                    case 6:
                                                        break;
                                                    default:
                                                        //アイテムセットしてない場合は、設置
                                                        bool item_set = false;
                                                        for (int p = 0; p < powerup_show.Length; p++)
                                                        {
                                                            if (item_set == false && powerup_show[p] == 0)
                                                            {
                                                                item_set = true;

                                                                powerup_show[p] = 0.001f;
                                                                powerup_syurui[p] = atari;
                                                                powerup_pos[p] = teki_pos[teki];
                                                                // A drop from a teki below the ground is lifted to Y
                                                                // 10.
                                                                if (powerup_pos[p].Y < 0)
                                                                {
                                                                    powerup_pos[p].Y = 10f;
                                                                }
                                                            }
                                                        }
                                                        break;
                                                }
                                                
                                                // Each kill of the first target teki number raises
                                                // comp_target1 and adds 500 more; the second target
                                                // counts only when clear_target.target_count is 2.
                                                // If both target numbers are equal and the count is
                                                // 2, a single kill counts for both.
                                                if (teki_no[teki] == clear_target.teki_no1)
                                                {
                                                    comp_target1++;
                                                    target_dest = 0.001f;
                                                    target_dest1or2 = 1;

                                                    score += 500;
                                                    stagescore += 500;
                                                }

                                                if (clear_target.target_count == 2
                                                    && teki_no[teki] == clear_target.teki_no2)
                                                {
                                                    comp_target2++;
                                                    target_dest = 0.001f;
                                                    target_dest1or2 = 2;

                                                    score += 500;
                                                    stagescore += 500;
                                                }

                                                // The dead teki is hidden, its life set to 0 and its
                                                // position moved to the origin, freeing the slot.
                                                teki_show[teki] = false;
                                                teki_life[teki] = 0;
                                                teki_pos[teki] = Vector3.Zero;
                                            }
                                            else
                                            {
                                                //同じ敵の体力ゲージがあったら上書き
                                                int hp_over_write = 0;
                                                // A surviving teki updates its existing gauge slot
                                                // if it has one. The bar length is life over max
                                                // life times 80, so 3 of 5 gives 48.
                                                for (int h = 0; h < hp_show.Length; h++)
                                                {
                                                    if (hp_over_write == 0 && hp_show[h] == true
                                                        && hp_who[h] == teki)
                                                    {
                                                        hp_over_write = 1;
                                                        hp_point[h] = ((float)teki_life[teki] / (float)teki_lifemax[teki]) * 80f;
                                                        hp_life[h] = 0.001f;
                                                    }
                                                }

                                                //上書きしてなければ、新規作成
                                                for (int h = 0; h < hp_show.Length; h++)
                                                {
                                                    // Without an existing gauge, the first free gauge
                                                    // slot is claimed for this teki; hp_over_write stops
                                                    // a second claim. If every slot is taken, no gauge
                                                    // is shown.
                                                    if (hp_over_write == 0 && hp_show[h] == false)
                                                    {
                                                        hp_over_write = 1;
                                                        hp_show[h] = true;
                                                        hp_point[h] = ((float)teki_life[teki] / (float)teki_lifemax[teki]) * 80f;
                                                        hp_who[h] = teki;
                                                        hp_life[h] = 0.001f;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // A slot expires once its accumulated life exceeds tama_lifemax, either by
                        // flight time or by the 9999 set on a hit. It is then reset so it can be
                        // reused.
                        if (tama_life[tama] > tama_lifemax[tama])
                        {
                            tama_life[tama] = 0;
                            tama_show[tama] = false;
                            tama_pos[tama] = Vector3.Zero;

                            tama_dis_check[tama] = false;
                            // tama_dis is parked at 99999 on each axis and tama_dis_check is
                            // cleared when the slot is freed.
                            tama_dis[tama] = new Vector3(99999, 99999, 99999);
                        }
                    }
                }
            }
        }
        #endregion
    }
}

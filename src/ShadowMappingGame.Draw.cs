/*
 * Renders one frame in three phases. First it rebuilds the light's view-projection, fills the
 * shadow map and draws the shadowed scene. Next come alpha-blended 3D extras: powerup billboards,
 * sky layers, the start point and arrows, gates, storms and stacked fade overlays. The particle
 * systems then get the camera matrices and base.Draw runs. Last, a single SpriteBatch pass draws
 * the HUD and the menu pages. What appears is chosen by state fields such as title_screen,
 * main_screen, maker_logo_life, clear_screen, gameover, miss and paused, and the onoff_hi and
 * onoff flags drive blinking and menu highlights.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ShadowMapping
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Called once per frame, after Update. Nearly every branch reads fields this method does
        /// not assign, so what is drawn depends entirely on the state left by the rest of the
        /// class.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Set to true on every call that reaches Draw; nothing in this method reads it.
            gamekaishi_ok = true;

            /* ライトの射影行列画取得 */
            lightViewProjection = CreateLightViewProjectionMatrix();

            // These states are reset at the start of each frame because the previous frame ended
            // with a SpriteBatch pass, and SpriteBatch.Begin leaves its own blend and depth
            // settings on the device. Without DepthStencilState.Default the shadow and scene
            // passes would lose depth testing.
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            
            /* シャドウマッピング描画 */
            CreateShadowMap();
            // The shadow map is built first and the shadowed scene drawn second, both after
            // lightViewProjection has been refreshed for this frame.
            DrawWithShadowMap();

            // Powerup billboards are drawn only while title_screen is 0, the gameplay state, and
            // with the opaque blend state set above.
            if (title_screen == 0)
            {
                for (int i = 0; i < powerup_show.Length; i++)
                {
                    // A value of 0 marks an unused slot, so only non-zero entries are considered.
                    if (powerup_show[i] != 0)
                    {
                        // Values above 7000 are drawn only on frames where onoff_hi is true, which
                        // makes them blink. Values of 7000 or less are drawn every frame. For
                        // example, 7500 is skipped whenever onoff_hi is false, while 6000 is
                        // always drawn.
                        if( (powerup_show[i] > 7000 && onoff_hi) || powerup_show[i] <= 7000 )
                        {
                            // powerup_syurui picks the model: kinds 0, 1 and 2 each have two
                            // variants chosen by shot_powerup, and kinds 3, 4 and 5 have one model
                            // each. For kinds 0 to 2, a shot_powerup of 1 through 9 matches
                            // neither test below, so nothing is drawn for them.
                            if (powerup_syurui[i] == 0)
                            {
                                if (shot_powerup == 0)
                                {
                                    // CreateBillboard turns the model at powerup_pos toward a
                                    // point offset 50 units against cameraForward and raised 1000
                                    // units. The quad therefore faces back toward the viewer's
                                    // side and tilts upward, rather than facing the real camera
                                    // position.
                                    DrawFade(powerup0_3,
                                     Matrix.CreateBillboard(powerup_pos[i],
                                    powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                    Vector3.Up, null));
                                }
                                // Values of 10 and above select the second variant.
                                if (shot_powerup >= 10)
                                {
                                    DrawFade(powerup0_5,
                                     Matrix.CreateBillboard(powerup_pos[i],
                                    powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                    Vector3.Up, null));
                                }
                            }
                            // Same pattern as kind 0, using the powerup1 pair of models.
                            if (powerup_syurui[i] == 1)
                            {
                                if (shot_powerup == 0)
                                {
                                    DrawFade(powerup1_3,
                                    Matrix.CreateBillboard(powerup_pos[i],
                                    powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                    Vector3.Up, null));
                                }
                                if (shot_powerup >= 10)
                                {
                                    DrawFade(powerup1_5,
                                    Matrix.CreateBillboard(powerup_pos[i],
                                    powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                    Vector3.Up, null));
                                }
                            }

                            // Same pattern as kind 0, using the powerup2 pair of models.
                            if (powerup_syurui[i] == 2)
                            {
                                if (shot_powerup == 0)
                                {
                                    DrawFade(powerup2_3,
                                        Matrix.CreateBillboard(powerup_pos[i],
                                        powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                        Vector3.Up, null));
                                }
                                if (shot_powerup >= 10)
                                {
                                    DrawFade(powerup2_5,
                                        Matrix.CreateBillboard(powerup_pos[i],
                                        powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                        Vector3.Up, null));
                                }
                            }
                            // Kinds 5, 3 and 4 ignore shot_powerup and always use one model each,
                            // with the same billboard orientation as above.
                            if (powerup_syurui[i] == 5)
                            {
                                DrawFade(powerup_sgu,
                                       Matrix.CreateBillboard(powerup_pos[i],
                                       powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                       Vector3.Up, null));
                            }
                            if (powerup_syurui[i] == 3)
                            {
                                DrawFade(energy,
                                       Matrix.CreateBillboard(powerup_pos[i],
                                       powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                       Vector3.Up, null));
                            }
                            if (powerup_syurui[i] == 4)
                            {
                                DrawFade(oneup,
                                       Matrix.CreateBillboard(powerup_pos[i],
                                       powerup_pos[i] + cameraForward * -50.0f + new Vector3(0, 1000.0f, 0.0f),
                                       Vector3.Up, null));
                            }
                        }
                    }
                }   
            }

            // Everything from here to the fade overlays is drawn with alpha blending.
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            if (title_screen > 0)
            {
                // Pages 5 to 8, which the sprite section below uses for the how-to-play screens,
                // get no sky.
                if( title_screen != 5 && title_screen != 6 && title_screen != 7 && title_screen != 8)
                {
                    // Three layers are stacked under model_pos at 400, 350 and 300 units down.
                    // Each spins by a different angle (hanyo_rot, hanyo_rot_hi and twice
                    // hanyo_rot), so the layers drift at different rates.
                    DrawFade(sky, Matrix.CreateRotationY(hanyo_rot) * Matrix.CreateTranslation(model_pos.X, model_pos.Y - 400, model_pos.Z));
                    DrawFade(sky2, Matrix.CreateRotationY(hanyo_rot_hi) * Matrix.CreateTranslation(model_pos.X, model_pos.Y - 350, model_pos.Z));
                    DrawFade(sky2, Matrix.CreateRotationY(hanyo_rot*2.0f) * Matrix.CreateTranslation(model_pos.X, model_pos.Y - 300, model_pos.Z));
                }
            }
            else
            {
                // During gameplay the lowest sky layer stays still and only one sky2 layer
                // rotates, by hanyo_rot.
                DrawFade(sky, Matrix.CreateTranslation(model_pos.X, model_pos.Y-400,model_pos.Z));
                DrawFade(sky2, Matrix.CreateRotationY(hanyo_rot) * Matrix.CreateTranslation(model_pos.X, model_pos.Y-350, model_pos.Z));
            }

            if (main_screen)
            {
                // The start point is placed at the world origin, 29 units down, not relative to
                // model_pos.
                DrawFade(startpoint,Matrix.CreateTranslation(0,-29.0f,0));
                // Arrows are drawn only while yazirushi_open is set, and then only the slots whose
                // yazirushi_show entry is true.
                if (yazirushi_open)
                {
                    for (int i = 0; i < yazirushi_show.Length; i++)
                    {
                        if (yazirushi_show[i])
                        {
                            // Each arrow sits at model_pos minus 80 times yazirushi_pos[i]. For
                            // example, a yazirushi_pos of (1,0,0) puts it 80 units along −X. Its
                            // yaw is yazirushi_rot[i] plus a half turn.
                            DrawFade(yazirushi, Matrix.CreateRotationY(yazirushi_rot[i]+MathHelper.Pi)  * Matrix.CreateTranslation(model_pos + (-yazirushi_pos[i] * 80.0f)));
                        }
                    }
                }
            }
            if (title_screen == 0)
            {
                for (int i = 0; i < gate_pos.Length; i++)
                {
                    // A zero vector marks an empty gate slot, so a gate placed exactly at the
                    // origin would not be drawn.
                    if (gate_pos[i] != new Vector3(0, 0, 0))
                    {
                        DrawFade(gate_center_sky, Matrix.CreateRotationY(gate_rot[i]) * Matrix.CreateTranslation(gate_pos[i]));
                    }
                }
            }
            for (int i = 0; i < storm_show.Length; i++)
            {
                if (storm_show[i])
                {
                    // Storm size grows with remaining life. For example, a storm_life of 100 gives
                    // a uniform scale of 3.
                    DrawFade(storm, Matrix.CreateScale(storm_life[i]*0.03f) * Matrix.CreateTranslation(storm_pos[i]));
                }
            }

            // Blend state goes back to opaque. The overlay blocks below switch to alpha blending
            // only for their own draws and restore opaque afterward.
            GraphicsDevice.BlendState = BlendState.Opaque;
            // After a miss, the fade billboard starts appearing once miss passes 500 and is drawn
            // again for each further 300.
            if (miss > 500.0f)
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                // The cast truncates before a float division, and i is compared as a float. For
                // example, miss = 1400 gives 900 / 300 = 3.0, so 3 copies are drawn. miss = 1000
                // gives 500 / 300 ≈ 1.67, so i = 0 and 1 pass and 2 copies are drawn.
                for (int i = 0; i < (int)(miss - 500.0f) / 300.0f; i++)
                {
                    // The overlay sits 40 units behind model_pos against cameraForward and 700
                    // units up, turned toward a point 10 units further back. Each pass blends one
                    // more copy over the last.
                    DrawFade(fade, Matrix.CreateBillboard(model_pos + cameraForward * -40.0f + new Vector3(0, 700.0f, 0.0f), model_pos + cameraForward * -50.0f + new Vector3(0, 700.0f, 0.0f), Vector3.Up, null));
                }
                GraphicsDevice.BlendState = BlendState.Opaque;
            }

            // The same growing overlay is used on the clear screen, driven by cleartime instead of
            // miss.
            if (clear_screen > 0 && cleartime > 500.0f)
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                for (int i = 0; i < (int)(cleartime - 500.0f) / 300.0f; i++)
                {
                    DrawFade(fade, Matrix.CreateBillboard(model_pos + cameraForward * -40.0f + new Vector3(0, 700.0f, 0.0f), model_pos + cameraForward * -50.0f + new Vector3(0, 700.0f, 0.0f), Vector3.Up, null));
                }
                GraphicsDevice.BlendState = BlendState.Opaque;
            }
            // Game over and the logo or title_screen 3 and 33 states each stack a fixed 10 copies,
            // rather than a count that grows over time.
            if (gameover != 0)
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                for (int i = 0; i < 10; i++)
                {
                    DrawFade(fade, Matrix.CreateBillboard(model_pos + cameraForward * -40.0f + new Vector3(0, 700.0f, 0.0f), model_pos + cameraForward * -50.0f + new Vector3(0, 700.0f, 0.0f), Vector3.Up, null));
                }
                GraphicsDevice.BlendState = BlendState.Opaque;
            }

            if (maker_logo_life != 0 || title_screen == 3 || title_screen == 33)
            {
                GraphicsDevice.BlendState = BlendState.AlphaBlend;
                for (int i = 0; i < 10; i++)
                {
                    DrawFade(fade, Matrix.CreateBillboard(model_pos + cameraForward * -40.0f + new Vector3(0, 700.0f, 0.0f), model_pos + cameraForward * -50.0f + new Vector3(0, 700.0f, 0.0f), Vector3.Up, null));
                }
                GraphicsDevice.BlendState = BlendState.Opaque;
            }

            /*  パーティクル描画 */
            explosionParticles.SetCamera(view, projection);
            // Each of the seven particle systems gets the same view and projection fields, before
            // base.Draw runs.
            explosionSmokeParticles.SetCamera(view, projection);
            projectileTrailParticles.SetCamera(view, projection);
            smokePlumeParticles.SetCamera(view, projection);
            fireParticles.SetCamera(view, projection);
            shootsmokeParticles.SetCamera(view, projection);
            flashlightParticles.SetCamera(view, projection);

            /* デバック */
            if (main_screen && debugtest)
            {
                // Debug drawing happens only when debugtest is on during gameplay.
                DrawPickedTriangle();
            }
            // Game.Draw draws the registered drawable components. It runs after all the 3D work
            // above and before the sprite pass, so the HUD is drawn over whatever it renders.
            base.Draw(gameTime);

            /* sprite画像 */
            spriteBatch.Begin();

            // The pause panel appears only when paused and ActiveGP is greater than 0.
            if (ActiveGP > 0 && paused)
            {
                // The panel graphic is cut from a 320×100 region of the sprite sheet.
                spriteBatch.Draw(sprite, new Vector2(500, 280), new Rectangle(0, 410, 320, 100), Color.White);
                // The PAUSED label blinks with onoff_hi. Like every label below, it is drawn in
                // black 2 pixels down and right, then in colour on top, to give a drop shadow.
                if (onoff_hi)
                {
                    spriteBatch.DrawString(font, "PAUSED", new Vector2(602, 314), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "PAUSED", new Vector2(0 + 600, 312), new Color(Color.White.ToVector4()));
                }
                // The resume and title choices appear only during live play, not after game over
                // or during the ending.
                if (main_screen && gameover == 0 && !ending_screen)
                {
                    int s, t;
                    s = 1;
                    t = 0;
                    // onoff decides which option is highlighted. Whichever of s and t is 1 picks
                    // the icon row at y 198 (140 + 58) in the ascii sheet, and the other picks row
                    // 140. Both branches overwrite the initial values.
                    if (onoff)
                    {
                        s = 1;
                        t = 0;
                    }
                    else
                    {
                        s = 0;
                        t = 1;
                    }
                    spriteBatch.Draw(sprite, new Vector2(500, 380), new Rectangle(0, 410, 320, 100), Color.White);
                    // With s = 1 the RESUME icon uses the highlighted row and TITLE the plain one.
                    // When onoff is false the roles swap.
                    spriteBatch.Draw(ascii, new Vector2(542, 402), new Rectangle(216, 140 + 58 * s, 70, 58), Color.White);
                    spriteBatch.DrawString(font, "RESUME", new Vector2(662, 412), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "RESUME", new Vector2(0 + 660, 410), new Color(Color.White.ToVector4()));

                    spriteBatch.Draw(sprite, new Vector2(500, 480), new Rectangle(0, 410, 320, 100), Color.White);
                    spriteBatch.Draw(ascii, new Vector2(550, 502), new Rectangle(108, 140 + 58 * t, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "TITLE", new Vector2(662, 512), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "TITLE", new Vector2(0 + 660, 510), new Color(Color.White.ToVector4()));
                }
            }
            //title
            if (maker_logo_life > 0 && maker_logo_life < 2500)
            {
                // The logo shows only while maker_logo_life is between 1 and 2499 inclusive. At 0
                // or 2500 and above it is hidden.
                spriteBatch.Draw(maker_logo, new Vector2(420, 120), new Rectangle(0, 0, 440, 480), Color.White);
            }
            // Score and high score appear once the logo has finished, except on screens 3 and 33
            // and the how-to-play pages 5 to 8.
            if( maker_logo_life == 0  && title_screen != 3 && title_screen != 33 && title_screen != 5 && title_screen != 6 && title_screen != 7 && title_screen != 8  )
            {
                spriteBatch.Draw(ascii, new Vector2(128, 72), new Rectangle(0, 50, 102, 40), Color.White);
                // NumDraw receives x, y, the value and a digit count. Both scores here use 8
                // digits.
                NumDraw(240, 72, score, 8);
                spriteBatch.Draw(ascii, new Vector2(502, 72), new Rectangle(103, 50, 77, 40), Color.White);
                NumDraw(600, 72, high, 8);
            }

            if (maker_logo_life == 0 && main_screen && !ending_screen)
            {
                // The stage number and remaining timer are shown only during gameplay once the
                // logo is gone and the ending has not started.
                spriteBatch.Draw(ascii, new Vector2(982, 608), new Rectangle(276, 92, 101, 40), Color.White);
                NumDraw(1102, 608, stage, 1);
                spriteBatch.Draw(ascii, new Vector2(920, 72), new Rectangle(300, 0, 83, 40), Color.White);
                NumDraw(1020, 72, (int)timer, 3);

                if (!paused && clear_screen == 0 && gameover == 0 && miss == 0)
                {
                    // The large timer warning blinks with onoff_hi while timer is in (0, 30], and
                    // shows steadily while timer is between 97 and 101. For example, timer 99.5
                    // shows it every frame, while timer 20 shows it only on onoff_hi frames.
                    if ((timer > 0 && timer <= 30 && onoff_hi) || (timer < 101 && timer > 97))
                    {
                        spriteBatch.Draw(ascii, new Vector2(560, 330), new Rectangle(385, 0, 161, 40), Color.White);
                        spriteBatch.Draw(ascii, new Vector2(550, 375), new Rectangle(300, 0, 83, 40), Color.White);
                        NumDraw(650, 375, (int)timer, 3);
                    }
                }
            }
            // The aim marker and enemy bars show on how-to-play page 5 or during play with no
            // miss, game over or clear in progress.
            if (title_screen == 5 || (main_screen && miss == 0 && gameover == 0 && clear_screen == 0 && miss == 0))
            {
                //syojun
                if (!paused)
                {
                    // A negative shoot_waittime_b selects the reticle at source y 125. Otherwise
                    // the reticle at y 0 is used, but only when hp is positive, main_screen is set
                    // and jump_fg exceeds 100. If neither holds, nothing is drawn. Both cases add
                    // the same label 126 pixels lower.
                    if (shoot_waittime_b < 0.0f)
                    {
                        spriteBatch.Draw(sprite, new Vector2(syojun_pos.X - 64, syojun_pos.Y - 64), new Rectangle(0, 125, 125, 125), Color.White);
                        spriteBatch.Draw(sprite, new Vector2(syojun_pos.X, syojun_pos.Y - 64 + 126), new Rectangle(0, 360, 157, 40), Color.White);
                    }
                    else if (hp > 0 && main_screen && jump_fg > 100.0f)
                    {
                        spriteBatch.Draw(sprite, new Vector2(syojun_pos.X - 64, syojun_pos.Y - 64), new Rectangle(0, 0, 125, 125), Color.White);
                        spriteBatch.Draw(sprite, new Vector2(syojun_pos.X, syojun_pos.Y - 64 + 126), new Rectangle(0, 360, 157, 40), Color.White);
                    }
                }
                //enemy_hp
                for (int i = 0; i < hp_show.Length; i++)
                {
                    // Each visible enemy bar is an 88×16 frame placed 42 pixels left of hp_pos and
                    // 52 pixels below it (−8 + 60).
                    if (hp_show[i])
                    {
                        spriteBatch.Draw(sprite, new Vector2(hp_pos[i].X - 42, hp_pos[i].Y - 8.0f + 60.0f), new Rectangle(0, 250, 88, 16), Color.White);
                        // The fill starts 4 pixels in and 3 down inside the frame. Its width in
                        // pixels is hp_point[i], truncated to an int.
                        spriteBatch.Draw(sprite, new Vector2(hp_pos[i].X - 42 + 4, hp_pos[i].Y - 8.0f + 3 + 60.0f), new Rectangle(0, 266, (int)hp_point[i], 8), Color.White);
                    }
                }
            }
            //get1up
            if (show_get1up != 0.0f)
            {
                // The 1UP marker rises from get1up_pos by 0.4 times show_get1up, capped at 100
                // pixels. For example, 150 raises it 60 pixels, and 300 would give 120 but is held
                // at 100.
                float getp;
                getp = show_get1up * 0.4f;
                if (getp >= 100)
                {
                    getp = 100;
                }
                spriteBatch.Draw(ascii, new Vector2(get1up_pos.X - 30, get1up_pos.Y - getp), new Rectangle(230, 0, 61, 42), Color.White);
            }

            //player_hp
            if (title_screen == 7 || (main_screen && gameover == 0 && !ending_screen))
            {
                spriteBatch.Draw(sprite, new Vector2(128, 612), new Rectangle(0, 250, 88, 16), Color.White);
                // The fill width scales hp to an 80-pixel bar. For example, hp 30 of hpmax 60
                // gives 40 pixels. The float cast keeps the ratio from collapsing to 0 under
                // integer division.
                spriteBatch.Draw(sprite, new Vector2(128 + 4, 615), new Rectangle(0, 266, (int)(hp / (float)hpmax * 80.0f) , 8), Color.White);
                spriteBatch.Draw(ascii, new Vector2(128 + 8, 570), new Rectangle(190, 92, 81, 40), Color.White);
                // How-to-play page 7 is the only page that passes the outer test, so the page-6
                // branch is never reached here. During play, the count shows zanki when it is not
                // negative.
                if (title_screen == 6)
                {
                    NumDraw(200, 570, 3, 2);
                }
                else if (zanki >= 0)
                {
                    NumDraw(200, 570, zanki, 2);
                }
            }
            //result
            if (clear_screen > 0)
            {
                // The ending sequence is timed by cleartime: the thanks line appears after 4500,
                // the credit after 5500, and the title prompt after 6000.
                if (ending_screen)
                {
                    spriteBatch.Draw(ascii, new Vector2(413, 246), new Rectangle(0, 264, 455, 48), Color.White);
                    if (cleartime > 4500)
                    {
                        spriteBatch.DrawString(font, "Thank you for playing!", new Vector2(435, 350), new Color(Color.White.ToVector4()));
                    }
                    if (cleartime > 5500)
                    {
                        spriteBatch.DrawString(font, "2013 KESTREL STUDIO", new Vector2(342, 512), new Color(Color.Black.ToVector4()));
                        spriteBatch.DrawString(font, "2013 KESTREL STUDIO", new Vector2(0 + 340, 510), new Color(Color.White.ToVector4()));
                    }

                    if (cleartime > 6000)
                    {
                        int s, t;
                        s = 1;
                        t = 0;
                        if (onoff)
                        {
                            s = 1;
                            t = 0;
                        }
                        else
                        {
                            s = 0;
                            t = 1;
                        }
                        // Only one choice is offered here, so only s is used.
                        spriteBatch.Draw(ascii, new Vector2(975, 550), new Rectangle(0, 140 + 58 * s, 54, 58), Color.White);
                        spriteBatch.DrawString(font, "TITLE", new Vector2(1047, 562), new Color(Color.Black.ToVector4()));
                        spriteBatch.DrawString(font, "TITLE", new Vector2(0 + 1045, 560), new Color(Color.White.ToVector4()));
                    }
                }
                else
                {                   
                    // The trial notice appears when clear_screen is 1 at stage 3 or 2 at stage 4,
                    // and only if Guide.IsTrialMode reports a trial session.
                    if ((clear_screen == 1 && stage == 3) || (clear_screen == 2 && stage == 4))
                    {
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.DrawString(font, "The trial version ends here.", new Vector2(422, 162), new Color(Color.Black.ToVector4()));
                            spriteBatch.DrawString(font, "The trial version ends here.", new Vector2(0 + 420, 160), new Color(Color.White.ToVector4()));
                        }
                    }
                    // Each divider is a 700-pixel piece plus a 580-pixel piece, together spanning
                    // 1280 pixels. The result screen uses dividers at y 265 and 330.
                    spriteBatch.Draw(pad, new Vector2(0, 265), new Rectangle(0, 400, 700, 5), Color.White);
                    spriteBatch.Draw(pad, new Vector2(700, 265), new Rectangle(0, 400, 580, 5), Color.White);
                    spriteBatch.Draw(ascii, new Vector2(560, 280), new Rectangle(276, 92, 100, 40), Color.White);
                    spriteBatch.Draw(ascii, new Vector2(680, 280), new Rectangle(297, 50, 102, 40), Color.White);

                    spriteBatch.Draw(pad, new Vector2(0, 330), new Rectangle(0, 400, 700, 5), Color.White);
                    spriteBatch.Draw(pad, new Vector2(700, 330), new Rectangle(0, 400, 580, 5), Color.White);
                    spriteBatch.DrawString(font, "CLEAR BONUS 20000PTS", new Vector2(487, 352), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "CLEAR BONUS 20000PTS", new Vector2(0 + 485, 350), new Color(Color.Red.ToVector4()));
                    spriteBatch.DrawString(font, "LEVEL SCORE", new Vector2(487, 412), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "LEVEL SCORE", new Vector2(0 + 485, 410), new Color(Color.White.ToVector4()));
                    // The level score is clamped to 999999 so it fits the 6-digit field.
                    if (view_stagescore > 999999)
                    {
                        NumDraw(710, 406, 999999, 6);
                    }
                    else
                    {
                        NumDraw(710, 406, view_stagescore, 6);
                    }
                    spriteBatch.DrawString(font, "CLEAR TIME", new Vector2(487, 472), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "CLEAR TIME", new Vector2(0 + 485, 470), new Color(Color.White.ToVector4()));

                    // The clear time is passed through unclamped with the same 6-digit width.
                    NumDraw(710, 466, view_cleartime, 6);
                }
            }

            //gameover
            if (main_screen && gameover != 0)
            {
                // Game over shows its banner, the RETRY / TITLE prompt and two button icons.
                spriteBatch.Draw(ascii, new Vector2(546, 340), new Rectangle(0, 92, 188, 40), Color.White);
                spriteBatch.DrawString(font, "RETRY /     TITLE", new Vector2(520, 552), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "RETRY /     TITLE", new Vector2(0 + 520, 550), new Color(Color.White.ToVector4()));
                int a, b;
                a = 0;
                b = 1;
                // When onoff is true, a = 1 puts the RETRY icon on the highlighted row and the
                // TITLE icon on the plain one. Otherwise they swap.
                if (onoff)
                {
                    a = 1;
                    b = 0;
                }
                spriteBatch.Draw(ascii, new Vector2(440, 540), new Rectangle(0, 140 + 58 * a, 54, 58), Color.White);
                spriteBatch.Draw(ascii, new Vector2(670, 540), new Rectangle(54, 140 + 58 * b, 54, 58), Color.White);
            }

            //title
            if (maker_logo_life == 0 && title_screen == 1)
            {
                // The title page draws its 604×256 title image and then the menu labels.
                spriteBatch.Draw(title, new Vector2(338, 126), new Rectangle(0, 0, 604, 256), Color.White);

                spriteBatch.DrawString(font, "GAME START", new Vector2(602, 422), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "GAME START", new Vector2(0 + 600, 420), new Color(Color.White.ToVector4()));

                spriteBatch.DrawString(font, "HOW TO PLAY /", new Vector2(442, 512), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "HOW TO PLAY /", new Vector2(0 + 440, 510), new Color(Color.White.ToVector4()));

                spriteBatch.DrawString(font, "QUIT", new Vector2(812, 512), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "QUIT", new Vector2(0 + 810, 510), new Color(Color.White.ToVector4()));

                spriteBatch.DrawString(font, "2013 KESTREL STUDIO", new Vector2(342, 576), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "2013 KESTREL STUDIO", new Vector2(0 + 340, 574), new Color(Color.White.ToVector4()));

                spriteBatch.DrawString(font, "http://kestrel.example/main/", new Vector2(322, 614), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "http://kestrel.example/main/", new Vector2(0 + 320, 612), new Color(Color.White.ToVector4()));

                int a, b;
                a = 0;
                b = 1;
                if (onoff)
                {
                    a = 1;
                    b = 0;
                }
                // a drives both the GAME START and QUIT icons, and b drives the HOW TO PLAY icon,
                // so toggling onoff flips between those two groups.
                spriteBatch.Draw(ascii, new Vector2(500, 410), new Rectangle(216, 140 + 58 * a, 70, 58), Color.White);
                spriteBatch.Draw(ascii, new Vector2(370, 500), new Rectangle(54, 140 + 58 * b, 54, 58), Color.White);
                spriteBatch.Draw(ascii, new Vector2(720, 500), new Rectangle(286, 140 + 58 * a, 70, 58), Color.White);
            }
            //mode_select
            if (title_screen == 2 || title_screen == 12)
            {
                int s, t;
                s = 0;
                t = 1;
                if (onoff)
                {
                    s = 1;
                    t = 0;
                }
                // Menu text is offset left by title_menuscroll, so changing that value slides both
                // labels horizontally.
                spriteBatch.DrawString(font, "NEW GAME", new Vector2(640 - title_menuscroll + 2, 322), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "NEW GAME", new Vector2(0 + 640 - title_menuscroll, 320), new Color(Color.White.ToVector4()));

                spriteBatch.DrawString(font, "LOAD", new Vector2(640 - title_menuscroll + 2, 392), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "LOAD", new Vector2(0 + 640 - title_menuscroll, 390), new Color(Color.White.ToVector4()));
                spriteBatch.Draw(ascii, new Vector2(810, 560), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                // Screen 2 labels the back action TITLE, and screen 12 labels it BACK.
                if (title_screen == 2)
                {
                    spriteBatch.DrawString(font, "TITLE", new Vector2(882, 572), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "TITLE", new Vector2(0 + 880, 570), new Color(Color.White.ToVector4()));
                }
                else if (title_screen == 12)
                {
                    spriteBatch.DrawString(font, "BACK", new Vector2(882, 572), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "BACK", new Vector2(0 + 880, 570), new Color(Color.White.ToVector4()));
                }
                // The cursor nudges 8 pixels right when onoff is set. Its row is 320 + 70 ×
                // select_titlemenu, so selection 0 lines up with NEW GAME at y 320 and selection 1
                // with LOAD at y 390.
                spriteBatch.Draw(sprite, new Vector2(514 + s * 8, 320 + 70 * select_titlemenu), new Rectangle(0, 280, 122, 70), Color.White);


            }
            //mode_select_banner
            if (title_screen == 33)
            {
                // Screen 33 draws only a 300×60 banner framed by two full-width divider lines.
                spriteBatch.Draw(pad, new Vector2(0, 325), new Rectangle(0, 400, 700, 5), Color.White);
                spriteBatch.Draw(pad, new Vector2(700, 325), new Rectangle(0, 400, 580, 5), Color.White);
                spriteBatch.Draw(sprite, new Vector2(490, 330), new Rectangle(0, 510, 300, 60), Color.White);
                spriteBatch.Draw(pad, new Vector2(0, 390), new Rectangle(0, 400, 700, 5), Color.White);
                spriteBatch.Draw(pad, new Vector2(700, 390), new Rectangle(0, 400, 580, 5), Color.White);
            }

            //mode_record
            if (title_screen == 4)
            {
                // On the record screen, s nudges the cursor and t picks the BACK icon row. Both
                // branches below overwrite the initial values.
                int s, t;
                s = 0;
                t = 1;
                if (onoff)
                {
                    s = 1;
                    t = 0;
                }
                else
                {
                    s = 0;
                    t = 1;
                }
                spriteBatch.DrawString(font, "LEVEL", new Vector2(382, 166), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "LEVEL", new Vector2(0 + 380, 164), new Color(Color.White.ToVector4()));

                // The heading is drawn four times, twice in black and twice in red, each offset by
                // 2 pixels, which thickens the text.
                spriteBatch.DrawString(font, "  BEST RECORD  ", new Vector2(682, 132), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "  BEST RECORD  ", new Vector2(0 + 680, 132), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "  BEST RECORD  ", new Vector2(0 + 680, 130), new Color(Color.Red.ToVector4()));
                spriteBatch.DrawString(font, "  BEST RECORD  ", new Vector2(0 + 678, 130), new Color(Color.Red.ToVector4()));
                spriteBatch.DrawString(font, "SCORE", new Vector2(692, 166), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "SCORE", new Vector2(0 + 690, 164), new Color(Color.White.ToVector4()));
                spriteBatch.DrawString(font, "TIME", new Vector2(872, 166), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "TIME", new Vector2(0 + 870, 164), new Color(Color.White.ToVector4()));

                spriteBatch.Draw(pad, new Vector2(290, 205), new Rectangle(0, 400, 700, 5), Color.White);
                // One row per level from 1 to highstage, 50 pixels apart. A besttime of 0 leaves
                // that row's time blank.
                for (int i = 0; i < highstage; i++)
                {
                    NumDraw(394, 220 + i * 50, i + 1, 1);
                    NumDraw(610, 220 + i * 50, bestscore[i], 7);
                    if (besttime[i] != 0)
                    {
                        NumDraw(770, 220 + i * 50, besttime[i], 7);
                    }
                }

                spriteBatch.Draw(ascii, new Vector2(990, 570), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                spriteBatch.DrawString(font, "BACK", new Vector2(1062, 582), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "BACK", new Vector2(0 + 1060, 580), new Color(Color.White.ToVector4()));
                // The cursor row is 220 + 50 × select_titlemenu, matching the record rows above.
                // For example, selection 2 sits at y 320.
                spriteBatch.Draw(sprite, new Vector2(288 + s * 8, 220 + 50 * select_titlemenu), new Rectangle(0, 280, 122, 70), Color.White);
            }
            //how_to_play
            if (title_screen == 5 || title_screen == 6 || title_screen == 7 || title_screen == 8)
            {
                int s, t;
                s = 0;
                t = 1;
                if (onoff)
                {
                    s = 1;
                    t = 0;
                }
                else
                {
                    s = 0;
                    t = 1;
                }
                // Pages 5 to 8 share this header and the divider at y 120 below. The page number
                // and controls change per title_screen value.
                spriteBatch.DrawString(font, "HOW TO PLAY", new Vector2(130, 74), new Color(Color.Black.ToVector4()));
                spriteBatch.DrawString(font, "HOW TO PLAY", new Vector2(0 + 128, 72), new Color(Color.White.ToVector4()));
                if (title_screen == 5)
                {
                    spriteBatch.DrawString(font, "( 1 / 4 )", new Vector2(410, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "( 1 / 4 )", new Vector2(0 + 408, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 6)
                {
                    spriteBatch.DrawString(font, "( 2 / 4 )", new Vector2(410, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "( 2 / 4 )", new Vector2(0 + 408, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 7)
                {
                    spriteBatch.DrawString(font, "( 3 / 4 )", new Vector2(410, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "( 3 / 4 )", new Vector2(0 + 408, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 8)
                {
                    spriteBatch.DrawString(font, "( 4 / 4 )", new Vector2(410, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "( 4 / 4 )", new Vector2(0 + 408, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 5)
                {
                    spriteBatch.DrawString(font, "BASIC OPERATION", new Vector2(130, 132), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "BASIC OPERATION", new Vector2(0 + 128, 130), new Color(Color.White.ToVector4()));
                    // Page 5 shows a 1000×400 region of the pad image under the heading.
                    spriteBatch.Draw(pad, new Vector2(140, 170), new Rectangle(0, 0, 1000, 400), Color.White);

                    // NEXT uses s and the second button uses t, so exactly one is highlighted at a
                    // time.
                    spriteBatch.Draw(ascii, new Vector2(650, 62), new Rectangle(0, 140 + 58 * s, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "NEXT", new Vector2(722, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "NEXT", new Vector2(0 + 720, 72), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(900, 62), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "TITLE", new Vector2(972, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "TITLE", new Vector2(0 + 970, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 6)
                {
                    // Page 6 uses the pad_stick image. Page 8 reuses the same texture with a
                    // different source size and position.
                    spriteBatch.Draw(pad_stick, new Vector2(120, 170), new Rectangle(0, 0, 1050, 470), Color.White);
                    spriteBatch.DrawString(font, "You must use both sticks to move your land fighter.", new Vector2(132, 132), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "You must use both sticks to move your land fighter.", new Vector2(0 + 130, 130), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(650, 62), new Rectangle(0, 140 + 58 * s, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "NEXT", new Vector2(722, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "NEXT", new Vector2(0 + 720, 72), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(900, 62), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "PREV", new Vector2(972, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "PREV", new Vector2(0 + 970, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 7)
                {
                    spriteBatch.Draw(ascii, new Vector2(130, 125), new Rectangle(400, 120, 140, 107), Color.White);
                    spriteBatch.DrawString(font, "Your objective is to destroy the target. When", new Vector2(282, 127), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "Your objective is to destroy the target. When", new Vector2(0 + 280, 125), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "all targets destroyed, the land fighter is", new Vector2(282, 167), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "all targets destroyed, the land fighter is", new Vector2(0 + 280, 165), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "taken to the next level.", new Vector2(282, 207), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "taken to the next level.", new Vector2(0 + 280, 205), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "Your land fighter will receive damage when you get", new Vector2(132, 247), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "Your land fighter will receive damage when you get", new Vector2(0 + 130, 245), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "shot by your enemies and decrease your energy.", new Vector2(132, 287), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "shot by your enemies and decrease your energy.", new Vector2(0 + 130, 285), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "When your energy reaches zero, your land fighter will", new Vector2(132, 327), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "When your energy reaches zero, your land fighter will", new Vector2(0 + 130, 325), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "be lost. The game ends when your last land fighter is", new Vector2(132, 367), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "be lost. The game ends when your last land fighter is", new Vector2(0 + 130, 365), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "lost or over the time limit.", new Vector2(132, 407), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "lost or over the time limit.", new Vector2(0 + 130, 405), new Color(Color.White.ToVector4()));

                    spriteBatch.Draw(ascii, new Vector2(220, 570), new Rectangle(400, 50, 132, 60), Color.White);
                    spriteBatch.DrawString(font, "Your energy is shown in the bottom left", new Vector2(382, 542), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "Your energy is shown in the bottom left", new Vector2(0 + 380, 540), new Color(Color.White.ToVector4()));
                    spriteBatch.DrawString(font, "corner of the screen.", new Vector2(382, 582), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "corner of the screen.", new Vector2(0 + 380, 580), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(650, 62), new Rectangle(0, 140 + 58 * s, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "NEXT", new Vector2(722, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "NEXT", new Vector2(0 + 720, 72), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(900, 62), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "PREV", new Vector2(972, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "PREV", new Vector2(0 + 970, 72), new Color(Color.White.ToVector4()));
                }
                if (title_screen == 8)
                {
                    spriteBatch.Draw(pad_stick, new Vector2(250, 130), new Rectangle(0, 0, 800, 535), Color.White);
                    spriteBatch.DrawString(font, "Items", new Vector2(132, 132), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "Items", new Vector2(0 + 130, 130), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(650, 62), new Rectangle(0, 140 + 58 * s, 54, 58), Color.White);
                    // On the last page, the first button returns to the title instead of
                    // advancing.
                    spriteBatch.DrawString(font, "TITLE", new Vector2(722, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "TITLE", new Vector2(0 + 720, 72), new Color(Color.White.ToVector4()));
                    spriteBatch.Draw(ascii, new Vector2(900, 62), new Rectangle(54, 140 + 58 * t, 54, 58), Color.White);
                    spriteBatch.DrawString(font, "PREV", new Vector2(972, 74), new Color(Color.Black.ToVector4()));
                    spriteBatch.DrawString(font, "PREV", new Vector2(0 + 970, 72), new Color(Color.White.ToVector4()));
                }
                // This divider sits under the how-to-play header at y 120, in the same 700 + 580
                // split used elsewhere.
                spriteBatch.Draw(pad, new Vector2(0, 120), new Rectangle(0, 400, 700, 5), Color.White);
                spriteBatch.Draw(pad, new Vector2(700, 120), new Rectangle(0, 400, 580, 5), Color.White);
            }

            // End flushes every queued sprite for the frame. It must pair with the Begin above the
            // sprite section, since all sprite draws in between are batched.
            spriteBatch.End();
        }
    }
}

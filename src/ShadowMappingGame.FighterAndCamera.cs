/*
 * Advances one frame of play for the player craft and its camera. It ticks the miss, game-over,
 * damage, countdown and cooldown timers, and saves records when the last life is spent. It also
 * spins the shield orbs, spawns bullets from trigger input, turns gamepad sticks into movement,
 * tilt and jumps, and fires stage spawn triggers. All state lives in fields of the partial game
 * class; most timers use zero as off and a tiny positive start value as on, then accumulate
 * milliseconds. Steering set in one call is applied to cameraForward only in the next call, and
 * the view matrix and frustum are built last from the settled position.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Game
    {
        /// <summary>
        /// Despite its name, this per-frame step also runs the miss and game-over timers, saving,
        /// shields, shooting, driving, jumping, stage triggers and the view. deltaTime is the
        /// elapsed time in ms.
        /// </summary>
        private void UpdateCamera(GameTime gameTime)
        {
            // Returning here freezes every timer, the countdown and all input handling while
            // paused, so none of them advance by the paused time.
            if (paused) return;
            // Milliseconds. Every rate below is per millisecond unless noted, so at about 16.7 ms
            // per frame a rate of 0.25 moves roughly 4.2 units a frame.
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // A zero gameover means play continues; any positive value counts the ms since the
            // game ended.
            if (gameover != 0f)
            {
                gameover += deltaTime;
                // Clamped at 5000 so the value stays bounded while the game-over state lasts;
                // nothing here returns it to zero.
                if (gameover > 5000f)
                {
                    gameover = 5000f;
                }
            }
            // miss counts the ms since the player was lost; it starts at 0.001 so this nonzero
            // test fires from the next frame.
            if (miss != 0f)
            {
                miss += deltaTime;
                // Zeroing dmgtime and turn on every frame of a miss stops the damage check from
                // starting another miss and stops queued steering from rotating the camera.
                dmgtime = 0f;
                turn = 0f;
                // After 4000 ms a life is spent. For example, with zanki 1 the miss leaves zanki 0
                // and respawns; with zanki 0 it goes to -1, which is clamped back to 0 and ends
                // the game.
                if (miss > 4000f)
                {
                    miss = 0f;
                    zanki--;
                    if (zanki < 0)
                    {
                        zanki = 0;
                        hp = 0;
                        // 0.001 makes gameover nonzero, so it starts counting on the next frame.
                        gameover = 0.001f;
                        // Records are written only when saving is enabled and the storage device
                        // is still connected, and only once, at the moment the game ends.
                        if (saveok && device.IsConnected)
                        {
                            // The container is opened synchronously by waiting on the async
                            // handle, so this frame blocks until the storage device answers.
                            IAsyncResult asyncResult = device.BeginOpenContainer("DARK_STORM_BLAST_360_DAT", null, null);
                            asyncResult.AsyncWaitHandle.WaitOne();
                            StorageContainer storageContainer = device.EndOpenContainer(asyncResult);
                            asyncResult.AsyncWaitHandle.Close();
                            string file = "savedata";
                            // The old file is deleted first because FileMode.OpenOrCreate does not
                            // truncate, so a shorter new record would otherwise leave bytes of the
                            // previous one behind.
                            if (storageContainer.FileExists(file))
                            {
                                storageContainer.DeleteFile(file);
                            }
                            Stream stream = storageContainer.OpenFile(file, FileMode.OpenOrCreate);
                            BinaryWriter binaryWriter = new BinaryWriter(stream);
                            // BinaryWriter.Write(string) writes one length-prefixed string. Its 18
                            // fields are high, highstage, the eight bestscore entries and the
                            // eight besttime entries, joined by '|'; any reader must split on '|'
                            // in exactly this order.
                            binaryWriter.Write(high + "|" + highstage + "|" + bestscore[0].ToString() + "|" + bestscore[1].ToString() + "|" + bestscore[2].ToString() + "|" + bestscore[3].ToString() + "|" + bestscore[4].ToString() + "|" + bestscore[5].ToString() + "|" + bestscore[6].ToString() + "|" + bestscore[7].ToString() + "|" + besttime[0].ToString() + "|" + besttime[1].ToString() + "|" + besttime[2].ToString() + "|" + besttime[3].ToString() + "|" + besttime[4].ToString() + "|" + besttime[5].ToString() + "|" + besttime[6].ToString() + "|" + besttime[7].ToString());
                            // Closing the stream flushes what the writer buffered; the container
                            // is disposed only after that, which ends the save.
                            stream.Close();
                            storageContainer.Dispose();
                        }
                    }
                    else
                    {
                        // Another life remains: state is reset through HensuSyokika(0), health is
                        // refilled to hpmax and the craft is shown again. ready_screen starts at
                        // 0.001 so the intro camera at the end of this method takes over.
                        HensuSyokika(0);
                        hp = hpmax;
                        ziki_show = true;
                        ready_screen = 0.001f;
                    }
                }
            }
            // Two shared angles for slow and fast spins: 0.00005 rad/ms completes a turn in about
            // 125.7 s, and 0.0002 rad/ms in about 31.4 s. Subtracting 6.283184 (2π) instead of
            // resetting to zero keeps the motion continuous across the wrap.
            hanyo_rot += deltaTime * 0.00005f;
            if (hanyo_rot > 6.283184f)
            {
                hanyo_rot -= 6.283184f;
            }
            hanyo_rot_hi += deltaTime * 0.0002f;
            if (hanyo_rot_hi > 6.283184f)
            {
                hanyo_rot_hi -= 6.283184f;
            }
            // The arrows are rebuilt from scratch each frame. Every slot is cleared, then each
            // visible enemy whose teki_no matches the clear target's teki_no1 claims the first
            // free slot.
            if (!paused && main_screen && yazirushi_open)
            {
                for (int i = 0; i < yazirushi_show.Length; i++)
                {
                    yazirushi_show[i] = false;
                }
                for (int i = 0; i < teki_show.Length; i++)
                {
                    if (!teki_show[i] || teki_no[i] != clear_target.teki_no1)
                    {
                        continue;
                    }
                    // yazirushi_set lets this enemy take only the first free arrow slot; if every
                    // slot is already taken, the enemy gets no arrow.
                    int yazirushi_set = 0;
                    for (int j = 0; j < yazirushi_show.Length; j++)
                    {
                        if (!yazirushi_show[j] && yazirushi_set == 0)
                        {
                            yazirushi_set = 1;
                            yazirushi_show[j] = true;
                            // The horizontal direction from the enemy toward the player, flattened
                            // by zeroing Y before normalizing. Its yaw comes from Atan2(X, Z), the
                            // same convention used for the bullets and the model.
                            yazirushi_pos[j] = model_pos - teki_pos[i];
                            yazirushi_pos[j].Y = 0f;
                            yazirushi_pos[j].Normalize();
                            yazirushi_rot[j] = (float)Math.Atan2(yazirushi_pos[j].X, yazirushi_pos[j].Z);
                        }
                    }
                }
            }
            // The damage check runs only while dmgtime is ticking (nonzero) and no miss or game
            // over is active. After 1000 ms the window closes, and only then does hp below 1 start
            // a miss, so death is decided at the end of the window, not at the hit.
            if (main_screen && gameover == 0f && dmgtime != 0f && miss == 0f)
            {
                dmgtime += deltaTime;
                if (dmgtime > 1000f)
                {
                    dmgtime = 0f;
                    if (hp < 1)
                    {
                        hp = 0;
                        miss = 0.001f;
                    }
                }
            }
            // The stage countdown is kept in seconds, unlike the millisecond timers. It stops
            // during a miss, game over, the clear screen and the ending.
            if (!paused && main_screen && gameover == 0f && miss == 0f && timer > 0f && clear_screen == 0 && !ending_screen)
            {
                timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Running out of time zeroes hp and zanki and starts a miss. When that miss
                // finishes, zanki drops to -1 and the game ends, so a time-out ends the game
                // whatever lives remain.
                if (timer <= 0f)
                {
                    timer = 0f;
                    hp = 0;
                    zanki = 0;
                    miss = 0.001f;
                }
            }
            // sgu is the shield count: slot i is shown exactly when i < sgu, so sgu 2 shows slots
            // 0 and 1 and hides the rest.
            for (int i = 0; i < sgu_show.Length; i++)
            {
                sgu_show[i] = i < sgu;
                if (!sgu_show[i])
                {
                    continue;
                }
                // Slot 0 orbits one way and the other slots the opposite way, at 0.3 degrees per
                // ms (300 degrees a second). Each branch wraps its angle back into the 0 to 360
                // range.
                if (i == 0)
                {
                    sgu_r[i] += deltaTime * 0.3f;
                    if (sgu_r[i] >= 360f)
                    {
                        sgu_r[i] -= 360f;
                    }
                }
                else
                {
                    sgu_r[i] -= deltaTime * 0.3f;
                    if (sgu_r[i] <= 0f)
                    {
                        sgu_r[i] += 360f;
                    }
                }
                // Slot 1 orbits at 70 units; every other slot orbits at 100.
                float radius = 100f;
                if (i == 1)
                {
                    radius = 70f;
                }
                // The factor Math.PI / ToRadians(180f) equals 1, so the orb sits at model_pos plus
                // the cosine and sine of its angle times the radius. For example, 90 degrees at
                // radius 100 gives an X offset of 0 and a Z offset of 100; orbs float 10 units
                // above the craft.
                sgu_pos[i].X = model_pos.X + (float)(Math.Cos(MathHelper.ToRadians(sgu_r[i])) * Math.PI / MathHelper.ToRadians(180f)) * radius;
                sgu_pos[i].Z = model_pos.Z + (float)(Math.Sin(MathHelper.ToRadians(sgu_r[i])) * Math.PI / MathHelper.ToRadians(180f)) * radius;
                sgu_pos[i].Y = model_pos.Y + 10f;
                // Each shown orb destroys any enemy bullet within 28 units of it. An explosion
                // takes the first free slot, a sound plays, and the bullet is cleared with its
                // distance reset to the 99999 marker.
                for (int j = 0; j < teki_tama_show.Length; j++)
                {
                    if (!teki_tama_show[j])
                    {
                        continue;
                    }
                    if (Vector3.Distance(teki_tama_pos[j], sgu_pos[i]) < 28f)
                    {
                        bool found = false;
                        // found stops the loop from filling more than one explosion slot. If no
                        // slot is free, the bullet is still removed, only without an explosion.
                        for (int k = 0; k < explosion_show.Length; k++)
                        {
                            if (!found && !explosion_show[k])
                            {
                                found = true;
                                explosion_show[k] = true;
                                explosion_pos[k] = teki_tama_pos[j];
                                explosion_life[k] = 0.01f;
                                teki_tama_life[j] = 9999f;
                            }
                        }
                        se_teki_shoot.Play(option_vol * 0.1f, 0f, 0f);
                        teki_tama_life[j] = 0f;
                        teki_tama_show[j] = false;
                        teki_tama_pos[j] = Vector3.Zero;
                        teki_tama_dis_check[j] = false;
                        teki_tama_dis[j] = new Vector3(99999f, 99999f, 99999f);
                    }
                }
            }
            // Main-gun cooldown: a shot sets it to 0.01, it climbs by deltaTime, and it returns to
            // 0 (ready) once it passes 300 ms.
            if (shoot_waittime != 0f)
            {
                shoot_waittime += deltaTime;
                if (shoot_waittime > 300f)
                {
                    shoot_waittime = 0f;
                }
            }
            // Jump-gun cooldown: a jump shot sets it to -250, so it must climb through about 400
            // ms before passing 150 and going back to ready.
            if (shoot_waittime_b != 0f)
            {
                shoot_waittime_b += deltaTime;
                if (shoot_waittime_b > 150f)
                {
                    shoot_waittime_b = 0f;
                }
            }
            // Explosions, smoke and flashes keep animating through the first 3000 ms of a miss,
            // then freeze for the rest of it and during game over.
            if (main_screen && miss < 3000f && gameover == 0f)
            {
                UpdateExplosions(gameTime);
                UpdateShootSmoke();
                UpdateFlashLight(gameTime);
            }
            // Firing input is taken only during live play: on the main screen, with no miss or
            // game over, hp above zero and no clear or ending screen.
            if (main_screen && miss == 0f && gameover == 0f && hp > 0 && clear_screen == 0 && !ending_screen)
            {
                // Ground fire needs no jump, either trigger past 0.4 and a ready cooldown. The
                // sound plays once per volley; the loop then places bullets in free slots, and
                // tama_count tracks how many have been placed.
                if (jump_fg == 0f && (gpState.Triggers.Right > 0.4 || gpState.Triggers.Left > 0.4) && shoot_waittime == 0f)
                {
                    se_shoot.Play(option_vol * 0.1f, 0f, 0f);
                    int tama_count = 0;
                    for (int i = 0; i < tama_show.Length; i++)
                    {
                        // Level 0 fires one bullet 20 units ahead and 10 up, along the flat
                        // forward vector, which also gives its heading.
                        if (shot_powerup == 0)
                        {
                            if (!tama_show[i] && tama_count == 0)
                            {
                                tama_count = 1;
                                tama_show[i] = true;
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront;
                                tama_muki[i].Normalize();
                                tama_life[i] = 0f;
                                tama_lifemax[i] = 800f;
                                tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                                // A new bullet starts with its distance at the 99999 marker and
                                // its check flag clear, the same values used when bullets are
                                // removed.
                                tama_dis[i] = new Vector3(99999f, 99999f, 99999f);
                                tama_dis_check[i] = false;
                                tama_ground_type[i] = false;
                                shoot_waittime = 0.01f;
                                // flashshooter limits the muzzle flash to the first free
                                // flashlight slot; flashlight_pos is set to 99 for every shot
                                // flash.
                                int flashshooter = 0;
                                for (int j = 0; j < flashlight_show.Length; j++)
                                {
                                    if (flashshooter == 0 && !flashlight_show[j])
                                    {
                                        flashshooter = 1;
                                        flashlight_show[j] = true;
                                        flashlight_life[j] = 0.001f;
                                        flashlight_pos[j] = 99;
                                    }
                                }
                            }
                            continue;
                        }
                        // Levels 10 to 19 fire up to three bullets. Level 10 fires a centre shot
                        // plus two parallel shots 16 units to either side. Level 11 adds two shots
                        // angled 0.4 of cameraRight outward, and level 12 adds two shots fired
                        // straight sideways from 22 units out.
                        if (shot_powerup >= 10 && shot_powerup < 20)
                        {
                            if (!tama_show[i] && tama_count < 3)
                            {
                                tama_count++;
                                tama_show[i] = true;
                                if (tama_count == 1)
                                {
                                    tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                    tama_muki[i] = flatFront;
                                }
                                if (tama_count == 2)
                                {
                                    if (shot_powerup == 10)
                                    {
                                        tama_pos[i] = model_pos + cameraRight * 16f + new Vector3(0f, 10f, 0f) + flatFront * 10f;
                                        tama_muki[i] = flatFront;
                                    }
                                    else if (shot_powerup == 11)
                                    {
                                        tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                        tama_muki[i] = flatFront + cameraRight * 0.4f;
                                    }
                                    else if (shot_powerup == 12)
                                    {
                                        tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f + cameraRight * 22f;
                                        tama_muki[i] = cameraRight;
                                    }
                                }
                                if (tama_count == 3)
                                {
                                    if (shot_powerup == 10)
                                    {
                                        tama_pos[i] = model_pos + cameraRight * -16f + new Vector3(0f, 10f, 0f) + flatFront * 10f;
                                        tama_muki[i] = flatFront;
                                    }
                                    else if (shot_powerup == 11)
                                    {
                                        tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                        tama_muki[i] = flatFront + cameraRight * -0.4f;
                                    }
                                    else if (shot_powerup == 12)
                                    {
                                        tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f + cameraRight * -22f;
                                        tama_muki[i] = -cameraRight;
                                    }
                                }
                                // Directions are normalized after summing, so flatFront + 0.4 *
                                // cameraRight becomes a unit vector about 21.8 degrees (atan 0.4)
                                // off forward.
                                tama_muki[i].Normalize();
                                tama_life[i] = 0f;
                                tama_lifemax[i] = 800f;
                                // The heading again uses Atan2(X, Z). The spread cases pass the
                                // unnormalized sum because Atan2 depends only on the ratio, giving
                                // the same angle as the normalized direction.
                                if (tama_count == 1)
                                {
                                    tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                                }
                                if (tama_count == 2)
                                {
                                    if (shot_powerup == 10)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                                    }
                                    else if (shot_powerup == 11)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * 0.4f, flatFront.Z + cameraRight.Z * 0.4f);
                                    }
                                    else if (shot_powerup == 12)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(cameraRight.X, cameraRight.Z);
                                    }
                                }
                                if (tama_count == 3)
                                {
                                    if (shot_powerup == 10)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                                    }
                                    if (shot_powerup == 11)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * -0.4f, flatFront.Z + cameraRight.Z * -0.4f);
                                    }
                                    else if (shot_powerup == 12)
                                    {
                                        tama_rot[i] = (float)Math.Atan2(-cameraRight.X, -cameraRight.Z);
                                    }
                                }
                                tama_dis[i] = new Vector3(99999f, 99999f, 99999f);
                                tama_dis_check[i] = false;
                                tama_ground_type[i] = false;
                                shoot_waittime = 0.01f;
                                // Only the first bullet of a volley lights a muzzle flash, so a
                                // three-bullet volley uses one flashlight slot.
                                if (tama_count == 1)
                                {
                                    int flashshooter = 0;
                                    for (int j = 0; j < flashlight_show.Length; j++)
                                    {
                                        if (flashshooter == 0 && !flashlight_show[j])
                                        {
                                            flashshooter = 1;
                                            flashlight_show[j] = true;
                                            flashlight_life[j] = 0.001f;
                                            flashlight_pos[j] = 99;
                                        }
                                    }
                                }
                            }
                            continue;
                        }
                        // Levels 20 to 29 fire up to five bullets; this test skips occupied slots
                        // and stops placing once five are out. Levels 1 to 9 and 30 or above also
                        // reach this test and skip every slot, so they place no bullet.
                        if (shot_powerup < 20 || shot_powerup >= 30 || tama_show[i] || tama_count >= 5)
                        {
                            continue;
                        }
                        tama_count++;
                        tama_show[i] = true;
                        // Level 20 fires a centre shot, then parallel pairs 16 and 32 units out.
                        // Level 21 fires a centre shot, then pairs angled 0.4 and 0.8 of
                        // cameraRight outward (about 22 and 39 degrees). Level 22 fires a centre
                        // shot, then sideways shots 22 units out, one pair 25 units ahead and one
                        // pair 25 units behind.
                        if (tama_count == 1)
                        {
                            tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                            tama_muki[i] = flatFront;
                        }
                        if (tama_count == 2)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_pos[i] = model_pos + cameraRight * 16f + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront;
                            }
                            else if (shot_powerup == 21)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront + cameraRight * 0.4f;
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 25f + cameraRight * 22f;
                                tama_muki[i] = cameraRight;
                            }
                        }
                        if (tama_count == 3)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_pos[i] = model_pos + cameraRight * -16f + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront;
                            }
                            else if (shot_powerup == 21)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront + cameraRight * -0.4f;
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 25f + cameraRight * -22f;
                                tama_muki[i] = -cameraRight;
                            }
                        }
                        if (tama_count == 4)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_pos[i] = model_pos + cameraRight * 32f + new Vector3(0f, 10f, 0f) + flatFront * 10f;
                                tama_muki[i] = flatFront;
                            }
                            else if (shot_powerup == 21)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront + cameraRight * 0.8f;
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * -25f + cameraRight * 22f;
                                tama_muki[i] = cameraRight;
                            }
                        }
                        if (tama_count == 5)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_pos[i] = model_pos + cameraRight * -32f + new Vector3(0f, 10f, 0f) + flatFront * 10f;
                                tama_muki[i] = flatFront;
                            }
                            else if (shot_powerup == 21)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * 20f;
                                tama_muki[i] = flatFront + cameraRight * -0.8f;
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_pos[i] = model_pos + new Vector3(0f, 10f, 0f) + flatFront * -25f + cameraRight * -22f;
                                tama_muki[i] = -cameraRight;
                            }
                        }
                        tama_muki[i].Normalize();
                        tama_life[i] = 0f;
                        tama_lifemax[i] = 800f;
                        if (tama_count == 1)
                        {
                            tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                        }
                        if (tama_count == 2)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                            }
                            else if (shot_powerup == 21)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * 0.4f, flatFront.Z + cameraRight.Z * 0.4f);
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_rot[i] = (float)Math.Atan2(cameraRight.X, cameraRight.Z);
                            }
                        }
                        if (tama_count == 3)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                            }
                            if (shot_powerup == 21)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * -0.4f, flatFront.Z + cameraRight.Z * -0.4f);
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_rot[i] = (float)Math.Atan2(-cameraRight.X, -cameraRight.Z);
                            }
                        }
                        if (tama_count == 4)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                            }
                            if (shot_powerup == 21)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * 0.8f, flatFront.Z + cameraRight.Z * 0.8f);
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_rot[i] = (float)Math.Atan2(cameraRight.X, cameraRight.Z);
                            }
                        }
                        if (tama_count == 5)
                        {
                            if (shot_powerup == 20)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                            }
                            if (shot_powerup == 21)
                            {
                                tama_rot[i] = (float)Math.Atan2(flatFront.X + cameraRight.X * -0.8f, flatFront.Z + cameraRight.Z * -0.8f);
                            }
                            else if (shot_powerup == 22)
                            {
                                tama_rot[i] = (float)Math.Atan2(-cameraRight.X, -cameraRight.Z);
                            }
                        }
                        tama_dis[i] = new Vector3(99999f, 99999f, 99999f);
                        tama_dis_check[i] = false;
                        tama_ground_type[i] = false;
                        shoot_waittime = 0.01f;
                        // Bullets after the first skip the muzzle flash.
                        if (tama_count != 1)
                        {
                            continue;
                        }
                        int flashshooter_5 = 0;
                        for (int j = 0; j < flashlight_show.Length; j++)
                        {
                            if (flashshooter_5 == 0 && !flashlight_show[j])
                            {
                                flashshooter_5 = 1;
                                flashlight_show[j] = true;
                                flashlight_life[j] = 0.001f;
                                flashlight_pos[j] = 99;
                            }
                        }
                    }
                }
                // Jump fire needs the jump to be more than 100 ms old, either trigger past 0.4 and
                // a ready jump cooldown. It places one bullet aimed from the craft's nose at
                // syojun_vec3, with a 1200 ms life instead of the 800 ms of ground shots.
                if (jump_fg > 100f && (gpState.Triggers.Right > 0.4 || gpState.Triggers.Left > 0.4) && shoot_waittime_b == 0f)
                {
                    se_shoot_b.Play(option_vol * 0.1f, 0f, 0f);
                    int tama_set = 0;
                    for (int i = 0; i < tama_show.Length; i++)
                    {
                        if (!tama_show[i] && tama_set == 0)
                        {
                            tama_set = 1;
                            tama_show[i] = true;
                            tama_pos[i] = model_pos + flatFront * 20f;
                            // The direction points at the aim point, which may lie below the
                            // craft, while tama_rot still takes the flat forward heading.
                            // tama_ground_type is true only for this kind of shot.
                            tama_muki[i] = syojun_vec3 - tama_pos[i];
                            tama_muki[i].Normalize();
                            tama_life[i] = 0f;
                            tama_lifemax[i] = 1200f;
                            tama_rot[i] = (float)Math.Atan2(flatFront.X, flatFront.Z);
                            tama_dis[i] = new Vector3(99999f, 99999f, 99999f);
                            tama_dis_check[i] = false;
                            tama_ground_type[i] = true;
                            shoot_waittime_b = -250f;
                            int flashshooter = 0;
                            for (int j = 0; j < flashlight_show.Length; j++)
                            {
                                if (flashshooter == 0 && !flashlight_show[j])
                                {
                                    flashshooter = 1;
                                    flashlight_show[j] = true;
                                    flashlight_life[j] = 0.001f;
                                    flashlight_pos[j] = 99;
                                }
                            }
                        }
                    }
                }
            }
            // cameraRight and flatFront are derived from the forward vector before this frame's
            // turn, so the bullets above used the previous frame's orientation. With Up = (0,1,0),
            // flatFront is the forward vector with its Y part removed.
            cameraRight = Vector3.Cross(Vector3.Up, cameraForward);
            flatFront = Vector3.Cross(cameraRight, Vector3.Up);
            // turn holds the steering set by the previous call's input, since it is reset and
            // rewritten further down, so a stick change rotates the camera one frame later. The
            // rotation is about the world up axis only.
            turnMatrix = Matrix.CreateFromAxisAngle(Vector3.Up, turn);
            Vector3 turnedForward = Vector3.TransformNormal(cameraForward, turnMatrix);
            cameraForward = Vector3.Normalize(turnedForward);
            // The model's yaw follows the camera forward only during live play, so during a miss
            // or game over the model keeps its last heading.
            if (main_screen && miss == 0f && gameover == 0f)
            {
                model_Y_rot = (float)Math.Atan2(cameraForward.X, cameraForward.Z);
            }
            if (main_screen && miss == 0f && gameover == 0f && clear_screen == 0 && !ending_screen)
            {
                // turn is cleared here so steering continues only while a stick combination keeps
                // asking for it.
                turn = 0f;
                // During a jump the right stick moves the aim base. Its Y pushes the base along
                // the turned forward by 12 units per frame (not scaled by deltaTime), and after
                // 350 ms its X moves the base sideways too.
                if (jump_fg != 0f)
                {
                    syojun_vec3_base += turnedForward * gpState.ThumbSticks.Right.Y * 12f;
                    if (jump_fg > 350f)
                    {
                        syojun_vec3_base += -cameraRight * gpState.ThumbSticks.Right.X * 12f;
                    }
                    // When the aim marker's position passes windowHeight, or leaves the 128 to
                    // 1152 band on X, the base is pushed by the overshoot in pixels, applied as
                    // world units. For example, syojun_pos.X = 1200 adds 48 * cameraRight.
                    if (syojun_pos.Y > windowHeight)
                    {
                        syojun_vec3_base += turnedForward * (syojun_pos.Y - windowHeight);
                    }
                    if (syojun_pos.X < 128f)
                    {
                        syojun_vec3_base -= cameraRight * (128f - syojun_pos.X);
                    }
                    if (syojun_pos.X > 1152f)
                    {
                        syojun_vec3_base += cameraRight * (syojun_pos.X - 1152f);
                    }
                }
                // Tank-style driving: the first matching branch wins, and every branch requires no
                // jump. Both sticks forward drive at 0.25 units/ms with a forward tilt. One stick
                // forward with the other within ±0.2 drives at 0.2 while turning 0.00125 rad/ms,
                // the sign set by which stick pushes. The particle calls place exhaust behind and
                // 160 units above the craft.
                if (gpState.ThumbSticks.Right.Y > 0.4f && gpState.ThumbSticks.Left.Y > 0.4f && jump_fg == 0f)
                {
                    model_pos += cameraForward * deltaTime * 0.25f;
                    turn = 0f;
                    katamukiLR = 0;
                    katamukiUD = 1;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 16f + flatFront * -60f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 16f + flatFront * -70f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -16f + flatFront * -60f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -16f + flatFront * -70f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Right.Y > 0.4f && gpState.ThumbSticks.Left.Y < 0.2f && gpState.ThumbSticks.Left.Y > -0.2f && jump_fg == 0f)
                {
                    model_pos += cameraForward * deltaTime * 0.2f;
                    turn = deltaTime * 0.00125f;
                    katamukiLR = 0;
                    katamukiUD = 1;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -60f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -70f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Left.Y > 0.4f && gpState.ThumbSticks.Right.Y < 0.2f && gpState.ThumbSticks.Right.Y > -0.2f && jump_fg == 0f)
                {
                    model_pos += cameraForward * deltaTime * 0.2f;
                    turn = -deltaTime * 0.00125f;
                    katamukiLR = 0;
                    katamukiUD = 1;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -60f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -70f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Right.Y < -0.4f && gpState.ThumbSticks.Left.Y < -0.4f && jump_fg == 0f)
                {
                    model_pos += -cameraForward * deltaTime * 0.25f;
                    turn = 0f;
                    katamukiLR = 0;
                    katamukiUD = 2;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 16f + flatFront * -40f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 16f + flatFront * -50f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -16f + flatFront * -40f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -16f + flatFront * -50f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Right.Y < -0.4f && gpState.ThumbSticks.Left.Y < 0.2f && gpState.ThumbSticks.Left.Y > -0.2f && jump_fg == 0f)
                {
                    model_pos += -cameraForward * deltaTime * 0.2f;
                    turn = -deltaTime * 0.00125f;
                    katamukiLR = 0;
                    katamukiUD = 2;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -40f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -50f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Left.Y < -0.4f && gpState.ThumbSticks.Right.Y < 0.2f && gpState.ThumbSticks.Right.Y > -0.2f && jump_fg == 0f)
                {
                    model_pos += -cameraForward * deltaTime * 0.2f;
                    turn = deltaTime * 0.00125f;
                    katamukiLR = 0;
                    katamukiUD = 2;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -40f, Vector3.Zero);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -50f, Vector3.Zero);
                }
                else if (gpState.ThumbSticks.Left.X < -0.4f && gpState.ThumbSticks.Right.X < -0.4f && jump_fg == 0f)
                {
                    katamukiLR = 1;
                    katamukiUD = 0;
                    model_pos += cameraRight * deltaTime * 0.25f;
                    turn = 0f;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -60f, cameraRight * -10f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -70f, cameraRight * -20f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -80f, cameraRight * -20f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -90f, cameraRight * -10f);
                }
                else if (gpState.ThumbSticks.Left.X > 0.4f && gpState.ThumbSticks.Right.X > 0.4f && jump_fg == 0f)
                {
                    katamukiLR = 2;
                    katamukiUD = 0;
                    model_pos += -cameraRight * deltaTime * 0.25f;
                    turn = 0f;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -60f, cameraRight * 10f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -70f, cameraRight * 20f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -80f, cameraRight * 20f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -90f, cameraRight * 10f);
                }
                else if (gpState.ThumbSticks.Right.Y > 0.4f && gpState.ThumbSticks.Left.Y < -0.4f && jump_fg == 0f)
                {
                    turn = deltaTime * 0.002f;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -40f, -cameraRight * 260f + flatFront * 200f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -50f, -cameraRight * 260f + flatFront * 200f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -90f, flatFront * -60f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -100f, flatFront * -60f);
                }
                else if (gpState.ThumbSticks.Right.Y < -0.4f && gpState.ThumbSticks.Left.Y > 0.4f && jump_fg == 0f)
                {
                    turn = -deltaTime * 0.002f;
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -90f, flatFront * -60f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * 26f + flatFront * -100f, flatFront * -60f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -40f, cameraRight * 260f + flatFront * 200f);
                    flashlightParticles.AddParticle(model_pos + new Vector3(0f, 160f, 0f) + cameraRight * -26f + flatFront * -50f, cameraRight * 260f + flatFront * 200f);
                }
                else if (gpState.ThumbSticks.Left.X < -0.4f && gpState.ThumbSticks.Right.X > 0.4f && jump_fg == 0f)
                {
                    jump_fg = 0.001f;
                    se_jump.Play(option_vol * 0.1f, 0f, 0f);
                    syojun_vec3 = Vector3.Zero;
                    syojun_pos = new Vector2(576f, 344f);
                    syojun_pos_b = syojun_pos;
                    syojun_vec3_base = Vector3.Zero;
                    syojun_vec3_base += cameraForward * 160f;
                }
            }
            // The roll moves toward ±0.4 rad at 0.002 rad/ms, and katamukiLR returns to 0 at the
            // limit. A held strafe sets it again every frame, keeping the roll at the limit; if
            // the sticks go neutral before the limit, the roll still completes. Easing back at the
            // same rate takes 200 ms from 0.4.
            if (katamukiLR == 1)
            {
                model_Z_rot -= deltaTime * 0.002f;
                if (model_Z_rot < -0.4f)
                {
                    model_Z_rot = -0.4f;
                    katamukiLR = 0;
                }
            }
            else if (katamukiLR == 2)
            {
                model_Z_rot += deltaTime * 0.002f;
                if (model_Z_rot > 0.4f)
                {
                    model_Z_rot = 0.4f;
                    katamukiLR = 0;
                }
            }
            else if (katamukiLR == 0)
            {
                if (model_Z_rot > 0f)
                {
                    model_Z_rot -= deltaTime * 0.002f;
                    if (model_Z_rot < 0f)
                    {
                        model_Z_rot = 0f;
                    }
                }
                if (model_Z_rot < 0f)
                {
                    model_Z_rot += deltaTime * 0.002f;
                    if (model_Z_rot > 0f)
                    {
                        model_Z_rot = 0f;
                    }
                }
            }
            // Pitch works the same way with uneven limits: back to -0.3 rad when reversing
            // (katamukiUD 2), forward to 0.15 when driving (katamukiUD 1), then easing to 0 at
            // 0.002 rad/ms.
            if (katamukiUD == 2)
            {
                model_X_rot -= deltaTime * 0.002f;
                if (model_X_rot < -0.3f)
                {
                    model_X_rot = -0.3f;
                    katamukiUD = 0;
                }
            }
            else if (katamukiUD == 1)
            {
                model_X_rot += deltaTime * 0.002f;
                if (model_X_rot > 0.15f)
                {
                    model_X_rot = 0.15f;
                    katamukiUD = 0;
                }
            }
            else if (katamukiUD == 0)
            {
                if (model_X_rot > 0f)
                {
                    model_X_rot -= deltaTime * 0.002f;
                    if (model_X_rot < 0f)
                    {
                        model_X_rot = 0f;
                    }
                }
                if (model_X_rot < 0f)
                {
                    model_X_rot += deltaTime * 0.002f;
                    if (model_X_rot > 0f)
                    {
                        model_X_rot = 0f;
                    }
                }
            }
            // Stage 5 holds the craft at or below Z 143.
            if (stage == 5 && model_pos.Z >= 143f)
            {
                model_pos.Z = 143f;
            }
            // Stage 4 has two mirrored ambushes tracked in stage_hanyo. Reaching a far corner (X
            // beyond ±2460 and Z below -500) arms that side (1 or 3). Coming back past Z 80 while
            // fewer than 30 enemies are counted fires it (2 or 4) and spawns three SetTekiPara(8,
            // ...) enemies at that side's points.
            if (stage == 4)
            {
                // The guards stop a side from re-arming while it is armed or has just fired.
                // Reaching the other corner overwrites stage_hanyo with that side's value, after
                // which this side can be armed again.
                if (stage_hanyo != 1 && stage_hanyo != 2 && model_pos.X > 2460f && model_pos.Z < -500f)
                {
                    stage_hanyo = 1;
                }
                // With 30 or more enemies counted, the spawn waits. stage_hanyo stays armed and
                // fires on a later frame once the count drops, provided the craft is still past Z
                // 80.
                if (stage_hanyo == 1 && model_pos.Z > 80f && teki_ground_totalcount + teki_hikou_totalcount < 30)
                {
                    stage_hanyo = 2;
                    SetTekiPara(8, new Vector3(2630f, -100f, 276f));
                    SetTekiPara(8, new Vector3(2192f, -100f, 261f));
                    SetTekiPara(8, new Vector3(2192f, -100f, 550f));
                }
                if (stage_hanyo != 3 && stage_hanyo != 4 && model_pos.X < -2460f && model_pos.Z < -500f)
                {
                    stage_hanyo = 3;
                }
                if (stage_hanyo == 3 && model_pos.Z > 80f && teki_ground_totalcount + teki_hikou_totalcount < 30)
                {
                    stage_hanyo = 4;
                    SetTekiPara(8, new Vector3(-2630f, -100f, 276f));
                    SetTekiPara(8, new Vector3(-2192f, -100f, 261f));
                    SetTekiPara(8, new Vector3(-2192f, -100f, 550f));
                }
            }
            // Stage 7 fires once, on the first frame the craft leaves the square |X| ≤ 410, |Z| ≤
            // 430. It spawns five enemies, one at the centre and four at points around it.
            if (stage == 7 && stage_hanyo == 0 && (model_pos.X > 410f || model_pos.X < -410f || model_pos.Z > 430f || model_pos.Z < -430f))
            {
                stage_hanyo = 1;
                SetTekiPara(8, new Vector3(0f, -100f, 757f));
                SetTekiPara(8, new Vector3(0f, -100f, -757f));
                SetTekiPara(8, new Vector3(750f, -100f, 0f));
                SetTekiPara(8, new Vector3(-750f, -100f, 0f));
                SetTekiPara(8, new Vector3(0f, -100f, 0f));
            }
            // jump_fg counts the ms since take-off and picks a vertical speed in units/ms. Rising
            // runs at 0.9 for 500 ms (450 units), then 0.4, 0.2 and 0.1 (another 131), then a 30
            // ms hang. The falling phases total about 494 units by 1600 ms, leaving the craft
            // about 87 above its start; the final 0.2 phase needs roughly 435 ms more to get back
            // to -18.
            if (jump_fg != 0f)
            {
                jump_fg += deltaTime;
                float jump_speed = 0f;
                if (jump_fg > 0f && jump_fg <= 500f)
                {
                    jump_speed = 0.9f;
                }
                if (jump_fg > 500f && jump_fg <= 750f)
                {
                    jump_speed = 0.4f;
                }
                if (jump_fg > 750f && jump_fg <= 875f)
                {
                    jump_speed = 0.2f;
                }
                if (jump_fg > 875f && jump_fg <= 937f)
                {
                    jump_speed = 0.1f;
                }
                if (jump_fg > 937f && jump_fg <= 967f)
                {
                    jump_speed = 0f;
                }
                if (jump_fg > 967f && jump_fg <= 1000f)
                {
                    jump_speed = -0.1f;
                }
                if (jump_fg > 1000f && jump_fg <= 1062f)
                {
                    jump_speed = -0.25f;
                }
                if (jump_fg > 1062f && jump_fg <= 1187f)
                {
                    jump_speed = -0.5f;
                }
                if (jump_fg > 1187f && jump_fg <= 1600f)
                {
                    jump_speed = -1f;
                }
                if (jump_fg > 1600f)
                {
                    jump_speed = -0.2f;
                }
                // The speed is chosen by the clock after it advances and is multiplied by the
                // whole frame's deltaTime, so the heights above are approximate and vary with
                // frame length.
                model_pos.Y += deltaTime * jump_speed;
                // Thrust particles: a steady downward plume for the first 800 ms, and a faster
                // downward burst between 1250 and 1450 ms.
                if (jump_fg < 800f)
                {
                    explosionParticles.AddParticle(model_pos + new Vector3(0f, 200f, 0f) + flatFront * -90f, new Vector3(0f, -100f, 0f));
                }
                if (jump_fg > 1250f && jump_fg < 1450f)
                {
                    explosionParticles.AddParticle(model_pos + new Vector3(0f, 150f, 0f) + flatFront * -90f, new Vector3(0f, -800f, 0f));
                }
                // Landing requires both the 1600 ms mark and reaching -18, so the craft cannot
                // land during the earlier falling phases. It is then snapped to -18 and the jump
                // clock is cleared.
                if (jump_fg > 1600f && model_pos.Y <= -18f)
                {
                    model_pos.Y = -18f;
                    jump_fg = 0f;
                }
            }
            // Outside a jump in live play the craft is pinned at ground height -18; during a miss
            // or game over it is left where it was.
            if (main_screen && miss == 0f && gameover == 0f && jump_fg == 0f)
            {
                model_pos.Y = -18f;
            }
            cameraForward.Normalize();
            // ziki_hane_pos sits ahead of and above the craft and shifts with pitch. Level, it is
            // 21 ahead and 24 up. At the 0.15 forward limit it is 22.8 ahead and 20.7 up; at the
            // -0.3 back limit it is 15.6 ahead and 25.8 up.
            float hane_ahead = 0f;
            float hane_drop = 0f;
            if (model_X_rot > 0f)
            {
                hane_ahead = model_X_rot * 12f;
                hane_drop = model_X_rot * 22f;
            }
            if (model_X_rot < 0f)
            {
                hane_ahead = model_X_rot * 18f;
                hane_drop = model_X_rot * 6f;
            }
            ziki_hane_pos = model_pos + cameraForward * (21f + hane_ahead);
            ziki_hane_pos.Y += 24f - hane_drop;
            // The light direction is fixed and is set again every frame.
            lightDir = new Vector3(0.3f, 0.5f, 0.3f);
            lightDir.Normalize();
            // While ready_screen is positive, the camera starts close and pulls back as the value
            // grows. The eye sits ready_screen * 0.1 behind and 250 + 0.12 * ready_screen up, with
            // the target ready_screen * 0.08 ahead. For example, at 1000 the eye is 100 behind and
            // 370 up, looking 80 ahead. ready_screen is not advanced here.
            if (ready_screen > 0f)
            {
                Vector3 eye = model_pos + cameraForward * (-ready_screen * 0.1f);
                Vector3 target = model_pos + cameraForward * (ready_screen * 0.08f);
                view = Matrix.CreateLookAt(eye + new Vector3(0f, 250f + ready_screen * 0.12f, 0f), target, Vector3.Up);
            }
            else
            {
                // The normal chase view puts the eye 250 behind and 550 above the craft, looking
                // at a point 200 ahead at craft height, so the view tilts steeply down.
                Vector3 eye = model_pos + cameraForward * -250f;
                Vector3 target = model_pos + cameraForward * 200f;
                view = Matrix.CreateLookAt(eye + new Vector3(0f, 550f, 0f), target, Vector3.Up);
            }
            // The frustum is rebuilt after the view so it matches this frame's camera; the
            // projection is not changed here.
            cameraFrustum.Matrix = view * projection;
        }
    }
}

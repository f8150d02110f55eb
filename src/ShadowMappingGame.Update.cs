/*
 * Runs the per-frame logic of the game: reading saved records once, handling input and camera,
 * stepping the main game screen, and running the many millisecond timers that drive logos,
 * blinking text and enemy states. Update first opens the storage selector and, once the player
 * picks a device, reads the save file into high, highstage, bestscore and besttime. Most effect
 * and status timers share one rule: zero means idle, any nonzero value counts up by elapsed
 * milliseconds each frame, and passing a threshold resets it to zero, so something else must set a
 * nonzero value to start one. The particle helpers feed emitters from per-slot show/life/position
 * arrays.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Particles3DSample;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Game
    {
        /// <summary>
        /// 毎フレームアップデート
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {

            checkPauseGuide();

            // The selector opens only once: storege_select is never cleared here, so after the
            // first request this block stays off. It also waits for the maker logo to finish and
            // for the Guide to be closed.
            if (storege_select == false && gamekaishi_ok == true && maker_logo_life == 0
                && Guide.IsVisible == false && GameSaveRequested == false)
            {

                storege_select = true; //ストレージ処理のフロー制御

                GameSaveRequested = true; //セーブ処理に移行

                // The call returns at once, and result is polled on later frames, so the game
                // keeps updating while the selector is on screen.
                result = StorageDevice.BeginShowSelector(null, null); //ストレージデバイス選択画面を呼ぶ

            }

            if (GameSaveRequested) // セーブ処理中なら
            {

                if (result.IsCompleted) //ストレージ処理処理が終われば
                {

                    // If the player cancels, device comes back null and the block below is
                    // skipped, but GameSaveRequested is still cleared, so no records are loaded
                    // and the selector is not offered again.
                    device = StorageDevice.EndShowSelector(result); //ストレージデバイスを取得する

                    //　取得成功時の処理
                    if (device != null && device.IsConnected)
                    {

                        saveok = true; ////ストレージ処理のフロー制御

                        #region タイトル別コンテナ作成処理

                        IAsyncResult openResult = device.BeginOpenContainer("DARK_STORM_BLAST_360_DAT", null, null);

                        // WaitOne blocks this frame until the container is open, so the open
                        // finishes within a single Update call.
                        openResult.AsyncWaitHandle.WaitOne();

                        StorageContainer container = device.EndOpenContainer(openResult);

                        openResult.AsyncWaitHandle.Close();

                        #endregion

                        #region 実際のファイル操作

                        // ストレージ内の "savedata" ファイル名のファイルを調べる
                        string filename = "savedata";

                        // もし、"savedata" ファイルがあったならば
                        if (container.FileExists(filename))
                        {

                            //ファイルを開く
                            Stream stream = container.OpenFile(filename, FileMode.Open);
                            BinaryReader reader = new BinaryReader(stream);

                            //値をロードする
                            string str = reader.ReadString();

                            // The stored string is one '|'-separated line. It needs at least 18
                            // numeric fields in this order: high, highstage, eight bestscore
                            // values, then eight besttime values. A shorter string or a
                            // non-numeric field makes the indexing or int.Parse throw.
                            string[] vals = str.Split('|');

                            high = int.Parse(vals[0]);
                            highstage = int.Parse(vals[1]);

                            bestscore[0] = int.Parse(vals[2]);
                            bestscore[1] = int.Parse(vals[3]);
                            bestscore[2] = int.Parse(vals[4]);
                            bestscore[3] = int.Parse(vals[5]);
                            bestscore[4] = int.Parse(vals[6]);
                            bestscore[5] = int.Parse(vals[7]);
                            bestscore[6] = int.Parse(vals[8]);
                            bestscore[7] = int.Parse(vals[9]);

                            besttime[0] = int.Parse(vals[10]);
                            besttime[1] = int.Parse(vals[11]);
                            besttime[2] = int.Parse(vals[12]);
                            besttime[3] = int.Parse(vals[13]);
                            besttime[4] = int.Parse(vals[14]);
                            besttime[5] = int.Parse(vals[15]);
                            besttime[6] = int.Parse(vals[16]);
                            besttime[7] = int.Parse(vals[17]);
                            //ファイルを閉じる
                            stream.Close();
                        }

                        #endregion

                        #region 書庫の終了

                        // ストレージコンテナを閉じる
                        container.Dispose();

                        #endregion
                    }


                    // Cleared whether or not a device was obtained, so the storage block runs to
                    // completion only once.
                    GameSaveRequested = false;

                }

            }

            HandleInput(gameTime); //インプット受け取り
            UpdateCamera(gameTime); //カメラのアップデート

            #region ユーザーインターフェースの遷移

            // タイトル画面後のメインゲーム画面
            if (main_screen == true)
            {
                //BGM制御
                UpdateBGM();

                //歯車アップデート
                UpdatePowerup(gameTime);

                // 敵エンカウント
                if (ending_screen == false && gameover == 0)
                {
                    // With encount_count 1, UpdateTekiEncount runs only after more than 6000 ms
                    // have accumulated, which is about 360 frames at 60 fps. With encount_count 0
                    // it runs on every frame and the timer is held at zero.
                    if (encount_count == 1)
                    {
                        encount_timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                        if (encount_timer > 6000f)
                        {
                            UpdateTekiEncount(gameTime);
                            encount_timer = 0;
                        }

                    }
                    else if (encount_count == 0)
                    {
                        encount_timer = 0;
                        UpdateTekiEncount(gameTime);
                    }
                }

                UpdateTeki(gameTime);

                UpdateTama(gameTime);

                UpdateStorm(gameTime);

                UpdateTekiTama(gameTime);

                UpdateHp(gameTime);

                // カーソル選択アップデート
                if (clear_screen == 0 && paused == false)
                {
                    // Picking is skipped while paused or while clear_screen is nonzero.
                    UpdatePicking(gameTime);
                }

                // ポーズ用タイマー
                if (pausetime > 0f)
                {
                    // Counts down in seconds rather than milliseconds. It stops once it is at or
                    // below zero and may end slightly negative.
                    pausetime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }


                // 移動関連
                if (paused == false)
                {
                    // The loop bound comes from teki_show, so every teki_* array indexed here must
                    // be at least that long.
                    for (int count = 0; count < teki_show.Length; count++)
                    {

                        // Each per-enemy timer below runs only while nonzero. nowmoving and
                        // kinshi_time end after 2000 ms, damage after 300 ms, and zibaku_time
                        // after 100 ms.
                        if (teki_show[count] == true && teki_nowmoving[count] != 0f)
                        {
                            teki_nowmoving[count] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            if (teki_nowmoving[count] > 2000f)
                            {
                                teki_nowmoving[count] = 0f;
                            }
                        }
                        if (teki_kinshi_time[count] != 0f)
                        {
                            teki_kinshi_time[count] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            if (teki_kinshi_time[count] > 2000f)
                            {
                                teki_kinshi_time[count] = 0f;
                            }
                        }

                        if (teki_damage[count] != 0f)
                        {
                            teki_damage[count] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            if (teki_damage[count] > 300f)
                            {
                                teki_damage[count] = 0f;
                            }
                        }

                        if (teki_zibaku_time[count] != 0f)
                        {
                            teki_zibaku_time[count] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            if (teki_zibaku_time[count] > 100f)
                            {
                                teki_zibaku_time[count] = 0f;
                            }
                        }

                        if (teki_zibaku_timeALL[count] != 0f)
                        {
                            teki_zibaku_timeALL[count] += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                            // Enemies with movetype 20 or above finish the zibaku phase after 1200
                            // ms and all others after 3000 ms. Ending it also zeroes the enemy's
                            // zibaku_count.
                            if ((teki_movetype[count] >= 20 && teki_zibaku_timeALL[count] > 1200f) || teki_zibaku_timeALL[count] > 3000f)
                            {
                                teki_zibaku_timeALL[count] = 0f;
                                teki_zibaku_count[count] = 0;
                            }
                        }
                    }
                }


                if (paused == false)
                {
                    // The speed is 0.01 rad per ms plus kaiten_plus. For example, a 16 ms frame
                    // with kaiten_plus 0 adds 0.16.
                    ziki_hane_rot += (float)gameTime.ElapsedGameTime.TotalMilliseconds * (0.01f + kaiten_plus);
                }
                // Subtracting about one full turn (2π ≈ 6.2832) keeps the angle small so the float
                // does not keep growing.
                if (ziki_hane_rot >= 6.285184f)
                {
                    ziki_hane_rot -= 6.285904f;
                }

                // ステージクリア
                CheckStageClear(gameTime);

                // Update the projectiles in the scene
                UpdateProjectiles(gameTime);
            }

            // ベストスコア更新
            if (score > high)
            {
                // The records update every frame, even outside the main screen, so high and
                // highstage only ever rise.
                high = score;
            }
            if (stage > highstage)
            {
                highstage = stage;
            }
            //ステージごとのベストスコア更新
            if (stage > 0 && stage < 9)
            {
                // Only stages 1–8 have a slot, since stage n maps to bestscore[n-1] across the
                // eight entries.
                if (stagescore > bestscore[stage - 1])
                {
                    bestscore[stage - 1] = stagescore;
                }
            }

            //開始時に出てくるレディーロゴ
            if (ready_screen != 0f)
            {
                ready_screen += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (ready_screen > 2500f)
                {
                    // The ready logo lasts 2500 ms after being started with a nonzero value.
                    ready_screen = 0f;
                }
            }

            // 弾着弾
            if (target_dest != 0f)
            {
                target_dest += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (target_dest > 1600f)
                {
                    target_dest = 0f;
                    // The impact marker lasts 1600 ms, and ending it also clears which of the two
                    // targets it belongs to.
                    target_dest1or2 = 0;
                }
            }

            //救援の完了を知らせるロゴの表示時間管理
            if (show_get1up != 0f)
            {
                show_get1up += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (show_get1up > 800f)
                {
                    show_get1up = 0f;
                }
            }

            //メーカーロゴの処理
            if (maker_logo_life != 0f)
            {
                // When this count-up ends, maker_logo_life returns to 0, which is one of the
                // conditions that lets the storage selector open at the top of Update.
                maker_logo_life += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (maker_logo_life > 3000f)
                {
                    maker_logo_life = 0f;
                    // Dropping the logo texture reference once its 3000 ms display ends signals
                    // that the logo is finished.
                    maker_logo = null;
                }
            }

            // onoff flips every 800 ms, giving a blink cycle of 1.6 s. The timer is reset to zero
            // instead of having 800 subtracted, so any leftover milliseconds are dropped.
            onoff_timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (onoff_timer > 800f)
            {
                onoff_timer = 0;
                if (onoff)
                {
                    onoff = false;
                }
                else
                {
                    onoff = true;
                }
            }

            // HI-SCORE
            onoff_hi_timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // The same toggle at 80 ms gives the fast flashing used for the high-score display.
            if (onoff_hi_timer > 80f)
            {
                onoff_hi_timer = 0;
                if (onoff_hi)
                {
                    onoff_hi = false;
                }
                else
                {
                    onoff_hi = true;
                }
            }

            //敵エンカウントで遅いタイマーを使う場所のタイマー
            if ( wait != 0 )
            {
                // wait counts only after it has been made nonzero. The check below runs
                // regardless, but a zero value never exceeds 300.
                wait += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            if (wait > 300f)
            {
                wait = 0;
            }

            #endregion

            // Called on every frame, whether or not the main screen is active.
            player.Update();

            // Update the base classes state.
            base.Update(gameTime);
        }


        /// <summary>
        /// Each active slot emits one explosion particle per call for as long as its life is
        /// positive, so a slot must start with a life above zero. Smoke is added after 50 ms, and
        /// the slot is freed after 200 ms.
        /// </summary>
        void UpdateExplosions(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            for (int count = 0; count < explosion_show.Length; count++)
            {
                if (explosion_show[count] == true && explosion_life[count] > 0)
                {
                    // The upward velocity of 30 makes the particles rise from the explosion point.
                    explosionParticles.AddParticle(explosion_pos[count], new Vector3(0.0f, 30f, 0));

                    explosion_life[count] += time;

                    if (explosion_life[count] > 50)
                    {
                        // Emit some smoke particles.
                        smokePlumeParticles.AddParticle(explosion_pos[count] + RandomPointOnCircle(), Vector3.Zero);
                    }
                    if (explosion_life[count] > 200)
                    {
                        explosion_show[count] = false;
                        explosion_life[count] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// A slot holds either 99, meaning the player's position (model_pos raised by 10 and pushed
        /// 60 units along flatFront), or an enemy index whose position and facing place the flash
        /// 100 units ahead. Slots end after 210 ms.
        /// </summary>
        void UpdateFlashLight(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            for (int count = 0; count < flashlight_show.Length; count++)
            {

                if (flashlight_show[count] == true && flashlight_life[count] != 0)
                {
                    if (flashlight_pos[count] == 99)
                    {
                        flashlightParticles.AddParticle(model_pos + new Vector3(0f, 10f, 0f) + flatFront * 60, new Vector3(0.0f, 0f, 0));
                    }
                    else
                    {
                        // flashlight_pos values other than 99 must be valid indexes into teki_pos
                        // and teki_muki.
                        flashlightParticles.AddParticle(teki_pos[flashlight_pos[count]] + new Vector3(0f, 30f, 0f) + teki_muki[flashlight_pos[count]] * 100, new Vector3(0.0f, 0f, 0));
                    }

                    flashlight_life[count] += time;

                    if (flashlight_life[count] > 210)
                    {
                        flashlight_show[count] = false;
                        flashlight_life[count] = 0;
                    }
                }
            }
        }


        /// <summary>
        /// Update the projectiles in the scene.
        /// </summary>
        void UpdateProjectiles(GameTime gameTime)
        {
            // i advances only when nothing is removed. RemoveAt shifts the next projectile into
            // slot i, and incrementing there would skip it.
            for (int i = 0; i < projectiles.Count; )
            {
                // Is this projectile no longer alive?
                if (!projectiles[i].Update(gameTime))
                {
                    // then remove it
                    projectiles.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Helper for updating the smoke plume effect.
        /// </summary>
        void UpdateSmokePlume()
        {
            // Emits one particle per call at a fixed point with a slow upward drift.
            smokePlumeParticles.AddParticle(new Vector3(20f, 0, 20f), new Vector3(0f, 10f, 0f));
        }

        /// <summary>
        /// Helper for updating the shootsmoke effect.
        /// </summary>
        void UpdateShootSmoke()
        {
            for (int i = 0; i < tama_show.Length; i++)
            {
                // Only shots whose life is above 60 leave smoke, trailing along their direction at
                // 30 times the tama_muki vector.
                if (tama_show[i] == true && tama_life[i] > 60)
                {
                    shootsmokeParticles.AddParticle(tama_pos[i], tama_muki[i] * 30);
                }
            }
        }

        /// <summary>
        /// Helper for updating the fire effect.
        /// </summary>
        void UpdateFire()
        {
            // Adds three fire particles per call at a fixed point, plus one smoke particle at a
            // random spot on the circle.
            for (int i = 0; i < 3; i++)
            {
                fireParticles.AddParticle(new Vector3(0f, 20f, 0f), new Vector3(100f, 0, 0));
            }

            smokePlumeParticles.AddParticle(RandomPointOnCircle(), Vector3.Zero);
        }

        /// <summary>
        /// Helper used by UpdateFire and UpdateExplosions. Chooses a random location
        /// on a circle, where the fire and smoke emitters live.
        /// </summary>
        Vector3 RandomPointOnCircle()
        {
            // The circle lies in the XY plane with radius 30, centred 40 units up. For example,
            // angle 0 gives (30, 40, 0) and angle π/2 gives (0, 70, 0), and the result is used as
            // an offset from an emitter position.
            const float radius = 30;

            double angle = random.NextDouble() * Math.PI * 2;

            float x = (float)Math.Cos(angle);
            float z = (float)Math.Sin(angle);

            return new Vector3(x * radius, z * radius + 40.0f, 0);
        }
    }
}

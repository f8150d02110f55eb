/*
 * Per-frame update steps for the stage-clear sequence, the enemy HP labels, the storm attack,
 * enemy bullets and player damage. Every step is skipped while paused. All timers count elapsed
 * milliseconds. The steps share fixed-size slot arrays. A show flag marks a slot in use, and a
 * life value ages it until it is reset for reuse. Storm kills raise comp_target1 and comp_target2,
 * which CheckStageClear reads to end the stage, and storm hits fill HP slots that UpdateHp then
 * ages. Bullet hits call DmgSet, and a nonzero ready_screen from the stage restart blocks bullet
 * hits.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        #region アップデートメソッド（ステージクリア）
        /// <summary>
        /// Runs the clear sequence as a state machine on clear_screen. At 0 it waits for the kill
        /// targets. At 1 it shows the clear result, then after 3000 ms either saves and ends the
        /// game or moves to the next stage and sets 2. At 2 it waits until 5000 ms and then resets
        /// to 0. cleartime is not reset on the switch from 1 to 2, so both thresholds count from
        /// the moment of clearing. The stage therefore restarts about 2000 ms after the switch.
        /// </summary>
        void CheckStageClear(GameTime gameTime)
        {
            if (paused == false)
            {
                // Frame time in milliseconds, the unit for cleartime and its thresholds.
                float FIA_delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                #region 敵をすべて倒した判定
                // Checked only while playing, so the bonus and records are applied once per clear.
                if (clear_screen == 0)
                {
                    // target_count gives how many enemy kinds must be counted. Any value other
                    // than 1 or 2 matches no case, so the stage cannot clear here.
                    switch (clear_target.target_count)
                    {
                        case 1:
                            // comp_target1 is raised in UpdateStorm for each kill whose teki_no
                            // equals clear_target.teki_no1.
                            if (comp_target1 >= clear_target.teki_count1)
                            {
                                clear_screen = 1;
                                cleartime = 0;
                                // The 20000 clear bonus goes into both totals. stagescore is then
                                // copied to view_stagescore for display and zeroed for the next
                                // stage.
                                score += 20000;
                                stagescore += 20000;

                                // Records are indexed at stage - 1, so only stages 1 to 8 have
                                // slots. Any other stage value skips the records.
                                if (stage > 0 && stage < 9)
                                {
                                    #region ハイスコア・ベストタイム記録
                                    if (stagescore > bestscore[stage - 1])
                                    {
                                        bestscore[stage - 1] = stagescore;
                                    }

                                    // The clear time is 300 minus timer, and a stored 0 means no
                                    // record yet. For example, timer 212.7 compares 87.3 against
                                    // the record, but it stores 300 - 212 = 88 because (int)
                                    // truncates timer first.
                                    if ((300f - timer < besttime[stage - 1]) || besttime[stage - 1] == 0)
                                    {
                                        besttime[stage - 1] = 300 - (int)timer;
                                    }
                                    #endregion
                                }

                                view_stagescore = stagescore;
                                stagescore = 0;
                                // Uses the same truncated formula as the stored best time.
                                view_cleartime = 300 - (int)timer;
                            }
                            break;
                        case 2:
                            // Same as case 1, but both target counts must be met.
                            if (comp_target1 >= clear_target.teki_count1
                                && comp_target2 >= clear_target.teki_count2)
                            {
                                clear_screen = 1;
                                cleartime = 0;
                                score += 20000;
                                stagescore += 20000;

                                if (stage > 0 && stage < 9)
                                {
                                    #region ハイスコア・ベストタイム記録
                                    if (stagescore > bestscore[stage - 1])
                                    {
                                        bestscore[stage - 1] = stagescore;
                                    }

                                    if ((300f - timer < besttime[stage - 1]) || besttime[stage - 1] == 0)
                                    {
                                        besttime[stage - 1] = 300 - (int)timer;
                                    }
                                    #endregion
                                }

                                view_stagescore = stagescore;
                                stagescore = 0;
                                view_cleartime = 300 - (int)timer;
                            }
                            break;
                    }
                }
                #endregion

                // Only after the clear result has shown for 3000 ms.
                if (clear_screen == 1 && cleartime > 3000f)
                {
                    // Stage 8, or stage 3 in trial mode, ends the game instead of advancing.
                    if (stage == 8 || (stage == 3 && Guide.IsTrialMode))
                    {
                        #region ゲーム終了処理（トレイルならステージ３で終了）
                        // ending_screen makes the save and the switch to the ending run once.
                        // clear_screen stays 1 afterwards, so this block is reached every frame
                        // but does nothing more.
                        if ((stage == 8 && ending_screen == false) || (stage == 3 && Guide.IsTrialMode && ending_screen == false))
                        {
                            #region セーブ（savedata）
                            // With no storage or no connected device, the save is skipped but the
                            // ending still starts.
                            if (saveok && device.IsConnected)
                            {
                                // The asynchronous open is waited on at once, so the update blocks
                                // until the container is available.
                                IAsyncResult result = device.BeginOpenContainer("DARK_STORM_BLAST_360_DAT", null, null);

                                // ブロックしても構わない場合 Wait
                                result.AsyncWaitHandle.WaitOne();

                                StorageContainer container = device.EndOpenContainer(result);
                                // The wait handle is closed only after EndOpenContainer has taken
                                // the result.
                                result.AsyncWaitHandle.Close();

                                // The existing file is deleted first. OpenOrCreate alone would
                                // open the old file and start writing at its beginning.
                                string filename = "savedata";

                                // ファイルがあれば削除
                                if (container.FileExists(filename))
                                    container.DeleteFile(filename);

                                // 新規作成
                                Stream stream = container.OpenFile(filename, FileMode.OpenOrCreate);
                                // BinaryWriter.Write(string) stores the text with a length prefix,
                                // so the file holds one length-prefixed string.
                                BinaryWriter writer = new BinaryWriter(stream);

                                // Writes eighteen '|'-separated fields: high, highstage,
                                // bestscore[0..7], then besttime[0..7]. Any reader must split them
                                // in this same order.
                                writer.Write(high.ToString()
                                    + "|" + highstage.ToString()
                                    + "|" + bestscore[0].ToString()
                                    + "|" + bestscore[1].ToString()
                                    + "|" + bestscore[2].ToString()
                                    + "|" + bestscore[3].ToString()
                                    + "|" + bestscore[4].ToString()
                                    + "|" + bestscore[5].ToString()
                                    + "|" + bestscore[6].ToString()
                                    + "|" + bestscore[7].ToString()
                                    + "|" + besttime[0].ToString()
                                    + "|" + besttime[1].ToString()
                                    + "|" + besttime[2].ToString()
                                    + "|" + besttime[3].ToString()
                                    + "|" + besttime[4].ToString()
                                    + "|" + besttime[5].ToString()
                                    + "|" + besttime[6].ToString()
                                    + "|" + besttime[7].ToString()
                                    );
                                // The stream is closed before the container that owns it is
                                // disposed.
                                stream.Close();
                                container.Dispose();
                            }
                            #endregion
                            // Set even when the save was skipped.
                            ending_screen = true;
                        }
                        #endregion
                    }
                    else
                    {
                        #region 次のステージへ
                        // cleartime keeps counting from about 3000, which times the 5000 check
                        // below.
                        clear_screen = 2;
                        // The stage is incremented first, so StageSelect and SetTekiModel run with
                        // the new stage number.
                        stage++;
                        stage_hanyo = 0;
                        StageSelect();
                        SetTekiModel();
                        // encount_count restarts at zero for the new stage.
                        encount_count = 0;
                        #endregion
                    }
                }

                if (clear_screen == 2
                    && cleartime >= 5000f)
                {
                    #region ステージ始まりの状態へ戻す
                    // Returns to play. The nonzero ready_screen disables bullet hits in
                    // UpdateTekiTama until it is cleared back to 0.
                    clear_screen = 0;
                    cleartime = 0;
                    HensuSyokika(3);
                    ready_screen = 0.001f;
                    #endregion
                }

                // cleartime advances only during a clear. The 8000 cap keeps it bounded while the
                // ending holds clear_screen at 1.
                if (clear_screen > 0)
                {
                    cleartime += FIA_delta;
                    if (cleartime >= 8000f) { cleartime = 8000f; }
                }
            }
        }
        #endregion

        #region アップデートメソッド（ＨＰメーター）
        /// <summary>
        /// Each HP slot follows one enemy index in hp_who. A slot is freed when that enemy dies or
        /// is hidden, or 4000 ms after its last hit. UpdateStorm resets hp_life to .001 on each new
        /// hit, which restarts this timer.
        /// </summary>
        void UpdateHp(GameTime gameTime)
        {
            if (paused == false)
            {
                Viewport viewport = GraphicsDevice.Viewport;

                #region  敵のＨＰ表示
                float FIA_delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                for (int i = 0; i < hp_show.Length; i++)
                {
                    if (hp_show[i])
                    {
                        // A dead or hidden enemy frees its label even before the 4000 ms run out.
                        if (teki_life[hp_who[i]] < 1 || teki_show[hp_who[i]] == false)
                        {
                            hp_show[i] = false;
                            hp_life[i] = 0f;
                            hp_point[i] = 0f;
                        }
                        else
                        {
                            // hp_life counts the milliseconds since the label was last refreshed
                            // by a hit.
                            hp_life[i] += FIA_delta;

                            Vector3 screenPosition;
                            // Project with the identity world matrix maps the enemy's world
                            // position to viewport pixels. The depth value in Z is discarded
                            // below.
                            screenPosition = viewport.Project(teki_pos[hp_who[i]],

                            projection,
                            view,
                            Matrix.Identity
                            );

                            hp_pos[i] = new Vector2(screenPosition.X, screenPosition.Y);

                            // A label not refreshed by another hit within 4000 ms disappears.
                            if (hp_life[i] > 4000f)
                            {
                                hp_life[i] = 0f;
                                hp_show[i] = false;
                                hp_point[i] = 0f;
                            }
                        }
                    }
                }
                #endregion
            }
        }
        #endregion

        #region アップデートメソッド（ストーム）
        /// <summary>
        /// Each active storm ages and hits enemies within a radius that grows with its age. It then
        /// emits smoke and expires after 1000 ms. Hits are tested every frame, so an enemy that
        /// stays inside the radius can lose life on each frame.
        /// </summary>
        void UpdateStorm(GameTime gameTime)
        {
            if (paused == false)
            {
                float FIA_delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                #region ストームの更新と当たり判定
                for (int i = 0; i < storm_show.Length; i++)
                {
                    if (storm_show[i])
                    {
                        storm_life[i] += FIA_delta;

                        #region 当たり判定
                        for (int j = 0; j < teki_show.Length; j++)
                        {
                            if (teki_show[j] && teki_life[j] > 0)
                            {
                                float dist = Vector3.Distance(storm_pos[i], teki_pos[j]);
                                // The radius is 0.15 units per millisecond of age. It is 30 at 200
                                // ms and 150 at 1000 ms.
                                if (dist < storm_life[i] * .15f)
                                {
                                    // The hit sound plays for every overlap, even when no
                                    // explosion slot is free and no damage follows.
                                    se_hit.Play(option_vol * .1f, 0f, 0f);
                                    #region 爆発エフェクト
                                    // Damage is applied inside the search for a free explosion
                                    // slot. With all slots busy the enemy takes no damage, and
                                    // found limits each overlap to one explosion and one point of
                                    // damage.
                                    bool found = false;
                                    for (int k = 0; k < explosion_show.Length; k++)
                                    {
                                        if (found == false
                                            && explosion_show[k] == false)
                                        {
                                            found = true;
                                            explosion_show[k] = true;
                                            explosion_pos[k] = teki_pos[j];
                                            // The explosion is shown 60 units above the enemy
                                            // position.
                                            explosion_pos[k].Y = explosion_pos[k].Y + 60f;
                                            explosion_life[k] = .01f;

                                            teki_life[j]--;
                                            teki_damage[j] = 0.001f;

                                            #region 敵が死んだ場合の抽選・破棄処理
                                            // A kill scores 500 points in both totals, then rolls
                                            // for an item drop.
                                            if (teki_life[j] < 1)
                                            {
                                                se_destruction.Play(option_vol * .1f, 0f, 0f);
                                                score += 500;
                                                stagescore += 500;

                                                // random.Next(0, 7) gives 0 to 6. The rerolls run in
                                                // order. 3 becomes 5 at full hp, a 5 becomes 0 to 2
                                                // when sgu is 2, and 6 becomes 5 when shot_powerup
                                                // is at least 20 and sgu is below 2. For example, a
                                                // 3 at full hp with sgu 2 becomes 5, then 0, 1 or 2.
                                                int atari = random.Next(0, 7);
                                                if (atari == 3 && hp == hpmax) { atari = 5; }
                                                if (atari == 5 && sgu == 2) { atari = random.Next(0, 3); }
                                                if (atari == 6 && shot_powerup >= 20 && sgu < 2) { atari = 5; }

                                                #region 残機抽選
                                                // Results 4 and 6 drop nothing. Every other result
                                                // spawns an item of kind atari.
                                                switch (atari)
                                                {
                                                    case 4:
                                                        break;
                                                    case 6:
                                                        break;
                                                    default:
                                                        #region アイテム生成
                                                        bool item_set = false;
                                                        // The item takes the first slot whose powerup_show
                                                        // is 0f. If all slots are in use, the drop is lost.
                                                        for (int l = 0; l < powerup_show.Length; l++)
                                                        {
                                                            if (item_set == false
                                                                && powerup_show[l] == 0f)
                                                            {
                                                                item_set = true;
                                                                powerup_show[l] = 0.001f;
                                                                powerup_syurui[l] = atari;
                                                                powerup_pos[l] = teki_pos[j];
                                                                // An item spawned below ground level is lifted to Y
                                                                // 10.
                                                                if (powerup_pos[l].Y < 0f) { powerup_pos[l].Y = 10f; }
                                                            }
                                                        }
                                                        break;
                                                        #endregion
                                                }
                                                #endregion

                                                #region クリアのためのターゲット判定
                                                // The two target checks are independent. teki_no2
                                                // counts only when two targets are set, and each
                                                // counted kill adds another 500 points.
                                                if (teki_no[j] == clear_target.teki_no1)
                                                {
                                                    comp_target1++;
                                                    // target_dest and target_dest1or2 record that a
                                                    // target was just destroyed and which of the two
                                                    // targets it was.
                                                    target_dest = 0.001f;
                                                    target_dest1or2 = 1;
                                                    score += 500;
                                                    stagescore += 500;
                                                }
                                                if (clear_target.target_count == 2
                                                    && teki_no[j] == clear_target.teki_no2)
                                                {
                                                    comp_target2++;
                                                    target_dest = 0.001f;
                                                    target_dest1or2 = 2;
                                                    score += 500;
                                                    stagescore += 500;
                                                }
                                                #endregion


                                                #region 敵の破棄
                                                // The enemy slot is cleared and can be reused.
                                                teki_show[j] = false;
                                                teki_life[j] = 0;
                                                teki_pos[j] = Vector3.Zero;
                                                #endregion
                                            }
                                            #endregion
                                            else
                                            {
                                                // yet is set once a label is handled. The first loop
                                                // refreshes a label that already follows enemy j.
                                                // The second loop takes a free slot only if none was
                                                // found, so each enemy has at most one label. If
                                                // every slot is busy, no label is shown.
                                                int yet = 0;

                                                #region 既にＨＰ表示している場合
                                                for (int l = 0; l < hp_show.Length; l++)
                                                {
                                                    if (yet == 0
                                                        && hp_show[l]
                                                        && hp_who[l] == j)
                                                    {
                                                        yet = 1;
                                                        // The bar length scales remaining life to 80. For
                                                        // example, 3 of 8 life gives 30.
                                                        hp_point[l] = (float)teki_life[j] / (float)teki_lifemax[j] * 80f;
                                                        hp_life[l] = .001f;
                                                    }
                                                }
                                                #endregion

                                                #region まだＨＰ表示をしていない場合
                                                for (int l = 0; l < hp_show.Length; l++)
                                                {
                                                    if (yet == 0
                                                        && hp_show[l] == false)
                                                    {
                                                        yet = 1;
                                                        hp_show[l] = true;
                                                        hp_point[l] = (float)teki_life[j] / (float)teki_lifemax[j] * 80f;
                                                        hp_who[l] = j;
                                                        hp_life[l] = .001f;
                                                    }
                                                }
                                                #endregion
                                            }

                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                        #endregion

                        #region 塵エフェクト
                        // After 300 ms each storm adds one smoke particle per frame at a random
                        // point on a circle around it.
                        if (storm_life[i] > 300f)
                        {
                            smokePlumeParticles.AddParticle(storm_pos[i] + RandomPointOnCircle() + new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                        }
                        #endregion

                        #region 射程外になったら動作を終了
                        // After 1000 ms the slot is cleared for reuse.
                        if (storm_life[i] > 1000f)
                        {
                            storm_life[i] = 0f;
                            storm_pos[i] = Vector3.Zero;
                            storm_size[i] = 0f;
                            storm_show[i] = false;
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }
        #endregion

        #region アップデートメソッド（敵の弾）
        /// <summary>
        /// Advances the bullet spin angle, moves each active bullet, tests it against the player,
        /// and retires it after 4000 ms.
        /// </summary>
        void UpdateTekiTama(GameTime gameTime)
        {
            if (paused == false)
            {
                float FIA_delta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                // The angle grows by 0.004 per millisecond and wraps by subtracting the same limit
                // it is tested against.
                teki_tama_rotate += FIA_delta * .004f;
                if (teki_tama_rotate > 6.28518f)
                {
                    teki_tama_rotate -= 6.28518f;
                }

                #region 敵の弾の更新と当たり判定
                for (int i = 0; i < teki_tama_show.Length; i++)
                {
                    if (teki_tama_show[i])
                    {
                        #region 移動
                        // A bullet moves 0.15 units per millisecond along teki_tama_muki. At a 16
                        // ms frame that is 2.4 times teki_tama_muki.
                        teki_tama_pos[i] += teki_tama_muki[i] * FIA_delta * .15f;
                        #endregion

                        #region 消えるまで
                        teki_tama_life[i] += FIA_delta;
                        #endregion

                        #region 当たり判定
                        float dist = Vector3.Distance(teki_tama_pos[i], model_pos);
                        // A hit needs the bullet within 40 units of model_pos. It is ignored
                        // during the clear sequence and while ready_screen is nonzero.
                        if (dist < 40 && clear_screen == 0 && ready_screen == 0f)
                        {
                            bool found = false;
                            // As with the storm, the hit counts only if a free explosion slot is
                            // found. With none free the bullet flies on and DmgSet is not called.
                            // found limits this to one explosion and one DmgSet per bullet.
                            for (int j = 0; j < explosion_show.Length; j++)
                            {
                                if (found == false
                                    && explosion_show[j] == false)
                                {
                                    found = true;
                                    explosion_show[j] = true;
                                    // The explosion is placed 20 units ahead of the player along
                                    // flatFront.
                                    explosion_pos[j] = model_pos + (flatFront * 20f);
                                    explosion_life[j] = .01f;
                                    // 9999 exceeds the 4000 limit, so the bullet is retired by the
                                    // check below in the same pass.
                                    teki_tama_life[i] = 9999f;

                                    DmgSet();
                                }
                            }
                        }
                        #endregion


                        #region 射程外になったら消える処理
                        // Retiring a bullet also clears teki_tama_dis_check and sets teki_tama_dis
                        // to 99999 on each axis.
                        if (teki_tama_life[i] > 4000f)
                        {
                            teki_tama_life[i] = 0f;
                            teki_tama_show[i] = false;
                            teki_tama_pos[i] = Vector3.Zero;
                            teki_tama_dis_check[i] = false;
                            teki_tama_dis[i] = new Vector3(99999f, 99999f, 99999f);
                        }
                        #endregion
                    }
                }
                #endregion
            }
        }
        #endregion

        #region 自機ダメージ
        /// <summary>
        /// A hit counts only when the game is not paused, dmgtime is 0, and miss and gameover are
        /// both 0. Setting dmgtime to 0.001 makes it nonzero, which blocks further hits until
        /// dmgtime returns to 0. When hp falls below 1 the miss sound plays and ziki_show is
        /// cleared. Otherwise the damage sound plays, and both sounds use a tenth of option_vol.
        /// </summary>
        void DmgSet()
        {
            if (paused == false
                && dmgtime == 0f && miss == 0f && gameover == 0f)
            {
                hp--;
                dmgtime = 0.001f;

                if (hp < 1)
                {
                    se_miss.Play(option_vol * .1f, 0f, 0f);
                    ziki_show = false;
                }
                else
                {
                    se_damage.Play(option_vol * .1f, 0f, 0f);
                }

            }
        }
        #endregion
    }
}

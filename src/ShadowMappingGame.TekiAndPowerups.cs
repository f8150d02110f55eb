/*
 * Advances every visible enemy and every power-up capsule by one frame of game time, working on
 * the parallel teki_* and powerup_* arrays by index. UpdateTeki picks a new movement pattern for
 * each enemy whose teki_nowmoving is 0, turns and moves it along teki_muki, and runs special cases
 * for enemy kinds 4, 7, 8 and 9. It also checks contact with the player model at model_pos and
 * fills free bullet and flashlight slots when the enemy may fire. UpdatePowerup ages each capsule,
 * applies its effect when the player comes within 60 units, and clears most types once their age
 * passes 10000 ms. Both read the shared pause, miss, game-over and hp state, and every rate is
 * multiplied by the frame's elapsed milliseconds, so speeds are in units per millisecond.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Particles3DSample;
namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Per-frame enemy update. For each shown enemy the order is: timers and special kinds,
        /// pattern choice, facing and turning, movement, cooldown, player contact, then firing.
        /// Later steps read what earlier ones wrote in the same frame.
        /// </summary>
        void UpdateTeki(GameTime gameTime)
        {
            // Both totals are cleared before the pause check, so they stay 0 while paused and are
            // otherwise rebuilt below from each shown enemy's teki_movetype.
            teki_hikou_totalcount = 0;
            teki_ground_totalcount = 0;
            if (paused != true)
            {
                // Every rate below is per millisecond, so in a 16 ms frame a factor of 0.005 gives
                // 0.08.
                float gameTimeElapsedInMilliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                int i;

                // 敵機をクリアーした値を求める

                for (i = 0; i < teki_show.Length; i++)
                {
                    // Hidden slots are skipped entirely: no counting, moving, collision or firing.
                    if (teki_show[i] == true)
                    {
                        // teki_waveeffect is a short timer where 0 means a trail may be emitted.
                        // Any nonzero value counts up and drops back to 0 after passing 50 ms,
                        // which limits the flashlight trail particles further down to about one
                        // pair per 50 ms.
                        if (teki_waveeffect[i] != 0)
                        {
                            teki_waveeffect[i] += gameTimeElapsedInMilliseconds;
                            if (teki_waveeffect[i] > 50) teki_waveeffect[i] = 0;
                        }

                        // 地上タイプか空中タイプか
                        if (teki_movetype[i] > 0 && teki_movetype[i] < 10)
                        {
                            // The movetype bands are 1–9 and 10–19 for ground and 20–29 for
                            // flying. Type 0 and values of 30 or more are counted in neither
                            // total.
                            teki_ground_totalcount++;
                        }
                        else if (teki_movetype[i] > 9 && teki_movetype[i] < 20)
                        {
                            teki_ground_totalcount++;
                        }
                        else if (teki_movetype[i] > 19 && teki_movetype[i] < 30)
                        {
                            teki_hikou_totalcount++;
                        }


                        // アーマーの回転
                        if (teki_no[i] == 4 || teki_no[i] == 7)
                        {
                            // Kinds 4 and 7 spin teki_rotate at 0.005 rad per ms. Subtracting 2π
                            // keeps the angle within one turn instead of letting it grow.
                            teki_rotate[i] += gameTimeElapsedInMilliseconds * 0.005f;
                            if (teki_rotate[i] >= MathHelper.Pi * 2) teki_rotate[i] -= MathHelper.Pi * 2;
                        }

                        // ボスのとき
                        if (teki_no[i] == 8)
                        {
                            // Kind 8 below Y = -29 is held still with shooting off. It climbs only
                            // while ready_screen is 0, at 0.05 units per ms, so starting from Y =
                            // -129 it needs 2000 ms to reach -29.
                            if (teki_pos[i].Y < -29)
                            {
                                teki_moveptn[i] = 0;
                                teki_nowmoving[i] = 0.001f;
                                teki_shoot[i] = false;
                                if (ready_screen == 0)
                                {
                                    if (teki_pos[i].Y < -29)
                                    {
                                        teki_pos[i].Y += gameTimeElapsedInMilliseconds * 0.05f;
                                        if (teki_pos[i].Y >= -29)
                                        {
                                            // On arrival it snaps to exactly -29 and gets shooting
                                            // enabled. teki_nowmoving is set to 1000, which is
                                            // nonzero, so the pattern choice below is skipped for
                                            // it.
                                            teki_pos[i].Y = -29;
                                            teki_shoot[i] = true;
                                            teki_nowmoving[i] = 1000;
                                        }
                                    }
                                }
                            }
                        }


                        if (teki_no[i] == 5 || teki_no[i] == 6 || teki_no[i] == 8)
                        {
                            // Kinds 5, 6 and 8 can never be higher than Y = -29.
                            if (teki_pos[i].Y > -29) teki_pos[i].Y = -29;
                        }



                        // A new action is chosen only when teki_nowmoving is 0. Setting it to any
                        // nonzero value (0.001 below) marks the chosen action as running.
                        if (teki_nowmoving[i] == 0)
                        {
                            int random_;
                            // random_ starts in 0–9 and is remapped per movetype band into one of
                            // four cases: 0 stop, 1 steer toward the player, 2 slow turn one way,
                            // 3 slow turn the other way.
                            random_ = random.Next(10);

                            // 地上タイプなら移動処理は1だけ
                            if (teki_movetype[i] == 0)
                            {
                                // Type 0 always takes case 1.
                                random_ = 1;
                            }

                            if (teki_movetype[i] >= 10 && teki_movetype[i] < 20 && random_ > 3)
                            {
                                // In the 10–19 band, draws above 3 are rerolled in 0–3, so these
                                // enemies land directly on cases 0–3.
                                random_ = random.Next(4);
                            }


                            // 空中タイプなら、もし random_値が 空中攻撃だった
                            // 時、自機と攻撃変位内なら、攻撃を行うようにする
                            if (random_ == 0 && teki_movetype[i] >= 20 || random_ > 3 && teki_movetype[i] >= 20)
                            {
                                // Since && binds tighter than ||, this branch covers flying types
                                // (20 and up) that drew 0 or 4–9. Draws of 1–3 keep their value.
                                // Kinds 1, 3 and 4 have ranges of 650, 400 and 250 units.
                                int kougekihani_ = 0;
                                if (teki_no[i] == 1)
                                {
                                    kougekihani_ = 650;
                                }

                                if (teki_no[i] == 3)
                                {
                                    kougekihani_ = 400;
                                }

                                if (teki_no[i] == 4)
                                {
                                    kougekihani_ = 250;
                                }

                                if (kougekihani_ > 0)
                                {
                                    // Range is measured on the X–Z plane, so height does not
                                    // count. Inside range the enemy takes case 2 or 3 at random;
                                    // outside range, or for any kind without a range, it takes
                                    // case 1. For example, kind 3 at horizontal distance 380
                                    // turns, while at 420 it steers.
                                    if (Vector2.Distance(new Vector2(teki_pos[i].X, teki_pos[i].Z), new Vector2(model_pos.X, model_pos.Z)) < kougekihani_)
                                    {
                                        int attackType = random.Next(2);
                                        random_ = attackType + 2;
                                    }
                                    // その以外なら移動にする
                                    else random_ = 1;
                                }
                                // 攻撃しない敵なら移動処理
                                else random_ = 1;
                            }


                            // 地表移動の時は、random_値が3以上なら、1,2,3のどれかにする
                            // 1,2,3 ろくな値にならないから
                            if (teki_movetype[i] > 0 && teki_movetype[i] <= 9)
                            {
                                // The ground band 1–9 folds draws onto the cases: 4–5 become 2,
                                // 6–7 become 3, 8–9 become 1, and 0–3 are unchanged.
                                if (random_ == 4 || random_ == 5)
                                {
                                    random_ = 2;
                                }
                                if (random_ == 6 || random_ == 7)
                                {
                                    random_ = 3;
                                }
                                if (random_ > 7)
                                {
                                    random_ = 1;
                                }
                                if (random_ != 0)
                                {
                                    // Any non-stop case becomes a stop when the enemy is more than
                                    // 1500 units away horizontally.
                                    if (Vector2.Distance(new Vector2(teki_pos[i].X, teki_pos[i].Z), new Vector2(model_pos.X, model_pos.Z)) > 1500)
                                    {
                                        random_ = 0;
                                    }
                                }
                            }


                            // 0 なら停止処理

                            if (random_ == 0)
                            {
                                // Pattern 0 means no X–Z movement below, and the enemy is turned
                                // to face the player.
                                teki_moveptn[i] = 0;
                                teki_nowmoving[i] = 0.001f;
                            }
                            else if (random_ == 1)
                            {
                                // When teki_kinshi_time is nonzero, a case equal to the current
                                // pattern is ignored and teki_nowmoving stays 0. A different
                                // pattern, or a zero teki_kinshi_time, is always accepted. Cases 2
                                // and 3 follow the same rule.
                                if (teki_kinshi_time[i] == 0 || teki_moveptn[i] != 1)
                                {
                                    teki_moveptn[i] = 1;

                                    // ここから2つのベクトルとのダッシュ移動を登録する
                                    // モデルへのベクトルを求める
                                    Vector3 toModel = model_pos - teki_pos[i];
                                    // Both vectors are flattened before normalizing, so the dot
                                    // product is the cosine of the yaw difference only.
                                    toModel.Y = 0;
                                    toModel.Normalize();

                                    // MAX90度旋回できるのでそれをもとに角度を求める
                                    // まずthemuki 自体のベクトル

                                    Vector3 vector1 = teki_muki[i];
                                    vector1.Y = 0;
                                    vector1.Normalize();

                                    float cosPhi1 = Vector3.Dot(toModel, vector1);


                                    // A cosine below 0 means the player is more than 90° off the
                                    // heading, and a sharp turn (12 or 13) is picked at random.
                                    // Above 0.95 (within about 18°) the enemy steers straight with
                                    // pattern 1.
                                    if (cosPhi1 < 0)
                                    {
                                        int turnSide = random.Next(2);
                                        if (turnSide == 0) teki_moveptn[i] = 12;
                                        else teki_moveptn[i] = 13;


                                    }
                                    else if (cosPhi1 > 0.95f)
                                    {
                                        teki_moveptn[i] = 1;
                                    }
                                    else
                                    {
                                        // ここから見つからなかった時用の角度

                                        Vector3 vector2 = teki_muki[i] + teki_Right[i] * 1.1f;
                                        vector2.Y = 0;
                                        vector2.Normalize();

                                        Vector3 vector3 = teki_muki[i] + teki_Right[i] * -1.1f;
                                        vector3.Y = 0;
                                        vector3.Normalize();

                                        // In the middle range, two probes are built from the
                                        // heading pushed 1.1 × teki_Right to each side. The probe
                                        // closer to the player decides the turn: 12 for the +Right
                                        // side, 13 for the other. An exact tie keeps pattern 1.
                                        float cosPhi2 = Vector3.Dot(toModel, vector2);
                                        float cosPhi3 = Vector3.Dot(toModel, vector3);

                                        if (cosPhi2 > cosPhi3) teki_moveptn[i] = 12;
                                        else if (cosPhi2 < cosPhi3) teki_moveptn[i] = 13;
                                        else teki_moveptn[i] = 1;


                                    }

                                    // 方向転換が終わった時も、起動修正が終わった時も移動を開始する
                                    if (!(teki_moveptn[i] == 12 && teki_kinshi_time[i] != 0 && teki_moveptn[i] == 12) && !(teki_moveptn[i] == 13 && teki_kinshi_time[i] != 0 && teki_moveptn[i] == 13))
                                    {
                                        // teki_nowmoving is set unless the new pattern is 12 or 13
                                        // while teki_kinshi_time is nonzero. In that case the
                                        // enemy still turns this frame, but a fresh choice is made
                                        // next frame.
                                        teki_nowmoving[i] = 0.001f;
                                    }
                                }
                            }
                            else if (random_ == 2)
                            {
                                if (teki_kinshi_time[i] == 0 || teki_moveptn[i] != 2)
                                {
                                    // Starts slow turn pattern 2 under the same teki_kinshi_time
                                    // rule as case 1; case 3 does the same with pattern 3.
                                    teki_moveptn[i] = 2;
                                    teki_nowmoving[i] = 0.001f;
                                }
                            }
                            else if (random_ == 3)
                            {
                                if (teki_kinshi_time[i] == 0 || teki_moveptn[i] != 3)
                                {
                                    teki_moveptn[i] = 3;
                                    teki_nowmoving[i] = 0.001f;
                                }
                            }
                        }

                        // 爆弾竜の移動
                        if (teki_no[i] == 9 && teki_life[i] > 0 && teki_hanyo_1[i] > 0)
                        {
                            // For kind 9, teki_hanyo_1 is a hop clock in ms, started at 0.001 by
                            // the trigger further down. Rising at 0.3, 0.15 and 0.08 per ms over
                            // 0–500, 500–800 and 800–1000 ms lifts it about 150 + 45 + 16 = 211
                            // units. Falling at 0.1 to 0.8 over five 200 ms steps drops about 420
                            // units, so the -29 floor below is what ends the descent.
                            teki_hanyo_1[i] += gameTimeElapsedInMilliseconds;
                            if (teki_hanyo_1[i] < 500)
                            {
                                teki_pos[i].Y += gameTimeElapsedInMilliseconds * 0.3f;
                            }
                            else if (teki_hanyo_1[i] < 800)
                            {
                                teki_pos[i].Y += gameTimeElapsedInMilliseconds * 0.15f;
                            }
                            else if (teki_hanyo_1[i] < 1000)
                            {
                                teki_pos[i].Y += gameTimeElapsedInMilliseconds * 0.08f;
                            }
                            else if (teki_hanyo_1[i] < 1200)
                            {
                                teki_pos[i].Y -= gameTimeElapsedInMilliseconds * 0.1f;
                            }
                            else if (teki_hanyo_1[i] < 1400)
                            {
                                teki_pos[i].Y -= gameTimeElapsedInMilliseconds * 0.2f;
                            }
                            else if (teki_hanyo_1[i] < 1600)
                            {
                                teki_pos[i].Y -= gameTimeElapsedInMilliseconds * 0.4f;
                            }
                            else if (teki_hanyo_1[i] < 1800)
                            {
                                teki_pos[i].Y -= gameTimeElapsedInMilliseconds * 0.6f;
                            }
                            else if (teki_hanyo_1[i] < 2000)
                            {
                                teki_pos[i].Y -= gameTimeElapsedInMilliseconds * 0.8f;
                            }

                            // Between 2000 and 2500 ms the enemy rests at -29 with no vertical
                            // motion. At 2500 the clock resets to 0 so another hop can be
                            // triggered.
                            if (teki_pos[i].Y < -29) teki_pos[i].Y = -29;

                            if (teki_hanyo_1[i] >= 2500)
                            {
                                teki_pos[i].Y = -29;
                                teki_hanyo_1[i] = 0;
                            }

                            // 爆発エフェクト（爆弾竜が出る直前）がない時も、ある時」も同じようにエフェクト出してしまっているから、
                            //直前の時にはエフェクト出さないようにする。
                            if (teki_hanyo_1[i] < 900)
                            {
                                // While the clock is under 900 ms, one explosion particle with
                                // downward velocity is added at the enemy every frame, so the
                                // count depends on frame rate.
                                explosionParticles.AddParticle(teki_pos[i], new Vector3(0, -100, 0));

                            }
                        }





                        // 敵機のベクトル
                        Vector3 toModel2 = Vector3.Zero;

                        // toModel2 becomes the facing direction: straight at the player for
                        // patterns 0 and 1, and the current heading for the turn patterns. Any
                        // other pattern value leaves it as Vector3.Zero.
                        if (teki_moveptn[i] == 0)
                        {
                            toModel2 = model_pos - teki_pos[i];
                        }
                        else if (teki_moveptn[i] == 1 || teki_moveptn[i] > 3 && teki_moveptn[i] < 10)
                        {
                            // Patterns 4–9 are treated as 1 and rewritten to 1.
                            teki_moveptn[i] = 1;
                            toModel2 = model_pos - teki_pos[i];

                            // 爆弾竜が飛ぶ判定
                            if (teki_no[i] == 9 && teki_hanyo_1[i] == 0)
                            {
                                // Kind 9 starts a hop when its clock is 0 and the player is within
                                // 600 units horizontally. The jump sound plays at 10% of
                                // option_vol.
                                if (Vector2.Distance(new Vector2(teki_pos[i].X, teki_pos[i].Z), new Vector2(model_pos.X, model_pos.Z)) < 600)
                                {
                                    teki_hanyo_1[i] = 0.001f;
                                    se_jump.Play(option_vol * 0.1f, 0, 0);
                                }
                            }



                            // ライト敵を追尾するとき ( 1 意外の時にも起こるかもしれない）
                            if (teki_movetype[i] > 9 && teki_movetype[i] < 20 && teki_waveeffect[i] == 0)
                            {
                                // Light enemies (10–19) leave two trail particles 60 units up and
                                // slightly behind, thrown backward along the heading. Setting
                                // waveeffect then blocks new ones for about 50 ms.
                                teki_waveeffect[i] = 0.001f;
                                flashlightParticles.AddParticle(teki_pos[i] + new Vector3(0, 60, 0) + teki_muki[i] * -10, teki_muki[i] * -350);
                                flashlightParticles.AddParticle(teki_pos[i] + new Vector3(0, 60, 0) + teki_muki[i] * -8, teki_muki[i] * -400);
                            }

                        }
                        else if (teki_moveptn[i] == 2 || teki_moveptn[i] == 3 || teki_moveptn[i] == 12 || teki_moveptn[i] == 13)
                        {
                            // Turn patterns keep the current heading here; the per-pattern turn
                            // below then bends it.
                            toModel2 = teki_muki[i];

                            // ライト敵が動く時もエフェクト表示
                            if (teki_movetype[i] > 9 && teki_movetype[i] < 20 && teki_waveeffect[i] == 0)
                            {
                                teki_waveeffect[i] = 0.001f;
                                flashlightParticles.AddParticle(teki_pos[i] + new Vector3(0, 60, 0) + teki_muki[i] * -10, teki_muki[i] * -300);
                                flashlightParticles.AddParticle(teki_pos[i] + new Vector3(0, 60, 0) + teki_muki[i] * -8, teki_muki[i] * -400);
                            }
                        }

                        // toModel3 takes a flattened copy before toModel2 is normalized. This way
                        // ground types get a level heading, while flying types keep the vertical
                        // part.
                        Vector3 toModel3 = toModel2;
                        toModel3.Y = 0;
                        toModel2.Normalize();


                        // モデルへの向きのベクトル

                        Vector3 toModel6 = model_pos - teki_pos[i];
                        toModel6.Normalize();
                        // teki_shoot_muki is recomputed every frame as the full 3D unit vector
                        // from enemy to player, independent of the heading. Bullets use it.
                        teki_shoot_muki[i] = toModel6;

                        // 空中移動するときだけ時、y軸も移動させるようにう
                        if (teki_movetype[i] >= 20 && teki_movetype[i] < 30)
                        {
                            // The flying band 20–29 adopts the 3D direction, which lets the Y step
                            // further down climb or dive.
                            teki_muki[i] = toModel2;
                        }
                        else
                        {
                            toModel3.Normalize();
                            teki_muki[i] = toModel3;
                        }



                        // 向き変更（向き変更5：モードの時
                        if (teki_moveptn[i] == 2)
                        {
                            // Pattern 2 bends the heading toward teki_Right by 0.0003 per ms,
                            // about 0.005 rad in a 16 ms frame. Re-flattening and normalizing
                            // keeps the heading a level unit vector. Pattern 3 does the same
                            // toward -teki_Right.
                            teki_muki[i] += teki_Right[i] * gameTimeElapsedInMilliseconds * 0.0003f;
                            teki_muki[i].Y = 0;
                            teki_muki[i].Normalize();
                        }
                        // 向き変更２：モード
                        else if (teki_moveptn[i] == 3)
                        {
                            teki_muki[i] += -teki_Right[i] * gameTimeElapsedInMilliseconds * 0.0003f;
                            teki_muki[i].Y = 0;
                            teki_muki[i].Normalize();

                        }
                        else if (teki_moveptn[i] == 12)
                        {
                            // Patterns 12 and 13 turn five times faster: 0.0015 per ms, about
                            // 0.024 rad (1.4°) in a 16 ms frame.
                            teki_muki[i] += teki_Right[i] * gameTimeElapsedInMilliseconds * 0.0015f;
                            teki_muki[i].Y = 0;
                            teki_muki[i].Normalize();
                            Vector3 toModel4 = model_pos - teki_pos[i];
                            toModel4.Y = 0;
                            toModel4.Normalize();




                            // 向き変更が終了（向き6）時、ストップ させる
                            if (Vector3.Dot(toModel4, teki_muki[i]) > 0.95f && teki_kinshi_time[i] == 0 && Vector2.Distance(new Vector2(teki_pos[i].X, teki_pos[i].Z), new Vector2(model_pos.X, model_pos.Z)) > 300)
                            {
                                // The sharp turn hands back to pattern 1 once three things hold:
                                // the heading is within about 18° of the player, teki_kinshi_time
                                // is 0, and the player is more than 300 units away horizontally.
                                // Nearer than that, the enemy keeps circling.
                                teki_moveptn[i] = 1;
                            }




                        }
                        else if (teki_moveptn[i] == 13)
                        {
                            teki_muki[i] += -teki_Right[i] * gameTimeElapsedInMilliseconds * 0.0015f;
                            teki_muki[i].Y = 0;
                            teki_muki[i].Normalize();
                            Vector3 toModel5 = model_pos - teki_pos[i];
                            toModel5.Y = 0;
                            toModel5.Normalize();

                            // 向き変更が終了（向き6）時、ストップ させる
                            if (Vector3.Dot(toModel5, teki_muki[i]) > 0.95f && teki_kinshi_time[i] == 0 && Vector2.Distance(new Vector2(teki_pos[i].X, teki_pos[i].Z), new Vector2(model_pos.X, model_pos.Z)) > 300)
                            {
                                // Same exit as pattern 12, for the opposite turn.
                                teki_moveptn[i] = 1;
                            }
                        }



                        // 右ベクトルは 上尺度の外積
                        // 敵 Right
                        teki_Right[i] = Vector3.Cross(Vector3.Up, teki_muki[i]);

                        // 地上型以外の敵なら、移動
                        if (teki_movetype[i] != 0 && teki_movetype[i] != 10 && teki_movetype[i] != 20)
                        {
                            // X,Z 共に移動させる。攻撃するときは移動しない
                            if (teki_moveptn[i] != 0)
                            {
                                // teki_Right was just rebuilt from the new heading, so next
                                // frame's turns and probes use it. Movement skips movetypes 0, 10
                                // and 20 and pattern 0. The step is heading × ms × teki_speed, so
                                // a speed of 0.2 in a 16 ms frame covers 3.2 units.
                                teki_pos[i].X += teki_muki[i].X * gameTimeElapsedInMilliseconds * teki_speed[i];
                                teki_pos[i].Z += teki_muki[i].Z * gameTimeElapsedInMilliseconds * teki_speed[i];
                            }

                            // 空中型なら Y 移動を、追加、停止時は停止
                            if (teki_movetype[i] >= 20 && teki_moveptn[i] != 0)
                            {
                                // Only flying types apply the heading's Y; for the other types it
                                // is already 0 after flattening.
                                teki_pos[i].Y += teki_muki[i].Y * gameTimeElapsedInMilliseconds * teki_speed[i];
                            }
                        }

                        // 爆弾竜の時は回転させる
                        if (teki_no[i] == 9 && teki_hanyo_1[i] > 0 && teki_hanyo_1[i] < 900)
                        {
                            // During the first 900 ms of a kind 9 hop the model spins at 0.015 rad
                            // per ms. Otherwise the yaw follows the heading through Atan2(X, Z).
                            teki_Y_rot[i] += gameTimeElapsedInMilliseconds * 0.015f;
                            if (teki_Y_rot[i] > MathHelper.Pi * 2) teki_Y_rot[i] -= MathHelper.Pi * 2;
                        }
                        else
                        {
                            teki_Y_rot[i] = (float)Math.Atan2(teki_muki[i].X, teki_muki[i].Z);
                        }


                        // 弾待ち時間
                        if (teki_shoot_waittime[i] > 0)
                        {
                            // teki_shoot_waittime is the firing cooldown. 0 means ready, firing
                            // sets it to 0.01, and it then counts up until it passes
                            // teki_shoot_waittimemax and returns to 0.
                            teki_shoot_waittime[i] += gameTimeElapsedInMilliseconds;

                            // 爆弾もは煙出してくる時は開けないようにする
                            if (teki_no[i] == 9 && teki_hanyo_1[i] > 600 && teki_hanyo_1[i] < 1500)
                            {
                                // While a kind 9 hop clock is between 600 and 1500 ms, the
                                // cooldown is cut to 150 ms, so it fires far more often during
                                // that part of the hop.
                                if (teki_shoot_waittime[i] > 150)
                                {
                                    teki_shoot_waittime[i] = 0;
                                }
                            }


                            if (teki_shoot_waittime[i] > teki_shoot_waittimemax[i])
                            {
                                teki_shoot_waittime[i] = 0;
                            }
                        }


                        // 敵機のモデルとの距離（自機爆発）
                        float kyori;
                        // Contact uses 3D distance. It applies under 50 units, and only outside
                        // the clear, miss, game-over and ready screens.
                        kyori = Vector3.Distance(teki_pos[i], model_pos);
                        if (kyori < 50 && clear_screen == 0 && miss == 0 && gameover == 0 && ready_screen == 0)

                        {
                            if (hp > 0)
                            {
                                // The sound is skipped once hp is already 0.
                                se_destruction.Play(option_vol * 0.1f, 0, 0);
                            }

                            // 再衝突創出を避ける
                            bool not = false;

                                // The not flag makes only the first free explosion slot be used.
                                // Removing the enemy, counting targets and calling DmgSet all sit
                                // inside that slot's branch, so they run once per contact, and not
                                // at all when every explosion slot is busy.
                                for (int j = 0; j < explosion_show.Length; j++)
                                {
                                    if (not == false && explosion_show[j] == false)
                                    {
                                        not = true;
                                        explosion_show[j] = true;
                                        // The explosion is placed 20 units ahead of the player
                                        // along flatFront, not at the enemy.
                                        explosion_pos[j] = model_pos + flatFront * 20;
                                        explosion_life[j] = 0.01f;

                                    if (teki_no[i] != 2)
                                    {
                                        // Any kind except 2 is destroyed by contact: it is hidden,
                                        // its life is set to 0 and it is moved to the origin.
                                        teki_show[i] = false;
                                        teki_life[i] = 0;
                                        teki_pos[i] = Vector3.Zero;

                                        // 達成判定用

                                        if (teki_no[i] == clear_target.teki_no1)
                                        {
                                            // The hit counts toward clear_target. target_dest
                                            // starts at 0.001, and target_dest1or2 records which
                                            // target was hit. The second target is checked only
                                            // when target_count is 2.
                                            comp_target1++;
                                            target_dest = 0.001f;
                                            target_dest1or2 = 1;
                                        }
                                        if (clear_target.target_count == 2 && teki_no[i] == clear_target.teki_no2)
                                        {
                                            comp_target2++;
                                            target_dest = 0.001f;
                                            target_dest1or2 = 2;
                                        }

                                    }
                                    else if (teki_no[i] == 2)
                                    {
                                        // Kind 2 survives contact and sets hp to 0 instead.
                                        hp = 0;
                                    }

                                    // ダメージ処理

                                    DmgSet();
                                }
                            }
                        }

                        // Firing needs the enemy still shown (the contact above may have just
                        // hidden it), a running game, and a 3D distance under 800.
                        if (teki_show[i] && miss == 0 && gameover == 0 && clear_screen == 0 && kyori < 800)
                        {
                            if (teki_shoot[i] && teki_shoot_waittime[i] == 0)
                            {
                                // Kind 1 fires only in pattern 1, and kind 3 never fires during
                                // the sharp turns 12 and 13.
                                if (teki_no[i] != 1 || teki_moveptn[i] == 1)
                                {
                                    if (teki_no[i] != 3 || (teki_moveptn[i] != 12 && teki_moveptn[i] != 13))
                                    {

                                        // Starting the cooldown here blocks another volley until
                                        // it wraps back to 0.
                                        teki_shoot_waittime[i] = 0.01f;
                                        int shooter = 0;

                                        // 敵弾丸生成
                                        // 銃弾処理
                                        for (int j = 0; j < teki_tama_show.Length; j++)
                                        {
                                            // Kind 2 fills up to three free bullet slots: one
                                            // straight along teki_shoot_muki and two offset by
                                            // +0.2 and -0.2 × teki_Right. If fewer slots are free,
                                            // fewer bullets are fired.
                                            if (teki_no[i] == 2)
                                            {
                                                if (teki_tama_show[j] == false && shooter < 3)
                                                {
                                                    shooter++;
                                                    teki_tama_show[j] = true;

                                                    // 弾が飛ぶ位置 敵機位置から 自機の方向で50離れた位置
                                                    if (shooter == 1)
                                                    {
                                                        // Each bullet spawns 50 units from the enemy, toward
                                                        // the player.
                                                        teki_tama_pos[j] = teki_pos[i] + teki_shoot_muki[i] * 50;




                                                        teki_tama_muki[j] = teki_shoot_muki[i];
                                                    }

                                                    if (shooter == 2)
                                                    {
                                                        teki_tama_pos[j] = teki_pos[i] + teki_shoot_muki[i] * 50;

                                                        teki_tama_muki[j] = teki_shoot_muki[i] + teki_Right[i] * 0.2f;
                                                    }


                                                    if (shooter == 3)
                                                    {
                                                        teki_tama_pos[j] = teki_pos[i] + teki_shoot_muki[i] * 50;


                                                        teki_tama_muki[j] = teki_shoot_muki[i] + teki_Right[i] * -0.2f;



                                                    }




                                                    // Resets the new bullet's life clock and its
                                                    // teki_tama_dis_check and teki_tama_dis fields.
                                                    teki_tama_life[j] = 0.001f;

                                                    teki_tama_dis_check[j] = false;
                                                    teki_tama_dis[j] = new Vector3(99999, 99999, 99999);


                                                }
                                            }
                                            else
                                            {


                                                // Every other kind fires one bullet into the first
                                                // free slot, straight at the player.
                                                if (teki_tama_show[j] == false && shooter == 0)
                                                {
                                                    shooter = 1;
                                                    teki_tama_show[j] = true;

                                                    // 弾が飛ぶ位置 敵機位置から 自機の方向で50離れた位置

                                                    teki_tama_pos[j] = teki_pos[i] + teki_shoot_muki[i] * 50;


                                                    teki_tama_muki[j] = teki_shoot_muki[i];

                                                    teki_tama_life[j] = 0.001f;

                                                    teki_tama_dis_check[j] = false;
                                                    teki_tama_dis[j] = new Vector3(99999, 99999, 99999);



                                                }
                                            }
                                        }



                                        // ライト処理


                                        int flashshooter = 0;

                                        // Each volley also takes the first free flashlight slot,
                                        // whatever the enemy kind. Its life starts at -200, and
                                        // flashlight_pos stores the enemy index i.
                                        for (int j = 0; j < flashlight_show.Length; j++)
                                        {
                                            if (flashshooter == 0 && flashlight_show[j] == false)
                                            {
                                                flashshooter = 1;
                                                flashlight_show[j] = true;
                                                flashlight_life[j] = -200;

                                                flashlight_pos[j] = i;


                                            }
                                        }


                                    }
                                }
                            }

                        }

                    }


                }
            }
        }



        /// <summary>
        /// Per-frame power-up update. powerup_show is both flag and age: 0 means no capsule, and
        /// any other value counts up in ms.
        /// </summary>
        void UpdatePowerup(GameTime gameTime)
        {
            // Capsules freeze while paused, after a miss and on game over. The inner hp check also
            // freezes them while hp is 0.
            if (paused != true && miss == 0 && gameover == 0)
            {
                float gameTimeElapsedInMilliseconds = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                int i;

                for (i = 0; i < powerup_show.Length; i++)
                {
                    // パワーカプセルの存在消去
                    if (powerup_show[i] != 0 && hp > 0)
                    {
                        // Type 4 never ages, so it never reaches the 10000 ms expiry below and
                        // stays until picked up.
                        if (powerup_syurui[i] != 4)
                        {
                            powerup_show[i] += gameTimeElapsedInMilliseconds;
                        }

                        // The pickup radius is 60 units in 3D. The capsule is cleared first, then
                        // its effect is applied.
                        if (Vector3.Distance(powerup_pos[i], model_pos) < 60)
                        {

                            se_powerup.Play(option_vol * 0.1f, 0, 0);
                            powerup_show[i] = 0;
                            if (powerup_syurui[i] == 0 || powerup_syurui[i] == 1 || powerup_syurui[i] == 2)
                            {
                                // shot_powerup holds a level in the tens digit and a capsule type
                                // in the ones digit. 0 becomes 10 + type, any 1x becomes 2x, and a
                                // 2x stays at level 2 but takes the new type. For example: 0, then
                                // type 1 gives 11, type 2 gives 22, type 0 gives 20. Values 1–9
                                // and 30 or more are left unchanged.
                                if (shot_powerup == 0)
                                {
                                    shot_powerup = 10 + powerup_syurui[i];
                                }
                                else if (shot_powerup >= 10 && shot_powerup < 20)
                                {
                                    shot_powerup = 20 + powerup_syurui[i];
                                }
                                else if (shot_powerup >= 20 && shot_powerup < 30)
                                {
                                    shot_powerup = 20 + powerup_syurui[i];
                                }

                            }

                            if (powerup_syurui[i] == 3)
                            {
                                // Type 3 restores one hp, capped at hpmax.
                                hp++;
                                if (hp > hpmax) hp = hpmax;
                            }

                            if (powerup_syurui[i] == 4)
                            {
                                // Type 4 adds one to zanki. It projects the capsule's world
                                // position to screen pixels with the current view and projection
                                // into get1up_pos, and starts show_get1up at 0.001.
                                zanki++;

                                Viewport viewport = GraphicsDevice.Viewport;
                                Vector3 nearPoint = viewport.Project(powerup_pos[i], projection, view, Matrix.Identity);


                                get1up_pos = new Vector2(nearPoint.X, nearPoint.Y);

                                show_get1up = 0.001f;
                            }

                            if (powerup_syurui[i] == 5)
                            {
                                // Type 5 raises sgu by one, capped at 2.
                                sgu++;
                                if (sgu > 2) sgu = 2;
                            }

                        }

                        // Capsules that are not collected vanish once their age passes 10000 ms.
                        if (powerup_show[i] > 10000)
                        {
                            powerup_show[i] = 0;
                        }
                    }

                }
            }
        }
    }



}

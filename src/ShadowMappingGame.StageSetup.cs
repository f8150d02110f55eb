/*
 * Sets up each stage and each spawned enemy, resets game variables, and draws numbers. StageSelect
 * uses the stage number to load the floor, box and scenery models, choose five enemy kinds into
 * stage_teki, set the clear target, and place the power-ups and the four gates. SetTekiModel and
 * SetTekiPara both read stage_teki, so StageSelect must run first. SetTekiModel loads one model
 * per slot, and SetTekiPara links a spawned enemy to the matching slot. HensuSyokika clears
 * teki_show on a start, death or continue, which frees the slots that SetTekiPara fills. NumDraw
 * and a nested XACT audio wrapper complete the file.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ShadowMapping
{
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game
    {




        /// <summary>
        /// For each slot i, loads the content asset whose number matches the enemy kind in
        /// stage_teki[i], so kind 7 loads "teki7". A kind outside 1–9, such as 0, leaves
        /// teki_model[i] unchanged. The loop runs over teki_model.Length but indexes stage_teki, so
        /// stage_teki must be at least as long as teki_model. ContentManager caches assets by name,
        /// so loading the same kind twice reuses one loaded Model.
        /// </summary>
        private void SetTekiModel()
        {
            for (int i = 0; i < teki_model.Length; i++)
            {
                if (stage_teki[i] == 1)
                {
                    teki_model[i] = Content.Load<Model>("teki1");
                }
                if (stage_teki[i] == 2)
                {
                    teki_model[i] = Content.Load<Model>("teki2");
                }
                if (stage_teki[i] == 3)
                {
                    teki_model[i] = Content.Load<Model>("teki3");
                }
                if (stage_teki[i] == 4)
                {
                    teki_model[i] = Content.Load<Model>("teki4");
                }
                if (stage_teki[i] == 5)
                {
                    teki_model[i] = Content.Load<Model>("teki5");
                }
                if (stage_teki[i] == 6)
                {
                    teki_model[i] = Content.Load<Model>("teki6");
                }
                if (stage_teki[i] == 7)
                {
                    teki_model[i] = Content.Load<Model>("teki7");
                }
                if (stage_teki[i] == 8)
                {
                    teki_model[i] = Content.Load<Model>("teki8");
                }
                if (stage_teki[i] == 9)
                {
                    teki_model[i] = Content.Load<Model>("teki9");
                }
            }
        }

        /// <summary>
        /// Spawns one enemy of kind encount_tekino into the first slot whose teki_show is false.
        /// Kinds 1–9 set counter to 1 once the slot is filled, and this stops later free slots from
        /// being touched. For any other kind, counter stays 0 and no slot is marked shown, so only
        /// the shared reset lines run, and they run on every free slot. If no slot is free, nothing
        /// happens. A zero vec keeps the slot's earlier position.
        /// </summary>
        private void SetTekiPara(int encount_tekino, Vector3 vec)
        {
            int counter = 0;

            for (int i = 0; i < teki_show.Length; i++)
            {
                if ((teki_show[i] == false) && (counter == 0))
                {
                    // Finds which stage_teki entry holds this kind, so drawing can use
                    // teki_model[j] as loaded by SetTekiModel. For example, stage 5 sets
                    // stage_teki to {4,2,7,6,3}, so spawning kind 7 gives teki_modelno = 2, and
                    // that slot holds "teki7". If the kind is listed twice, the last match wins.
                    // If the kind is not listed, the slot keeps its old model index.
                    for (int j = 0; j < stage_teki.Length; j++)
                    {
                        if (encount_tekino == stage_teki[j])
                        {
                            teki_modelno[i] = j;
                        }
                    }
                    // Slots are reused after an enemy disappears, so the per-life counters are
                    // cleared here before the kind-specific stats are written.
                    teki_damage[i] = 0;
                    teki_zibaku_timeALL[i] = 0;
                    teki_zibaku_count[i] = 0;
                    teki_zibaku_time[i] = 0;
                    teki_hanyo_1[i] = 0;
                    teki_hanyo_2[i] = 0;
                    teki_hanyo_3[i] = 0;

                    // Kind 1 is the only kind that also clears teki_kinshi_moveptn and
                    // teki_kinshi_time. For other kinds those values stay as the slot last had
                    // them, unless HensuSyokika has cleared teki_kinshi_time.
                    if (encount_tekino == 1)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_kinshi_moveptn[i] = 0;
                        teki_kinshi_time[i] = 0;
                        teki_intersection[i] = 180.0f;
                        teki_show[i] = true;
                        teki_lifemax[i] = 1;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 3000.0f;
                        teki_speed[i] = 0.2f;
                        teki_movetype[i] = 21;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 2)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 60.0f;
                        // Kind 2 is the one counted by every stage's clear target, and its life
                        // grows with the stage: 3, 5, 10, 10, 8, 14, 16 and 14 for stages 1 to 8.
                        // For a stage number outside 1–8, teki_lifemax keeps the slot's previous
                        // value, and teki_life copies that value.
                        if (stage == 1)
                        {
                            teki_lifemax[i] = 3;
                        }
                        if (stage == 2)
                        {
                            teki_lifemax[i] = 5;
                        }
                        if (stage == 3)
                        {
                            teki_lifemax[i] = 10;
                        }
                        if (stage == 4)
                        {
                            teki_lifemax[i] = 10;
                        }
                        if (stage == 5)
                        {
                            teki_lifemax[i] = 8;
                        }
                        if (stage == 6)
                        {
                            teki_lifemax[i] = 14;
                        }
                        if (stage == 7)
                        {
                            teki_lifemax[i] = 16;
                        }
                        if (stage == 8)
                        {
                            teki_lifemax[i] = 14;
                        }
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        // The shot interval for kind 2 shrinks as stages go on, from 3500 at stage
                        // 1 to 1200 at stage 8. For example, stage 3 gives life 10 and an interval
                        // of 2500. Outside stages 1–8, the slot keeps its old interval.
                        if (stage == 1)
                        {
                            teki_shoot_waittimemax[i] = 3500.0f;
                        }
                        if (stage == 2)
                        {
                            teki_shoot_waittimemax[i] = 3000.0f;
                        }
                        if (stage == 3)
                        {
                            teki_shoot_waittimemax[i] = 2500.0f;
                        }
                        if (stage == 4)
                        {
                            teki_shoot_waittimemax[i] = 2000.0f;
                        }
                        if (stage == 5)
                        {
                            teki_shoot_waittimemax[i] = 2000.0f;
                        }
                        if (stage == 6)
                        {
                            teki_shoot_waittimemax[i] = 1500.0f;
                        }
                        if (stage == 7)
                        {
                            teki_shoot_waittimemax[i] = 1500.0f;
                        }
                        if (stage == 8)
                        {
                            teki_shoot_waittimemax[i] = 1200.0f;
                        }
                        teki_speed[i] = 0.1f;
                        teki_movetype[i] = 0;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 3)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 180.0f;
                        teki_lifemax[i] = 3;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 2500.0f;
                        teki_speed[i] = 0.2f;
                        teki_movetype[i] = 21;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 4)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 180.0f;
                        teki_lifemax[i] = 3;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 1500.0f;
                        teki_speed[i] = 0.15f;
                        teki_movetype[i] = 21;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 5)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 60.0f;
                        teki_lifemax[i] = 2;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 3000.0f;
                        teki_speed[i] = 0.08f;
                        teki_movetype[i] = 1;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 6)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 60.0f;
                        teki_lifemax[i] = 3;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 1500.0f;
                        teki_speed[i] = 0.18f;
                        teki_movetype[i] = 1;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 7)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 180.0f;
                        teki_lifemax[i] = 4;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        // Kind 7 is the only kind created with teki_shoot false, and it is paired
                        // with a 9999 interval.
                        teki_shoot[i] = false;
                        teki_shoot_waittimemax[i] = 9999.0f;
                        teki_speed[i] = 0.14f;
                        teki_movetype[i] = 21;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 8)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 60.0f;
                        teki_lifemax[i] = 4;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 1500.0f;
                        teki_speed[i] = 0.2f;
                        teki_movetype[i] = 1;
                        teki_posYbk[i] = vec.Y;
                    }
                    if (encount_tekino == 9)
                    {
                        counter = 1;
                        teki_no[i] = encount_tekino;
                        teki_nowmoving[i] = 1999.0f;
                        teki_moveptn[i] = 1;
                        teki_show[i] = true;
                        teki_intersection[i] = 60.0f;
                        teki_lifemax[i] = 10;
                        teki_life[i] = teki_lifemax[i];
                        teki_Y_rot[i] = 0;
                        teki_shoot[i] = true;
                        teki_shoot_waittimemax[i] = 2000.0f;
                        teki_speed[i] = 0.2f;
                        teki_movetype[i] = 0;
                        teki_posYbk[i] = vec.Y;
                    }
                    // Vector3.Zero means "no position given", so a reused slot keeps its last
                    // teki_pos. teki_posYbk was still set to vec.Y, which is 0 in that case.
                    if ((teki_show[i] == true) && (vec != Vector3.Zero))
                    {
                        teki_pos[i] = vec;
                    }
                }
            }
        }


        /// <summary>
        /// Empties every power-up slot first, so items from the previous stage do not carry over.
        /// Only the slots a stage lists are then refilled. Each stage 1–8 branch writes all five
        /// stage_teki entries, models[0] and all four gates, so nothing from the earlier stage
        /// survives in those arrays. For a stage number outside 1–8, only the power-up clearing
        /// takes effect.
        /// </summary>
        private void StageSelect()
        {
            for (int i = 0; i < powerup_show.Length; i++)
            {
                powerup_pos[i] = Vector3.Zero;
                powerup_show[i] = 0;
                powerup_syurui[i] = 0;
            }

            if (stage == 1)
            {
                gridModel = Content.Load<Model>("stage_floor1");
                boxModel = Content.Load<Model>("stage_box1");

                ModelFilenames[0] = "stage_tripic1";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 1;
                stage_teki[1] = 2;
                stage_teki[2] = 3;
                stage_teki[3] = 5;
                stage_teki[4] = 6;

                // Every stage uses one clear target of kind 2 with no second target. Only the
                // required count changes: 3 for stages 1–2, 8 for stage 3, 10 for stages 4 and 6,
                // 9 for stage 5, and 8 for stages 7–8.
                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 3;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;

                // An active power-up gets powerup_show 0.001f. The cleared value is 0.
                powerup_pos[0] = new Vector3(888, 400, -88);//右上口
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;

                powerup_pos[1] = new Vector3(0, -20, 220);//中央口
                powerup_show[1] = 0.001f;
                powerup_syurui[1] = 5;


                gate_pos[0] = new Vector3(-680, 240, 1861);//左上口
                gate_rot[0] = MathHelper.PiOver2;
                gate_pos[1] = new Vector3(680, 240, 1861);//右上口
                gate_rot[1] = MathHelper.Pi + MathHelper.PiOver2;
                gate_pos[2] = new Vector3(0, 240, 3180);//ボス敵口
                gate_rot[2] = MathHelper.Pi;
                // Stage 1's fourth gate sits at the origin with no rotation.
                gate_pos[3] = new Vector3(0, 0, 0);//RAT敵口
                gate_rot[3] = 0;
            }

            if (stage == 2)
            {
                gridModel = Content.Load<Model>("stage_floor2");
                boxModel = Content.Load<Model>("stage_box2");

                ModelFilenames[0] = "stage_tripic2";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 1;
                stage_teki[1] = 2;
                stage_teki[2] = 3;
                stage_teki[3] = 5;
                stage_teki[4] = 6;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 3;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;


                powerup_pos[0] = new Vector3(888, 400, -88);//右上口
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;


                gate_pos[0] = new Vector3(0, 240, 669);//左上口
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(1055, 240, 1350);//ボス敵口
                gate_rot[1] = MathHelper.PiOver2 + MathHelper.Pi;
                gate_pos[2] = new Vector3(1055, 240, 200);//右下口
                gate_rot[2] = MathHelper.PiOver2 + MathHelper.Pi;
                gate_pos[3] = new Vector3(0, 0, 0);//RAT敵口
                gate_rot[3] = 0;
            }

            if (stage == 3)
            {
                gridModel = Content.Load<Model>("stage_floor3");
                boxModel = Content.Load<Model>("stage_box3");

                ModelFilenames[0] = "stage_tripic3";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 1;
                stage_teki[1] = 2;
                stage_teki[2] = 6;
                stage_teki[3] = 5;
                stage_teki[4] = 8;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 8;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;


                powerup_pos[0] = new Vector3(400, 400, 1196);//A
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;
                // This second power-up gets a position and a kind, but its show value stays 0, the
                // same as the value left by the clearing loop above.
                powerup_pos[1] = new Vector3(-753, 275, -1145);//B
                powerup_show[1] = 0.000f;
                powerup_syurui[1] = 4;


                gate_pos[0] = new Vector3(1774, 240, 2191);//上
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(1050, 240, 844);//下
                gate_rot[1] = 0;
                gate_pos[2] = new Vector3(1100, -29, 2035);//A
                gate_rot[2] = MathHelper.Pi;
                gate_pos[3] = new Vector3(-735, 240, 1773);//B
                gate_rot[3] = MathHelper.PiOver2;
            }

            if (stage == 4)
            {
                gridModel = Content.Load<Model>("stage_floor4");
                boxModel = Content.Load<Model>("stage_box4");

                ModelFilenames[0] = "stage_tripic4";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 1;
                stage_teki[1] = 2;
                stage_teki[2] = 3;
                stage_teki[3] = 6;
                stage_teki[4] = 8;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 10;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;

                powerup_pos[0] = new Vector3(2613, -29, -1715);//A
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;

                powerup_pos[1] = new Vector3(-2856, 400, 640);//B
                powerup_show[1] = 0.001f;
                powerup_syurui[1] = 4;


                gate_pos[0] = new Vector3(2442, 240, 938);//右上
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(-2442, 240, 938);//左上
                gate_rot[1] = MathHelper.Pi;
                gate_pos[2] = new Vector3(2369, 240, -629);//右下
                gate_rot[2] = MathHelper.PiOver2;
                gate_pos[3] = new Vector3(-2369, 240, -629);//左下
                gate_rot[3] = MathHelper.Pi + MathHelper.PiOver2;

            }

            if (stage == 5)
            {
                gridModel = Content.Load<Model>("stage_floor5");
                boxModel = Content.Load<Model>("stage_box5");

                ModelFilenames[0] = "stage_tripic5";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 4;
                stage_teki[1] = 2;
                stage_teki[2] = 7;
                stage_teki[3] = 6;
                stage_teki[4] = 3;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 9;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;
                
                // Stage 5 places no power-ups, so all slots stay as the clearing loop left them.
                gate_pos[0] = new Vector3(0, 240, 550);//里
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(450, 240, 550);//敵１口
                gate_rot[1] = MathHelper.Pi;
                gate_pos[2] = new Vector3(-450, 240, 550);//敵２口
                gate_rot[2] = MathHelper.Pi;
                gate_pos[3] = new Vector3(0, 0, 0);
                gate_rot[3] = 0;
            }
            if (stage == 6)
            {
                gridModel = Content.Load<Model>("stage_floor6");
                boxModel = Content.Load<Model>("stage_box6");

                ModelFilenames[0] = "stage_tripic6";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 4;
                stage_teki[1] = 2;
                stage_teki[2] = 7;
                stage_teki[3] = 8;
                stage_teki[4] = 9;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 10;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;

                powerup_pos[0] = new Vector3(-1500, 400, 2401);
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;
                powerup_pos[1] = new Vector3(1181, 400, -993);
                powerup_show[1] = 0.001f;
                powerup_syurui[1] = 4;
                gate_pos[0] = new Vector3(0, 240, 2765);//W口
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(0, 240, -2765);//E口
                gate_rot[1] = 0;
                gate_pos[2] = new Vector3(3147, 240, 0);//S口
                // 3.14159274f is the float value of MathHelper.Pi. These literals therefore give
                // the same angles as Pi + PiOver2 and PiOver2 used in the earlier stages.
                gate_rot[2] = 3.14159274f + 0.5f * 3.14159274f;
                gate_pos[3] = new Vector3(-3147, 240, 0);//N口
                gate_rot[3] = 0.5f * 3.14159274f;
            }
            if (stage == 7)
            {
                gridModel = Content.Load<Model>("stage_floor7");
                boxModel = Content.Load<Model>("stage_box7");

                ModelFilenames[0] = "stage_tripic7";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 4;
                stage_teki[1] = 2;
                stage_teki[2] = 7;
                stage_teki[3] = 8;
                stage_teki[4] = 9;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 8;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;

                powerup_pos[0] = new Vector3(1257, -29, 0);
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;
                gate_pos[0] = new Vector3(0, 240, 1627);//W口
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(0, 240, -1627);//E口
                gate_rot[1] = 0;
                gate_pos[2] = new Vector3(1627, 240, 0);//S口
                gate_rot[2] = 3.14159274f + 0.5f * 3.14159274f;
                gate_pos[3] = new Vector3(-1627, 240, 0);//N口
                gate_rot[3] = 0.5f * 3.14159274f;
            }

            if (stage == 8)
            {
                gridModel = Content.Load<Model>("stage_floor8");
                boxModel = Content.Load<Model>("stage_box8");

                ModelFilenames[0] = "stage_tripic8";
                models[0] = Content.Load<Model>(ModelFilenames[0]);

                stage_teki[0] = 4;
                stage_teki[1] = 2;
                stage_teki[2] = 7;
                stage_teki[3] = 8;
                stage_teki[4] = 9;

                clear_target.target_count = 1;
                clear_target.teki_no1 = 2;
                clear_target.teki_count1 = 8;
                clear_target.teki_no2 = 0;
                clear_target.teki_count2 = 0;

                powerup_pos[0] = new Vector3(-3735, -29, 6087);
                powerup_show[0] = 0.001f;
                powerup_syurui[0] = 4;
                powerup_pos[1] = new Vector3(-3735, -29, -1893);
                powerup_show[1] = 0.001f;
                powerup_syurui[1] = 4;
                powerup_pos[2] = new Vector3(3837, -29, 1706);
                powerup_show[2] = 0.001f;
                powerup_syurui[2] = 4;
                gate_pos[0] = new Vector3(0, 240, 4090);//北口
                gate_rot[0] = MathHelper.Pi;
                gate_pos[1] = new Vector3(0, 240, -4282);//南口
                gate_rot[1] = 0;
                gate_pos[2] = new Vector3(2480, 240, -60);//東
                gate_rot[2] = 3.14159274f + 0.5f * 3.14159274f;
                gate_pos[3] = new Vector3(-2300, 240, -60);//西
                gate_rot[3] = 0.5f * 3.14159274f;
            }

        }







        /// <summary>
        /// Resets game state. The info argument sets how much: 0 resets only the player, shots,
        /// storms, enemy shots and the shot timers. Any non-zero value also removes every enemy and
        /// clears the encounter and target counters. A value of 1 starts a new game from stage 1 on
        /// the title screen. A value of 2 resets score, lives and health but keeps the stage. A
        /// value of 3 keeps the shot power-up and resets only health and the timer.
        /// </summary>
        private void HensuSyokika(int info)
        {

            // Clears the aiming position from the previous life, so no old aim point carries over.
            syojun_pos = Vector2.Zero;
            syojun_pos_b = Vector2.Zero;
            syojun_vec3 = Vector3.Zero;

            //基本的な初期化

            //自機の回転
            turn = 0;
            model_Y_rot = 0;
            model_X_rot = 0;
            model_Z_rot = 0;
            model_pos = new Vector3(0.0f, 0.0f, 0.0f);
            // This is the vector (0, -1, 2) normalised: 0.4472136² + 0.8944272² = 0.2 + 0.8 = 1.
            // It gives a unit camera direction that looks forward and downward.
            cameraForward = new Vector3(0, -0.4472136f, 0.8944272f);
            target_dest = 0;
            target_dest1or2 = 0;
            kaiten_plus = 0;
            jump_fg = 0;

            //弾HP
            for (int i = 0; i < tama_show.Length; i++)
            {
                // Clears every player shot, so none survive a reset. The same is done below for
                // storms and enemy shots.
                tama_pos[i] = Vector3.Zero;
                tama_muki[i] = Vector3.Zero;
                tama_show[i] = false;
                tama_life[i] = 0;
                tama_lifemax[i] = 0;
                tama_dis[i] = Vector3.Zero;
                tama_dis_check[i] = false;
                tama_rot[i] = 0;
                tama_ground_type[i] = false;
            }
            //竜巻
            for (int i = 0; i < storm_show.Length; i++)
            {
                storm_pos[i] = Vector3.Zero;
                storm_size[i] = 0;
                storm_life[i] = 0;
                storm_show[i] = false;
            }
            //敵弾
            for (int i = 0; i < teki_tama_show.Length; i++)
            {
                teki_tama_pos[i] = Vector3.Zero;
                teki_tama_muki[i] = Vector3.Zero;
                teki_tama_show[i] = false;
                teki_tama_life[i] = 0;
                teki_tama_dis[i] = Vector3.Zero;
                teki_tama_dis_check[i] = false;
            }

            // A continue (info 3) keeps the collected shot power-up and sgu. Every other mode
            // removes them.
            if (info != 3)
            {
                shot_powerup = 0;
                sgu = 0;
            }
            // The shot cooldowns are reset in every mode, so the player can fire at once after any
            // reset.
            shoot_waittime = 0.0f;
            shoot_waittime_b = 0.0f;
            syojun_pos_set = false;


            //死んだりゲームを始めた時
            if (info != 0)
            {
                //初期化
                encount_count = 0;
                comp_target1 = 0;
                comp_target2 = 0;
                // Hiding every enemy frees all slots for SetTekiPara, which only fills slots whose
                // teki_show is false. Clearing teki_kinshi_time covers the kinds that SetTekiPara
                // does not reset it for.
                for (int i = 0; i < teki_show.Length; i++)
                {
                    teki_show[i] = false;
                    teki_kinshi_time[i] = 0;
                }
            }
            //最初のInfo==1、情報初期化
            if ((info == 1) || (info == 2))
            {
                // Only a new game (info 1) goes back to stage 1 and the title screen. Mode 2 keeps
                // the current stage but resets the score.
                if (info == 1)
                {
                    stage = 1;
                    main_screen = false;
                    title_screen = 1;
                }
                // Both score totals, the lives, health, the health maximum and the timer start
                // fresh in modes 1 and 2. The player is also made visible again.
                score = 0;
                stagescore = 0;
                zanki = 4;
                hp = 3;
                sgu = 0;
                hpmax = 3;
                ziki_show = true;
                timer = 300.0f;
            }
            // A continue restores full health and the timer but keeps score, lives and stage.
            if (info == 3)
            {
                hp = 3;
                hpmax = 3;
                timer = 300.0f;
            }
        }

        /// <summary>
        /// Draws num as 22×42 glyphs from the ascii texture, from right to left starting at the
        /// last digit. The glyph for digit d is taken from x = d×22, so 0–9 must sit side by side
        /// in the first 220 pixels. A positive seiretsu right-aligns the number in a field of
        /// seiretsu+1 digits. If the number is longer than that, only its lowest seiretsu+1 digits
        /// are drawn.
        /// </summary>
        private void NumDraw(int numx, int numy, int num, int seiretsu)
        {
            int keta = 0;
            int chousei = 10;

            // Counts the digits minus one into keta. For num 305, the loop passes 10 and 100 and
            // stops at 1000, so keta = 2. For 0–9, keta stays 0 and one glyph is drawn.
            while (num >= chousei)
            {
                keta++;
                chousei *= 10;
            }


            // Limits the number of drawn digits to the field width, so long numbers lose their
            // high digits instead of running past the field.
            if ((seiretsu > 0) && (seiretsu < keta))
            {
                keta = seiretsu;
            }


            // Moves numx to the rightmost digit. With seiretsu set, the extra shift puts the right
            // edge at numx + seiretsu×22. For example, 305 with seiretsu 4 shifts by 44 + 44 = 88
            // and draws 5, 0 and 3 at offsets 88, 66 and 44.
            numx += keta * 22;
            if (seiretsu > 0)
            {
                numx += (seiretsu - keta) * 22;
            }


            for (int i = 0; i <= keta; i++)
            {
                spriteBatch.Draw(ascii, new Vector2(numx, numy), new Rectangle((num % 10) * 22, 0, 22, 42), Color.White);
                numx -= 22;
                num = num / 10;
            }


        }


        /// <summary>
        /// Static readonly fixes only the array reference. StageSelect still overwrites element 0
        /// with each stage's scenery asset name, and the value is shared by every game instance.
        /// </summary>
        private static readonly string[] ModelFilenames = new string[] { "stage_tripic1" };

        /// <summary>
        /// A shared rasterizer state that draws triangle edges only. With culling off, back faces
        /// show as well.
        /// </summary>
        private static RasterizerState WireFrame = new RasterizerState { FillMode = FillMode.WireFrame, CullMode = CullMode.None };

        public partial class Player
        {
            /// <summary>
            /// Wraps one XACT audio engine with its wave bank, sound bank and "Music" category. The
            /// banks are loaded from fixed file names under Content.
            /// </summary>
            AudioEngine engine;
            WaveBank waveBank;
            SoundBank soundBank;
            AudioCategory category;
            float volume;
            Cue bgm;

            public Player(string name)
            {
                // The engine must be created first, because both banks are built against it. The
                // settings file name comes from the name parameter.
                engine = new AudioEngine(@"Content\" + name + ".xgs");
                waveBank = new WaveBank(engine, @"Content\Wave Bank.xwb");
                soundBank = new SoundBank(engine, @"Content\Sound Bank.xsb");
                category = engine.GetCategory("Music");
                // The starting music volume of 2.0 is stored and passed to SetVolume when the
                // player is built.
                volume = 2.0f;
                SetVolume(volume);
            }

            /// <summary>
            /// XACT only advances playing cues and streamed waves when AudioEngine.Update is
            /// called, so this must be called regularly, typically once per frame.
            /// </summary>
            public void Update()
            {
                engine.Update();
            }
        }

    }













}

/*
 * Places the enemies for the current stage by calling SetTekiPara with an enemy type number and a
 * world position. Nothing runs while paused. On the first unpaused call, while encount_count is 0,
 * a fixed layout for the current stage is placed and encount_count is set to 1. Each later
 * unpaused call may add at most one enemy at a random entry of gate_pos. That spawn depends on
 * teki_ground_totalcount and teki_hikou_totalcount staying under per-stage caps. The method reads
 * those counters but never changes them, so the caps work only if other code updates them.
 */
using Microsoft.Xna.Framework;

namespace ShadowMapping {
    public partial class ShadowMappingGame : Microsoft.Xna.Framework.Game {

        #region Teki Parameter
        /// <summary>
        /// Works as a two-phase state machine keyed on encount_count. Phase 0 places the stage's
        /// opening layout once. Phase 1 is a steady trickle of reinforcements, evaluated again on
        /// every call. Setting encount_count back to 0 elsewhere would place the whole opening
        /// layout again on top of the enemies already present.
        /// </summary>
        private void UpdateTekiEncount(GameTime gameTime) {

            // The paused check wraps both phases. While paused, neither the opening layout nor the
            // reinforcements happen, and encount_count is not advanced, so the opening layout
            // simply waits for the first unpaused call.
            if (!this.paused) {
                // 開始の敵出現
                if (encount_count == 0) {
                    // 敵地上機
                    if (stage == 1) {
                        // Stage 1 opens with six ground-level enemies (Y = -29): three of type 2
                        // and three of type 5, placed roughly left-right around X = 0.
                        SetTekiPara(2, new Vector3(380, -29, 2936));
                        SetTekiPara(2, new Vector3(0, -29, 2598));
                        SetTekiPara(2, new Vector3(-380, -29, 2936));
                        SetTekiPara(5, new Vector3(0, -29, 2489));
                        SetTekiPara(5, new Vector3(463, -29, 2317));
                        SetTekiPara(5, new Vector3(-483, -29, 2317));
                    }
                    if (stage == 2) {
                        // Stage 2 opens with three enemies of type 2 and four of type 5, all at Y
                        // = -29.
                        SetTekiPara(2, new Vector3(867, -29, 676));
                        SetTekiPara(2, new Vector3(867, -29, 1814));
                        SetTekiPara(2, new Vector3(474, -29, 1814));
                        SetTekiPara(5, new Vector3(867, -29, 1057));
                        SetTekiPara(5, new Vector3(867, -29, 1577));
                        SetTekiPara(5, new Vector3(522, -29, 1577));
                        SetTekiPara(5, new Vector3(684, -29, 1827));
                    }
                    if (stage == 3) {
                        // Stage 3 opens with twenty-two enemies: eight of type 2, five of type 5
                        // and six of type 6 at Y = -29, plus three of type 1 placed higher.
                        SetTekiPara(2, new Vector3(400, -29, 1196));
                        SetTekiPara(2, new Vector3(-511, -29, 1581));
                        SetTekiPara(2, new Vector3(-511, -29, 1987));
                        SetTekiPara(2, new Vector3(775, -29, 1029));
                        SetTekiPara(2, new Vector3(2059, -29, 1029));
                        SetTekiPara(2, new Vector3(775, -29, 2006));
                        SetTekiPara(2, new Vector3(2059, -29, 2006));
                        SetTekiPara(2, new Vector3(1435, -29, 1519));
                        SetTekiPara(5, new Vector3(-471, -29, 1794));
                        SetTekiPara(5, new Vector3(-344, -29, 2002));
                        SetTekiPara(5, new Vector3(1104, -29, 1719));
                        SetTekiPara(5, new Vector3(1899, -29, 1904));
                        SetTekiPara(5, new Vector3(1528, -29, 1275));
                        SetTekiPara(6, new Vector3(-103, -29, 1567));
                        SetTekiPara(6, new Vector3(267, -29, 2002));
                        SetTekiPara(6, new Vector3(1104, -29, 1294));
                        SetTekiPara(6, new Vector3(1528, -29, 1767));
                        SetTekiPara(6, new Vector3(1814, -29, 1275));
                        SetTekiPara(6, new Vector3(2108, -29, 1602));
                        // These type 1 entries use Y = 320 rather than the -29 used by every other
                        // entry in this stage.
                        SetTekiPara(1, new Vector3(643, 320, 1513));
                        SetTekiPara(1, new Vector3(-819, 320, 2440));
                        SetTekiPara(1, new Vector3(1375, 320, 1545));
                    }
                    if (stage == 4) {
                        // Stage 4 opens with ten enemies of type 2 and twenty-four of type 6.
                        SetTekiPara(2, new Vector3(1858, -29, 704));
                        SetTekiPara(2, new Vector3(1170, -29, 1871));
                        SetTekiPara(2, new Vector3(2871, -29, 622));
                        SetTekiPara(2, new Vector3(2871, -29, -555));
                        SetTekiPara(2, new Vector3(2871, -29, -1500));
                        SetTekiPara(2, new Vector3(-864, -29, 1111));
                        SetTekiPara(2, new Vector3(-1170, -29, 1871));
                        SetTekiPara(2, new Vector3(-1353, -29, 471));
                        SetTekiPara(2, new Vector3(-2871, -29, -555));
                        SetTekiPara(2, new Vector3(-2871, -29, -1500));
                        // The type 6 positions come in pairs with the X sign flipped, for example
                        // (1330, -29, -115) and (-1330, -29, -115), so this group is mirrored
                        // across X = 0. The type 2 entries are only partly mirrored.
                        SetTekiPara(6, new Vector3(1330, -29, -115));
                        SetTekiPara(6, new Vector3(2009, -29, -115));
                        SetTekiPara(6, new Vector3(2252, -29, 700));
                        SetTekiPara(6, new Vector3(910, -29, 1330));
                        SetTekiPara(6, new Vector3(1212, -29, 1568));
                        SetTekiPara(6, new Vector3(1375, -29, 562));
                        SetTekiPara(6, new Vector3(3050, -29, 634));
                        SetTekiPara(6, new Vector3(3050, -29, 218));
                        SetTekiPara(6, new Vector3(3050, -29, -548));
                        SetTekiPara(6, new Vector3(3050, -29, -1600));
                        SetTekiPara(6, new Vector3(2854, -29, -615));
                        SetTekiPara(6, new Vector3(693, -29, 568));
                        SetTekiPara(6, new Vector3(-1330, -29, -115));
                        SetTekiPara(6, new Vector3(-2009, -29, -115));
                        SetTekiPara(6, new Vector3(-2252, -29, 700));
                        SetTekiPara(6, new Vector3(-910, -29, 1330));
                        SetTekiPara(6, new Vector3(-1212, -29, 1568));
                        SetTekiPara(6, new Vector3(-1375, -29, 562));
                        SetTekiPara(6, new Vector3(-3050, -29, 634));
                        SetTekiPara(6, new Vector3(-3050, -29, 218));
                        SetTekiPara(6, new Vector3(-3050, -29, -548));
                        SetTekiPara(6, new Vector3(-3050, -29, -1600));
                        SetTekiPara(6, new Vector3(-2854, -29, -615));
                        SetTekiPara(6, new Vector3(-693, -29, 568));
                    }
                    if (stage == 5) {
                        // Stage 5 opens with two rows of type 2. This first row has five enemies
                        // at Z = 325 and Y = -29, spaced 450 apart in X from 900 down to -900.
                        SetTekiPara(2, new Vector3(900, -29, 325));
                        SetTekiPara(2, new Vector3(450, -29, 325));
                        SetTekiPara(2, new Vector3(0, -29, 325));
                        SetTekiPara(2, new Vector3(-450, -29, 325));
                        SetTekiPara(2, new Vector3(-900, -29, 325));
                        // The second row has four enemies at Z = 475 and Y = 41. Their X values
                        // are shifted by 225 so that each falls midway between two enemies of the
                        // first row.
                        SetTekiPara(2, new Vector3(675, 41, 475));
                        SetTekiPara(2, new Vector3(225, 41, 475));
                        SetTekiPara(2, new Vector3(-225, 41, 475));
                        SetTekiPara(2, new Vector3(-675, 41, 475));
                    }
                    if (stage == 6) {
                        // Stage 6 opens with ten enemies of type 2, followed by a mixed block of
                        // types 8 and 9.
                        SetTekiPara(2, new Vector3(801, -29, 2323));
                        SetTekiPara(2, new Vector3(1900, -29, 1195));
                        SetTekiPara(2, new Vector3(0, -29, 2469));
                        SetTekiPara(2, new Vector3(1520, -29, 2469));
                        SetTekiPara(2, new Vector3(-1329, -29, 2034));
                        // This is the only stage 6 entry above ground level, at Y = 126.
                        SetTekiPara(2, new Vector3(-1617, 126, -468));
                        SetTekiPara(2, new Vector3(-1315, -29, -999));
                        SetTekiPara(2, new Vector3(-2305, -29, -2099));
                        SetTekiPara(2, new Vector3(1340, -29, -2074));
                        SetTekiPara(2, new Vector3(1296, -29, -2529));
                        
                        // Types 8 and 9 are placed in one block, with a single type 9 entry in the
                        // middle of the type 8 run. Counting every call, the block places twenty
                        // type 8 and nine type 9 enemies.
                        SetTekiPara(8, new Vector3(-1979, -29, 727));
                        SetTekiPara(8, new Vector3(203, -29, 1312));
                        SetTekiPara(8, new Vector3(460, -29, 2215));
                        SetTekiPara(8, new Vector3(-224, -29, 2445));
                        SetTekiPara(8, new Vector3(1149, -29, 1690));
                        SetTekiPara(8, new Vector3(1877, -29, 2449));
                        SetTekiPara(8, new Vector3(2659, -29, 2429));
                        SetTekiPara(8, new Vector3(2102, -29, -358));
                        SetTekiPara(8, new Vector3(2659, -29, -1006));
                        SetTekiPara(8, new Vector3(2693, -29, -2444));
                        SetTekiPara(8, new Vector3(920, -29, -1708));
                        SetTekiPara(8, new Vector3(1082, -29, -2336));
                        SetTekiPara(8, new Vector3(1971, -29, -1721));
                        SetTekiPara(9, new Vector3(0, -29, -1393));
                        SetTekiPara(8, new Vector3(-1059, -29, -2401));
                        SetTekiPara(8, new Vector3(-812, -29, -1816));
                        SetTekiPara(8, new Vector3(-1880, -29, -664));
                        SetTekiPara(8, new Vector3(-2724, -29, 535));
                        SetTekiPara(8, new Vector3(-1005, -29, 2395));
                        SetTekiPara(8, new Vector3(-1950, -29, 1712));
                        SetTekiPara(8, new Vector3(208, -29, -2381));
                        SetTekiPara(8, new Vector3(-1243, -29, -1813));
                        SetTekiPara(9, new Vector3(1877, -29, 1680));
                        SetTekiPara(9, new Vector3(2659, -29, 835));
                        SetTekiPara(9, new Vector3(1162, -29, -993));
                        SetTekiPara(9, new Vector3(-2003, -29, -1765));
                        SetTekiPara(9, new Vector3(-2724, -29, -1693));
                        SetTekiPara(9, new Vector3(-1880, -29, -1190));
                        SetTekiPara(9, new Vector3(-2724, -29, 2032));
                        SetTekiPara(9, new Vector3(-1950, -29, 2454));
                    }
                    if (stage == 7) {
                        // Stage 7 opens with type 2 enemies at the four corners of two squares
                        // centred on the origin: half-width 500 for the inner one and 1000 for the
                        // outer one.
                        SetTekiPara(2, new Vector3(500, -29, 500));
                        SetTekiPara(2, new Vector3(500, -29, -500));
                        SetTekiPara(2, new Vector3(-500, -29, 500));
                        SetTekiPara(2, new Vector3(-500, -29, -500));
                        SetTekiPara(2, new Vector3(1000, -29, 1000));
                        SetTekiPara(2, new Vector3(1000, -29, -1000));
                        SetTekiPara(2, new Vector3(-1000, -29, 1000));
                        SetTekiPara(2, new Vector3(-1000, -29, -1000));
                        // The eight type 8 enemies sit on the X and Z axes at Y = -100, lower than
                        // the -29 used elsewhere. There are two on each side, at distances 430 or
                        // 460 and 600 or 630 from the origin.
                        SetTekiPara(8, new Vector3(0, -100, 600));
                        SetTekiPara(8, new Vector3(0, -100, 430));
                        SetTekiPara(8, new Vector3(460, -100, 0));
                        SetTekiPara(8, new Vector3(-460, -100, 0));
                        SetTekiPara(8, new Vector3(630, -100, 0));
                        SetTekiPara(8, new Vector3(-630, -100, 0));
                        SetTekiPara(8, new Vector3(0, -100, -430));
                        SetTekiPara(8, new Vector3(0, -100, -600));
                    }
                    if (stage == 8) {
                        // Stage 8 opens with the largest spread of positions: eight enemies of
                        // type 2, seven of type 9 and ten of type 8.
                        SetTekiPara(2, new Vector3(-3735, -29, 1706));
                        SetTekiPara(2, new Vector3(-3735, -29, -6262));
                        SetTekiPara(2, new Vector3(-2085, -29, 3892));
                        SetTekiPara(2, new Vector3(-2085, -29, -4087));
                        SetTekiPara(2, new Vector3(2277, -29, 3892));
                        SetTekiPara(2, new Vector3(2277, -29, -4087));
                        SetTekiPara(2, new Vector3(3837, -29, 6087));
                        SetTekiPara(2, new Vector3(3837, -29, -1893));

                        SetTekiPara(9, new Vector3(0, -29, 3894));
                        SetTekiPara(9, new Vector3(0, -29, -4086));
                        SetTekiPara(9, new Vector3(-2112, -29, -5237));
                        SetTekiPara(9, new Vector3(2277, -29, -5237));
                        SetTekiPara(9, new Vector3(-2084, -29, -1933));
                        SetTekiPara(9, new Vector3(2284, -29, 1701));
                        SetTekiPara(9, new Vector3(2284, -29, 5029));

                        SetTekiPara(8, new Vector3(-2075, -29, 2405));
                        SetTekiPara(8, new Vector3(-2075, -29, 678));
                        SetTekiPara(8, new Vector3(-2075, -29, -1329));
                        SetTekiPara(8, new Vector3(-2075, -29, -4617));
                        SetTekiPara(8, new Vector3(2239, -29, 2528));
                        SetTekiPara(8, new Vector3(2239, -29, 678));
                        SetTekiPara(8, new Vector3(2239, -29, -1329));
                        SetTekiPara(8, new Vector3(2239, -29, -4617));
                        SetTekiPara(8, new Vector3(0, -29, 2850));
                        SetTekiPara(8, new Vector3(0, -29, -3309));
                    }
    
                    // This line is reached for any stage value, including one that matches none of
                    // the blocks above. In that case no opening layout is placed, but the method
                    // still moves on to the reinforcement phase.
                    encount_count = 1;

                }
                else if (encount_count == 1) {
                    // Stages 1 and 2 get no reinforcements, so only their opening layout is ever
                    // placed. A stage value above 8 also falls through every branch here and
                    // spawns nothing.
                    if (stage == 1 || stage == 2) {

                    }
                    else if (stage == 3) {

                        // Stage 3 spawns only while both caps hold: ground plus air below 20, and
                        // air below 6. For example, 14 ground and 5 air gives 19 and 5, so one
                        // spawn is attempted. With 6 air, nothing spawns regardless of the ground
                        // count.
                        if (teki_ground_totalcount + teki_hikou_totalcount < 20 && teki_hikou_totalcount < 6) {
                            // gate_posにランダムな中継位置判定
                            int dnum = random.Next(4);   // 0 - 3
                            // 中継位置に敵を出現
                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                // The enemy type follows the gate's height. A gate below Y = 0
                                // gets type 5, and any other gate gets type 1. The gate positions
                                // are taken from gate_pos as they stand.
                                if (gate_pos[dnum].Y < 0) {
                                    SetTekiPara(5, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(1, gate_pos[dnum]);
                                }
                                
                            }

                        }

                    }
                    else if (stage == 4) {
                        // Stage 4 checks only the air count, allowing up to 8. random.Next(4)
                        // returns 0 to 3, so gate_pos must hold at least four entries. A chosen
                        // entry equal to (0, 0, 0) is skipped, which means the call spawns nothing
                        // even though the cap would allow it.
                        if (teki_hikou_totalcount < 8) {
                            // gate_posにランダムな中継位置判定
                            int dnum = random.Next(4);   // 0 - 3
                            // 中継位置に敵を出現
                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                // random.Next(2) returns 0 or 1, so types 1 and 3 each have an
                                // equal chance.
                                int randnum = random.Next(2);
                                if (randnum == 0) {
                                    SetTekiPara(1, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(3, gate_pos[dnum]);
                                }
                            }
                            
                        }
                    }
                    else if (stage == 5) {
                        // Stage 5 allows up to 5 air enemies. Each call makes one gate draw and,
                        // if that gate is not the origin, one spawn.
                        if (teki_hikou_totalcount < 5) {
                            int dnum = random.Next(4);   // 0 - 3

                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                // random.Next(3) gives 0, 1 or 2, so types 4, 7 and 3 each come up
                                // about a third of the time.
                                int randnum = random.Next(3);
                                if (randnum == 0) {
                                    SetTekiPara(4, gate_pos[dnum]);
                                } else if (randnum == 1) {
                                    SetTekiPara(7, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(3, gate_pos[dnum]);
                                }

                            }
                        }
                    }
                    else if (stage == 6) {
                        // Stage 6 uses the same two caps as stage 3, but with the combined limit
                        // raised to 25 and the air limit kept at 6. Types 4 and 7 are chosen with
                        // equal chance.
                        if (teki_ground_totalcount + teki_hikou_totalcount < 25 && teki_hikou_totalcount < 6) {
                            // gate_posにランダムな中継位置判定
                            int dnum = random.Next(4);   // 0 - 3
                            // 中継位置に敵を出現
                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                int randnum = random.Next(2);
                                if (randnum == 0) {
                                    SetTekiPara(4, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(7, gate_pos[dnum]);
                                }

                            }

                        }
                    }
                    else if (stage == 7) {
                        // Stage 7 checks only the air count, with a limit of 6, and uses the same
                        // 4-or-7 choice as stage 6.
                        if (teki_hikou_totalcount < 6) {
                            int dnum = random.Next(4);   // 0 - 3

                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                int randnum = random.Next(2);
                                if (randnum == 0) {
                                    SetTekiPara(4, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(7, gate_pos[dnum]);
                                }

                            }
                        }
                    }
                    else if (stage == 8) {
                        // Stage 8 allows up to 10 air enemies, the highest air limit here, again
                        // with an even 4-or-7 choice. Because this runs on every unpaused call
                        // until the count reaches the cap, the field fills toward the limit
                        // quickly if the counter is updated as enemies appear.
                        if (teki_hikou_totalcount < 10) {
                            int dnum = random.Next(4);   // 0 - 3

                            if (gate_pos[dnum] != new Vector3(0, 0, 0)) {
                                int randnum = random.Next(2);
                                if (randnum == 0) {
                                    SetTekiPara(4, gate_pos[dnum]);
                                } else {
                                    SetTekiPara(7, gate_pos[dnum]);
                                }

                            }
                        }
                    }
                }
            }
            
        }

#endregion
    }
}

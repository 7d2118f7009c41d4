/*
 * Battle setup, teardown, command entry and turn order. The action queue is app.btl_act_que_tbl:
 * character indices with players first (0 to btl_ply_max - 1) and enemies after, and slot 0 holds
 * the next actor. Each index has a counter in app.btl_act_que_time_cnt. que_tbl_move_chk lowers
 * the counters by each character's speed, act_que_time_cnt_zero_chk spots a counter at 0, and
 * que_tbl_reset re-sorts the queue so the lowest counter leads. que_tbl_move_draw turns the same
 * counters into positions on a 588-pixel turn gauge and draws target arrows. btl_chr_img_init
 * clears the images, objects and effects that the image and skill setup methods fill.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public partial class gameSystem {

    /// <summary>
    /// Eight 2D object slots. btl_chr_img_init resets the scale of slot 1 without a null check, so
    /// that slot must already hold an object when it runs.
    /// </summary>
    private GameObject[] gobj2d_tbl = new GameObject[8];
    // turn-gauge icon pattern of each monster model (img number)
    private int[] mon_icon_tbl = { 285, 285, 285 };
    /// <summary>
    /// Column 0x2 holds the effect number that target selection tests (45, 79, 33, 34).
    /// </summary>
    // per item: type mask (16 field use, 128 usable, 16|32|128 sold in a shop), kind, effect
    // number, job mask
    private int[][] item_dat_tbl = {
        new int[] { 0, 0, 0, 0 },
        new int[] { 144, 0, 1, 0 },
        new int[] { 144, 0, 27, 0 },
        new int[] { 144, 0, 2, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 1, 0, 0, 1 },	// 100: weapon (bit 1), job mask 1
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 },
        new int[] { 0, 0, 0, 0 }
    };

    /// <summary>
    /// Assigns each battler a placement row in btl_chr_pos. Players get row 0 or 1 from a
    /// per-character value. Enemies get row 0, 1 or 2 from their area number.
    /// </summary>
    private void btl_chr_pos_set(GameLib app)
	{
		int i;
		
		// scr_hensu[269 + slot] maps a party slot to a character id, and scr_hensu[538 + id] is
		// that character's row flag: zero means row 0, anything else means row 1.
		for(i = 0;i < app.btl_ply_max;++i){
			if(app.scr_hensu[538 + app.scr_hensu[269 + i]] == 0){
				app.btl_chr_pos[i] = (byte)0;
			}
			else{
				app.btl_chr_pos[i] = (byte)1;
			}
		}
		// Enemy i sits at battler index i + btl_ply_max, but its pattern check reads
		// btl_chr_ptn[i]. Enemies with a negative pattern keep whatever row they had before.
		for(i = 0;i < app.btl_emy_max;++i){
			if(app.btl_chr_ptn[i] >= 0){
				// Areas 0-7 map to row 0, areas 8-10 to row 1, and areas 11 and up to row 2. For
				// example, area 9 gives row 1.
				if(app.btl_chr_area[i + app.btl_ply_max] <= 7){
					app.btl_chr_pos[i + app.btl_ply_max] = (byte)0;
				}
				else if(app.btl_chr_area[i + app.btl_ply_max] <= 10){
					app.btl_chr_pos[i + app.btl_ply_max] = (byte)1;
				}
				else{
					app.btl_chr_pos[i + app.btl_ply_max] = (byte)2;
				}
			}
		}
	}

	/// <summary>
	/// Releases battle images, object records, textures and effect objects, and empties the monster
	/// image slot table so btl_chr_img_set starts allocating from slot 23 again. Every effect
	/// reference it destroys is also set to null, so later null checks treat the slot as free.
	/// </summary>
	private void btl_chr_img_init(GameLib app)
	{
		int i;
		
		// When tougijyou_next_flg is nonzero, these five images are kept for the next battle. Only
		// the per-battle monster slots below are cleared.
		if(app.tougijyou_next_flg == 0){
			image_delete(app, KEY_DIR_3);
			image_delete(app, KEY_DIR_4);
			image_delete(app, KEY_DIR_18);
			image_delete(app, 7);
			image_delete(app, 37);
		}
		// Image slots 23-26 are the ones btl_chr_img_set hands out. They are deleted here and
		// their table entries set to -1 so the two stay in step.
		for(i = 0;i < 4;++i){
			image_delete(app, 23 + i);
		}
		for(i = 0;i < 4;++i){
			app.mst_img_tbl[i] = -1;
		}
		// Record i (0-5) is removed only at or above the count in sys_save[43], so lower-numbered
		// records survive. Records 15+i, 21+6i to 23+6i and textures 100+i, 114+i, 119+i and 124+i
		// are removed for i below 5.
		for(i = 0;i < 6;++i){
			if(i >= app.sys_save[43]){
				deleteGameObjectRec(i);
			}
			if(i < 5){
				deleteGameObjectRec(15 + i);
				deleteGameObjectRec(21 + (i * 6));
				deleteGameObjectRec(22 + (i * 6));
				deleteGameObjectRec(23 + (i * 6));
				
				// Shadow records 53-57 and 67-69 are deleted only when shadows are off. With
				// shadows on they stay in place.
				if(app.shadow_use_flg == false){
					deleteGameObjectRec(53 + i);
				}
				deleteTexRec(100 + i);
				deleteTexRec(114 + i);
				deleteTexRec(119 + i);
				deleteTexRec(124 + i);
			}
		}
		deleteGameObjectRec(8);

		if(app.shadow_use_flg == false){
			deleteGameObjectRec(67);
			deleteGameObjectRec(68);
			deleteGameObjectRec(69);
		}

		// Records 9-12 and textures 108-111 are cleared only while btl_short_cut_num is below 16.
		if(app.btl_short_cut_num < 16){
			for(i = 0;i < 4;++i){
				deleteGameObjectRec(9 + i);
				
				// With shadows on, records 61-64 are still removed unless scr_hensu[317] equals
				// 999.
				if(app.shadow_use_flg == false){
					deleteGameObjectRec(61 + i);
				}
				else if(app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999 && app.scr_hensu[317] != 999){
					deleteGameObjectRec(61 + i);
				}
				deleteTexRec(108 + i);
			}
		}
		deleteGameObjectRec(43);
		
		// Drops all 24 pending object animation requests so none can fire on a deleted object.
		for(i = 0;i < 24;++i){
			app.btl_obj_ani_req[i] = null;
		}

		// The tag effect, main effect, status effect and limit effect arrays are walked over 8
		// entries each, and the enemy effect array over 4. Each live object is destroyed and its
		// slot nulled.
		for(i = 0;i < 8;++i){
			if(app.btl_efe_obj_id_tag[i] != null){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_tag[i]);
				app.btl_efe_obj_id_tag[i] = null;
			}
		}

		for(i = 0;i < 8;++i){
			if(app.btl_efe_obj_id[i] != null){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id[i]);
				app.btl_efe_obj_id[i] = null;
			}
			if(app.btl_efe_obj_id_ijou[i] != null){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_ijou[i]);
				app.btl_efe_obj_id_ijou[i] = null;
			}
			if(app.limit_efe_obj_id[i] != null){
				UnityEngine.Object.Destroy(app.limit_efe_obj_id[i]);
				app.limit_efe_obj_id[i] = null;
			}
		}
		for(i = 0;i < 4;++i){
			if(app.btl_efe_obj_id_emy[i] != null){
				UnityEngine.Object.Destroy(app.btl_efe_obj_id_emy[i]);
				app.btl_efe_obj_id_emy[i] = null;
			}
		}
		
		keep_read_tex_name_reset();
		GameObject obj = gobj2d_tbl[1];
		obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Returns the image slot for monster image img_no, reusing a slot that already holds it or
	/// claiming a free one. A negative img_no returns KEY_DIR_3. If all four slots are taken by
	/// other images, the result is -1.
	/// </summary>
	private short btl_chr_img_set(GameLib app, int img_no, int pal_flg, int idx)
	{
		int no;
		int i;
		int loop2;
		short img_sts = -1;
		
		if(img_no < 0){
			img_sts = KEY_DIR_3;
		}
		else{
			no = 0;
			// With pal_flg 0 the table is searched for img_no. With any other pal_flg, i is set to
			// 4, which skips reuse and always claims a fresh slot.
			if(pal_flg == 0){
				for(i = 0;i < 4;++i){
					if(app.mst_img_tbl[i] == img_no){
						break;
					}
				}
			}
			else{
				i = 4;
			}
			loop2 = 4;
			// Reuse example: with mst_img_tbl = {12, -1, -1, -1} and img_no 12, the search stops
			// at i = 0 and the call returns 23.
			if(i < loop2){
				no = i;
				img_sts = (short)(23 + no + (pal_flg * 4));
			}
			else{
				// Takes the lowest free (-1) slot. In the example above, img_no 40 claims slot 1
				// and returns 24.
				for(i = 0;i < 4;++i){
					if(app.mst_img_tbl[i] < 0){
						break;
					}
				}
				if(i < 4){
					no = i;
					app.mst_img_tbl[no] = (short)(img_no);
					// Each claimed slot zeroes its four all_ptn entries starting at (728 + slot) *
					// 4. For slot 1 that is all_ptn[2916] to all_ptn[2919].
					app.all_ptn[(728 + no) * 4] = (short)(0);
					app.all_ptn[(728 + no) * 4 + 1] = (short)(0);
					app.all_ptn[(728 + no) * 4 + 2] = (short)(0);
					app.all_ptn[(728 + no) * 4 + 3] = (short)(0);
					img_sts = (short)(23 + no);
				}
			}
		}
		return img_sts;
	}

	/// <summary>
	/// Sets up a normal attack for the actor in queue slot 0. It chooses the animation speed, marks
	/// command 1, moves the battle phase to 4, sets bit 2 in the actor's flags and calls ply_charge
	/// for that actor.
	/// </summary>
	private void btl_attack_dat_set(GameLib app)
	{
		int item_no;
		int item_num;
		int i;
		item_no = item_num = -1;
		// i is the actor's character id, found through its party slot. scr_hensu[514 + id] is
		// compared against 100 and used as a row of item_dat_tbl, so values of 100 and up must be
		// valid row numbers.
		i = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
		if(app.scr_hensu[514 + app.scr_hensu[269 + app.btl_act_que_tbl[0]]] >= 100){
			item_no = item_dat_tbl[app.scr_hensu[514 + i]][1];
		}
		app.skillIdxSta = 0;

		app.startbtlaniTime = app.btlaniTime = KEY_DIR_1;
		// The slow timing (wait 5) applies only when auto battle is off, no auto change is being
		// checked and sys_save[KEY_DIR_8] is 1. Any other case uses animation time 3, no wait and
		// the auto attack flag.
		if(!app.btl_auto_flg_chg_chk_flg && app.sys_save[KEY_DIR_8] == 1 && !app.btl_auto_flg){
			app.atk_btl_wait = 5;
		}
		else{
			app.btlaniTime = 3;
			app.atk_btl_wait = 0;
			app.atk_auto_flg = true;
		}
		
		app.selBtl = 0;
		app.btl_com_dat = 1;
		app.btl_effect = KEY_DIR_SC_DN;
		app.btl_pha = 4;
		// Bit 2 in the actor's flags marks that it has chosen an attack. Bit 4, set by
		// btl_skill_use_dat_set, marks a skill instead.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (2);
		ply_charge(app, (int)(app.btl_act_que_tbl[0]), 2);
	}

	/// <summary>
	/// Records a skill command for the actor in queue slot 0. s_idx is a position in
	/// have_item_list, and the value stored there is taken as the skill number. tag is stored as
	/// the skill's target.
	/// </summary>
	private void btl_skill_use_dat_set(GameLib app, int s_idx, int tag)
	{
		app.btl_com_dat = 2;
		// The skill number goes into k_skl_idx, skillIdxSta and btl_chr_skill[actor]. The
		// skill_data_tbl lookup further down reads skillIdxSta.
		app.k_skl_idx = app.have_item_list[s_idx];
		app.skillIdxSta = app.have_item_list[s_idx];
		
		// Bit 4 in the actor's flags marks a chosen skill. que_tbl_move_draw tests this bit to
		// decide whether to show the selected enemy marker.
		app.btl_chr_flg[app.btl_act_que_tbl[0]] |= (4);
		app.btl_chr_skill[app.btl_act_que_tbl[0]] = (short)(app.k_skl_idx);
		app.btl_moji_flg |= (2048);
		app.btlaniTime = KEY_DIR_SC_UP;
		app.moji_time = 11;
		app.btl_chr_skill_tag[app.btl_act_que_tbl[0]] = (sbyte)(tag);
		app.btl_effect = KEY_DIR_10;
		app.btl_pha = 4;
		
		// i is the character id, not the queue slot. It picks both the effect object name and the
		// btl_efe_obj_id entry, so ids must stay below 8.
		int i = app.scr_hensu[269 + app.btl_act_que_tbl[0]];
		
		// Skills whose column 4 in skill_data_tbl equals 10 get no wait particle. Instead
		// non_pos_reset_flg is raised.
		if (skill_data_tbl[app.skillIdxSta][4] - 10 != 0)
		{
			String wk;	
			wk			= String.Format("efe_wait{0}", i);
			
			// efe_pos_set fills app.efe_pos for the actor. Those values are divided by 100 to
			// become the particle's world position.
			efe_pos_set(app, app.btl_act_que_tbl[0], 1);
			efe_particle_set(
							   5, 							//オブジェクトのパーティクルの番号
							   app.efe_pos[0] / 100f,  		//X座標
							   app.efe_pos[1] / 100f,  		//Y座標
							   app.efe_pos[2] / 100f,  		//Z座標
							   0,  							//角度
							   1,							//x方向の拡大率
							   1,							//y方向の拡大率
							   0,							//x方向の速度変動
							   new Vector3(0,0,0),			//ローカルxyz方向のGravity
							   new Vector3(0,0,0),				//ローカルxyz方向のRandom
							   wk							//オブジェクトの名前
							   );
			
			// The particle is looked up by the name it was created with, so the object stored is
			// the one named efe_wait plus the id. btl_chr_img_init later destroys it.
			app.btl_efe_obj_id[i] = GameObject.Find(wk);
		}
		else
		{
			app.non_pos_reset_flg = true;
		}
	}

	/// <summary>
	/// Appends the held items whose number is below no_max and whose effect column lies in efe_min
	/// to efe_max inclusive. It does not reset have_item_list_max, so a caller wanting a fresh list
	/// must zero the count first.
	/// </summary>
	private void btl_item_list_set(GameLib app, int no_max, int efe_min, int efe_max)
	{
		// scr_hensu[1302] is the held item count, and the items follow from scr_hensu[1303].
		// Duplicates are appended once per occurrence.
		for(int i = 0;i < app.scr_hensu[1302];++i){
			// The no_max test runs first, so rows at or above no_max are never read. Example: held
			// items {1, 2, 3} with range 1 to 2 keep item 1 (effect 1) and item 3 (effect 2), and
			// drop item 2 (effect 27).
			if(app.scr_hensu[1303 + i] < no_max
			   && item_dat_tbl[app.scr_hensu[1303 + i]][2] >= efe_min
			   && item_dat_tbl[app.scr_hensu[1303 + i]][2] <= efe_max){
				app.have_item_list[app.have_item_list_max++] = app.scr_hensu[1303 + i];
			}
		}
	}

	/// <summary>
	/// Draws the mission banner (when btl_mission_flg is 2 or more), the turn gauge with one icon
	/// per living battler, and the target arrow during action phases. Every position on the gauge
	/// is counter * 588 / (btl_act_stn_time * KEY_DIR_ANA_ALL), capped at 588.
	/// </summary>
	private void que_tbl_move_draw(GameLib app)
	{
		int ix;
		int iy;
		int pal;
		int i;
		int x;
		int j;
		int k;
		int tag;
		int turn_through_chr_tmp = 0;
		int move_off;
		int efe_move_wait = app.btl_start_mov_wait * 7;
		Color col_tmp;
		// Gauge and face pattern per character id, reached through scr_hensu[269 + party slot].
		// Ids must be 0 to 4 to stay inside its five entries.
		int[] hpmp_ptn_tbl =	{549, 550, 551, 552, 285};


		ix = 0;
		iy = 0-screen_ofy;
		pal = 651;

		// req_col2 is saved and put back around setColor(0), so its value survives the call.
		col_tmp = req_col2;
		setColor(0);
		req_col2 = col_tmp;

		efe_move_wait = 0;
		if(app.btl_mission_flg >= 2){
			// The banner, and the gauge below it, are shifted by KEY_DIR_SC_UP per step that
			// btl_mission_win_time lacks from 4. At win time 1 the shift is 3 * KEY_DIR_SC_UP, and
			// at 4 it is 0.
			efe_move_wait = KEY_DIR_SC_UP * (4 - app.btl_mission_win_time);
			move_off = KEY_DIR_2;
			pal = 2;
			__setColor(app, 0xffffff);
			// The highlight only applies in phase 2 with a player at the queue head. It uses
			// palette 3, bit 14 of the draw flags and yellow text, and needs both
			// sys_save[KEY_DIR_17] and taihou_enable_flg.
			if(app.btl_pha == 2 && app.btl_act_que_tbl[0] < app.btl_ply_max){
				if(app.sys_save[KEY_DIR_17] != 0 && app.taihou_enable_flg == 1){
					pal = 3;
					move_off |= (1 << 14);
					__setColor(app, 0xffff00);
				}
				// The key request over the banner area is made only while btl_mission_win_time is
				// 0.
				if(app.btl_mission_win_time == 0){
					sys_key_req(24, 0, iy, 640, KEY_DIR_SHARP, 1, 2);
				}
			}
			window_draw(app, 0, iy - KEY_DIR_SHARP + efe_move_wait, 640, KEY_DIR_SHARP, move_off, pal, 100);
			
			setFont(0, 24);
			// Text is looked up by mission type (row) and sub index (column). Sub index -1 falls
			// back to column 0.
			i = app.btl_mission_type;
			j = 0;
			if(app.btl_mission_sub_idx != -1){
				j = app.btl_mission_sub_idx;
			}
			String wk;
				// gameSystem.japan picks the Japanese or English string table, and each branch
				// below makes the same choice.
				if(gameSystem.japan == true){
					wk = btl_mission_str[i][j];
				}
				else{
					wk = e_btl_mission_str[i][j];
				}
			// Types 1-3 format the first condition value into the text. Type 4 with sub type 3
			// instead formats in the name of the skill whose number is that condition value.
			if(app.btl_mission_type >= 1 && app.btl_mission_type <= 3){
				if(gameSystem.japan == true){
					wk = string.Format(btl_mission_str[i][j], app.btl_mission_jyoken_tbl[0]);
				}
				else{
					wk = string.Format(e_btl_mission_str[i][j], app.btl_mission_jyoken_tbl[0]);
				}
			}
			else if(app.btl_mission_type == 4 && app.btl_mission_sub_type == 3)
			{
				if(gameSystem.japan == true){
					
					wk = string.Format(btl_mission_str[i][j], skill_name_tbl[app.btl_mission_jyoken_tbl[0]]);
				}
				else{
					
					wk = string.Format(e_btl_mission_str[i][j], e_skill_name_tbl[app.btl_mission_jyoken_tbl[0]]);
				}
			}
			drawString_sub(app, wk, ix + 10, iy - KEY_DIR_SHARP + KEY_DIR_4 - 6 + efe_move_wait, 8);
			// A completed mission shows the achieved text in yellow in place of any progress
			// display.
			if(app.btl_mission_success_flg != 0){
				__setColor(app, 0xffff00);
				if(japan){
					drawString_sub(app, "達成！", ix + 320 + KEY_DIR_26, iy - KEY_DIR_SHARP + KEY_DIR_4 - 6 + efe_move_wait, 8);
				}
				else{
					drawString_sub(app, "Achieved!", ix + 320 + KEY_DIR_26, iy - KEY_DIR_SHARP + KEY_DIR_4 - 6 + efe_move_wait, 8);
				}
			}
			else if(app.btl_mission_type == 1){
				// Type 1 shows the running total damage, separator pattern 352, then the target
				// value. The target's offset grows by 14 pixels per unit of k from kazu_keta_get:
				// for example, k = 3 places it 14 * 4 = 56 pixels right of the total.
				draw_kazu_ptn(app, app.btl_mission_total_dmg, 1, ix + 320 + KEY_DIR_26, iy - KEY_DIR_SHARP + 14 + efe_move_wait, 0, 0, 0, 0xffffff);
				draw_ptn(app, 352, ix + 320 + KEY_DIR_26 + 14, iy - KEY_DIR_SHARP + 14 + efe_move_wait);
				k = kazu_keta_get(app, app.btl_mission_jyoken_tbl[0]);
				draw_kazu_ptn(app, app.btl_mission_jyoken_tbl[0], 1, ix + 320 + KEY_DIR_26 + (14 * (2 + k - 1)), iy - KEY_DIR_SHARP + 14 + efe_move_wait, 0, 0, 0, 0xffffff);
			}
			else if(app.btl_mission_sub_type == 6){
				// Sub type 6 shows one face per party slot. k is the bitmask for heal HP (type 6),
				// heal MP (type 7) or defence (type 9); any other type leaves k at 0, so every
				// face is dim.
				k = 0;
				if(app.btl_mission_type == 6){
					k = app.btl_mission_heal_hp_flg;
				}
				else if(app.btl_mission_type == 7){
					k = app.btl_mission_heal_mp_flg;
				}
				else if(app.btl_mission_type == 9){
					k = app.btl_mission_defence_flg;
				}
				for(i = 0;i < app.btl_ply_max;++i){
					j = 60;
					// A face is drawn at brightness 100 when its slot's bit is set in k, otherwise
					// at 60. Slot 2, for example, tests bit value 4.
					if((k & (1 << i)) != 0){
						j = 100;
					}
					
					draw_ptn_sub2(app, hpmp_ptn_tbl[app.scr_hensu[269 + i]], ix + 320 + KEY_DIR_26 + (i * KEY_DIR_26), iy - KEY_DIR_SHARP + 8 - 2 + efe_move_wait, 60, 60, 0, 100, j, 0, 0, 0, 0, 0, 0);
				}
			}
		}
		// From here on, the gauge uses the same vertical shift as the banner so the two move
		// together.
		iy += efe_move_wait;
		draw_ptn_sub(app, 207, ix, iy + KEY_DIR_10, 100, 100, 0);
		// Left cap 207, middle 208 and right cap 209 make the bar. The middle is stretched
		// horizontally by 608 divided by its own width, so it spans 608 pixels whatever the
		// pattern size.
		draw_ptn_sub2f(app, 208, ix + KEY_DIR_2, iy + KEY_DIR_10, ((float)(608)) / ((float)(get_ptn_width(app, 208))), 1.0f, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		draw_ptn_sub(app, 209, ix + 624, iy + KEY_DIR_10, 100, 100, 0);
		fillRectRGB(ix + KEY_DIR_MAX, iy, 4, KEY_DIR_ANA_ALL, -1, 0, 1);
		
		// For display only, queue slot 0 is swapped to turn_through_chr (or to active_copy_chr if
		// that is unset) and restored after the loop, so the real turn order is unchanged.
		if(app.turn_through_chr != -1){
			turn_through_chr_tmp = app.btl_act_que_tbl[0];
			app.btl_act_que_tbl[0] = (short)(app.turn_through_chr);
		}
		else if(app.active_copy_chr != -1){
			turn_through_chr_tmp = app.btl_act_que_tbl[0];
			app.btl_act_que_tbl[0] = (short)(app.active_copy_chr);
		}

		// j is the counter value for a full gauge. It is a divisor below, so btl_act_stn_time and
		// KEY_DIR_ANA_ALL must not be 0. Example: if j were 1000, a counter of 500 maps to 588 *
		// 500 / 1000 = 294 pixels.
		j = app.btl_act_stn_time * KEY_DIR_ANA_ALL;
		// Drawn from the back of the queue forward, so the next actor's icon is drawn last and
		// lands on top. Entries that are out of range or dead are skipped.
		for(i = app.btl_chr_max - 1;i >= 0;--i){
			if (app.btl_act_que_tbl[i] < app.btl_chr_max && (app.btl_chr_hp[app.btl_act_que_tbl[i]] > 0)) {
				x = (588 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]) / j;
				if(x > 588){
					x = 588;
				}
				if(app.btl_act_que_tbl[i] < app.btl_ply_max){
					draw_ptn(app, hpmp_ptn_tbl[app.scr_hensu[269 + app.btl_act_que_tbl[i]]], ix + x, iy);
				}
				else{
					k = 100;
					// Enemies numbered 999 to 1004 with nonzero agility, and enemies whose monster
					// data column KEY_DIR_7 has bit 0x08, get a filled rectangle instead of an
					// icon.
					if(app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] >= 999 && app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] < 1005 && app.btl_chr_agl[app.btl_act_que_tbl[i]] != 0){
						fillRectRGB(ix + x + 6 , iy + 4, KEY_DIR_26, KEY_DIR_30, -16711681, 0, 1);
					}
					else if((app.monster_dat_tbl[app.btl_act_que_tbl[i] - app.btl_ply_max][KEY_DIR_7] & 0x08) != 0){
						fillRectRGB(ix + x + 6 , iy + 4, KEY_DIR_26, KEY_DIR_30, -16711681, 0, 1);
					}
					else{
						// Other enemies use mon_icon_tbl indexed by their image number, so image
						// numbers must be 0 to 2.
						draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[i]]], ix + x, iy, k, k, 0);
					}
				}
			}
		}
		// Restores the real queue head after the display swap, using the value saved at the swap.
		if(app.turn_through_chr != -1 || app.active_copy_chr != -1){
			app.btl_act_que_tbl[0] = (short)(turn_through_chr_tmp);
		}

		// In command phase 2, when an enemy is highlighted (com_set_selUse is an enemy index) and
		// the actor has not chosen a skill, a marker is drawn at that enemy's gauge position.
		if(app.btl_pha == 2 && app.com_set_selUse != -1 && (app.btl_chr_flg[app.btl_act_que_tbl[0]] & 0x0004) == 0){
			x = (588 * app.btl_act_que_time_cnt[app.com_set_selUse + app.btl_ply_max]) / j;
			if(x > 588){
				x = 588;
			}
			k = 100;
			// A nonzero btl_mst_zoku picks pattern 147 + zoku - 1, so zoku 2 gives 148. Zero uses
			// pattern 149, nudged 11 pixels right and 5 down.
			if(app.btl_mst_zoku[app.com_set_selUse] != 0){
				draw_ptn(app, 147 + (app.btl_mst_zoku[app.com_set_selUse] - 1), ix + x, iy);
			}
			else{
				draw_ptn(app, 149, ix + x + 11, iy + 1 + 4);
			}
			// Enemies numbered 999 to 1004 with nonzero agility use the next icon pattern, offset
			// by 6 and 3 pixels.
			if(app.btl_emy_no[app.com_set_selUse] >= 999 && app.btl_emy_no[app.com_set_selUse] < 1005 && app.btl_chr_agl[app.com_set_selUse + app.btl_ply_max] != 0){
				draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.com_set_selUse + app.btl_ply_max]] + 1, ix + x + 6, iy + 3, k, k, 0);
			}
			else{
				draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.com_set_selUse + app.btl_ply_max]], ix + x, iy, k, k, 0);
			}
			
			
		}
		else if(app.btl_pha == 7 || app.btl_pha == 6 || app.btl_pha == 4){
			// The same display swap as above applies for phases 4, 6 and 7, and it is undone at
			// the end of this branch.
			if(app.turn_through_chr != -1){
				turn_through_chr_tmp = app.btl_act_que_tbl[0];
				app.btl_act_que_tbl[0] = (short)(app.turn_through_chr);
			}
			else if(app.active_copy_chr != -1){
				turn_through_chr_tmp = app.btl_act_que_tbl[0];
				app.btl_act_que_tbl[0] = (short)(app.active_copy_chr);
			}
			if(app.Attack_Target != -1){
				// Only the first btl_chr_max - btl_chr_death queue slots are walked, relying on
				// que_tbl_reset placing the living characters at the front.
				for(i = app.btl_chr_max - app.btl_chr_death -1;i >= 0;--i){
					// Linear search of the 4000-entry target table. tag staying below 4000 means
					// this queue entry is a target.
					for(tag = 0;tag < 4000;++tag){
						if(app.btl_act_que_tbl[i] == app.btl_tag_set_tbl[tag]){
							break;
						}
					}
					if(tag < 4000){
						x = (588 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]]) / j;
						
						if(x > 588){
							x = 588;
						}
						// Targeted players are skipped, so only targeted enemy icons are redrawn
						// above the arrow area.
						if(app.btl_act_que_tbl[i] < app.btl_ply_max){
							continue;
						}
						k = 100;

						if(app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] >= 999 && app.btl_emy_no[app.btl_act_que_tbl[i] - app.btl_ply_max] < 1005 && app.btl_chr_agl[app.btl_act_que_tbl[i]] != 0){
							fillRectRGB(ix + x + 6 , iy + 4, KEY_DIR_26, KEY_DIR_30, -16711681, 0, 1);
						}
						else if((app.monster_dat_tbl[app.btl_act_que_tbl[i] - app.btl_ply_max][KEY_DIR_7] & 0x08) != 0){
							fillRectRGB(ix + x + 6 , iy + 4, KEY_DIR_26, KEY_DIR_30, -16711681, 0, 1);
						}
						else{
							draw_ptn_sub(app, mon_icon_tbl[app.btl_chr_img_no[app.btl_act_que_tbl[i]]], ix + x, iy, k, k, 0);
						}
					}
				}
				// Nothing is drawn unless target slot 0 is set. Command 1 (normal attack) has a
				// single target, and other commands may have several.
				if(app.btl_tag_set_tbl[0] != -1){
					x = 0;
					int range=0;
		
					if(app.btl_com_dat == 1){
						// The attack arrow is drawn only while the target is alive. k is the
						// actor's gauge position, and x - k is how far ahead the target stands.
						if(app.btl_chr_hp[app.btl_tag_set_tbl[0]] > 0){
							x = (588 * app.btl_act_que_time_cnt[app.btl_tag_set_tbl[0]]) / j;
							if(x > 588){
								x = 588;
							}
							k = (588 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]]) / j;
							if(k > 588){
								k = 588;
							}
									
							//必ず、対象のキャラの移動距離が、現在たまっている距離より大きいことが条件
							if(x - k >= KEY_DIR_ANA_ALL3){
								// The tail (273) sits 14 pixels in from the left, the body (274)
								// is stretched to x - k - KEY_DIR_12 pixels, and the head (153)
								// lands at 14 + x - k. For example, with x = 400 and k = 100 the
								// head is 314 pixels in.
								draw_ptn(app, 273, ix + 14, iy + KEY_DIR_MENU + 2);
								draw_ptn_sub2f(app, 274, ix + 14+ KEY_DIR_12, iy + KEY_DIR_MENU + 2, ((float)(x-k - KEY_DIR_12)) / ((float)(get_ptn_width(app, 274))), 1.0f, 0, 100, 100,0, 0, 0, 0, 0, 0);
								draw_ptn(app, 153, ix + 14+ KEY_DIR_12 + x - k- KEY_DIR_12, iy + KEY_DIR_MENU + 2);
								
							}
							else{
								// When the gap is under KEY_DIR_ANA_ALL3, the tail and head are
								// drawn next to each other as a short stub.
								draw_ptn(app, 273, ix + 14, iy + KEY_DIR_MENU + 2);
								draw_ptn(app, 153, ix + 14+ KEY_DIR_12, iy + KEY_DIR_MENU + 2);
							}
						}
					}
					else{
						// hoge holds one gauge position per character index for each target, and
						// -1 means the index is not targeted. Character indices must stay below
						// 12.
						int[] hoge = new int[12];
						for(i = 0;i < KEY_DIR_SC_UP;++i){
							hoge[i] = -1;
						}
						for(i = 0;i < 4000;++i){
							if(app.btl_tag_set_tbl[i] != -1){
								// Only the first occurrence of a target in the table is measured,
								// so repeated entries do not change its value.
								if(hoge[app.btl_tag_set_tbl[i]] == -1){
									x = (588 * app.btl_act_que_time_cnt[app.btl_tag_set_tbl[i]]) / j;
									if(x > 588){
										x = 588;
									}
									hoge[app.btl_tag_set_tbl[i]] = x;
								}
							}
						}



						// Picks the farthest target. The strict > keeps the lowest index on a tie,
						// and range ends up as that target's character index.
						x = -1;
						range = -1;
						for(i = 0;i < 12;++i){
							if(hoge[i] != -1){
								if(hoge[i] > x){
									x = hoge[i];
									range = i;
								}
							}
						}
						k = (588 * app.btl_act_que_time_cnt[app.btl_act_que_tbl[0]]) / j;
						if(k > 588){
							k = 588;
						}
						
						//必ず、対象のキャラの移動距離が、現在たまっている距離より大きいことが条件
						if(x - k >= KEY_DIR_ANA_ALL3){
						
							// The long arrow reaches the farthest target. Every other target then
							// gets its own head at its distance, or at the stub position when it
							// is closer than KEY_DIR_ANA_ALL3.
							draw_ptn(app, 273, ix + 14, iy + KEY_DIR_MENU + 2);
							draw_ptn_sub2f(app, 274, ix + 14+ KEY_DIR_12, iy + KEY_DIR_MENU + 2, ((float)(x-k - KEY_DIR_12)) / ((float)(get_ptn_width(app, 274))), 1.0f, 0, 100, 100,0, 0, 0, 0, 0, 0);
						
							for(i = 0;i < 12;++i){
								if(hoge[i] != -1 && i != range){
									if(hoge[i] - k >= KEY_DIR_ANA_ALL3){
										draw_ptn(app, 153, ix + 14+ KEY_DIR_12 + hoge[i] - k- KEY_DIR_12, iy + KEY_DIR_MENU + 2);
									}
									else{
										draw_ptn(app, 153, ix + 14+ KEY_DIR_12, iy + KEY_DIR_MENU + 2);
									}
								}
							}
							
							draw_ptn(app, 153, ix + 14+ KEY_DIR_12 + x- k- KEY_DIR_12, iy + KEY_DIR_MENU + 2);
						
							
						}else if(app.btl_act_que_tbl[0] !=  range){
							// A stub is drawn when the farthest target is too close, except when
							// that farthest target is the actor itself.
							draw_ptn(app, 273, ix + 14, iy + KEY_DIR_MENU + 2);
							draw_ptn(app, 153, ix + 14+ KEY_DIR_12, iy + KEY_DIR_MENU + 2);
						}
						
					}

				}
			}
			if(app.turn_through_chr != -1 || app.active_copy_chr != -1){
				app.btl_act_que_tbl[0] = (short)(turn_through_chr_tmp);
			}

		}
	}



	/// <summary>
	/// Advances the turn counters until someone can act. In auto battle it keeps stepping until
	/// that happens, and otherwise it takes one step per call. Skipped entirely while
	/// btl_mission_flg is 1.
	/// </summary>
	private void que_tbl_move_chk(GameLib app)
	{
		int i;
		int j;
		int wk;
		int time;
		bool que_reset_flg = false;
		
		if(app.btl_mission_flg == 1){
			return;
		}

		// Runs only while no actor is pending and kakure_end_flg is clear. Once act_chr_flg is
		// set, later calls do nothing until it is cleared elsewhere.
		if(!app.act_chr_flg && !app.kakure_end_flg){
			time = 0;
			while(true)
			{
				// If a counter is already at 0, that character acts and no speed is subtracted
				// this pass.
				que_reset_flg = act_que_time_cnt_zero_chk(app);
				if(!que_reset_flg)
				{
					for(i = 0;i < app.btl_chr_max;++i){
						// Living characters without flag bit 0x01000000 advance, and the rest keep
						// their counter.
						if(app.btl_chr_hp[i] > 0 && (app.btl_chr_flg[i] & 0x01000000) == 0){
							// Speed is base plus second agility, plus base times the two
							// percentage bonuses over 100, plus the hinshi_param_get term.
							// Example: agility 40 with +25% total and no extra term gives 40 + 10
							// = 50.
							wk = app.btl_chr_agl[i] + app.btl_chr_agl2[i] + (app.btl_chr_agl[i] * (app.btl_chr_add_agl[i] + app.btl_chr_add_agl2[i]) / 100)
							     + hinshi_param_get(app, i, app.btl_chr_agl[i]);
							// Flag 0x20000000 adds 60% (50 becomes 80). Otherwise flag 0x08000000
							// doubles the speed. Only one of these two applies.
							if((app.btl_chr_flg[i] & 0x20000000) != 0){
								wk += (wk * 6) / 10;
							}
							else if((app.btl_chr_flg[i] & 0x08000000) != 0){
								// The doubling from flag 0x08000000 is skipped when 0x20000000 is
								// set, because of the else.
								wk += wk;
							}
							// With leader effect 8, enemies gain KEY_DIR_1 percent of their speed.
							if(app.leader_kouka == 8 && i >= app.btl_ply_max)
							{
								wk += wk * gameSystem.KEY_DIR_1 / 100;
							}
							// Bit 31 of the second flag word doubles the speed again, on top of
							// the boosts above. The 80 from the earlier example becomes 160.
							if((app.btl_chr_flg2[i] & 0x80000000) != 0){
								wk += wk;
							}
							// The passive boost applies when HP percent is below KEY_DIR_16. For
							// example, at 30% j becomes 30 / 10 + 1 = 4, so a passive value of 20
							// adds 20 / 4 = 5%.
							if(job_passive_chk(app, i, KEY_DIR_3) != 0){
								j = app.btl_chr_hp_write[i] * 100 / app.btl_chr_hp_max[i];
								if(j < gameSystem.KEY_DIR_16){
									j = j / 10 + 1;
									j = job_passive_num(app, i, KEY_DIR_3) / j;
									wk = (wk * (100 + j)) / 100;
								}
							}
							// Counters floor at 0, so overshooting speed still ends on exactly 0
							// for the zero check.
							app.btl_act_que_time_cnt[i] -= wk;
							if(app.btl_act_que_time_cnt[i] <= 0){
								app.btl_act_que_time_cnt[i] = 0;
							}
						}
					}
					// Picks up any counter that reached 0 during this pass, raising act_chr_flg.
					act_que_time_cnt_zero_chk(app);
				}
				que_tbl_reset(app);
				// Outside auto battle the loop always ends after one pass. In auto battle it ends
				// once someone can act.
				if(app.act_chr_flg || que_reset_flg || app.btl_auto_flg == false){
					break;
				}
				++time;
				// After 201 auto passes without anyone reaching 0 (for example, all speeds 0), an
				// actor is forced by setting act_chr_flg.
				if(time > 200){
					app.act_chr_flg = true;
					break;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Finds the first living character, by index, whose counter is at or below 0. It clamps that
	/// counter to 0, re-sorts the queue, raises act_chr_flg and returns true. It returns false if
	/// there is none.
	/// </summary>
	private bool act_que_time_cnt_zero_chk(GameLib app)
	{
		int i;
		bool que_reset_flg = false;

		for(i = 0;i < app.btl_chr_max;++i){
			if(app.btl_chr_hp[i] > 0){
				if(app.btl_act_que_time_cnt[i] <= 0){
					app.btl_act_que_time_cnt[i] = 0;
					que_tbl_reset(app);
					app.act_chr_flg = true;
					que_reset_flg = true;
					break;
				}
			}
		}
		return que_reset_flg;
	}
	
	/// <summary>
	/// Rebuilds btl_act_que_tbl as an insertion sort of living characters by ascending counter.
	/// Dead characters are left out, and slots past the living count keep their old contents.
	/// </summary>
	private void que_tbl_reset(GameLib app)
	{
		// During a tutorial wait the queue is frozen, so the scripted order is kept.
		if(app.scr_btl_wait_idx != -1 && app.btl_tut_flg != 0){
			return;
		}
		
		int i;
		int j;
		int c = 1;
		app.btl_act_que_tbl[0] = -1;
		for(i = 0;i < app.btl_chr_max;++i){
			
			// The first living character seeds slot 0, and each later one is inserted among the c
			// already placed.
			if(app.btl_chr_hp[i] > 0){
				if(app.btl_act_que_tbl[0] == -1){
					app.btl_act_que_tbl[0] = (short)(i);
				}
				else{
					for(j = c - 1;j >= 0;--j){
						// Equal counters stop the shift, so on a tie the lower index stays ahead.
						// Counters {300, 100, 100, 50} sort to queue [3, 1, 2, 0].
						if(app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] == app.btl_act_que_time_cnt[i]){
							break;
						}
						
						if(app.btl_act_que_time_cnt[app.btl_act_que_tbl[j]] > app.btl_act_que_time_cnt[i]){
							app.btl_act_que_tbl[j + 1] = app.btl_act_que_tbl[j];
						}
						else{
							break;
						}
					}
					app.btl_act_que_tbl[j + 1] = (short)(i);
					c++;
				}
			}
		}
	}

	/// <summary>
	/// Rescales or sets the starting counters. Mode 0 works on players, mode 1 on enemies, mode 2
	/// spaces players evenly and scales enemies, and mode 3 does the reverse of mode 2. add_rnd
	/// adds a random delay in modes 0 and 1 only.
	/// </summary>
	private void act_time_ini(GameLib app, int mode, int add_rnd = 0)
	{
		int i;
		// j starts at the larger side size minus 1 and steps down per handled character, so
		// earlier queue entries get the larger cut.
		int j = app.btl_ply_max;
		if(app.btl_ply_max < app.btl_emy_max){
			j = app.btl_emy_max;
		}
		j--;

		if(mode == 0){
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] < app.btl_ply_max){
					// The factor is (588 - KEY_DIR_SC_DN * j) * 100 / 588 in integer percent.
					// Example: if KEY_DIR_SC_DN * j were 147, the factor is 75, and a counter of
					// 1000 becomes 750.
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * (((588 - KEY_DIR_SC_DN * j) * 100) / 588)) / 100;
					--j;
					// Player randomness adds KEY_DIR_6 times srnd(app) % 9 to the counter.
					if(add_rnd != 0){
						app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] += KEY_DIR_6 * (srnd(app) % 9);
					}
				}
			}
		}
		else if(mode == 1){
			// Same rescale for enemies. Here j drops only after the random part, which adds 140
			// times (srnd(app) % KEY_DIR_4 + 1).
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] >= app.btl_ply_max){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * (((588 - KEY_DIR_SC_DN * j) * 100) / 588)) / 100;
					if(add_rnd != 0){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] += (140 * ((srnd(app) % KEY_DIR_4) + 1));
					}
					--j;
				}
			}
		}
		else if(mode == 2){
			// Players are set to evenly spaced values in queue order. The first gets 0, so the
			// zero check makes it act first, and each next one starts KEY_DIR_SC_DN gauge pixels
			// further back.
			j = 0;
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] < app.btl_ply_max){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * j)) / 588;
					++j;
				}
			}
			// Enemies here are scaled with j starting at btl_emy_max - 1, regardless of the player
			// count.
			j = app.btl_emy_max - 1;
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] >= app.btl_ply_max){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * (((588 - KEY_DIR_SC_DN * j) * 100) / 588)) / 100;
					--j;
				}
			}
		}
		else if(mode == 3){
			// Mirror of mode 2: enemies get the evenly spaced values from 0 up, and players are
			// scaled with j starting at btl_ply_max - 1.
			j = 0;
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] >= app.btl_ply_max){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_stn_time * KEY_DIR_ANA_ALL * (KEY_DIR_SC_DN * j)) / 588;
					++j;
				}
			}
			j = app.btl_ply_max - 1;
			for(i = 0;i < app.btl_chr_max;++i){
				if(app.btl_act_que_tbl[i] < app.btl_ply_max){
					app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] = (app.btl_act_que_time_cnt[app.btl_act_que_tbl[i]] * (((588 - KEY_DIR_SC_DN * j) * 100) / 588)) / 100;
					--j;
				}
			}
		}
	}
	// Not the skill_name_tbl/e_skill_name_tbl pair (79.cs, 95 names each): a longer English list,
	// the bound monster_skill_tbl_set checks monster skill numbers against.
	readonly static string[] skill_name_tbl2 = {
			"Ultimate Strike",
			"Dance of Blades",
			"Dance of Beast",
			"Dance of Whip",
			"Dance of Axe",
			"Dance of Spears",
			"Skill Mastery",
			"Taunt (Fire)",
			"Sigh",
			"Silence",
			"Shimmer",
			"Disruption Dance",
			"Sharp Shine",
			"Soul Sacrifice",
			"Support",
			"Great Support",
			"Secrets of Time",
			"Stomping",
			"Kick",
			"Life and Death",
			"Fierce Fight",
			"Carnage",
			"Thunderclap",
			"Holy Sword Dance",
			"The Quake",
			"Stimulation",
			"P-Flame",
			"Santa's Blessing",
			"Missiles",
			"Miracle",
			"Skyrocket",
			"Holy Knuckle",
			"Gun-metal Stance",
			"Machine Gun",
			"Butterfly",
			"Evade!",
			"Magic Skill",
			"Starward",
			"Disruption Dance",
			"Fairy Dance",
			"Elite",
			"Secret Plan",
			"Ward Off",
			"H-Apparatus",
			"Counter",
			"Shine Wave",
			"Deflect Move",
			"Platinum Shield",
			"Wind Edge",
			"Slugfest",
			"Critical",
			"Critical L",
			"Friendship",
			"Thunderclap",
			"Shadowstruck",
			"Paelex",
			"Landsknecht",
			"Gangstab",
			"Revive",
			"F-Formation",
			"Wild Stance",
			"Ultimate Song",
			"Demon Heart",
			"Warrior's Heart",
			"Wiz's Heart",
			"Kiss",
			"Call Out",
			"Cheer",
			"Button Sparkle",
			"Calling All",
			"And Show",
			"Rev Me Up!",
			"HAPPY!",
			"Fake Move",
			"MegaTon Kick",
			"Meteor Dash",
			"Let Loose",
			"Beatown",
			"Scream",
			"Stopper",
			"Check Me Out!",
			"Fastrider",
			"Slash",
			"Power Swing",
			"Cross",
			"Cyclone",
			"Zen Conquest",
			"Fighting Spirit",
			"Potential",
			"Tenshou",
			"Tornado Cut",
			"Slaceip",
			"Flamescrewer",
			"Silent Lance",
			"Holy Spear Dance",
			"Miney Miney",
			"Lunar V-Oice",
			"C-Grater",
			"Salamander Salt",
			"Water, Please",
			"Gish Gish",
			"Onigiri",
			"Kachi Kachi",
			"Fuwafuwa",
			"Pororon",
			"Kutakuta",
			"Nature Heal",
			"Prayer",
			"Lunar Aura",
			"True Prayer",
			"Mugen Spell",
			"Kakuriyo Prayer",
			"Trance",
			"Head Butt",
			"Tree Cutter",
			"Dragon Dance",
			"Berserk Blast",
			"Dragon Breathe",
			"Light Ray",
			"C-Laser",
			"Lila Soul",
			"Sun Flare",
			"Skullstream",
			"Orb Wipe",
			"Dummy Magic",
			"Counterstrike",
			"Junge",
			"Oniga",
			"Critical Cheat",
			"M-Potential",
			"Bea-Heart",
			"Protection",
			"Courage!",
			"Throwdown",
			"Koma Boom",
			"Cross Tour",
			"Krankey Pasta",
			"Dance Beads",
			"Maou Fullbuild",
			"Rage!",
			"Armor Ascend",
			"Honor Call",
			"Fever Dance",
			"Fire Ring",
			"Fire Wave",
			"Touch of Fire",
			"Touch of Ice",
			"Recovery",
			"Rending Guard+",
			"Striking+",
			"Smooth-Sailing A",
			"Smooth-Sailing B",
			"Resisting+",
			"MagicHand+",
			"Copy Charge",
			"Gift Wrapper",
			"Magic Veil",
			"Group Resist+",
			"Sage's Seat",
			"Life Hunter",
			"Bury Your Pain",
			"MagicHand+",
			"Yuki-onna Pantsu",
			"Shiritori Legend",
			"Thunder Ward",
			"Ice Ward",
			"Arc Totality",
			"Beatown",
			"Heavens Plot",
			"Weapon Lock",
			"Weapon Lock",
			"Pause Ward",
			"EXP Drizzle",
			"Eva+",
			"Pry+",
			"Insight+",
			"Wind Break",
			"Heather",
			"Signature Cookies",
			"Healing Fairy Soul",
			"Great Metal RxP",
			"Metarxp",
			"Sodding Sandstick",
			"Shadebind Ofuda",
			"Seal Magic",
			"Brass Boom",
			"Honeyglare",
			"Razing",
			"Healing",
			"Whirl",
			"Weapon of the Ultimate",
			"Mastery Gear",
			"Shield of the Ultimate",
			"Helm of the Ultimate",
			"Armor of the Ultimate",
			"Clothing of the Ultimate",
			"Hat of the Ultimate",
			"Boots of the Ultimate",
			"Book of the Ultimate",
			"Materia of the Ultimate",
			"Magic Wand of Power",
			"Lumius Rose",
			"Lumius Ribbon",
			"Pearly Wristband",
			"Icy Bikini",
			"Lumius Uniform",
			"Round Lunar Ribbon",
			"Round Lunar Rose",
			"Flower of Illusion",
			"Magic Heart",
			"Wings of the Warring Moon",
			"Ribbon of the Healing Moon",
			"Starlight Tights",
			"Aura of a Sunny Day",
			"Fearful Hat",
			"Harp of the Musical Moon",
			"Umbrella of the Old Moon",
			"Lucky Lunar Rabbit",
			"Fragrance of Healing",
			"Lunar Magic Cannon Eviby",
			"Obi of the Healing MOON",
			"Starlit Necklace",
			"Lumius Bikini",
			"Negligee",
			"Lumius T-Pants",
			"Lumius Pantsu",
			"Clothes that shine with Beauty",
			"Pied Pipe Andre",
			"Suzakuhire",
			"Lost Onmyoji Scroll",
			"Moon's Shell Necklace",
			"Ain's Holy Staff",
			"Diana's Shield",
			"Kamuiktube",
			"Navigation Moon's Compass",
			"Message paper of the Moon",
			"Galapagozor Armor",
			"Blade of Nanocuts",
			"Shining Gasbag",
			"Lumius Thighs",
			"Lumius Socks",
			"Lumius Briefs",
			"Lumius Above-Knee Boots",
			"Foggy Head Remedy",
			"Friendship Ball",
			"Weapon of the Ultimate",
			"Six Pack",
			"Honchoten's Armlets",
			"Kengan Omega",
			"Shippori Wife's Underwear",
			"Mikoshi's Hat",
			"Branch of the Moongoddess",
			"Grass of Eternal Spring",
			"Slime Snail",
			"Slime Omelette",
			"Muni Muni Grass",
			"Faith Unheld",
			"Forest King's	Heart",
			"High-Metal Wear",
			"Compatibility Doctor's	Eye",
			"Tick's Remedy",
			"Mintnut",
			"Metonut",
			"Meteorus Flame",
			"Gyokuseki Scissors",
			"Polvo Kitten's Expression",
			"Dragonstone",
			"Song of the Leaf",
			"Polvo Puppy's Expression",
			"Sand Ship",
			"Galapagozaur's Stuffed Friend",
			"Gyokusho Kunai",
			"Large Goopylady",
			"Tail That Flips",
			"Baby Metal Suit",
			"Crimson Fire Grimoire",
			"Rising Rainbow Grimoire",
			"Mark of Rest",
			"Velf's HelmetMark III",
			"Fuwafuwa Grass",
			"Ouchi Grass",
			"Aureate Shower",
			"Tear of the Panda",
			"Pammy-kun",
			"Dancing Unitard",
			"Golden Bucket",
			"Stuffy Friend",
			"Taco Ticket",
			"B-Natto Chat",
			"Hagumaki Ticket",
			"Stone Flesh and Burning Flesh",
			"Zach's Knowledge",
			"Arm Guidebook",
			"AMOCarz Campaign Prize",
			"Book of Lucky Luck",
			"Secret Hearts Flowers",
	};
}

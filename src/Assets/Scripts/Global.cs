/*
 * Holds the game's tuning tables and the mutable static state of a run. Per-moto arrays have five
 * entries, indexed like MOTO_NAME; NPC arrays are indexed by car type; item arrays follow
 * ITEM_NAME.
 */
using UnityEngine;

/// <summary>
/// 全局常量与游戏状态
/// </summary>
public sealed class Global
{
    private Global() { }

    #region 摩托 (5 辆)
    public static readonly string[] MOTO_NAME = { "Ghost", "Viper", "Reaper", "Fury", "Death" };
    // 价格存为 实价 - SelectCarDlg.PRICE_OFFSET，读取时加回
    private const int PRICE_OFFSET = 6490518;
    /// <summary>
    /// Adding the offset back gives the real price: entry 1 is stored as 2000 - 6490518 = -6488518,
    /// and -6488518 + 6490518 is 2000.
    /// </summary>
    public static readonly int[] CAR_PRICE = { 0 - PRICE_OFFSET, 2000 - PRICE_OFFSET, 5000 - PRICE_OFFSET, 10000 - PRICE_OFFSET, 20000 - PRICE_OFFSET };
    public static readonly int[] CAR_REINFORCE_LIFE_PRICE = { 500 - PRICE_OFFSET, 800 - PRICE_OFFSET, 1200 - PRICE_OFFSET, 1600 - PRICE_OFFSET, 2000 - PRICE_OFFSET };
    public static readonly int[] CAR_REINFORCE_SPEED_PRICE = { 500 - PRICE_OFFSET, 800 - PRICE_OFFSET, 1200 - PRICE_OFFSET, 1600 - PRICE_OFFSET, 2000 - PRICE_OFFSET };
    public static readonly int[] CAR_REINFORCE_SCORE_PRICE = { 600 - PRICE_OFFSET, 900 - PRICE_OFFSET, 1300 - PRICE_OFFSET, 1700 - PRICE_OFFSET, 2100 - PRICE_OFFSET };

    // 生命：基础 + 最多强化，不超过 5 格
    public static readonly int[] CAR_LIFE = { 1, 2, 2, 3, 3 };
    /// <summary>
    /// Base plus extension reaches at most 5 for every moto: 1+2, 2+2, 2+3, 3+2 and 3+2.
    /// </summary>
    public static readonly int[] CAR_EXTENDED_LIFE = { 2, 2, 3, 2, 2 };
    // 速度格：基础 + 最多强化，不超过 5 格
    public static readonly int[] MAX_CAR_SPEED_INT = { 1, 2, 2, 3, 3 };
    public static readonly int[] EXTENDED_CAR_SPEED = { 2, 2, 3, 2, 2 };
    // 分数倍率格：基础 + 最多强化，不超过 MAX_REINFORCED_SCORE_MULTIPLE 格
    public const int MAX_REINFORCED_SCORE_MULTIPLE = 5;
    /// <summary>
    /// Base plus extension gives 3, 4, 4, 5 and 5, never more than 5.
    /// </summary>
    public static readonly int[] ORIGINAL_SCORE_MULTI_STEP_INT = { 1, 1, 2, 2, 3 };
    public static readonly int[] SCORE_MULTI_STEP_INT = { 2, 3, 2, 3, 2 };

    public static readonly float[] MAX_CAR_SPEED = { 120f, 140f, 160f, 180f, 200f };
    /// <summary>
    /// Each moto's top speed times its rate comes to about 180 (e.g. 120 * 1.5, 200 * 0.9), so at
    /// full speed the pointer swings from 90 to -90 degrees.
    /// </summary>
    public static readonly float[] SPEED_RATE = { 1.5f, 1.2857f, 1.125f, 1f, 0.9f };    // 指针角度 = 90 - 速度 * SPEED_RATE
    public static readonly float[] SCORE_MULTI_STEP = { 20f, 20f, 20f, 20f, 20f };       // 每超出起始速度多少加一倍
    public static readonly Vector3[] CAR_ACCS = { new Vector3(0, 0, 20), new Vector3(0, 0, 24), new Vector3(0, 0, 28), new Vector3(0, 0, 32), new Vector3(0, 0, 36) };
    public static readonly float[] MY_CAR_MASS = { 1f, 1f, 1.2f, 1.2f, 1.5f };
    public static readonly float[] MY_CAR_DRAG = { 1f, 1f, 1f, 1f, 1f };
    public static readonly Vector3 START_CAR_SPEED = new Vector3(0, 0, 60);
    public const float SELECTEDCAR_CAR_ORIGINAL_POSITION = 800f;
    #endregion

    #region 道路与物品
    public const int MAX_SCENE_NUM = 3;                                   // 地面种类
    public static readonly float[] RANDOM_OBJ_POSX = { -4f, 0f, 4f };     // 三条车道，路边在 |x| = 8
    // 金币、磁铁、无敌、加血
    public static readonly string[] ITEM_NAME = { "Item/Coin", "Item/Magnet", "Item/Invincible", "Item/Life" };
    public static readonly int[] P_SIZE_ITEM = { 40, 3, 3, 3 };
    /// <summary>
    /// Taken as cumulative thresholds, a draw below 0.7 gives a coin (70%), and magnet, invincible
    /// and life each get 10%.
    /// </summary>
    public static readonly float[] GENERATE_ITEM_RATE = { 0.7f, 0.8f, 0.9f, 1f };   // 累计概率
    public static readonly float[] GENERATE_ITEM_TIMESTEP = { 2f, 4f };
    #endregion

    #region 电脑车 (类型 5 为警车)
    public static readonly string[] NPC_CAR_NAME = { "Npc/Car0", "Npc/Car1", "Npc/Car2", "Npc/Car3", "Npc/Car4" };
    /// <summary>
    /// Type 5 is outside NPC_CAR_NAME's indices 0 to 4; the mass and drag arrays have a sixth entry
    /// for it.
    /// </summary>
    public const int NPC_CAR_TYPE = 5;
    public static readonly float[] NPC_CAR_SPEED = { 25f, 45f };
    public static readonly float[] NPC_CAR_SPACE = { 0f, 100f };
    public const float NPC_CAR_ALARM_DIS = 40f;
    public static readonly float[] NPC_CAR_MASS = { 2f, 2f, 3f, 3f, 4f, 3f };
    public static readonly float[] NPC_CAR_DRAG = { 1f, 1f, 1f, 1f, 1f, 1f };
    #endregion

    #region 游戏状态
    /// <summary>
    /// Static state shared by every script within a run.
    /// </summary>
    public static bool m_gamePause = false;
    public static float m_distance = 0;
    public static float m_score = 0;
    public static int m_scoreMultiFactor = 1;
    public static int maxNpcCarNum = 2;
    public static bool isShowMagnet = false;
    public static bool isShowGod = false;
    #endregion
}

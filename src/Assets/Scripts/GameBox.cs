/*
 * Tracks a daily reward. checkReward stores in LocalDB a level and a gold count based on the
 * minutes since the first check on the current day of year. initBox runs that check, then shows
 * ExistReward with its Num child hidden and hides NoReward.
 */
using System;
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Interfaces;

public class GameBox {
    public GameBox() {
    }
    static int[] rewardData = new int[]{100, 200, 300, 400};
    /// <summary>
    /// Minutes that must pass to reach each level; level i pays rewardData[i].
    /// </summary>
    static int[] spaceTimeData = new int[]{0, 60, 120, 240};//冷却时间

    private static void checkReward() {
        DateTime now = DateTime.Now;
        int day = now.DayOfYear;
        int hour = now.Hour;
        int min = now.Minute;
        int sec = now.Second;
        // Day of year times the seconds in a day, plus the time of day: day 10 at 03:05:07 gives
        // (240 + 3) * 3600 + 307 = 875107.
        int nowSecond = (day * 24 + hour) * 60 * 60 + min * 60 + sec;//计算该年的第几秒
        // Only the day of year is compared, so the same day number in another year counts as the
        // same day.
        if (day == LocalDB.lastGameDay) {//该日期与本地纪录相符
            int passedMinutes = (nowSecond - LocalDB.gameStartSecond) / 60;//已经经过的分钟数
            int level = 0;
            // Keeps the last threshold reached: 130 minutes passes 0, 60 and 120, which gives
            // level 2 and 300 gold. A negative count, as when the clock goes back, leaves level 0.
            for (int i = 0, len = spaceTimeData.Length; i < len; i++) {
                if (passedMinutes >= spaceTimeData[i]) {
                    level = i;//找到冷却级别
                }
            }
            LocalDB.rewardLevel = level;
            LocalDB.rewardCount = rewardData[level];
        } else {
            LocalDB.lastGameDay = day;
            LocalDB.gameStartSecond = nowSecond;
            LocalDB.rewardState = 1;//开启奖励
            LocalDB.rewardLevel = 0;
            LocalDB.rewardCount = rewardData[0];
        }
        LocalDB.save();
    }

    public static void initBox(Transform rewardBox) {
        checkReward();
        Transform rewarded = rewardBox.FindChild("ExistReward");
        Transform noReward = rewardBox.FindChild("NoReward");
        rewarded.gameObject.SetActiveRecursively(true);
        noReward.gameObject.SetActiveRecursively(false);
        rewarded.FindChild("Num").gameObject.SetActiveRecursively(false);
    }

    public static void acceptReward(Transform rewardBox) {
        Debug.Log("acceptReward");
        TaltetixFacade.Instance.ShowMoreGame(true);
    }
}

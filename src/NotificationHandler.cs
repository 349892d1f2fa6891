/*
 * Schedules local "come back" notifications each time the app pauses, and once at Start, and
 * grants a reward when one of them is opened. Before scheduling, the pause handler stores a push
 * time in PlayerProfile. HandleNotificationOpenedId rejects any opening that happens when the
 * profile time is earlier than that stored time. Delivery times are chosen from the local hour and
 * converted to profile time.
 */
using UnityEngine;
using System;

public class NotificationHandler : Singleton<NotificationHandler>
{
    static string Id_UserReturn1 = "Id_UserReturn1";
    static string Id_UserReturn2 = "Id_UserReturn2";
    static string Id_UserReturn3 = "Id_UserReturn3";
    static string Id_UserReturn4 = "Id_UserReturn4";
    static string Id_UserReturn5 = "Id_UserReturn5";

    /// <summary>
    /// Translate returns a value immediately, and the lambda overwrites the field if a result
    /// arrives later. Notifications scheduled before that use the first value.
    /// </summary>
    static string Title = LangStorage.Translate("[localNotification_title]", (string v) => { Title = v; });
    static string Text_UserReturn1 = LangStorage.Translate("[localNotification_usetReturn1]", (string v) => { Text_UserReturn1 = v; });
    static string Text_UserReturn2 = LangStorage.Translate("[localNotification_usetReturn2]", (string v) => { Text_UserReturn2 = v; });
    static string Text_UserReturn3 = LangStorage.Translate("[localNotification_usetReturn3]", (string v) => { Text_UserReturn3 = v; });
    static string Text_UserReturn4 = LangStorage.Translate("[localNotification_usetReturn4]", (string v) => { Text_UserReturn4 = v; });
    static string Text_UserReturn5 = LangStorage.Translate("[localNotification_usetReturn5]", (string v) => { Text_UserReturn5 = v; });

    private System.Random rnd = new System.Random();

    void Start()
    {
        OnApplicationPause(true);
    }

    public void HandleNotificationOpenedId(string id)
    {
        if (PlayerProfile.GetCurrentTime() < PlayerProfile.GetLocalPushTime())
        {
            Debug.LogError("#NOTIFICATION TIME WRONG");
            return;
        }
        // Ids 3 and 4 enable the big-mass start, id 5 grants one day of VIP, and ids 1 and 2 give
        // nothing.
        if (id == Id_UserReturn3 || id == Id_UserReturn4)
        {
            PlayerProfile.CanStartWithMass400 = true;
            PlayerProfile.StartWithBigMass = true;
        }
        else if (id == Id_UserReturn5)
        {
            PlayerProfile.ActivateVipFor1Day();
        }
    }

    static string ToTimeVar(DateTime time)
    {
        // Adds the seconds between now and the target time to the current profile time. A target
        // 90 minutes ahead adds 5400.
        return (PlayerProfile.GetCurrentTime() + (int)(time - DateTime.Now).TotalSeconds).ToString();
    }

    private void SkipNightTime(ref DateTime time)
    {
        // Hours 1 to 9 move to a random minute in 10:00..10:59, while hour 0 is left as it is. For
        // example, 03:20 becomes 10:20 after the hour shift, and the minute is then replaced by
        // rnd.Next() % 60, which is never negative.
        if (time.Hour > 0 && time.Hour < 10)
        {
            time = time.AddHours(10 - time.Hour);
            time = time.AddMinutes(rnd.Next() % 60 - time.Minute);
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused == true)
        {
            PlayerProfile.SetLocalPushTime();

            var now = DateTime.Now;

            // user return
            if (now.Hour > 10 && now.Hour <= 17)
            {
                var time1 = now;
                time1 = time1.AddMinutes(50 + rnd.Next() % 20);
                var time2 = now;
                time2 = time2.AddMinutes(230 + rnd.Next() % 20);

                NativeManager.SheduleLocalNotification(Id_UserReturn1, Title, Text_UserReturn1, ToTimeVar(time1), false);
                NativeManager.SheduleLocalNotification(Id_UserReturn2, Title, Text_UserReturn2, ToTimeVar(time2), false);
            }
            else if (now.Hour > 17 && now.Hour < 22)
            {
                var time1 = now;
                time1 = time1.AddMinutes(110 + rnd.Next() % 20);
                NativeManager.SheduleLocalNotification(Id_UserReturn1, Title, Text_UserReturn1, ToTimeVar(time1), false);
            }
            else
            {
                // Covers hours 0–10 and 22–23. The time moves to the next day at 10:00–10:59, so a
                // pause at 02:00 schedules about 32 hours later, while 23:15 gives roughly 11
                // hours.
                var time = now;
                time = time.AddDays(1);
                time = time.AddHours(10 - time.Hour);
                time = time.AddMinutes(rnd.Next() % 60 - time.Minute);
                NativeManager.SheduleLocalNotification(Id_UserReturn1, Title, Text_UserReturn1, ToTimeVar(time), false);
            }

            // Ids 3, 4 and 5 fire 1, 3 and 7 days later at the same clock time, shifted out of
            // night hours, whatever the branch above.
            var time3 = now;
            time3 = time3.AddDays(1);
            SkipNightTime(ref time3);
            NativeManager.SheduleLocalNotification(Id_UserReturn3, Title, Text_UserReturn3, ToTimeVar(time3), false);
            var time4 = now;
            time4 = time4.AddDays(3);
            SkipNightTime(ref time4);
            NativeManager.SheduleLocalNotification(Id_UserReturn4, Title, Text_UserReturn4, ToTimeVar(time4), false);
            var time5 = now;
            time5 = time5.AddDays(7);
            SkipNightTime(ref time5);
            NativeManager.SheduleLocalNotification(Id_UserReturn5, Title, Text_UserReturn5, ToTimeVar(time5), false);
        }
    }

}

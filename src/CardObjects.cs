/*
 * Plain data classes for contests, their members and monthly driving history, with no behaviour of
 * their own. contestObject nests contestMembers both as its member list and as its owner.
 * contestMembers carries the same driving counters as drivingHistoryStats, plus identity, contact
 * and acceptance fields.
 */
using System.Collections.Generic;

/// <summary>
/// Wraps a list of member ids; each simpleMemberObject holds only an id.
/// </summary>
public class postMemberContestObject
{
    public List<simpleMemberObject> members { get; set; }
}

public class simpleMemberObject
{
    public int id { get; set; }
}

public class contestObject 
{
    public int id { get; set; }
    public int days { get; set; }
    public int locked;
    public string description { get; set; }

    public string endsDisplay { get; set; }
    public string endDate { get; set; }
    public List<contestMembers> theMembers { get; set; }
    public contestMembers theOwner { get; set; }
    public int accepted { get; set; }
}

/// <summary>
/// The stat fields from points to safePercent match those of drivingHistoryStats, which has no id
/// or contact data.
/// </summary>
public class contestMembers
{
    public int id;
    public int accepted;
    public string email;
    public string fullName;
    public string phone;
    public string image;
    public int points;
    public int icon_bad;
    public int icon_warning;
    public int icon_good;
    public int sessions;
    public int driveMinutes;
    public float maxSpeed;
    public float score;
    public float safePercent;
}

/// <summary>
/// Pairs a month title with that month's stats.
/// </summary>
public class historyData
{
    public string monthTitle;
    public drivingHistoryStats stats;
}

public class drivingHistoryStats
{
    public int points;
    public int icon_bad;
    public int icon_warning;
    public int icon_good;
    public int sessions;
    public int driveMinutes;
    public float maxSpeed;
    public float score;
    public float safePercent;
    public int contests;
}

public class achievements
{
    public List<baseAchievement> theList;
}

public class baseAchievement
{
    public List<int> items;
}

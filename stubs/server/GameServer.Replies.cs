// Stand-in for the game's web server, not the real one: builds the app's own reply objects from the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public partial class GameServer
{
    baseReturnPlayerObject Reply(User user, string message, int result = 1) =>
        new baseReturnPlayerObject { result = result, message = message, user = Player(user) };

    playerObject Player(User u)
    {
        List<Contest> mine = contests.Values.Where(c => c.Accepted.ContainsKey(u.Id)).OrderBy(c => c.Id).ToList();
        List<Contest> active = mine.Where(c => c.EndDate >= DateTime.Today).ToList();
        return new playerObject
        {
            id = u.Id, email = u.Email, fullName = u.FullName, phone = u.Phone, image = Picture(u),
            sessions = u.Sessions, skipped = u.Skipped, success = u.Success, failed = u.Failed, score = u.Score,
            premium = u.Premium, family = u.Family, achievement = u.Achievement, achievementPoints = u.AchievementPoints,
            option1 = u.Options[1], option2 = u.Options[2], option3 = u.Options[3],
            option4 = u.Options[4], option5 = u.Options[5], option6 = u.Options[6],
            invited = u.Invited.Select(i => new invitedPerson { emailAddress = i.emailAddress, fullName = i.fullName, phoneNumber = i.phoneNumber }).ToList(),
            linkedFamily = u.FamilyLinks.Select(id => Friend(users[id], 1)).ToList(),
            friends = u.Friends.Select(f => Friend(users[f.Key], f.Value)).ToList(),
            friendRequest = u.FriendRequests.Select(id => Friend(users[id], 0)).ToList(),
            history = History(u, active.Count),
            activeContest = active.Select(c => ContestFor(c, u)).ToList(),
            historyContest = mine.Where(c => c.EndDate < DateTime.Today).Select(c => ContestFor(c, u)).ToList(),
        };
    }

    friendObject Friend(User u, int accountability) => new friendObject
        { id = u.Id, email = u.Email, fullName = u.FullName, phone = u.Phone, image = Picture(u), status = 1, accountability = accountability };

    // Built with the address the server runs on now.
    string Picture(User u) => u.Image == "" ? "" : address + "/images/" + u.Image;

    // Index 0 is this month, then the 5 months before it.
    List<historyData> History(User u, int contestCount)
    {
        DateTime thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        List<historyData> months = new List<historyData>();
        for (int i = 0; i < 6; i++)
        {
            DateTime from = thisMonth.AddMonths(-i), to = from.AddMonths(1);
            drivingHistoryStats stats = Stats(Ended(u.Id, from, to));
            stats.contests = contestCount;
            months.Add(new historyData { monthTitle = from.ToString("MMMM yyyy", CultureInfo.InvariantCulture).ToUpperInvariant(), stats = stats });
        }
        return months;
    }

    IEnumerable<Session> Ended(int userId, DateTime from, DateTime to) =>
        sessions.Values.Where(s => s.UserId == userId && s.End != null && s.End >= from && s.End < to);

    static drivingHistoryStats Stats(IEnumerable<Session> ended)
    {
        List<Session> list = ended.ToList();
        drivingHistoryStats stats = new drivingHistoryStats
        {
            sessions = list.Count,
            points = list.Sum(s => s.Score),
            score = list.Sum(s => s.Score),
            icon_good = list.Count(s => s.Success > 0),
            icon_bad = list.Count(s => s.Failed > 0),
            icon_warning = list.Count(s => s.Skip == 1),
            maxSpeed = list.Count == 0 ? 0 : list.Max(s => s.MaxSpeed),
            driveMinutes = list.Sum(s => (int)(s.End.Value - s.Start).TotalMinutes),
        };
        stats.safePercent = list.Count == 0 ? 0 : (float)stats.icon_good / list.Count;
        return stats;
    }

    contestObject ContestFor(Contest c, User viewer)
    {
        List<contestMembers> members = c.Members.Select(id => Member(c, users[id])).OrderByDescending(m => m.score).ToList();
        return new contestObject
        {
            id = c.Id, days = c.Days, description = c.Description,
            endDate = c.EndDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            endsDisplay = "Ends " + c.EndDate.ToString("MMM d", CultureInfo.InvariantCulture),
            theOwner = members.First(m => m.id == c.OwnerId),
            theMembers = members,
            accepted = c.Accepted[viewer.Id],
        };
    }

    // A member's figures count the sessions ended from the contest's start to the end of its last day.
    contestMembers Member(Contest c, User u)
    {
        drivingHistoryStats s = Stats(Ended(u.Id, c.Start, c.EndDate.AddDays(1)));
        return new contestMembers
        {
            id = u.Id, accepted = c.Accepted[u.Id], email = u.Email, fullName = u.FullName, phone = u.Phone, image = Picture(u),
            points = s.points, score = s.score, icon_good = s.icon_good, icon_bad = s.icon_bad, icon_warning = s.icon_warning,
            sessions = s.sessions, driveMinutes = s.driveMinutes, maxSpeed = s.maxSpeed, safePercent = s.safePercent,
        };
    }

    monthlyRewards Rewards(User user, string message) => new monthlyRewards
    {
        result = 1, message = message, isReward = 1,
        reward = rewards.Select(r => new rewardObject
        {
            id = r.id, title = r.title, shortDetail = r.shortDetail, details = r.details, image = address + "/images/" + r.image,
            isactive = r.isactive, open = r.open, startDate = r.startDate, endDate = r.endDate, legal = r.legal,
            joined = user.JoinedRewards.Contains(r.id) ? 1 : 0,
        }).ToList(),
    };
}

// Stand-in for the game's web server, not the real one: the actions posted to api/index.php.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public partial class GameServer
{
    object Dispatch(Request req)
    {
        string action = req.Need("action");
        switch (action)
        {
            case "newUser": return NewUser(req);
            case "login": return Login(req);
            case "requestPasswordReset": return PasswordReset(req);
            case "getDrivingPoints": return Reply(UserOf(req), "Points loaded.");
            case "setPremium": return SetPremium(req);
            case "startAction": return StartSession(req);
            case "updateAction": return Record(req, "updateAction");
            case "violation": return Record(req, "violation");
            case "endAction": return EndSession(req);
            case "updateAchievement": return UpdateAchievement(req);
            case "updateProfileImage": return UpdateImage(req);
            case "updateProfile": return UpdateProfile(req);
            case "updateSettingsUser": return UpdateSettings(req);
            case "addFriend": return AddFriend(req);
            case "acceptFriend": return AcceptFriend(req);
            case "removeFriend": return RemoveFriend(req);
            case "adjustAccountability": return AdjustAccountability(req);
            case "setMemberFamily": return SetFamily(req);
            case "removeFamilyMember": return RemoveFamily(req);
            case "newContest": return NewContest(req);
            case "contestAccept": return AcceptContest(req);
            case "getActiveReward": return Rewards(PremiumUserOf(req), "Rewards loaded.");
            case "joinActiveReward": return JoinReward(req);
            default: throw new Refusal("Unknown request: " + action);
        }
    }

    // ---------------------------------------------------------------- lookups

    User UserOf(Request req)
    {
        string id = req.Has("id") ? req.Str("id") : req.Str("userID");
        if (string.IsNullOrEmpty(id)) throw new Refusal("Missing field: id.");
        if (!int.TryParse(id, out int number) || !users.TryGetValue(number, out User user))
            throw new Refusal("Unknown user.");
        return user;
    }

    User PremiumUserOf(Request req)
    {
        User user = UserOf(req);
        if (user.Premium != 1 && user.Family != 1) throw new Refusal("This is a premium feature.");
        return user;
    }

    User Other(Request req)
    {
        if (!users.TryGetValue(req.Int("otherid"), out User other)) throw new Refusal("Unknown member.");
        return other;
    }

    User ByEmail(string email) =>
        string.IsNullOrEmpty(email) ? null : users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

    User ByPhone(string phone)
    {
        string digits = Digits(phone);
        return digits == "" ? null : users.Values.FirstOrDefault(u => Digits(u.Phone) == digits);
    }

    // ---------------------------------------------------------------- account

    object NewUser(Request req)
    {
        string email = req.Need("email"), fullName = req.Need("fullName"), password = req.Need("password");
        if (ByEmail(email) != null) throw new Refusal("That email address is already registered.");
        User user = new User { Id = nextUser++, Email = email, FullName = fullName, Password = password, Phone = req.Str("phone") ?? "" };
        users[user.Id] = user;
        return Reply(user, "Welcome, " + fullName + "!");
    }

    object Login(Request req)
    {
        User user = ByEmail(req.Str("email"));
        if (user == null || user.Password != req.Str("password")) throw new Refusal("Incorrect email or password.");
        return Reply(user, "Welcome back, " + user.FullName + "!");
    }

    object PasswordReset(Request req)
    {
        User user = ByEmail(req.Need("email"));
        if (user == null) throw new Refusal("No account uses that email address.");
        return new baseReturnObject { result = 1, message = "A password reset link was sent to " + user.Email + "." };
    }

    object SetPremium(Request req)
    {
        User user = UserOf(req);
        user.Premium = 1;
        return Reply(user, "You are now a premium member.");
    }

    object UpdateAchievement(Request req)
    {
        User user = UserOf(req);
        user.Achievement = req.Str("aObj");
        user.AchievementPoints = req.Int("points");
        return Reply(user, "Achievements saved.");
    }

    object UpdateImage(Request req)
    {
        User user = UserOf(req);
        if (req.File == null || req.File.Length == 0) throw new Refusal("Missing field: file.");
        string name = "u" + user.Id + "_" + nextImage++ + ".jpg"; // a new name each time, so no cache serves the old one
        images[name] = req.File;
        user.Image = name;
        return Reply(user, "Profile picture updated.");
    }

    object UpdateProfile(Request req)
    {
        User user = UserOf(req);
        if (req.Has("phone")) user.Phone = req.Str("phone") ?? "";
        if (!string.IsNullOrEmpty(req.Str("fullname"))) user.FullName = req.Str("fullname");
        return Reply(user, "Profile updated.");
    }

    object UpdateSettings(Request req)
    {
        User user = PremiumUserOf(req);
        for (int i = 1; i <= 5; i++) user.Options[i] = req.Int("option" + i);
        return Reply(user, "Settings saved.");
    }

    // ---------------------------------------------------------------- driving

    object StartSession(Request req)
    {
        User user = UserOf(req);
        Session session = new Session { Id = nextSession++, UserId = user.Id, Skip = req.Int("skip") > 0 ? 1 : 0, Start = DateTime.Now };
        sessions[session.Id] = session;
        return new startSessionObject { result = 1, session = session.Id, message = "Session started." };
    }

    Session SessionOf(Request req, User user)
    {
        if (!sessions.TryGetValue(req.Int("session"), out Session session) || session.UserId != user.Id)
            throw new Refusal("Unknown driving session.");
        return session;
    }

    object Record(Request req, string action)
    {
        User user = UserOf(req);
        Track track = new Track { Action = action, Speed = req.Float("speed"), Points = req.Int("points"), Score = req.Int("score"),
            Flag = req.Int("flag"), Gps = req.Str("GPS"), At = DateTime.Now };
        if (action == "violation" && req.Int("session") == 0) user.Violations.Add(track);
        else SessionOf(req, user).Tracks.Add(track);
        return new baseReturnObject { result = 1, message = "Recorded." };
    }

    object EndSession(Request req)
    {
        User user = UserOf(req);
        Session session = SessionOf(req, user);
        if (session.End != null) throw new Refusal("That driving session has already ended.");
        session.End = DateTime.Now;
        session.Failed = req.Int("failed"); // sent twice; Int takes the larger value
        session.Success = req.Int("success");
        session.Score = req.Int("score");
        session.MaxSpeed = req.Float("maxSpeed");
        user.Sessions += 1;
        user.Score += session.Score;
        user.Success += session.Success > 0 ? 1 : 0;
        user.Failed += session.Failed > 0 ? 1 : 0;
        user.Skipped += session.Skip;
        return Reply(user, "Session saved.");
    }

    // ---------------------------------------------------------------- friends and family

    object AddFriend(Request req)
    {
        User user = UserOf(req);
        string email = req.Str("email") ?? "", phone = req.Str("phone") ?? "";
        if (email == "" && phone == "") throw new Refusal("Please enter an email address or a phone number.");
        User target = email != "" ? ByEmail(email) : ByPhone(phone);
        if (target == user) throw new Refusal("You cannot add yourself as a friend.");
        if (target == null)
        {
            if (!user.Invited.Any(i => email != "" ? string.Equals(i.emailAddress, email, StringComparison.OrdinalIgnoreCase) : i.phoneNumber == phone))
            {
                string fullName = req.Str("fullName");
                user.Invited.Add(new invitedPerson { emailAddress = email, fullName = string.IsNullOrEmpty(fullName) ? email : fullName, phoneNumber = phone });
            }
            return Reply(user, (email != "" ? email : phone) + " is not a member yet; an invitation was sent.", 4);
        }
        if (user.Friends.ContainsKey(target.Id)) return Reply(user, "You are already friends with " + target.FullName + ".", 2);
        if (target.FriendRequests.Contains(user.Id) || user.FriendRequests.Contains(target.Id))
            return Reply(user, "A friend request with " + target.FullName + " is already pending.", 3);
        target.FriendRequests.Add(user.Id);
        return Reply(user, "Friend request sent.");
    }

    object AcceptFriend(Request req)
    {
        User user = UserOf(req), other = Other(req);
        if (!user.FriendRequests.Remove(other.Id)) throw new Refusal("There is no friend request from that member.");
        other.FriendRequests.Remove(user.Id);
        user.Friends[other.Id] = 0;
        other.Friends[user.Id] = 0;
        return Reply(user, "You are now friends with " + other.FullName + ".");
    }

    object RemoveFriend(Request req)
    {
        User user = UserOf(req), other = Other(req);
        user.Friends.Remove(other.Id);
        other.Friends.Remove(user.Id);
        return Reply(user, "Friend removed.");
    }

    object AdjustAccountability(Request req)
    {
        User user = PremiumUserOf(req), other = Other(req);
        if (!user.Friends.ContainsKey(other.Id)) throw new Refusal(other.FullName + " is not your friend.");
        user.Friends[other.Id] = req.Int("accountability") > 0 ? 1 : 0;
        return Reply(user, "Accountability updated.");
    }

    object SetFamily(Request req)
    {
        User user = PremiumUserOf(req);
        string email = req.Need("email");
        User target = ByEmail(email);
        if (target == null) throw new Refusal("No member uses the email address " + email + ".");
        if (target == user) throw new Refusal("You cannot add yourself as a family member.");
        if (!user.FamilyLinks.Contains(target.Id)) user.FamilyLinks.Add(target.Id);
        if (!target.FamilyLinks.Contains(user.Id)) target.FamilyLinks.Add(user.Id);
        target.Family = 1;
        return Reply(user, target.FullName + " was added to your family.");
    }

    object RemoveFamily(Request req)
    {
        User user = UserOf(req), other = Other(req);
        user.FamilyLinks.Remove(other.Id);
        other.FamilyLinks.Remove(user.Id);
        // Family status lasts only while a link to a premium member remains.
        foreach (User u in new[] { user, other })
            if (!u.FamilyLinks.Any(id => users[id].Premium == 1)) u.Family = 0;
        return Reply(user, other.FullName + " was removed from your family.");
    }

    // ---------------------------------------------------------------- contests

    object NewContest(Request req)
    {
        User user = UserOf(req);
        int days = req.Int("days");
        if (days < 1) throw new Refusal("Missing field: days.");
        postMemberContestObject posted;
        try { posted = JsonConvert.DeserializeObject<postMemberContestObject>(req.Str("members") ?? ""); }
        catch (JsonException) { throw new Refusal("The contest members could not be read."); }
        Contest contest = new Contest { Id = nextContest, OwnerId = user.Id, Days = days, Description = req.Str("description") ?? "",
            Start = DateTime.Now, EndDate = DateTime.Today.AddDays(days) };
        contest.Members.Add(user.Id);
        contest.Accepted[user.Id] = 1;
        foreach (simpleMemberObject member in posted?.members ?? new List<simpleMemberObject>())
        {
            if (!users.ContainsKey(member.id)) throw new Refusal("Unknown contest member.");
            if (contest.Accepted.ContainsKey(member.id)) continue;
            contest.Members.Add(member.id);
            contest.Accepted[member.id] = 0;
        }
        nextContest++;
        contests[contest.Id] = contest;
        return Reply(user, "Contest created.");
    }

    object AcceptContest(Request req)
    {
        User user = UserOf(req);
        if (!contests.TryGetValue(req.Int("contestID"), out Contest contest) || !contest.Accepted.ContainsKey(user.Id))
            throw new Refusal("Unknown contest.");
        contest.Accepted[user.Id] = 1;
        return Reply(user, "You joined the contest.");
    }

    // ---------------------------------------------------------------- rewards

    object JoinReward(Request req)
    {
        User user = PremiumUserOf(req);
        rewardObject reward = rewards.FirstOrDefault(r => r.id == req.Int("rewardID"));
        if (reward == null) throw new Refusal("Unknown reward.");
        user.JoinedRewards.Add(reward.id);
        return Rewards(user, "You joined " + reward.title + ".");
    }
}

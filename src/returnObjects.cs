/*
 * Plain classes that Newtonsoft.Json fills from the server's JSON replies. Every reply carries an
 * int result and a message, and the login reply adds a full playerObject with its friends,
 * contests, history and achievements. waitForServer first parses any reply as baseReturnObject to
 * choose between success and failure, and callers then parse the same text again into the richer
 * type they expect.
 */
using System.Collections.Generic;

//baseObject
public class baseReturnObject 
{
	public int result { get; set; }
	public string message { get; set; }
}

public class baseReturnPlayerObject 
{
	public int result { get; set; }
	public string message { get; set; }
	public playerObject user { get; set; }
}

/// <summary>
/// The user that loginScreen hands to coreLogic; these are public fields rather than properties,
/// and Newtonsoft.Json fills them by name all the same.
/// </summary>
public class playerObject
{
	public int id;
	public string email;
	public string fullName;
	public string phone;
	public string image;
	public int sessions;
	public int skipped;
	public int success;
	public int failed;
	public int score;
	public int premium;
	public int family;
	public int extensionFamily;
	/// <summary>
	/// Holds a JSON string; theAchievements stays null until checkAchievementObject parses it.
	/// </summary>
	public string achievement;
	public achievements theAchievements;
	public List<invitedPerson> invited;
	public int achievementPoints;
	public List<friendObject> linkedFamily;
	public List<friendObject> friends;
	public List<friendObject> friendRequest;
	public int option1;
	public int option2;
	public int option3;
	public int option4;
	public int option5;
	public int option6;
	public List<historyData> history;
	public List<contestObject> activeContest;
	public List <contestObject> historyContest;

	/// <summary>
	/// True when premium or family is exactly 1; any other value, such as 2, counts as false.
	/// </summary>
	public bool isPremium
	{
		get
		{
			if (premium == 1 || family == 1) 
			{
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// A null or empty achievement string leaves theAchievements unchanged, while a malformed
	/// string makes the parser throw.
	/// </summary>
	public void checkAchievementObject()
	{
		if (achievement != null && achievement != string.Empty)
			theAchievements = Newtonsoft.Json.JsonConvert.DeserializeObject<achievements> (achievement);
	}

}

public class driverObject
{
	public int userID { get; set; }
	public int driverID { get; set; }
	public string name { get; set; }
	public int points { get; set; }
}

public class systemObject
{
	public int result { get; set; }
	public int points { get; set; }
	public int flag { get; set; }
	public float speed { get; set; }
	public string message { get; set; }
}

public class systemPoints
{
	public int result { get; set; }
	public int total { get; set; }
	public string message { get; set; }
}

public class monthlyRewards
{
	public int result { get; set; }
	public string message { get; set; }
	public int isReward { get; set; }
	public List<rewardObject> reward;
}

public class rewardObject
{
	public int id { get; set; }
	public string title { get; set; }
	public string shortDetail { get; set; }
	public string details { get; set; }
	public string image { get; set; }
	public int isactive { get; set; }
	public int open { get; set; }
	public string startDate { get; set; }
	public string endDate { get; set; }
	public string legal { get; set; }
	public int joined { get; set; }
}

public class friendObject
{
	public int id { get; set; }
	public string email { get; set; }
	public string fullName { get; set; }
	public string phone { get; set; }
	public string image { get; set; }
	public int status { get; set; }
	public int accountability { get; set; }
	public bool eventSelection { get; set; }
}

public class invitedPerson
{
	public string emailAddress { get; set; }
	public string fullName { get; set; }
	public string phoneNumber { get; set; }
}

public class startSessionObject
{
	public int result { get; set; }
	public int session { get; set; }
	public string message { get; set; }
}

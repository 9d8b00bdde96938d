/*
 * A friend with first name, picture and one score per level, sortable by the score at a given
 * level.
 */
using System.Collections.Generic;

public class FBFriend
{
	public static bool scoresLoaded = false;

	public string ID, firstName, pic;
	public List<int> scores = new List<int>();

	public FBFriend(string id, string firstName, string lastName, string pic)
	{
		ID = id;
		this.firstName = firstName;
		this.pic = pic;
	}

	public class ScoresComparer : IComparer<FBFriend>
	{
		int level;

		public ScoresComparer(int level)
		{
			this.level = level;
		}

		/// <summary>
		/// Sorts in descending order, because b is compared with a: scores 50 and 80 put 80 first.
		/// Each friend needs an entry at that level.
		/// </summary>
		public int Compare(FBFriend a, FBFriend b)
		{
			return b.scores[level].CompareTo(a.scores[level]);
		}
	}
}

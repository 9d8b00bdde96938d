/*
 * Saves scores through SocialManager and reads them back after each restart. A lower score does
 * not replace the best one, stars come from the level's thresholds, and an unset level reads -1.
 */
using UnityEngine;
using Xunit;

public class ProgressTests
{
	[Fact]
	public void BestScoreStarsAndNextLevel_AreReadBackAfterRestart()
	{
		string dir = TestGame.Fresh();
		TestGame.Start(dir);
		// CeilToInt makes the score reach the second threshold even when that threshold is
		// fractional.
		int twoStars = Mathf.CeilToInt(Rules.GetLevelRules(0).Value.stars_thresholds[1]);
		Assert.Equal(-1, SocialManager.GetScore(0));
		Assert.True(SocialManager.SetScore(0, twoStars));
		Assert.False(SocialManager.SetScore(0, twoStars - 1));
		SocialManager.SetScore(1, 0);

		for (int run = 0; run < 2; run++)
		{
			Assert.Equal(twoStars, SocialManager.GetScore(0));
			Assert.Equal(2, SocialManager.GetStars(0));
			Assert.Equal(0, SocialManager.GetScore(1));
			Assert.Equal(-1, SocialManager.GetScore(2));
			TestGame.Restart(dir);
		}
	}
}
